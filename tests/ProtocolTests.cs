/*
 * Tests the protocol layer: request frame building, the XML converter's round trip and error
 * reporting, the connect validator and the debug log. The nested Validation class acts as a device
 * DTM. Its constructor connects the TestFrame, sends each queued validation transaction through
 * the frame's channel, gives every response to the validator and then marks the block finished.
 * All verdicts, messages and callbacks are therefore collected by the time construction returns.
 * Each case sets the device's behaviour through the text it passes to TestFrame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.Communication;
using SELBERO.PF.UCProgIrUSB.UCProgIr;
using SELBERO.PROTOCOL.UCPROGIR.Communication;
using SELBERO.PROTOCOL.UCPROGIR.Genral;
using Xunit;

namespace UCProgIrUSB.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void RequestFramesCarryIndexLengthAndXor()
        {
            // The last byte is the XOR of the bytes before it, e.g. 0x45 ^ 0x23 ^ 0x00 = 0x66.
            Assert.Equal(new byte[] { 0x45, 0x23, 0x00, 0x66 }, UCProgIrDevice.GetReadRequestData(0x123));
            Assert.Equal(new byte[] { 0xC4, 0x05, 0x01, 0x10, 0xD0 }, UCProgIrDevice.GetWriteRequestData(5, new byte[] { 0x10 }));
            // Null data gives a zero length byte and no data bytes; the XOR still holds: 0xC4 ^
            // 0x05 ^ 0x00 = 0xC1.
            Assert.Equal(new byte[] { 0xC4, 0x05, 0x00, 0xC1 }, UCProgIrDevice.GetWriteRequestData(5, null));
        }

        [Fact]
        public void ConverterReadsBackWhatItWrites()
        {
            // Uses the tag "T1", the same one TestFrame gives its DTM.
            UCProgIrXMLConverter converter = new UCProgIrXMLConverter("T1");
            UCProgIrWriteTransactionInfo write = UCProgIrWriteTransactionInfo.MakeWriteTransaction("ref1", 20, "AB");
            Assert.True(converter.ConvertTransactionRequest(write));
            // Parses the request XML just produced, under invoke ID "7"; the reference, index and
            // data must survive the round trip.
            UCProgIrWriteTransactionInfo parsed = (UCProgIrWriteTransactionInfo)converter.ConvertTransactionRequest(null, "7", write.FieldbusFrameRequest);
            Assert.Equal(new object[] { "ref1", (ushort)20, "7" }, new object[] { parsed.CommRef, parsed.Index, parsed.InvokeID });
            // The data string "AB" comes back as its character codes, so it is taken as text, not
            // hex.
            Assert.Equal(new byte[] { 0x41, 0x42 }, parsed.DataRequest);
            Assert.Equal("ref1", converter.GetCommRefInTransaction(write.FieldbusFrameRequest));
            // An unfinished XML fragment yields null instead of throwing.
            Assert.Null(converter.ConvertTransactionRequest(null, "8", "<FDT"));
        }

        [Fact]
        public void ConverterReportsBadAndFailedResponses()
        {
            UCProgIrXMLConverter converter = new UCProgIrXMLConverter("T1");
            UCProgIrReadTransactionInfo read = UCProgIrReadTransactionInfo.MakeReadTransaction("ref1", 11);
            // Unparsable response XML is reported as DTM_SPECIFIC with a failure text, not as an
            // exception.
            converter.ConvertDeviceTransactionResponse(read, "<FDT");
            Assert.Equal(COMMUNICATION_ERROR.DTM_SPECIFIC, read.CommError);
            Assert.StartsWith("UCProgIrWriteResponse Failure: ", read.ErrorInfo);

            UCProgIrReadTransactionInfo failed = UCProgIrReadTransactionInfo.MakeReadTransaction("ref1", 11);
            // Quotes test that the error text survives escaping inside the response XML.
            failed.ErrorInfo = "a \"quoted\" text";
            converter.ConvertFailedTransactionResponse(failed, COMMUNICATION_ERROR.BUSY);
            UCProgIrReadTransactionInfo child = UCProgIrReadTransactionInfo.MakeReadTransaction("ref1", 11);
            // The failure response built for one transaction is read into a fresh one; the error
            // code and text must carry over, and no data must appear.
            converter.ConvertDeviceTransactionResponse(child, failed.FieldbusFrameResponse);
            Assert.Equal(COMMUNICATION_ERROR.BUSY, child.CommError);
            Assert.Equal("a \"quoted\" text", child.ErrorInfo);
            Assert.Null(child.DataResponse);
        }

        [Fact]
        public void ValidatorAcceptsTheExpectedIdsAndPassesExtraReads()
        {
            // Adds a value at 0x10; the extra reads 0x10 and 0x14 are expected back through the
            // callback as "16: 01 01" and "20: 00 00", the latter from DefaultDevice.
            using (TestFrame frame = new TestFrame(TestFrame.DefaultDevice + "param 10 01 01\n"))
            {
                // The five IDs equal the bytes the default device returns at 0x0B (23 A1) and 0x0C
                // (00 01 02), so validation passes.
                Validation validation = new Validation(frame, new byte[] { 0x23, 0xA1, 0, 1, 2 }, 0x10, 0x14);
                Assert.Equal(new[] { "verdict True" }, validation.Seen);
                Assert.Equal(new[] { "16: 01 01", "20: 00 00" }, validation.Callbacks);
                Assert.Equal(0, validation.Disconnects);
            }
        }

        [Fact]
        public void ValidatorRejectsAWrongIdAndDisconnects()
        {
            using (TestFrame frame = new TestFrame())
            {
                // A 9 in place of 1 in the fourth ID makes the check fail; the message gives the
                // device's value 1, and one disconnect follows.
                Validation validation = new Validation(frame, new byte[] { 0x23, 0xA1, 0, 9, 2 });
                Assert.Equal(new[] { "message The device UC-PROG-IR is not compatible: Device ID2(1) invalid", "verdict False" }, validation.Seen);
                Assert.Equal(1, validation.Disconnects);
            }
        }

        [Fact]
        public void ValidatorGivesAFailedReadAsTheReason()
        {
            // This device has no 0x0C entry, so the failed read's own error text becomes the
            // reason.
            using (TestFrame frame = new TestFrame("adapter A1\nparam 0B 23 A1\n"))
            {
                Validation validation = new Validation(frame, new byte[] { 0x23, 0xA1, 0, 1, 2 });
                Assert.Equal("message The device UC-PROG-IR is not compatible: UC-Prog-Ir error: SSP error: 261", validation.Seen[0]);
            }
            // 0x0B returns one byte where two are expected, so the length check gives the reason.
            using (TestFrame frame = new TestFrame("adapter A1\nparam 0B 23\nparam 0C 00 01 02\n"))
            {
                Validation validation = new Validation(frame, new byte[] { 0x23, 0xA1, 0, 1, 2 });
                Assert.Equal("message The device UC-PROG-IR is not compatible: DataResponse error: VENDOR_ID Invalid datalength 1 expected 2", validation.Seen[0]);
            }
        }

        [Fact]
        public void DebugLogStartsEmptyAndNamesTheCaller()
        {
            string folder = @"C:\TEMP";
            Directory.CreateDirectory(folder);
            // The log file is named after the process's friendly name with a .LOG extension.
            string file = Path.Combine(folder, Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".LOG");
            // Fills the file beforehand so the assertions can show that this content was dropped.
            File.WriteAllText(file, "from an earlier process\n");
            clsSimpleDebug.Log("hello");
            string[] lines = File.ReadAllLines(file);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}-: ProtocolTests->DebugLogStartsEmptyAndNamesTheCaller: hello$", lines[0]);
            // Besides the logged line only one empty line remains, so no earlier text survives.
            Assert.Equal(new[] { "" }, new List<string>(lines).GetRange(1, lines.Length - 1));
        }

        /// <summary>
        /// A device DTM connected through the channel runs the connect validator.
        /// </summary>
        class Validation : CWBaseDTM, ITransactionCallback
        {
            /// <summary>
            /// Frame messages in arrival order; verdicts are kept as they are, and every other
            /// message gets the prefix "message ".
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            public readonly List<string> Callbacks = new List<string>();
            /// <summary>
            /// Counts DisconnectRequest calls, including ones whose response fails.
            /// </summary>
            public int Disconnects;

            public Validation(TestFrame frame, byte[] ids, params ushort[] reads)
            {
                frame.Connect();
                DtmDeviceName = "UC-PROG-IR";
                CommModule = new DeviceComm(this, frame);
                // Uses the reference from frame.Connect, so device requests travel over that
                // connection.
                CommModule.CommunicationReference = frame.ChildComm.CommunicationReference;
                Environment2("DEV1", frame, "");
                UCProgIrConnectValidator validator = new UCProgIrConnectValidator(this, ids[0], ids[1], ids[2], ids[3], ids[4], reads, this);
                // The verdict goes into the same list as error messages, so tests can check that
                // it comes after them.
                validator.ValidateFinished += valid => frame.Messages.Add("verdict " + valid);
                TransactionQueue queue = validator.GetValidationTransactions();
                foreach (BaseTransactionInfo tinfo in queue)
                {
                    // Each request is sent and answered before the next one, and responses go to
                    // the validator in queue order.
                    validator.OnTransactionResponse(frame.Transaction((UCProgIrBaseTransactionInfo)tinfo));
                }
                // Marking the block finished is what makes the validator give its verdict.
                validator.OnTransactionBlockStateChange(new TransactionBlock(queue), TBLOCK_STATE.TBLOCK_FINISHED);
                frame.Messages.ForEach(m => Seen.Add(m.StartsWith("verdict") ? m : "message " + m));
            }

            public override string DtmDataPath
            {
                // Points the data path at the ProtocolData folder next to the protocol assembly.
                get { return Path.Combine(Path.GetDirectoryName(typeof(UCProgIrConsts).Assembly.Location), "ProtocolData"); }
            }

            public void OnTransactionResponse(BaseTransactionInfo TInfo)
            {
                // Extra reads arrive here and are recorded as decimal index, then the data bytes
                // as a string.
                Callbacks.Add(((UCProgIrReadTransactionInfo)TInfo).Index + ": " + BaseFunctions.ConvertByteArrayToString(((UCProgIrReadTransactionInfo)TInfo).DataResponse));
            }

            class DeviceComm : CWBaseComm
            {
                private Validation m_Validation;
                private TestFrame m_Frame;

                public DeviceComm(Validation validation, TestFrame frame)
                {
                    m_Validation = validation;
                    m_Frame = frame;
                }

                public override bool DisconnectRequest()
                {
                    m_Validation.Disconnects++;
                    // Succeeds only if the response contains a DisconnectResponse element.
                    return m_Frame.Disconnect().Contains("<DisconnectResponse");
                }
            }
        }
    }
}

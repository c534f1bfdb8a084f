/*
 * Tests drive a channel through TestFrame, whose device is set up by text lines passed to its
 * constructor or to the static SetDevice, and check what the child sees: response XML, errors,
 * returned bytes, monitor log lines, scan results and the handling of the port controls. Most
 * tests must Connect before any Read, Write or scan, because the channel refuses transactions
 * until it is connected. SetDevice can be called on a running frame, and later connects, reads and
 * disconnects see the new device setup.
 */
using System.Linq;
using CWBaseDefinitions;
using Jigfdt.Fdt100;
using SELBERO.PF.UCProgIrUSB.UCProgIr;
using SELBERO.PROTOCOL.UCPROGIR.Communication;
using Xunit;

namespace UCProgIrUSB.Tests
{
    public class ChannelTests
    {
        [Fact]
        public void ConnectOpensTheAdapterAndLocksThePort()
        {
            using (TestFrame frame = new TestFrame())
            {
                string response = frame.Connect();
                Assert.Contains("<ConnectResponse communicationReference=\"" + frame.Dtm.CommModule.CommunicationReference + "\"/>", response);
                // While connected, both the port choice and the refresh button are set to ACCESS,
                // so the port cannot be changed under an open adapter.
                Assert.Equal(HANDLING.ACCESS, frame.Dtm.BOModule.GetObject("VarPort").Handling);
                Assert.Equal(HANDLING.ACCESS, frame.Dtm.BOModule.GetObject("ButtonRefreshUSBPorts").Handling);
            }
        }

        [Fact]
        public void ConnectWithoutAdapterOrPortIsRefusedWithAMessage()
        {
            using (TestFrame frame = new TestFrame("# no adapter\n"))
            {
                // With no adapter at all, the first connect is refused with noConnection.
                Assert.Contains("<fdt:CommunicationError communicationError=\"noConnection\"/>", frame.Connect());
                TestFrame.SetDevice("adapter A1\n");
                // One adapter is now present, but the chosen port names a second one, so this
                // connect is refused for a different reason.
                frame.Set("VarPort", "UC-PROG-IR-USB #2");
                Assert.Contains("communicationError=\"noConnection\"", frame.Connect());
                // Each refused connect adds exactly one message, in order, which tells the two
                // causes apart.
                Assert.Equal(new[] { "No communication device is available.", "The communication device UC-PROG-IR-USB #2 was not found." }, frame.Messages);
                // A failed connect leaves the port choice ONLINE, so the user can still pick
                // another port.
                Assert.Equal(HANDLING.ONLINE, frame.Dtm.BOModule.GetObject("VarPort").Handling);
            }
        }

        [Fact]
        public void ReadGivesTheDeviceBytes()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Connect();
                // Different addresses return data of different lengths, two bytes and three bytes,
                // so the reply length comes from the device and not from the request.
                Assert.Equal(new byte[] { 0x23, 0xA1 }, frame.Read(11).DataResponse);
                Assert.Equal(new byte[] { 0x00, 0x01, 0x02 }, frame.Read(12).DataResponse);
            }
        }

        [Fact]
        public void DeviceErrorsReachTheChildAsCommunicationErrors()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Connect();
                UCProgIrReadTransactionInfo missing = frame.Read(0x123);
                Assert.Equal(COMMUNICATION_ERROR.UNKNOWN_ERROR, missing.CommError);
                // A device error keeps its code in ErrorInfo and maps to UNKNOWN_ERROR for the
                // child.
                Assert.Equal("UC-Prog-Ir error: SSP error: 261", missing.ErrorInfo);
                UCProgIrReadTransactionInfo silent = frame.Read(0x1E);
                // A read that gets no answer still gives the child a response with an empty tag
                // and no data, and the timeout shows up in the log.
                Assert.Contains("communicationError=\"unknownError\" tag=\"\"", silent.FieldbusFrameResponse);
                Assert.Null(silent.DataResponse);
                Assert.Contains("Error: UC-Prog-Ir communication timeout", frame.LogLines.Select(l => l.Substring(1)));
            }
            using (TestFrame frame = new TestFrame("adapter A1\nsensor no\n"))
            {
                frame.Connect();
                // A failure while opening the adapter reaches the child as ErrorInfo of the read
                // that needed it.
                Assert.Equal("UC-Prog-Ir communication error: IrDAOpen: 36 - ERR_IRDA_SENSOR_ NOT_FOUND", frame.Read(11).ErrorInfo);
            }
        }

        [Fact]
        public void WriteStoresWhatTheNextReadGives()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Connect();
                UCProgIrWriteTransactionInfo write = frame.Transaction(UCProgIrWriteTransactionInfo.MakeWriteTransaction(frame.ChildComm.CommunicationReference, 20, new byte[] { 1, 2 }));
                Assert.Contains("<WriteResponse", write.FieldbusFrameResponse);
                Assert.Equal(COMMUNICATION_ERROR.NO_COMM_ERROR, write.CommError);
                // Reading the written address back gives the written bytes unchanged.
                Assert.Equal(new byte[] { 1, 2 }, frame.Read(20).DataResponse);
            }
        }

        [Fact]
        public void EachTransactionIsLoggedForTheMonitor()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Connect();
                frame.Read(11);
                frame.Read(0x123);
                // Log lines may arrive after Read returns, so the test waits until all five are
                // there before comparing.
                TestFrame.WaitFor(() => frame.LogLines.Count >= 5);
                // Every transaction logs one Write line and one Read line, and a failing one adds
                // an Error line after them.
                Assert.Equal(new[] { "Write: 44 0B 00 4F", "Read: 44 0B 02 23 A1 CF", "Write: 45 23 00 66", "Read: 4D 23 02 05 01 68", "Error: UC-Prog-Ir error: SSP error: 261" },
                             frame.LogLines.Select(l => l.Substring(1)));
                // The first character, which Substring(1) strips, differs between each pair of
                // neighbouring lines, so the lines alternate that marker.
                Assert.All(frame.LogLines.Zip(frame.LogLines.Skip(1), (a, b) => a[0] != b[0]), Assert.True);
            }
        }

        [Fact]
        public void ScansReportTheDeviceIds()
        {
            using (TestFrame frame = new TestFrame())
            {
                // A scan before Connect is refused at once.
                Assert.False(((IFdtChannelScan)frame.Channel).ScanRequest("s0", ""));
                frame.Connect();
                Assert.True(((IFdtChannelScan)frame.Channel).ScanRequest("s1", ""));
                TestFrame.WaitFor(() => frame.ScanResponses.Count == 1);
                Assert.Contains("<IdManufacturer fdt:manufacturerId=\"9121\"/>\n  <IdTypeID fdt:deviceTypeId=\"258\"/>", frame.ScanResponses[0]);
                // The single-argument ScanRequest also succeeds, and its response is prefixed with
                // the scan id and lists the device in another form.
                Assert.True(frame.Channel.ScanRequest("s2"));
                TestFrame.WaitFor(() => frame.ScanResponses.Count == 2);
                Assert.StartsWith("s2:", frame.ScanResponses[1]);
                Assert.Contains("<ucprogir:UCProgIrDevice fdt:deviceTypeId=\"258\"\n                           fdt:manufacturerId=\"9121\"/>", frame.ScanResponses[1]);
                Assert.True(((IFdtChannelScan)frame.Channel).ScanRequest("s3", ""));
                Assert.True(((IFdtChannelScan)frame.Channel).CancelAction("s3"));
                // A scan can be cancelled only once, and a second cancel of the same id returns
                // false.
                Assert.False(((IFdtChannelScan)frame.Channel).CancelAction("s3"));
                frame.Read(11);
                // The later read gives the channel time to act, and the count staying at 2 shows
                // the cancelled scan never replied.
                Assert.Equal(2, frame.ScanResponses.Count);
            }
        }

        [Fact]
        public void GatewayReadIdGivesTheRequestedIdentity()
        {
            TestFrame.SetDevice("adapter A1\nid 4 0042\nid 5 2.3\n");
            uint handle = 0;
            byte openMode = UCProgIrGatewayUSB.OPENMODE_IN_GET_FIRST;
            byte[] name = new byte[255];
            // GatewayOpen takes the buffer length as a byte, so 255 is the largest buffer that
            // fits.
            Assert.Equal(UCProgIrGatewayUSB.ERR_NONE, UCProgIrGatewayUSB.GatewayOpen(ref handle, (byte)name.Length, name, ref openMode));
            try
            {
                Assert.Equal("0042", UCProgIrGatewayUSB.GatewayReadID(handle, UCProgIrGatewayUSB.GATEWAY_ID_DEVICE_SERIAL));
                Assert.Equal("2.3", UCProgIrGatewayUSB.GatewayReadID(handle, UCProgIrGatewayUSB.GATEWAY_ID_DEVICE_VERSION));
            }
            finally
            {
                // Closing in finally frees the handle even when an assertion fails.
                UCProgIrGatewayUSB.GatewayClose(handle);
            }
        }

        [Fact]
        public void OnlyOneChildFitsUnderTheChannel()
        {
            using (TestFrame frame = new TestFrame())
            {
                Assert.True(frame.Channel.ValidateAddChild("DEV1"));
                frame.Children.Add("DEV1");
                // The check depends only on the child list, so one existing child is enough to
                // refuse any other.
                Assert.False(frame.Channel.ValidateAddChild("DEV2"));
            }
        }

        [Fact]
        public void UnknownCommunicationReferenceIsRefused()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Connect();
                // Any reference other than the one Connect handed out makes the channel refuse the
                // read.
                frame.ChildComm.CommunicationReference = "00000000-0000-0000-0000-000000000000";
                Assert.Contains("communicationError=\"invalidCommunicationReference\"", frame.Read(11).FieldbusFrameResponse);
            }
        }

        [Fact]
        public void DisconnectUnlocksThePortAndReadsThePortsAnew()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Connect();
                TestFrame.SetDevice("adapter A1\nadapter A2\n");
                Assert.Contains("<DisconnectResponse communicationReference=", frame.Disconnect());
                Assert.Equal(HANDLING.ONLINE, frame.Dtm.BOModule.GetObject("VarPort").Handling);
                Assert.Equal(HANDLING.ONLINE, frame.Dtm.BOModule.GetObject("ButtonRefreshUSBPorts").Handling);
                // Disconnect lists the ports again, so the second adapter added after Connect now
                // appears as the last item.
                Assert.EndsWith("|UC-PROG-IR-USB #2=UC-PROG-IR-USB #2|", frame.Get("VarPortItems"));
                // A second disconnect finds nothing open and reports noConnection.
                Assert.Contains("communicationError=\"noConnection\"", frame.Disconnect());
            }
        }
    }
}

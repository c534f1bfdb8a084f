/*
 * Acts as both the frame and a child DTM around a DtmMain. Each request goes out through the DTM's
 * first channel under a fresh invoke ID from NextId. The channel answers through the
 * IFdtCommunicationEvents callbacks, which Put stores under that ID, waking waiters. Wait holds
 * the same lock until the ID appears or five seconds pass. SetDevice sets the device's behaviour
 * by writing a text file and pointing an environment variable at it, which is process-wide state,
 * and the assembly attribute runs the tests one at a time. DtmWithData gives a DtmMain its own
 * editable copy of the Data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CWGenericBase;
using Jigfdt.Fdt100;
using SELBERO.DTM.DataItems;
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.PROTOCOL.UCPROGIR.Communication;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UCProgIrUSB.Tests
{
    /// <summary>
    /// Plays the frame and the child DTM for a DtmMain, as the frame stand-in does.
    /// </summary>
    class TestFrame : IFdtContainer, IFdtCommunicationEvents, IDisposable
    {
        /// <summary>
        /// Tests pass their own text or append lines to this one, as ProtocolTests does.
        /// </summary>
        public const string DefaultDevice = "adapter A1\nparam 0B 23 A1\nparam 0C 00 01 02\nparam 14 00 00 rw\nsilent 1E\n";

        public readonly List<string> Messages = new List<string>();
        public readonly List<string> ScanResponses = new List<string>();
        public readonly List<string> LogLines = new List<string>();
        public readonly List<string> Children = new List<string>();
        /// <summary>
        /// UserDialog takes one answer per question; Dequeue throws InvalidOperationException if no
        /// answer is queued.
        /// </summary>
        public readonly Queue<bool> Answers = new Queue<bool>();
        public readonly UCProgIrXMLConverter Converter = new UCProgIrXMLConverter("T1");
        /// <summary>
        /// Holds only the communication reference taken from the connect response, for the
        /// converter and for child transactions.
        /// </summary>
        public readonly CWBaseComm ChildComm = new CWBaseComm();
        public DtmMain Dtm;
        private Dictionary<string, string> m_Responses = new Dictionary<string, string>();
        private int m_InvokeId;

        /// <summary>
        /// The device file is written before the DTM is created, so it is in place from the start.
        /// </summary>
        public TestFrame(string device = DefaultDevice, DtmMain dtm = null)
        {
            SetDevice(device);
            Dtm = dtm ?? new DtmMain();
            Assert.True(Dtm.Environment2("T1", this, "test"));
            Converter.CommModule = ChildComm;
            // Each change of VarLogLine appends its new string; the list is locked, as the other
            // callback lists are.
            Dtm.BOModule.GetObject("VarLogLine").Changed += (s, e) => { lock (LogLines) { LogLines.Add(((DataItemBase)s).String); } };
        }

        public CWChannel Channel { get { return Dtm.Channels[0]; } }

        public static void SetDevice(string content)
        {
            string file = Path.Combine(Path.GetTempPath(), "ucprogir-test-device.txt");
            File.WriteAllText(file, content);
            Environment.SetEnvironmentVariable("UCPROGIR_DEVICE_FILE", file);
        }

        public string Get(string name)
        {
            return Dtm.BOModule.GetObject(name).String;
        }

        public void Set(string name, object value)
        {
            Dtm.BOModule.WriteGUIValue(CWBaseDefinitions.DATASET.DEVICE, Dtm.BOModule.GetObject(name).Id, value);
        }

        public string Connect()
        {
            string id = NextId();
            Channel.ConnectRequest(this, id, UCProgIrConsts.CPROTID_UCPROGIR, Converter.ConnectRequest());
            string response = Wait(id);
            int pos = response.IndexOf("communicationReference=\"");
            // 24 is the length of the text `communicationReference="` and 36 that of a hyphenated
            // GUID; with no such attribute the reference is empty.
            ChildComm.CommunicationReference = (pos < 0) ? "" : response.Substring(pos + 24, 36);
            return response;
        }

        public string Disconnect()
        {
            string id = NextId();
            Channel.DisconnectRequest(id, ChildComm.CommunicationReference);
            return Wait(id);
        }

        /// <summary>
        /// Sends a read or write as the child DTM and reads the response into it.
        /// </summary>
        public T Transaction<T>(T tinfo) where T : UCProgIrBaseTransactionInfo
        {
            string id = NextId();
            // Fills FieldbusFrameRequest, which is what the channel receives.
            Converter.ConvertTransactionRequest(tinfo);
            Channel.TransactionRequest(id, tinfo.FieldbusFrameRequest);
            Converter.ConvertDeviceTransactionResponse(tinfo, Wait(id));
            return tinfo;
        }

        public UCProgIrReadTransactionInfo Read(ushort index)
        {
            return Transaction(UCProgIrReadTransactionInfo.MakeReadTransaction(ChildComm.CommunicationReference, index));
        }

        public string NextId()
        {
            return Interlocked.Increment(ref m_InvokeId).ToString();
        }

        /// <summary>
        /// Monitor.Wait releases the lock, so Put can add a response, and wakes on PulseAll or
        /// every 50 ms. A timeout returns null. Responses are never removed, so waiting on the same
        /// ID again returns the same response.
        /// </summary>
        public string Wait(string id)
        {
            lock (m_Responses)
            {
                DateTime end = DateTime.Now.AddSeconds(5);
                while (!m_Responses.ContainsKey(id) && DateTime.Now < end)
                {
                    Monitor.Wait(m_Responses, 50);
                }
                string response;
                return m_Responses.TryGetValue(id, out response) ? response : null;
            }
        }

        /// <summary>
        /// Polls every 20 ms for up to five seconds and returns silently on timeout, so callers
        /// must assert the condition themselves.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            Dtm.ReleaseDtm();
        }

        #region Frame and child callbacks

        public string[] GetChildNodes(string systemTag, string channelPath) { return Children.ToArray(); }
        public void OnErrorMessage(string systemTag, string message) { lock (Messages) { Messages.Add(message); } }
        public void OnScanResponse(string systemTag, string invokeId, string response) { lock (ScanResponses) { ScanResponses.Add(invokeId + ":" + response); } }
        public bool UserDialog(string systemTag, string question) { Messages.Add(question); return Answers.Dequeue(); }
        public void OnConnectResponse(string invokeId, string response) { Put(invokeId, response); }
        public void OnDisconnectResponse(string invokeId, string response) { Put(invokeId, response); }
        public void OnTransactionResponse(string invokeId, string response) { Put(invokeId, response); }

        /// <summary>
        /// A repeated ID overwrites the earlier response. PulseAll wakes every waiter, and each one
        /// rechecks for its own ID.
        /// </summary>
        private void Put(string id, string response)
        {
            lock (m_Responses)
            {
                m_Responses[id] = response;
                Monitor.PulseAll(m_Responses);
            }
        }
        #endregion
    }

    /// <summary>
    /// A DtmMain whose Data folder is a copy the test may change.
    /// </summary>
    class DtmWithData : DtmMain
    {
        /// <summary>
        /// Static and shared: every instance returns the folder from the most recent Create.
        /// </summary>
        public static string Folder;

        /// <summary>
        /// Copies the whole Data tree into a new temp folder with a GUID name, applies the change,
        /// then creates the DTM.
        /// </summary>
        public static DtmWithData Create(Action<string> change)
        {
            Folder = Path.Combine(Path.GetTempPath(), "ucprogir-data-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(Path.GetDirectoryName(typeof(DtmMain).Assembly.Location), "Data");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Strips the source path and its separator to keep the relative path, so
                // subfolders are rebuilt under Folder.
                string target = Path.Combine(Folder, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The change runs before the DTM is created.
            change(Folder);
            return new DtmWithData();
        }

        public override string DtmDataPath { get { return Folder; } }
    }
}

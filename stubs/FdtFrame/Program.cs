// The FDT frame stand-in, the project's start: the frame application that loads the
// UC-PROG-IR-USB communication DTM is missing, so this console program does the frame's part and
// no more. It reads one command a line from standard input and prints what the DTM answers; for
// the channel it plays the child DTM, requests built and responses read with UCProgIrXMLConverter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using CWBaseDefinitions;
using CWGenericBase;
using Jigfdt.Fdt100;
using SELBERO.BaseUI.Container;
using SELBERO.DTM.Communication;
using SELBERO.DTM.DataItems;
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.PROTOCOL.UCPROGIR.Communication;

namespace FdtFrame
{
    public class Frame : IFdtContainer, IFdtCommunicationEvents, ITransactionCallback
    {
        #region Fields

        private const string CSYSTEMTAG = "UCPROGIRUSB1";
        private const int CRESPONSE_TIMEOUT_MS = 5000;

        private DtmMain m_Dtm;
        private CWChannel m_Channel;
        private UCProgIrXMLConverter m_Converter;
        private CWBaseComm m_ChildComm = new CWBaseComm();
        private List<string> m_Children = new List<string>();
        private List<Form> m_Windows = new List<Form>();
        private Control m_GuiHost;
        private Dictionary<string, string> m_Responses = new Dictionary<string, string>();
        private int m_InvokeId;
        private string m_LastScan = "";
        private bool m_Released;
        private object m_OutLock = new object();
        private Thread m_CommandThread;
        private object m_QuestionLock = new object();
        private bool m_QuestionOpen;
        private string m_Answer;
        #endregion

        #region Start

        [STAThread]
        public static int Main(string[] args)
        {
            return new Frame().Run();
        }

        public int Run()
        {
            string line;
            m_CommandThread = Thread.CurrentThread;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (AnswerQuestion(line))
                {
                    continue;
                }
                string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if ((words.Length == 0) || words[0].StartsWith("#"))
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                try
                {
                    Execute(words, line.Trim());
                }
                catch (Exception ex)
                {
                    Print("error: " + ex.Message);
                }
            }
            AnswerQuestion(null);
            if ((m_Dtm != null) && !m_Released)
            {
                Release();
            }
            if (m_GuiHost != null)
            {
                m_GuiHost.Invoke(new MethodInvoker(() =>
                {
                    foreach (Form form in m_Windows.ToArray())
                    {
                        form.Close();
                    }
                    Application.ExitThread();
                }));
            }
            Print("quit");
            return 0;
        }

        private void Execute(string[] words, string line)
        {
            if ((words[0] != "start") && (words[0] != "register") && (words[0] != "unregister") && (m_Dtm == null))
            {
                Print("error: no DTM, say start first");
                return;
            }
            switch (words[0])
            {
                case "start": Start(); break;
                case "info": Print(m_Dtm.GetInformation().TrimEnd()); break;
                case "ident": Print(m_Dtm.GetDeviceIdentificationInformation("", (words.Length > 1) ? words[1] : UCProgIrConsts.CPROTID_UCPROGIR)); break;
                case "functions": PrintFunctions(); break;
                case "language": Print("language " + m_Dtm.SetLanguage(int.Parse(words[1], CultureInfo.InvariantCulture))); break;
                case "print": Print(m_Dtm.GetDocumentation().TrimEnd()); break;
                case "get": PrintItem(m_Dtm.BOModule.GetObject(words[1]), words[1]); break;
                case "set": SetItem(words[1], (words.Length > 2) ? line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim() : ""); break;
                case "gui": ShowGui(int.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "addchild": AddChild(words[1]); break;
                case "connect": Connect(); break;
                case "read": Transaction(UCProgIrReadTransactionInfo.MakeReadTransaction(m_ChildComm.CommunicationReference, ushort.Parse(words[1], CultureInfo.InvariantCulture))); break;
                case "write": Transaction(UCProgIrWriteTransactionInfo.MakeWriteTransaction(m_ChildComm.CommunicationReference, ushort.Parse(words[1], CultureInfo.InvariantCulture), ParseBytes(words, 2))); break;
                case "scan": Scan(false); break;
                case "topologyscan": Scan(true); break;
                case "cancel": Print("cancel " + m_LastScan + ": " + m_Channel.CancelAction(m_LastScan)); break;
                case "disconnect": Disconnect(); break;
                case "validate": Validate(words); break;
                case "register": Register(true); break;
                case "unregister": Register(false); break;
                case "release": Release(); break;
                default: Print("error: unknown command " + words[0]); break;
            }
        }

        private void Start()
        {
            m_Dtm = new DtmMain();
            bool environment = ((IDtm2)m_Dtm).Environment2(CSYSTEMTAG, this, "FdtFrame stand-in");
            bool label = ((IDtm2)m_Dtm).SetSystemGuiLabel("Project/" + CSYSTEMTAG);
            m_Channel = (m_Dtm.Channels.Count > 0) ? m_Dtm.Channels[0] : null;
            m_Converter = new UCProgIrXMLConverter(CSYSTEMTAG);
            m_Converter.CommModule = m_ChildComm;
            DataItemBase log = m_Dtm.BOModule.GetObject("VarLogLine");
            if (log != null)
            {
                log.Changed += (sender, e) => Print("log: " + ((DataItemBase)sender).String);
            }
            Print("started: " + m_Dtm.DtmDeviceName + ", Environment2 " + environment + ", SetSystemGuiLabel " + label
                  + ", channel " + ((m_Channel != null) ? m_Channel.Name : "none"));
        }

        private void Release()
        {
            m_Released = true;
            Print("release " + m_Dtm.ReleaseDtm());
        }
        #endregion

        #region Data set and functions

        private void PrintFunctions()
        {
            foreach (string[] row in m_Dtm.GetFunctions())
            {
                Print(string.Join(" | ", row));
            }
        }

        private void PrintItem(DataItemBase item, string name)
        {
            Print((item == null) ? "error: no item " + name : name + " = " + item.String + " (" + item.Handling + ")");
        }

        private void SetItem(string name, string value)
        {
            DataItemBase item = m_Dtm.BOModule.GetObject(name);
            if (item == null)
            {
                Print("error: no item " + name);
                return;
            }
            Print("set " + name + ": " + m_Dtm.BOModule.WriteGUIValue(DATASET.DEVICE, item.Id, value));
        }

        /// <summary>
        /// Creates the control whose ProgId the function names, attaches it to the DTM and shows it
        /// in a window of its own until that is closed.
        /// </summary>
        private void ShowGui(int functionId)
        {
            string progid = null;
            foreach (string[] row in m_Dtm.GetFunctions())
            {
                progid = (row[0] == functionId.ToString()) ? row[2] : progid;
            }
            Type type = FindProgId(progid);
            if (type == null)
            {
                Print("error: no GUI for function " + functionId);
                return;
            }
            ManualResetEvent shown = new ManualResetEvent(false);
            GuiHost().BeginInvoke(new MethodInvoker(() =>
            {
                try
                {
                    FDTBaseContainerControl control = (FDTBaseContainerControl)Activator.CreateInstance(type);
                    control.AttachDtm(m_Dtm);
                    control.Dock = DockStyle.Fill;
                    Form form = new Form();
                    form.Text = progid;
                    form.ClientSize = new System.Drawing.Size(Math.Max(control.Width, 640), Math.Max(control.Height, 400));
                    form.Controls.Add(control);
                    form.Shown += (sender, e) => shown.Set();
                    form.FormClosed += (sender, e) => m_Windows.Remove(form);
                    m_Windows.Add(form);
                    form.Show();
                }
                catch (Exception ex)
                {
                    Print("error: " + ex.Message);
                    shown.Set();
                }
            }));
            shown.WaitOne(CRESPONSE_TIMEOUT_MS);
            Print("gui " + functionId + ": " + type.Name);
        }

        /// <summary>
        /// The one GUI thread all windows share (Mono's Windows Forms wants a single one), started
        /// with the first window.
        /// </summary>
        private Control GuiHost()
        {
            if (m_GuiHost == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread gui = new Thread(() =>
                {
                    m_GuiHost = new Control();
                    m_GuiHost.CreateControl();
                    ready.Set();
                    Application.Run();
                });
                gui.SetApartmentState(ApartmentState.STA);
                gui.IsBackground = true;
                gui.Start();
                ready.WaitOne();
            }
            return m_GuiHost;
        }

        private Type FindProgId(string progid)
        {
            foreach (Type type in typeof(DtmMain).Assembly.GetTypes())
            {
                ProgIdAttribute attr = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                if ((attr != null) && (attr.Value == progid))
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the COM (un)registration functions of every class of the DTM's assembly, as a
        /// registration tool does, and shows the registry marks afterwards.
        /// </summary>
        private void Register(bool register)
        {
            Type attrType = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (Type type in typeof(DtmMain).Assembly.GetTypes())
            {
                GuidAttribute guid = (GuidAttribute)Attribute.GetCustomAttribute(type, typeof(GuidAttribute));
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if ((guid != null) && method.IsDefined(attrType, false))
                    {
                        string key = "HKEY_CLASSES_ROOT\\CLSID\\{" + guid.Value + "}";
                        // Unlike regasm, which writes the class's CLSID keys itself and then calls
                        // these functions with that same HKEY_CLASSES_ROOT key text, this only
                        // calls the functions. The key checked below therefore exists only if
                        // these functions or an earlier registration created it under the current
                        // user's classes.
                        method.Invoke(null, new object[] { (method.GetParameters()[0].ParameterType == typeof(Type)) ? (object)type : key });
                        using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey("Software\\Classes\\CLSID\\{" + guid.Value + "}"))
                        {
                            Print(type.Name + " {" + guid.Value + "}: " + ((regkey != null) ? "registered" : "not registered"));
                        }
                    }
                }
            }
        }
        #endregion

        #region Channel, as the child DTM

        private void AddChild(string tag)
        {
            bool accepted = m_Channel.ValidateAddChild(tag);
            if (accepted)
            {
                lock (m_Children)
                {
                    m_Children.Add(tag);
                }
            }
            Print("addchild " + tag + ": " + (accepted ? "accepted" : "refused"));
        }

        private void Connect()
        {
            string invokeId = NextInvokeId();
            m_Channel.ConnectRequest(this, invokeId, UCProgIrConsts.CPROTID_UCPROGIR, m_Converter.ConnectRequest());
            string response = WaitResponse(invokeId);
            string commref = AttributeValue(response, "communicationReference");
            if (commref != null)
            {
                m_ChildComm.CommunicationReference = commref;
            }
            Print("connect: " + OneLine(response));
        }

        internal bool Disconnect()
        {
            string invokeId = NextInvokeId();
            bool result = m_Channel.DisconnectRequest(invokeId, m_ChildComm.CommunicationReference);
            Print("disconnect: " + OneLine(WaitResponse(invokeId)));
            m_ChildComm.CommunicationReference = "";
            return result;
        }

        /// <summary>
        /// Sends one read or write through the channel and reads its response into the
        /// transaction.
        /// </summary>
        private UCProgIrBaseTransactionInfo Transaction(UCProgIrBaseTransactionInfo tinfo)
        {
            string invokeId = NextInvokeId();
            m_Converter.ConvertTransactionRequest(tinfo);
            UCProgIrReadTransactionInfo readinfo = tinfo as UCProgIrReadTransactionInfo;
            string title = ((readinfo != null) ? "read " : "write ") + tinfo.Index;
            // A refused request gets no response, unless the channel gave one before refusing.
            if (!m_Channel.TransactionRequest(invokeId, tinfo.FieldbusFrameRequest) && !HasResponse(invokeId))
            {
                Print(title + ": refused");
                return tinfo;
            }
            string response = WaitResponse(invokeId);
            m_Converter.ConvertDeviceTransactionResponse(tinfo, response);
            Print("response: " + OneLine(response));
            string result = (tinfo.CommError != COMMUNICATION_ERROR.NO_COMM_ERROR) ? "error " + tinfo.CommError + " " + tinfo.ErrorInfo
                          : (readinfo != null) ? BaseFunctions.ConvertByteArrayToString(readinfo.DataResponse) : "ok";
            Print(title + ": " + result);
            return tinfo;
        }

        private void Scan(bool topology)
        {
            m_LastScan = NextInvokeId();
            bool result = topology ? m_Channel.ScanRequest(m_LastScan) : ((IFdtChannelScan)m_Channel).ScanRequest(m_LastScan, "");
            Print((topology ? "topologyscan " : "scan ") + m_LastScan + ": " + (result ? "requested" : "refused"));
        }

        /// <summary>
        /// As a device DTM that runs UCProgIrConnectValidator after connecting: sends its
        /// transactions, hands it each response and finishes the block.
        /// </summary>
        private void Validate(string[] words)
        {
            byte[] ids = new byte[5];
            for (int i = 0; i < 5; i++)
            {
                ids[i] = SELBERO.DTM.General.ToolFunctions.ToByte(words[1 + i]);
            }
            List<ushort> reads = new List<ushort>();
            for (int i = 6; i < words.Length; i++)
            {
                reads.Add(ushort.Parse(words[i], CultureInfo.InvariantCulture));
            }
            FrameDeviceDtm device = new FrameDeviceDtm(this, m_ChildComm.CommunicationReference);
            device.Environment2("UCPROGIR1", this, "FdtFrame stand-in");
            UCProgIrConnectValidator validator = new UCProgIrConnectValidator(device, ids[0], ids[1], ids[2], ids[3], ids[4], reads.ToArray(), this);
            validator.ValidateFinished += valid => Print("verdict: " + valid);
            TransactionQueue queue = validator.GetValidationTransactions();
            foreach (BaseTransactionInfo tinfo in queue)
            {
                validator.OnTransactionResponse(Transaction((UCProgIrBaseTransactionInfo)tinfo));
            }
            validator.OnTransactionBlockStateChange(new TransactionBlock(queue), TBLOCK_STATE.TBLOCK_FINISHED);
            validator.Dispose();
        }

        public void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            UCProgIrReadTransactionInfo readinfo = TInfo as UCProgIrReadTransactionInfo;
            Print("callback: index " + readinfo.Index + ": " + BaseFunctions.ConvertByteArrayToString(readinfo.DataResponse));
        }
        #endregion

        #region IFdtCommunicationEvents

        public void OnConnectResponse(string invokeId, string response)
        {
            PutResponse(invokeId, response);
        }

        public void OnDisconnectResponse(string invokeId, string response)
        {
            PutResponse(invokeId, response);
        }

        public void OnTransactionResponse(string invokeId, string response)
        {
            PutResponse(invokeId, response);
        }

        private void PutResponse(string invokeId, string response)
        {
            lock (m_Responses)
            {
                m_Responses[invokeId] = response;
                Monitor.PulseAll(m_Responses);
            }
        }

        private bool HasResponse(string invokeId)
        {
            lock (m_Responses)
            {
                return m_Responses.ContainsKey(invokeId);
            }
        }

        private string WaitResponse(string invokeId)
        {
            DateTime end = DateTime.Now.AddMilliseconds(CRESPONSE_TIMEOUT_MS);
            lock (m_Responses)
            {
                while (!m_Responses.ContainsKey(invokeId) && (DateTime.Now < end))
                {
                    Monitor.Wait(m_Responses, 100);
                }
                string response;
                if (m_Responses.TryGetValue(invokeId, out response))
                {
                    m_Responses.Remove(invokeId);
                    return response;
                }
            }
            return "(no response)";
        }
        #endregion

        #region IFdtContainer

        public string[] GetChildNodes(string systemTag, string channelPath)
        {
            lock (m_Children)
            {
                return m_Children.ToArray();
            }
        }

        public void OnErrorMessage(string systemTag, string message)
        {
            Print("message: " + message);
        }

        public void OnScanResponse(string systemTag, string invokeId, string response)
        {
            Print("scan response " + invokeId + ": " + OneLine(response));
        }

        /// <summary>
        /// Prints the question and takes the next input line as the answer: the command thread
        /// reads it itself; another thread (a GUI button) gets it from the command loop.
        /// </summary>
        public bool UserDialog(string systemTag, string question)
        {
            string answer;
            if (Thread.CurrentThread == m_CommandThread)
            {
                Print("question: " + question + " (yes/no)");
                answer = Console.In.ReadLine();
            }
            else
            {
                lock (m_QuestionLock)
                {
                    m_QuestionOpen = true;
                    Print("question: " + question + " (yes/no)");
                    while (m_QuestionOpen)
                    {
                        Monitor.Wait(m_QuestionLock);
                    }
                    answer = m_Answer;
                }
            }
            bool yes = (answer != null) && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
            Print("answer: " + (yes ? "yes" : "no"));
            return yes;
        }

        /// <summary>
        /// Hands the input line to a question that another thread has open and waits until the
        /// GUI action that asked has ended; false when no question is open.
        /// </summary>
        private bool AnswerQuestion(string line)
        {
            lock (m_QuestionLock)
            {
                if (!m_QuestionOpen)
                {
                    return false;
                }
                m_Answer = line;
                m_QuestionOpen = false;
                Monitor.PulseAll(m_QuestionLock);
            }
            if (m_GuiHost != null)
            {
                m_GuiHost.Invoke(new MethodInvoker(() => { }));
            }
            return true;
        }
        #endregion

        #region Helpers

        private string NextInvokeId()
        {
            return Interlocked.Increment(ref m_InvokeId).ToString(CultureInfo.InvariantCulture);
        }

        private static byte[] ParseBytes(string[] words, int start)
        {
            return BaseFunctions.ConvertStringToByteArray(string.Join(" ", words, start, words.Length - start));
        }

        /// <summary>
        /// The value of the first attribute of that name in the XML text, null when there is none.
        /// </summary>
        private static string AttributeValue(string xml, string name)
        {
            int pos = xml.IndexOf(name + "=\"");
            if (pos < 0)
            {
                return null;
            }
            pos += name.Length + 2;
            return xml.Substring(pos, xml.IndexOf('"', pos) - pos);
        }

        private static string OneLine(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, "\\s*\\n\\s*", " ").Trim();
        }

        private void Print(string text)
        {
            lock (m_OutLock)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }
        #endregion
    }
}

// Stand-in for the CodeWrights DTM base class (missing framework): joins a DTM with its comm
// module, business object, channels and device catalogue, and answers the frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Win32;
using CodeWrights.JobManager;
using CWBaseDefinitions;
using Jigfdt.Fdt100;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Functions;

namespace CWGenericBase
{
    #region Helper objects

    /// <summary>
    /// Messages from the DTM to the frame.
    /// </summary>
    public class DtmEvents
    {
        private CWBaseDTM m_Dtm;

        internal DtmEvents(CWBaseDTM dtm)
        {
            m_Dtm = dtm;
        }

        public void OnErrorMessage(string message)
        {
            if (m_Dtm.Container != null)
            {
                m_Dtm.Container.OnErrorMessage(m_Dtm.SystemTag, message);
            }
        }

        /// <summary>
        /// A yes/no question to the user through the frame; no frame means no.
        /// </summary>
        public bool OnUserDialog(string question)
        {
            return (m_Dtm.Container != null) && m_Dtm.Container.UserDialog(m_Dtm.SystemTag, question);
        }
    }

    public class DtmDelegates
    {
        public event DelegateLanguageChanged DelegateLanguageChanged;

        internal void RaiseLanguageChanged(int langid)
        {
            DelegateLanguageChanged handler = DelegateLanguageChanged;
            if (handler != null)
            {
                handler(langid);
            }
        }
    }

    public class DtmTopology
    {
        private CWBaseDTM m_Dtm;

        internal DtmTopology(CWBaseDTM dtm)
        {
            m_Dtm = dtm;
        }

        /// <summary>
        /// Asks the frame for the child nodes of a channel; false without a frame.
        /// </summary>
        public bool GetChildNodes(string systemTag, string channelPath, ref string[] childNodes)
        {
            if (m_Dtm.Container == null)
            {
                return false;
            }
            childNodes = m_Dtm.Container.GetChildNodes(systemTag, channelPath);
            return true;
        }
    }

    public class DtmConfiguration
    {
        public EXPORT ExportMode { get; set; }
    }

    public class DtmComponents
    {
        private Dictionary<string, object> m_Components = new Dictionary<string, object>();

        public void AddComponent(string name, object component)
        {
            m_Components[name] = component;
        }
    }
    #endregion

    public abstract class CWBaseDTM
    {
        #region Fields

        private const string CREG_CLASSES = "Software\\Classes\\CLSID\\{";
        private const string CREG_DTMCATEGORY = "}\\Implemented Categories\\FDT DTM";

        private CWTracer m_Tracer = new CWTracer();
        private List<CWChannel> m_Channels = new List<CWChannel>();
        private DeviceDescriptorList m_DeviceList;
        #endregion

        #region Constructor

        protected CWBaseDTM()
        {
            Resource = new LabelResource();
            Events = new DtmEvents(this);
            Delegates = new DtmDelegates();
            Topology = new DtmTopology(this);
            JobManager = new clsJobManager();
            Configuration = new DtmConfiguration();
            Components = new DtmComponents();
            SystemTag = "";
            SystemGuiLabel = "";
            DtmDeviceName = "";
            LanguageId = 0x409;
            Resource.LanguageId = LanguageId;
            Resource.Load(DtmDataPath);
        }
        #endregion

        #region Registration

        /// <summary>
        /// Marks the class as a DTM in the registry (what a registration tool writes).
        /// </summary>
        public static void RegisterAll(string key, string classid)
        {
            using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(CREG_CLASSES + classid + CREG_DTMCATEGORY))
            {
                regkey.SetValue("RegistrationKey", key);
            }
        }

        public static void UnregisterAll(string key, string classid)
        {
            Registry.CurrentUser.DeleteSubKeyTree(CREG_CLASSES + classid + "}", false);
        }
        #endregion

        #region Properties

        public CWTracer Tracer { get { return m_Tracer; } }
        public CWBaseComm CommModule { get; protected set; }
        public CWBaseBusinessObject BOModule { get; private set; }
        public LabelResource Resource { get; private set; }
        public DtmEvents Events { get; private set; }
        public DtmDelegates Delegates { get; private set; }
        public DtmTopology Topology { get; private set; }
        public clsJobManager JobManager { get; private set; }
        public DtmConfiguration Configuration { get; private set; }
        public DtmComponents Components { get; private set; }
        public IFdtContainer Container { get; private set; }
        public int LanguageId { get; private set; }
        public string SystemTag { get; private set; }
        public string SystemGuiLabel { get; private set; }
        public string DtmDeviceName { get; protected set; }
        public IList<CWChannel> Channels { get { return m_Channels; } }

        /// <summary>
        /// The Data folder beside the DTM's assembly.
        /// </summary>
        public virtual string DtmDataPath
        {
            get { return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Data"); }
        }
        #endregion

        #region Initialisation

        protected virtual bool InitializeChannels(string deviceName)
        {
            return true;
        }

        protected virtual DeviceDescriptorList NewDeviceDescriptorList(string datapath)
        {
            return null;
        }

        protected virtual DeviceTypeInfo GetDTMInfo(string devname, DeviceDescriptor devdesc, string datapath)
        {
            return null;
        }

        internal void RegisterChannel(CWChannel channel)
        {
            m_Channels.Add(channel);
        }

        /// <summary>
        /// Joins DTM, comm module and BO, builds the data set from the first catalogue entry,
        /// initialises the comm module and the channels; false on failure.
        /// </summary>
        protected bool InitializeComponents(CWBaseComm comm, CWBaseBusinessObject bo)
        {
            bool result = false;
            try
            {
                Tracer.TraceIn();
                CommModule = comm;
                BOModule = bo;
                comm.DTMModule = this;
                comm.BOModule = bo;
                bo.DTMModule = this;

                DeviceDescriptor devdesc = null;
                m_DeviceList = NewDeviceDescriptorList(DtmDataPath);
                if ((m_DeviceList != null) && (m_DeviceList.Count > 0))
                {
                    devdesc = m_DeviceList[0];
                    DtmDeviceName = devdesc.DeviceName;
                    bo.InitializeDataset(devdesc);
                    comm.Initialize();
                    result = InitializeChannels(DtmDeviceName);
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.DTM, ex);
                result = false;
            }
            return result;
        }
        #endregion

        #region Frame side

        public bool Environment2(string systemTag, IFdtContainer container, string frameInfo)
        {
            SystemTag = (systemTag != null) ? systemTag : "";
            Container = container;
            return BOModule != null;
        }

        public bool SetSystemGuiLabel(string systemGuiLabel)
        {
            SystemGuiLabel = (systemGuiLabel != null) ? systemGuiLabel : "";
            return true;
        }

        public bool SetLanguage(int lcid)
        {
            LanguageId = lcid;
            Resource.LanguageId = lcid;
            Delegates.RaiseLanguageChanged(lcid);
            return true;
        }

        /// <summary>
        /// The manufacturer and device type ids of each catalogue entry for protocolId.
        /// </summary>
        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            StringBuilder xml = new StringBuilder("<DeviceIdentifications protocolId=\"" + protocolId + "\">\n");
            foreach (DeviceTypeInfo info in DeviceTypeInfos())
            {
                foreach (string[] category in info.BusCategories)
                {
                    if (string.Equals(category[0], protocolId, StringComparison.OrdinalIgnoreCase))
                    {
                        xml.Append("  <DeviceIdentification name=\"").Append(info.Name).Append("\" manufacturerId=\"").Append(info.ManufacturerId);
                        xml.Append("\" deviceTypeId=\"").Append(info.DeviceTypeId).Append("\"/>\n");
                    }
                }
            }
            return xml.Append("</DeviceIdentifications>").ToString();
        }

        /// <summary>
        /// The DTM's own information and one entry per device type of the catalogue.
        /// </summary>
        public string GetInformation()
        {
            StringBuilder text = new StringBuilder((BOModule != null) ? BOModule.GetDtmInformation() : "");
            foreach (DeviceTypeInfo info in DeviceTypeInfos())
            {
                text.Append("DeviceType: ").Append(info.Name).Append("; vendor ").Append(info.Vendor);
                text.Append("; manufacturerId ").Append(info.ManufacturerId).Append("; deviceTypeId ").Append(info.DeviceTypeId);
                text.Append("; version ").Append(info.Version).Append(' ').Append(info.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                text.Append("; access ").Append(info.Access);
                foreach (string[] category in info.BusCategories)
                {
                    text.Append("; busCategory ").Append(string.Join(" ", category));
                }
                text.Append("; languages ").Append(string.Join(" ", info.Languages));
                text.Append("; icon ").Append(Path.GetFileName(info.Icon)).Append('\n');
            }
            return text.ToString();
        }

        private List<DeviceTypeInfo> DeviceTypeInfos()
        {
            List<DeviceTypeInfo> infos = new List<DeviceTypeInfo>();
            if (m_DeviceList != null)
            {
                foreach (DeviceDescriptor devdesc in m_DeviceList)
                {
                    infos.Add(GetDTMInfo(devdesc.DeviceName, devdesc, DtmDataPath));
                }
            }
            return infos;
        }

        /// <summary>
        /// Rows of id, label and the GUI's ProgId (or the help document).
        /// </summary>
        public IList<string[]> GetFunctions()
        {
            List<string[]> rows = new List<string[]>();
            BaseBo bo = BOModule as BaseBo;
            if (bo != null)
            {
                foreach (UIFunction function in bo.Functions)
                {
                    rows.Add(new string[] { function.Id.ToString(), bo.GetLangString(function.LabelKey, function.LabelKey), function.ProgId });
                }
                if (bo.HelpFile != "")
                {
                    rows.Add(new string[] { ((int)FunctionTags.Help).ToString(), bo.GetLangString(FunctionTags.Help.ToString(), "Help"), bo.HelpFile });
                }
            }
            return rows;
        }

        /// <summary>
        /// The print menus of the business object as text.
        /// </summary>
        public string GetDocumentation()
        {
            return (BOModule != null) ? BOModule.GetDocumentation() : "";
        }

        public bool ReleaseDtm()
        {
            try
            {
                Tracer.TraceIn();
                if (CommModule != null)
                {
                    CommModule.Release();
                }
                foreach (CWChannel channel in m_Channels)
                {
                    channel.Dispose();
                }
                m_Channels.Clear();
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.DTM, ex);
                return false;
            }
            return true;
        }
        #endregion
    }
}

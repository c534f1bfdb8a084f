// Stand-in for the maker's DTM base library SELBERO.DTM.DeviceDescription (missing): the device
// catalogue read from DeviceList.xml, one descriptor per Device element.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SELBERO.DTM.General;

namespace SELBERO.DTM.DeviceDescription
{
    /// <summary>
    /// DeviceDescriptorList loads DeviceList.xml, or the file named, from one folder and makes one
    /// descriptor per Device element, in document order, through the overridable
    /// NewDeviceDescriptor. Each file attribute is joined to that folder, while an empty or missing
    /// attribute stays "".
    /// </summary>
    public class DeviceDescriptor : BaseClass
    {
        #region Constructor

        /// <summary>
        /// File names are joined to datapath; a missing attribute gives "".
        /// </summary>
        public DeviceDescriptor(XmlElement deviceelement, string datapath, string id)
            : base(null)
        {
            Id = id;
            DeviceName = deviceelement.GetAttribute("DeviceName");
            DevicePartnumber = deviceelement.GetAttribute("DevicePartnumber");
            DevicePicture = DataFile(deviceelement, datapath, "DevicePicture");
            DeviceIcon = DataFile(deviceelement, datapath, "DeviceIcon");
            HelpFilename = DataFile(deviceelement, datapath, "HelpFilename");
            DefHelpFilename = DataFile(deviceelement, datapath, "DefHelpFilename");
        }

        private static string DataFile(XmlElement element, string datapath, string attribute)
        {
            string name = element.GetAttribute(attribute);
            return (name == "") ? "" : Path.Combine(datapath, name);
        }
        #endregion

        #region Properties

        public string Id { get; private set; }
        public string DeviceName { get; private set; }
        public string DevicePicture { get; private set; }
        public string DevicePartnumber { get; private set; }
        public string DeviceIcon { get; private set; }
        public string HelpFilename { get; private set; }
        public string DefHelpFilename { get; private set; }
        #endregion
    }

    public class DeviceDescriptorList : BaseClass, IEnumerable<DeviceDescriptor>
    {
        #region Fields

        private List<DeviceDescriptor> m_Descriptors = new List<DeviceDescriptor>();
        #endregion

        #region Constructor

        /// <summary>
        /// Reads devicelistdir/DeviceList.xml (or the file named) in file order.
        /// </summary>
        public DeviceDescriptorList(string devicelistdir, string devicelistfile, bool reserved)
            : base(null)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(devicelistdir, devicelistfile != null ? devicelistfile : "DeviceList.xml"));
            foreach (XmlElement element in doc.GetElementsByTagName("Device"))
            {
                m_Descriptors.Add(NewDeviceDescriptor(element, devicelistdir, element.GetAttribute("Id")));
            }
        }
        #endregion

        #region Methods

        protected virtual DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir, string id)
        {
            return new DeviceDescriptor(element, devicelistdir, id);
        }

        public int Count { get { return m_Descriptors.Count; } }

        public DeviceDescriptor this[int index] { get { return m_Descriptors[index]; } }

        public IEnumerator<DeviceDescriptor> GetEnumerator()
        {
            return m_Descriptors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Descriptors.GetEnumerator();
        }
        #endregion
    }
}

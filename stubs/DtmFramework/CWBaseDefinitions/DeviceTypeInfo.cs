// Stand-in for CWBaseDefinitions.DeviceTypeInfo (missing framework): one device type entry of
// the DTM catalogue, holding what the DTM gives it.
using System;
using System.Collections.Generic;

namespace CWBaseDefinitions
{
    public class DeviceTypeInfo
    {
        #region Fields

        private List<string[]> m_BusCategories = new List<string[]>();
        private List<LANGUAGE_ID> m_Languages = new List<LANGUAGE_ID>();
        #endregion

        #region Constructor

        public DeviceTypeInfo(string name, string vendor, string manufacturerId, string deviceTypeId, string subDeviceTypeId, DTMACCESS access, string version, DateTime date)
        {
            Name = name;
            Vendor = vendor;
            ManufacturerId = manufacturerId;
            DeviceTypeId = deviceTypeId;
            SubDeviceTypeId = subDeviceTypeId;
            Access = access;
            Version = version;
            Date = date;
            Icon = "";
        }
        #endregion

        #region Properties

        public string Name { get; private set; }
        public string Vendor { get; private set; }
        public string ManufacturerId { get; private set; }
        public string DeviceTypeId { get; private set; }
        public string SubDeviceTypeId { get; private set; }
        public DTMACCESS Access { get; private set; }
        public string Version { get; private set; }
        public DateTime Date { get; private set; }
        public string Icon { get; private set; }

        /// <summary>
        /// Each entry: protocol id, name, communication type.
        /// </summary>
        public IList<string[]> BusCategories { get { return m_BusCategories; } }

        public IList<LANGUAGE_ID> Languages { get { return m_Languages; } }
        #endregion

        #region Methods

        public void AddBusCategory(string guid, string name, COMMTYPE type)
        {
            m_BusCategories.Add(new string[] { guid, name, type.ToString() });
        }

        public void AddLanguage(LANGUAGE_ID language)
        {
            m_Languages.Add(language);
        }

        public void SetIcon(string icon)
        {
            Icon = icon;
        }
        #endregion
    }
}

// Stand-in for the maker's DTM base library SELBERO.DTM.BusinessObject (missing): the business
// object base a DTM derives from: its data set, functions, print menus, labels and messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CWGenericBase;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Functions;
using SELBERO.DTM.General;
using SELBERO.DTM.Printing;

namespace SELBERO.DTM.BusinessObject
{
    /// <summary>
    /// BaseBo keeps the DTM's functions, where adding an Id again replaces the earlier function,
    /// and its print menus in the order they were added. GetDtmInformation writes one "Key: value"
    /// line per property and per bus category, with the date as yyyy-MM-dd, and GetDocumentation
    /// joins what each print menu renders. GetLangString gives defaultText when there is no module
    /// or no text. ResetAllValuesToDefault resets only items marked IsParameter, looping over a
    /// copy of Items.
    /// </summary>
    public enum enumCommunicationType { Serial }

    public class DeviceBusCategory
    {
        public DeviceBusCategory(string guid, string name, enumCommunicationType type)
        {
            Guid = guid;
            Name = name;
            Type = type;
        }

        public string Guid { get; private set; }
        public string Name { get; private set; }
        public enumCommunicationType Type { get; private set; }
    }

    public abstract class BaseBo : CWBaseBusinessObject
    {
        #region Fields

        private List<UIFunction> m_Functions = new List<UIFunction>();
        private List<PrintRootMenu> m_PrintMenus = new List<PrintRootMenu>();
        #endregion

        #region Constructor

        protected BaseBo(string datapath, bool reserved1, bool reserved2)
        {
            DataPath = datapath;
            HelpFile = "";
        }
        #endregion

        #region Abstract members

        protected abstract string DtmDescription { get; }
        protected abstract string DtmName { get; }
        protected abstract string DtmVendorName { get; }
        protected abstract string DtmMainVersion { get; }
        protected abstract string DtmVersion { get; }
        protected abstract DateTime DtmVersionDate { get; }
        protected abstract IList<DeviceBusCategory> DtmBusCategoryList { get; }

        protected abstract void OnInitializeDataset(DeviceDescriptor devdesc);
        #endregion

        #region Properties

        public string DataPath { get; private set; }

        public CWTracer Tracer { get { return DTMModule.Tracer; } }

        public DeviceDescriptor DeviceDescriptor { get; private set; }

        /// <summary>
        /// The help document the Help function opens.
        /// </summary>
        public string HelpFile { get; set; }

        internal IList<UIFunction> Functions { get { return m_Functions; } }
        #endregion

        #region Methods

        /// <summary>
        /// The label text in the current language, else in English, else defaultText.
        /// </summary>
        public string GetLangString(string key, string defaultText)
        {
            string text = (DTMModule != null) ? DTMModule.Resource.GetText(key) : null;
            return (text != null) ? text : defaultText;
        }

        protected void AddFunction(UIFunction function)
        {
            m_Functions.RemoveAll(f => f.Id == function.Id);
            m_Functions.Add(function);
        }

        protected void AddDataItem(DataItemBase item)
        {
            AddItem(item);
        }

        protected void AddPrintMenu(PrintRootMenu menu)
        {
            m_PrintMenus.Add(menu);
        }

        /// <summary>
        /// Sends the label text of key, with param for %1, to the frame.
        /// </summary>
        public void ErrorMessage(string key, string param)
        {
            DTMModule.Events.OnErrorMessage(ToolFunctions.GetLabel(DTMModule.Resource, "GLOBAL", key, key, param, false));
        }

        /// <summary>
        /// Asks the frame the msgkey question; on yes every user setting gets its default back.
        /// </summary>
        protected void ResetAllValuesToDefault(string msgkey)
        {
            if (DTMModule.Events.OnUserDialog(GetLangString(msgkey, msgkey)))
            {
                foreach (DataItemBase item in new List<DataItemBase>(Items))
                {
                    if (item.IsParameter)
                    {
                        item.ResetToDefault();
                    }
                }
            }
        }
        #endregion

        #region Framework side

        internal override void InitializeDataset(DeviceDescriptor devdesc)
        {
            DeviceDescriptor = devdesc;
            OnInitializeDataset(devdesc);
        }

        internal override string GetDtmInformation()
        {
            StringBuilder text = new StringBuilder();
            text.Append("DTM: ").Append(DtmName).Append('\n');
            text.Append("Vendor: ").Append(DtmVendorName).Append('\n');
            text.Append("Version: ").Append(DtmMainVersion).Append(" (").Append(DtmVersion).Append(") ");
            text.Append(DtmVersionDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Append('\n');
            text.Append("Description: ").Append(DtmDescription).Append('\n');
            foreach (DeviceBusCategory category in DtmBusCategoryList)
            {
                text.Append("BusCategory: ").Append(category.Guid).Append(' ').Append(category.Name).Append(' ').Append(category.Type).Append('\n');
            }
            return text.ToString();
        }

        internal override string GetDocumentation()
        {
            StringBuilder text = new StringBuilder();
            foreach (PrintRootMenu menu in m_PrintMenus)
            {
                menu.Render(this, text, "");
            }
            return text.ToString();
        }
        #endregion
    }
}

// Stand-in for the CodeWrights business object base (missing framework): holds the DTM's data
// items and the hooks the comm module calls when communication comes up or goes down.
using System.Collections.Generic;
using CWBaseDefinitions;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.DeviceDescription;

namespace CWGenericBase
{
    public abstract class CWBaseBusinessObject
    {
        #region Fields

        private List<DataItemBase> m_Items = new List<DataItemBase>();
        #endregion

        #region Properties

        public CWBaseDTM DTMModule { get; internal set; }

        internal IList<DataItemBase> Items { get { return m_Items; } }
        #endregion

        #region Data items

        public DataItemBase GetObject(DATASET dataset, int id)
        {
            lock (m_Items)
            {
                return m_Items.Find(item => item.Id == id);
            }
        }

        /// <summary>
        /// The item of that name, null when there is none.
        /// </summary>
        public DataItemBase GetObject(string name)
        {
            lock (m_Items)
            {
                return m_Items.Find(item => item.Name == name);
            }
        }

        protected void AddItem(DataItemBase item)
        {
            lock (m_Items)
            {
                m_Items.Add(item);
            }
        }

        /// <summary>
        /// Stores a value a GUI or the frame writes; false for an unknown item.
        /// </summary>
        public virtual bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value)
        {
            DataItemBase item = GetObject(enDataSet, ObjectId);
            if (item == null)
            {
                return false;
            }
            item.Value = Value;
            return true;
        }
        #endregion

        #region Hooks

        protected virtual void OnCommunicationSet()
        {
        }

        protected virtual void OnCommunicationReleased()
        {
        }

        internal void CommunicationSet()
        {
            OnCommunicationSet();
        }

        internal void CommunicationReleased()
        {
            OnCommunicationReleased();
        }

        internal virtual void InitializeDataset(DeviceDescriptor devdesc)
        {
        }

        internal virtual string GetDtmInformation()
        {
            return "";
        }

        internal virtual string GetDocumentation()
        {
            return "";
        }
        #endregion
    }
}

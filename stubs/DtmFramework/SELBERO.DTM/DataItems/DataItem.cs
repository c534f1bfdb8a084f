// Stand-in for the maker's DTM base library SELBERO.DTM.DataItems (missing): the business
// object's data items. Changed is raised, on the writing thread, when Value or Handling changes.
using System;
using System.Globalization;
using CWBaseDefinitions;

namespace SELBERO.DTM.DataItems
{
    /// <summary>
    /// Each item takes its Name and Id from an enum value. DataItem&lt;T&gt; converts every written
    /// value to T with the invariant culture; null gives "" for string and default(T) otherwise.
    /// Changed is raised, after the lock is released, only when the value or Handling really
    /// changes.
    /// </summary>
    public enum enumReadOnlyHandling { None, Value }

    public enum enumExtensionVariable { None, ShortTag }

    public abstract class DataItemBase
    {
        #region Fields

        private HANDLING m_Handling = HANDLING.ONLINE;
        protected object m_LockObject = new object();
        #endregion

        #region Constructor

        protected DataItemBase(Enum id, bool isParameter)
        {
            Name = id.ToString();
            Id = Convert.ToInt32(id, CultureInfo.InvariantCulture);
            IsParameter = isParameter;
        }
        #endregion

        #region Properties

        public string Name { get; private set; }

        public int Id { get; private set; }

        /// <summary>
        /// A user setting: reset to its default by ResetAllValuesToDefault.
        /// </summary>
        public bool IsParameter { get; private set; }

        public enumReadOnlyHandling ReadOnlyOffline { get; set; }

        public bool IsDeviceVariable { get; set; }

        public enumExtensionVariable ExtensionVariable { get; set; }

        public abstract object Value { get; set; }

        public string String
        {
            get
            {
                object value = Value;
                return (value == null) ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public HANDLING Handling
        {
            get { return m_Handling; }
            set
            {
                bool changed = (m_Handling != value);
                m_Handling = value;
                if (changed)
                {
                    RaiseChanged();
                }
            }
        }
        #endregion

        #region Events

        public event EventHandler Changed;

        protected void RaiseChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        public abstract void ResetToDefault();
    }

    public class DataItem<T> : DataItemBase
    {
        #region Fields

        private T m_Value;
        private T m_Default;
        #endregion

        #region Constructor

        public DataItem(Enum id, T defaultValue, bool isParameter)
            : base(id, isParameter)
        {
            m_Default = defaultValue;
            m_Value = defaultValue;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Takes any value convertible to T (a GUI or the frame writes text).
        /// </summary>
        public override object Value
        {
            get { return m_Value; }
            set
            {
                T newValue = (value == null) ? (typeof(T) == typeof(string) ? (T)(object)"" : default(T))
                                             : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                bool changed;
                lock (m_LockObject)
                {
                    changed = !Equals(m_Value, newValue);
                    m_Value = newValue;
                }
                if (changed)
                {
                    RaiseChanged();
                }
            }
        }
        #endregion

        public override void ResetToDefault()
        {
            Value = m_Default;
        }
    }
}

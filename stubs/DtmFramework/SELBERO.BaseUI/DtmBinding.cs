// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): how controls are bound to a DTM.
// IDtmBoundControl is implemented by every control that shows DTM data. DtmBinding holds the
// subscriptions of one control (data item changes, language changes), brings them to the UI thread
// and writes values back through the business object's WriteGUIValue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;

namespace SELBERO.BaseUI
{
    /// <summary>
    /// A control that can be bound to a DTM; BindDtm(null) unbinds it.
    /// </summary>
    internal interface IDtmBoundControl
    {
        void BindDtm(CWBaseDTM dtm);
    }

    /// <summary>
    /// The subscriptions of one control to one DTM; they end with Dispose or when the control is
    /// disposed. Create it on the UI thread.
    /// </summary>
    internal sealed class DtmBinding : IDisposable
    {
        #region Fields

        private readonly Control m_Owner;
        private readonly CWBaseDTM m_Dtm;
        private readonly Thread m_UiThread;
        private readonly Action m_OnLanguage;
        private readonly List<KeyValuePair<DataItemBase, EventHandler>> m_Items = new List<KeyValuePair<DataItemBase, EventHandler>>();
        private readonly List<Action> m_Pending = new List<Action>();
        private volatile bool m_Disposed;
        #endregion

        #region Constructor

        /// <summary>
        /// onLanguage (may be null) runs on the UI thread after each language change.
        /// </summary>
        public DtmBinding(Control owner, CWBaseDTM dtm, Action onLanguage)
        {
            m_Owner = owner;
            m_Dtm = dtm;
            m_UiThread = Thread.CurrentThread;
            m_OnLanguage = onLanguage;
            m_Owner.HandleCreated += OnOwnerHandleCreated;
            m_Owner.Disposed += OnOwnerDisposed;
            if (m_Dtm != null && m_OnLanguage != null)
            {
                m_Dtm.Delegates.DelegateLanguageChanged += OnLanguageChanged;
            }
        }
        #endregion

        #region Data access

        public CWBaseDTM Dtm
        {
            get { return m_Dtm; }
        }

        /// <summary>The data item of that name, null when there is none (or no name, or no DTM).</summary>
        public DataItemBase Find(string name)
        {
            if (m_Disposed || string.IsNullOrEmpty(name) || m_Dtm == null || m_Dtm.BOModule == null)
            {
                return null;
            }
            return m_Dtm.BOModule.GetObject(name);
        }

        /// <summary>Finds the item of that name and runs onChange on the UI thread after each change.</summary>
        public DataItemBase Watch(string name, Action onChange)
        {
            DataItemBase item = Find(name);
            if (item != null)
            {
                Watch(item, (s, e) => Post(onChange));
            }
            return item;
        }

        /// <summary>Subscribes handler to the item's Changed event (raised on any thread).</summary>
        public void Watch(DataItemBase item, EventHandler handler)
        {
            if (!m_Disposed && item != null)
            {
                item.Changed += handler;
                m_Items.Add(new KeyValuePair<DataItemBase, EventHandler>(item, handler));
            }
        }

        /// <summary>Label text of key in the current language; defaultText when unbound or unknown.</summary>
        public string GetLabel(string key, string defaultText)
        {
            BaseBo bo = m_Dtm != null ? m_Dtm.BOModule as BaseBo : null;
            return (bo == null || string.IsNullOrEmpty(key)) ? defaultText : (bo.GetLangString(key, defaultText) ?? defaultText);
        }

        /// <summary>
        /// Writes value to the item through the business object; a text is converted to the type of
        /// the item's value when it can be.
        /// </summary>
        public bool Write(DataItemBase item, object value)
        {
            if (m_Disposed || item == null || m_Dtm == null || m_Dtm.BOModule == null)
            {
                return false;
            }
            try
            {
                object current = item.Value;
                if (value is string && current is IConvertible && !(current is string))
                {
                    try
                    {
                        value = Convert.ChangeType(value, current.GetType(), CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        // the text goes as it is; the business object decides
                    }
                }
                return m_Dtm.BOModule.WriteGUIValue(DATASET.DEVICE, item.Id, value);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DtmBinding.Write(" + item.Name + "): " + ex);
                return false;
            }
        }
        #endregion

        #region Thread marshalling

        /// <summary>
        /// Runs action on the owner's UI thread: at once when called there, else with BeginInvoke;
        /// calls from other threads before the owner has a window handle wait for its creation.
        /// </summary>
        public void Post(Action action)
        {
            if (m_Disposed || action == null || m_Owner.IsDisposed)
            {
                return;
            }
            if (m_Owner.IsHandleCreated ? !m_Owner.InvokeRequired : Thread.CurrentThread == m_UiThread)
            {
                Run(action);
                return;
            }
            if (!m_Owner.IsHandleCreated)
            {
                lock (m_Pending)
                {
                    if (!m_Pending.Contains(action))
                    {
                        m_Pending.Add(action);
                    }
                }
                if (!m_Owner.IsHandleCreated)
                {
                    return;
                }
                action = RunPending;
            }
            try
            {
                m_Owner.BeginInvoke(new MethodInvoker(() => Run(action)));
            }
            catch (InvalidOperationException)
            {
                // the handle went meanwhile (ObjectDisposedException included)
            }
        }

        private void Run(Action action)
        {
            if (m_Disposed || m_Owner.IsDisposed)
            {
                return;
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DtmBinding: update of " + m_Owner.Name + " failed: " + ex);
            }
        }

        private void RunPending()
        {
            Action[] actions;
            lock (m_Pending)
            {
                actions = m_Pending.ToArray();
                m_Pending.Clear();
            }
            Array.ForEach(actions, Run);
        }

        private void OnOwnerHandleCreated(object sender, EventArgs e)
        {
            RunPending();
        }

        private void OnOwnerDisposed(object sender, EventArgs e)
        {
            Dispose();
        }

        private void OnLanguageChanged(int langid)
        {
            Post(m_OnLanguage);
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            m_Owner.HandleCreated -= OnOwnerHandleCreated;
            m_Owner.Disposed -= OnOwnerDisposed;
            foreach (KeyValuePair<DataItemBase, EventHandler> pair in m_Items)
            {
                pair.Key.Changed -= pair.Value;
            }
            m_Items.Clear();
            if (m_Dtm != null && m_OnLanguage != null)
            {
                m_Dtm.Delegates.DelegateLanguageChanged -= OnLanguageChanged;
            }
        }
        #endregion

        #region Static helpers

        /// <summary>
        /// Binds every bindable control below parent to dtm (null unbinds); a bindable control binds
        /// what it holds itself.
        /// </summary>
        public static void BindTree(Control parent, CWBaseDTM dtm)
        {
            Control[] children = new Control[parent.Controls.Count];
            parent.Controls.CopyTo(children, 0);
            foreach (Control child in children)
            {
                Bind(child, dtm);
            }
        }

        /// <summary>
        /// Ends the old binding (may be null) and binds owner to dtm anew; null when there is no
        /// DTM or the owner is disposed.
        /// </summary>
        public static DtmBinding Renew(DtmBinding old, Control owner, CWBaseDTM dtm, Action onLanguage)
        {
            if (old != null)
            {
                old.Dispose();
            }
            return (dtm != null && !owner.IsDisposed) ? new DtmBinding(owner, dtm, onLanguage) : null;
        }

        public static void Bind(Control control, CWBaseDTM dtm)
        {
            if (control is IDtmBoundControl)
            {
                ((IDtmBoundControl)control).BindDtm(dtm);
            }
            else
            {
                BindTree(control, dtm);
            }
        }

        /// <summary>The text between the #s of a designer text ("#Port#" gives "Port"), else the text.</summary>
        public static string StripHashes(string text)
        {
            if (text != null && text.Length >= 2 && text[0] == '#' && text[text.Length - 1] == '#')
            {
                return text.Substring(1, text.Length - 2);
            }
            return text ?? "";
        }

        /// <summary>
        /// Caption of a control: the label of variable, else the label of the #key# of text, else
        /// that key (or the variable name when there is no text). binding may be null.
        /// </summary>
        public static string Caption(DtmBinding binding, string variable, string text)
        {
            string key = StripHashes(text);
            if (binding == null)
            {
                return key.Length > 0 ? key : (variable ?? "");
            }
            string fallback = key.Length > 0 ? binding.GetLabel(key, key) : (variable ?? "");
            return string.IsNullOrEmpty(variable) ? fallback : binding.GetLabel(variable, fallback);
        }
        #endregion
    }
}

// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): FDTBaseContainerControl, the base
// of every DTM GUI the frame shows. The frame creates the control and then calls AttachDtm, which binds
// every bindable control inside it (recursively) to the DTM's data items and label texts.
using System.Windows.Forms;
using CWGenericBase;

namespace SELBERO.BaseUI.Container
{
    public class FDTBaseContainerControl : UserControl, IDtmBoundControl
    {
        #region Fields

        private readonly bool m_Option;
        private string m_WriteMenu = "";
        private DtmBinding m_Binding;
        #endregion

        #region Constructor

        public FDTBaseContainerControl()
            : this(true)
        {
        }

        /// <summary>
        /// option is kept as given; the GUIs here do not depend on it.
        /// </summary>
        public FDTBaseContainerControl(bool option)
        {
            m_Option = option;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The DTM the control is attached to, null before AttachDtm.
        /// </summary>
        protected CWBaseDTM Dtm
        {
            get { return m_Binding != null ? m_Binding.Dtm : null; }
        }

        internal DtmBinding Binding
        {
            get { return m_Binding; }
        }

        /// <summary>
        /// The menu (print/write menu name) given by SetWriteMenu.
        /// </summary>
        internal string WriteMenu
        {
            get { return m_WriteMenu; }
        }
        #endregion

        #region Public methods

        public void SetWriteMenu(string name)
        {
            m_WriteMenu = name ?? "";
        }

        /// <summary>
        /// Binds this GUI and every bindable control in it to dtm (null detaches it). Call it on the
        /// UI thread after creating the control; calling it again rebinds.
        /// </summary>
        public void AttachDtm(CWBaseDTM dtm)
        {
            if (m_Binding != null)
            {
                m_Binding.Dispose();
                m_Binding = null;
            }
            if (dtm != null)
            {
                m_Binding = new DtmBinding(this, dtm, OnDtmLanguageChanged);
            }
            DtmBinding.BindTree(this, dtm);
            OnDtmAttached();
        }

        void IDtmBoundControl.BindDtm(CWBaseDTM dtm)
        {
            AttachDtm(dtm);
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Called after AttachDtm bound the children (also after a detach).
        /// </summary>
        protected virtual void OnDtmAttached()
        {
        }

        /// <summary>
        /// Called on the UI thread after the DTM's language changed.
        /// </summary>
        protected virtual void OnDtmLanguageChanged()
        {
        }
        #endregion
    }
}

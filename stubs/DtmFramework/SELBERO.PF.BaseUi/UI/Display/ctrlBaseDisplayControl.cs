// Stand-in for the maker's UI base library SELBERO.PF.BaseUi (missing): ctrlBaseDisplayControl, the
// base of the pages a tree container shows. It is a plain panel; the frame's AttachDtm binds the
// variable controls on it. Its name (also a label key) is the one given to the constructor.
using System.Windows.Forms;

namespace SELBERO.PF.BaseUi.UI.Display
{
    public class ctrlBaseDisplayControl : UserControl
    {
        #region Fields

        private readonly string m_DisplayName;
        private readonly bool m_Option;
        #endregion

        #region Constructor

        /// <summary>
        /// name: the page's name and label key; option is kept as given.
        /// </summary>
        public ctrlBaseDisplayControl(string name, bool option)
        {
            m_DisplayName = name ?? "";
            m_Option = option;
            Name = m_DisplayName;
        }
        #endregion

        #region Properties

        /// <summary>The name given to the constructor (the designer may change Name later).</summary>
        internal string DisplayName
        {
            get { return m_DisplayName; }
        }

        public bool ShowBorder
        {
            get { return BorderStyle != BorderStyle.None; }
            set { BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
        }

        public bool SupportDifferentStateIcon { get; set; }
        #endregion
    }
}

// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): BaseButton, a button bound to a
// DTM variable by VariableName. Its caption is the label text of VariableName, else the label of the
// "#key#" of its Text, else that key; when a data item of that name exists, a click writes 1 to it
// through WriteGUIValue and the button is disabled while the item's Handling is ACCESS.
using System;
using System.Drawing;
using System.Windows.Forms;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.DataItems;

namespace SELBERO.BaseUI.GenericControl
{
    public class BaseButton : Button, IDtmBoundControl
    {
        #region Fields

        private string m_RawText = "";
        private string m_VariableName = "";
        private CWBaseDTM m_Dtm;
        private DtmBinding m_Binding;
        private DataItemBase m_Item;
        #endregion

        #region Constructor

        public BaseButton()
        {
            FitMinimumHeight();
        }
        #endregion

        #region Properties

        public enumLabelUsage LabelUsage { get; set; }

        public bool UseValidity { get; set; }

        public bool UseValueColor { get; set; }

        public Color ValueColor { get; set; }

        public string VariableName
        {
            get { return m_VariableName; }
            set
            {
                m_VariableName = value ?? "";
                Rebind();
            }
        }

        /// <summary>
        /// Set: the designer text (may be "#key#"); get: the caption shown.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                m_RawText = value ?? "";
                UpdateFromDtm();
            }
        }
        #endregion

        #region Binding

        void IDtmBoundControl.BindDtm(CWBaseDTM dtm)
        {
            m_Dtm = dtm;
            Rebind();
        }

        private void Rebind()
        {
            m_Binding = DtmBinding.Renew(m_Binding, this, m_Dtm, UpdateFromDtm);
            m_Item = (m_Binding != null) ? m_Binding.Watch(m_VariableName, UpdateFromDtm) : null;
            UpdateFromDtm();
        }

        private void UpdateFromDtm()
        {
            base.Text = DtmBinding.Caption(m_Binding, m_VariableName, m_RawText);
            if (m_Item != null)
            {
                Enabled = m_Item.Handling != HANDLING.ACCESS;
            }
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Mono draws no text on a button lower than its font height + 9 (the designer's 20 px
        /// would show a blank button), so that is the minimum height.
        /// </summary>
        private void FitMinimumHeight()
        {
            MinimumSize = new Size(0, Font.Height + 9);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FitMinimumHeight();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (m_Binding != null && m_Item != null)
            {
                m_Binding.Write(m_Item, 1);
            }
        }
        #endregion
    }
}

// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): ctrlVariableControl, the generic
// editor of one DTM variable: a caption on the left (label of VariableName, else the label of the
// "#key#" of its Text) and on the right the editor chosen by VariableControlType. Values are written
// through the business object's WriteGUIValue; the editor is disabled while the item's Handling is
// ACCESS and follows every change of the item (and of the ComboBox's item list).
using System;
using System.Drawing;
using System.Windows.Forms;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.DataItems;

namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>
    /// Binds one data item by name to an editor that is rebuilt whenever VariableControlType
    /// changes. Setting VariableName, ComboBoxItemVariable or the control type, or binding a DTM
    /// through BindDtm, renews the binding and watches the item. For ComboBox it also watches the
    /// list item, then redraws through UpdateFromDtm. UpdateFromDtm sets m_Updating while it fills
    /// the editor, so OnComboSelected writes nothing for selections it makes itself. A text box
    /// that has focus and unsaved edits keeps its text. A write happens on Enter, on leaving a text
    /// box whose text differs from the item, on a combo selection whose value differs from the
    /// item, or as 1 on a button click, and each write redraws. ShowList rebuilds its entries only
    /// when the list text has changed: "1=On|2" gives entries with values 1 and 2 labelled "On" and
    /// "2".
    /// </summary>
    public class ctrlVariableControl : UserControl, IDtmBoundControl
    {
        #region Nested types

        /// <summary>One entry of a "value=label|" list; the combo box shows the label.</summary>
        private sealed class ComboEntry
        {
            public string Value;
            public string Label;

            public override string ToString()
            {
                return Label;
            }
        }
        #endregion

        #region Fields

        private readonly Label m_lblCaption;
        private Control m_Editor;
        private enumVariableControlType m_ControlType = enumVariableControlType.TextBox;
        private ComboBoxStyle m_DropDownStyle = ComboBoxStyle.DropDownList;
        private string m_VariableName = "";
        private string m_ComboBoxItemVariable = "";
        private bool m_LabelVisible = true;
        private CWBaseDTM m_Dtm;
        private DtmBinding m_Binding;
        private DataItemBase m_Item;
        private DataItemBase m_ListItem;
        private string m_ShownList;
        private bool m_Updating;
        #endregion

        #region Constructor

        public ctrlVariableControl()
        {
            m_lblCaption = new Label();
            m_lblCaption.Dock = DockStyle.Left;
            m_lblCaption.Width = 160;
            m_lblCaption.TextAlign = ContentAlignment.MiddleLeft;
            m_lblCaption.AutoEllipsis = true;
            Controls.Add(m_lblCaption);
            UnitsValue = "";
            WriteVariableName = "";
            ValidationVariableName = "";
            BuildEditor();
        }
        #endregion

        #region Properties

        public ComboBoxStyle DropDownStyle
        {
            get { return m_DropDownStyle; }
            set
            {
                m_DropDownStyle = value;
                if (m_Editor is ComboBox)
                {
                    ((ComboBox)m_Editor).DropDownStyle = value;
                }
            }
        }

        public enumSDKShowEnumItems ShowEnumItems { get; set; }

        public bool ShowToBeWrittenState { get; set; }

        public enumStatusVisibilty StatusVisible { get; set; }

        public string UnitsValue { get; set; }

        public enumWriteValueMode WriteValueMode { get; set; }

        public string WriteVariableName { get; set; }

        public string ValidationVariableName { get; set; }

        /// <summary>False hides the caption; the editor then takes the whole width.</summary>
        public bool LabelVisible
        {
            get { return m_LabelVisible; }
            set
            {
                m_LabelVisible = value;
                m_lblCaption.Visible = value;
            }
        }

        public ContentAlignment LabelTextAlign
        {
            get { return m_lblCaption.TextAlign; }
            set { m_lblCaption.TextAlign = value; }
        }

        /// <summary>Name of the data item shown and written.</summary>
        public string VariableName
        {
            get { return m_VariableName; }
            set
            {
                m_VariableName = value ?? "";
                Rebind();
            }
        }

        /// <summary>Name of the data item holding the ComboBox's "value=label|value=label|" list.</summary>
        public string ComboBoxItemVariable
        {
            get { return m_ComboBoxItemVariable; }
            set
            {
                m_ComboBoxItemVariable = value ?? "";
                Rebind();
            }
        }

        public enumVariableControlType VariableControlType
        {
            get { return m_ControlType; }
            set
            {
                if (m_ControlType != value)
                {
                    m_ControlType = value;
                    BuildEditor();
                    Rebind();
                }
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
            m_Item = null;
            m_ListItem = null;
            m_ShownList = null;
            if (m_Binding != null)
            {
                m_Item = m_Binding.Watch(m_VariableName, UpdateFromDtm);
                if (m_ControlType == enumVariableControlType.ComboBox)
                {
                    m_ListItem = m_Binding.Watch(m_ComboBoxItemVariable, UpdateFromDtm);
                }
            }
            UpdateFromDtm();
        }

        /// <summary>Shows caption, value, list and lock state of the item (UI thread).</summary>
        private void UpdateFromDtm()
        {
            if (IsDisposed || m_Editor == null)
            {
                return;
            }
            m_Updating = true;
            try
            {
                string caption = DtmBinding.Caption(m_Binding, m_VariableName, Text);
                string value = m_Item != null ? (m_Item.String ?? "") : "";
                m_lblCaption.Text = caption;
                switch (m_ControlType)
                {
                    case enumVariableControlType.TextBox:
                        TextBox tb = (TextBox)m_Editor;
                        if (!(tb.Focused && tb.Modified))
                        {
                            tb.Text = value;
                            tb.Modified = false;
                        }
                        tb.ReadOnly = m_Item == null || m_Item.ReadOnlyOffline == enumReadOnlyHandling.Value;
                        break;
                    case enumVariableControlType.ComboBox:
                        ShowList((ComboBox)m_Editor, value);
                        break;
                    case enumVariableControlType.ComboBoxButton:
                        m_Editor.Text = caption;
                        break;
                    default:
                        m_Editor.Text = value;
                        break;
                }
                m_Editor.Enabled = m_Item == null || m_Item.Handling != HANDLING.ACCESS;
            }
            finally
            {
                m_Updating = false;
            }
        }

        /// <summary>Fills the combo box from the list item (when that changed) and selects value.</summary>
        private void ShowList(ComboBox cb, string value)
        {
            string list = m_ListItem != null ? (m_ListItem.String ?? "") : "";
            if (list != m_ShownList)
            {
                m_ShownList = list;
                cb.BeginUpdate();
                cb.Items.Clear();
                foreach (string part in list.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = part.IndexOf('=');
                    ComboEntry entry = new ComboEntry();
                    entry.Value = eq < 0 ? part : part.Substring(0, eq);
                    entry.Label = eq < 0 ? part : part.Substring(eq + 1);
                    cb.Items.Add(entry);
                }
                cb.EndUpdate();
            }
            int index = -1;
            for (int i = 0; i < cb.Items.Count && index < 0; i++)
            {
                index = ((ComboEntry)cb.Items[i]).Value == value ? i : -1;
            }
            cb.SelectedIndex = index;
            if (index < 0 && cb.DropDownStyle != ComboBoxStyle.DropDownList)
            {
                cb.Text = value;
            }
        }
        #endregion

        #region Editor

        private void BuildEditor()
        {
            if (m_Editor != null)
            {
                Controls.Remove(m_Editor);
                m_Editor.Dispose();
            }
            m_ShownList = null;
            switch (m_ControlType)
            {
                case enumVariableControlType.TextBox:
                    m_Editor = new TextBox();
                    m_Editor.KeyDown += OnTextKeyDown;
                    m_Editor.Leave += (s, e) => CommitText();
                    break;
                case enumVariableControlType.ComboBox:
                    ComboBox cb = new ComboBox();
                    cb.DropDownStyle = m_DropDownStyle;
                    cb.SelectedIndexChanged += OnComboSelected;
                    m_Editor = cb;
                    break;
                case enumVariableControlType.ComboBoxButton:
                    // a click writes 1: the DTM reacts to it in WriteGUIValue
                    m_Editor = new Button();
                    m_Editor.AutoSize = true;
                    m_Editor.MinimumSize = new Size(120, 0);
                    m_Editor.Click += (s, e) => WriteValue(1);
                    break;
                default:
                    Label lbl = new Label();
                    lbl.TextAlign = ContentAlignment.MiddleLeft;
                    lbl.AutoEllipsis = true;
                    m_Editor = lbl;
                    break;
            }
            m_Editor.Dock = m_ControlType == enumVariableControlType.ComboBoxButton ? DockStyle.Left : DockStyle.Fill;
            m_Editor.TabStop = TabStop;
            Controls.Add(m_Editor);
            m_Editor.BringToFront();
            UpdateFromDtm();
        }

        private void WriteValue(object value)
        {
            if (m_Binding != null && m_Item != null)
            {
                m_Binding.Write(m_Item, value);
                UpdateFromDtm();
            }
        }

        /// <summary>Writes the text box's text when it differs from the item's value.</summary>
        private void CommitText()
        {
            TextBox tb = m_Editor as TextBox;
            if (tb != null && !tb.ReadOnly && m_Item != null && tb.Text != (m_Item.String ?? ""))
            {
                tb.Modified = false;
                WriteValue(tb.Text);
            }
        }

        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                CommitText();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void OnComboSelected(object sender, EventArgs e)
        {
            ComboEntry entry = ((ComboBox)m_Editor).SelectedItem as ComboEntry;
            if (!m_Updating && m_Item != null && entry != null && entry.Value != (m_Item.String ?? ""))
            {
                WriteValue(entry.Value);
            }
        }
        #endregion

        #region Overridden methods

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateFromDtm();
        }

        protected override void OnTabStopChanged(EventArgs e)
        {
            base.OnTabStopChanged(e);
            if (m_Editor != null)
            {
                m_Editor.TabStop = TabStop;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (m_lblCaption != null)
            {
                m_lblCaption.Width = Math.Max(60, Math.Min(200, Width / 2));
            }
        }
        #endregion
    }
}

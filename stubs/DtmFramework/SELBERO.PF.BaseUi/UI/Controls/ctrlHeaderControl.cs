// Stand-in for the maker's UI base library SELBERO.PF.BaseUi (missing): ctrlHeaderControl, the header
// line of a DTM GUI: device name and device family (each the value of the data item of that name, else
// the label text of that name) and the frame's label for the DTM (SystemGuiLabel). Follows item and
// language changes.
using System.Drawing;
using System.Windows.Forms;
using CWGenericBase;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    public class ctrlHeaderControl : UserControl, SELBERO.BaseUI.IDtmBoundControl
    {
        #region Fields

        private readonly Label m_lblName;
        private readonly Label m_lblFamily;
        private readonly Label m_lblSystem;
        private string m_VariableDeviceFamily = "";
        private string m_VariableDeviceName = "";
        private CWBaseDTM m_Dtm;
        private SELBERO.BaseUI.DtmBinding m_Binding;
        #endregion

        #region Constructor

        public ctrlHeaderControl()
        {
            BackColor = Color.FromArgb(181, 192, 203);
            Size = new Size(400, 30);
            Padding = new Padding(4, 0, 4, 0);
            m_lblFamily = NewLabel(DockStyle.Fill);
            m_lblSystem = NewLabel(DockStyle.Right);
            m_lblName = NewLabel(DockStyle.Left);
            m_lblName.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(m_lblFamily);
            Controls.Add(m_lblSystem);
            Controls.Add(m_lblName);
        }
        #endregion

        #region Properties

        public bool ShowBorder
        {
            get { return BorderStyle != BorderStyle.None; }
            set { BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
        }

        /// <summary>Data item or label key of the device family.</summary>
        public string VariableDeviceFamily
        {
            get { return m_VariableDeviceFamily; }
            set
            {
                m_VariableDeviceFamily = value ?? "";
                Rebind();
            }
        }

        /// <summary>Data item or label key of the device name.</summary>
        public string VariableDeviceName
        {
            get { return m_VariableDeviceName; }
            set
            {
                m_VariableDeviceName = value ?? "";
                Rebind();
            }
        }
        #endregion

        #region Binding

        void SELBERO.BaseUI.IDtmBoundControl.BindDtm(CWBaseDTM dtm)
        {
            m_Dtm = dtm;
            Rebind();
        }

        private void Rebind()
        {
            m_Binding = SELBERO.BaseUI.DtmBinding.Renew(m_Binding, this, m_Dtm, UpdateFromDtm);
            if (m_Binding != null)
            {
                m_Binding.Watch(m_VariableDeviceName, UpdateFromDtm);
                m_Binding.Watch(m_VariableDeviceFamily, UpdateFromDtm);
            }
            UpdateFromDtm();
        }

        private void UpdateFromDtm()
        {
            m_lblName.Text = TextOf(m_VariableDeviceName);
            m_lblFamily.Text = TextOf(m_VariableDeviceFamily);
            m_lblSystem.Text = m_Dtm != null ? (m_Dtm.SystemGuiLabel ?? "") : "";
            FitWidth(m_lblName);
            FitWidth(m_lblSystem);
        }

        private static void FitWidth(Label lbl)
        {
            lbl.Width = TextRenderer.MeasureText(lbl.Text, lbl.Font).Width + lbl.Padding.Horizontal + 4;
        }

        /// <summary>
        /// The value of the data item name, else the label text of name ("" while unbound).
        /// </summary>
        private string TextOf(string name)
        {
            if (m_Binding == null || string.IsNullOrEmpty(name))
            {
                return "";
            }
            SELBERO.DTM.DataItems.DataItemBase item = m_Binding.Find(name);
            return item != null ? (item.String ?? "") : m_Binding.GetLabel(name, name);
        }

        private static Label NewLabel(DockStyle dock)
        {
            Label lbl = new Label();
            lbl.Dock = dock;
            lbl.TextAlign = ContentAlignment.MiddleLeft;
            lbl.AutoEllipsis = true;
            lbl.Padding = new Padding(4, 0, 8, 0);
            lbl.BackColor = Color.Transparent;
            return lbl;
        }
        #endregion

        #region Overridden methods

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            if (m_lblName != null)
            {
                m_lblName.Font = new Font(Font, FontStyle.Bold);
                FitWidth(m_lblName);
                FitWidth(m_lblSystem);
            }
        }
        #endregion
    }
}

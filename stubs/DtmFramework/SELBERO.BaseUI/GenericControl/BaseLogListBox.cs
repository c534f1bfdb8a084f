// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): BaseLogListBox, a list that logs
// the values of the DTM variable VariableName. Each change of that data item appends its new value as
// a line at the end; the one leading '-' or '|' the DTM toggles on every log value (so equal lines
// still change the value) is dropped.
using System;
using System.Windows.Forms;
using CWGenericBase;
using SELBERO.DTM.DataItems;

namespace SELBERO.BaseUI.GenericControl
{
    public class BaseLogListBox : ListBox, IDtmBoundControl
    {
        #region Constants

        /// <summary>Lines kept; the oldest go first.</summary>
        private const int CMAX_LINES = 5000;
        #endregion

        #region Fields

        private string m_VariableName = "";
        private CWBaseDTM m_Dtm;
        private DtmBinding m_Binding;
        #endregion

        #region Properties

        public enumLabelUsage LabelUsage { get; set; }

        public bool UseValidity { get; set; }

        public string VariableName
        {
            get { return m_VariableName; }
            set
            {
                m_VariableName = value ?? "";
                Rebind();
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
            m_Binding = DtmBinding.Renew(m_Binding, this, m_Dtm, null);
            DtmBinding binding = m_Binding;
            if (binding == null)
            {
                return;
            }
            DataItemBase item = binding.Find(m_VariableName);
            if (item != null)
            {
                // The value is taken when it changes (on the DTM's thread), so no line is lost
                // while the UI thread is busy.
                binding.Watch(item, (s, e) =>
                {
                    string line = item.String;
                    binding.Post(() => AppendLine(line));
                });
            }
        }

        private void AppendLine(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return;
            }
            if (line[0] == '-' || line[0] == '|')
            {
                line = line.Substring(1);
            }
            BeginUpdate();
            try
            {
                Items.Add(line);
                while (Items.Count > CMAX_LINES)
                {
                    Items.RemoveAt(0);
                }
            }
            finally
            {
                EndUpdate();
            }
            TopIndex = Items.Count - 1;
        }
        #endregion
    }
}

// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): BaseLabel, a label that shows a
// designer text "#text#" without the #s; a text set by code without #s is shown as it is.
using System.Windows.Forms;

namespace SELBERO.BaseUI.GenericControl
{
    public class BaseLabel : Label
    {
        #region Properties

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = DtmBinding.StripHashes(value); }
        }
        #endregion
    }
}

// Stand-in for the maker's UI base library SELBERO.PF.BaseUi (missing): ctrlBaseContainerWithTree, a
// DTM GUI with a header on top, a tree of pages on the left (node texts are label texts), the selected
// page on the right and a bottom line with the button bound to the data item ButtonDefault. Pages are
// created when first selected and bound to the DTM then; node texts follow language changes. Also the
// tile page of a LoadTilesFromControl item (ctrlTilePage).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CWGenericBase;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Container;
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.BaseUi.UI.Controls;

namespace SELBERO.PF.BaseUi.UI.Container
{
    public class ctrlBaseContainerWithTree : FDTBaseContainerControl
    {
        #region Nested types

        /// <summary>One tree item: its node, what it shows and its page once created.</summary>
        private sealed class TreeItem
        {
            public string Name;
            public int Level;
            public string Label;
            public enumTreeSymbol Symbol;
            public Type ControlType;
            public clsTileDescriptionItem[] Tiles;
            public TreeNode Node;
            public Control Page;
            public readonly List<TreeItem> Children = new List<TreeItem>();
        }
        #endregion

        #region Constants

        private const string CVAR_BUTTONDEFAULT = "ButtonDefault";
        #endregion

        #region Fields

        private readonly ctrlHeaderControl m_Header;
        private readonly TreeView m_Tree;
        private readonly Panel m_PagePanel;
        private readonly Panel m_BottomPanel;
        private readonly BaseButton m_btDefault;
        private readonly List<TreeItem> m_Items = new List<TreeItem>();
        #endregion

        #region Constructor

        /// <summary>
        /// The layout does not depend on title and option2 (meaning unknown from the callers).
        /// </summary>
        public ctrlBaseContainerWithTree(string title, bool option1, bool option2)
            : base(option1)
        {
            m_PagePanel = new Panel();
            m_PagePanel.Dock = DockStyle.Fill;
            m_PagePanel.Padding = new Padding(8, 4, 4, 4);

            m_Tree = new TreeView();
            m_Tree.Dock = DockStyle.Left;
            m_Tree.Width = 200;
            m_Tree.HideSelection = false;
            m_Tree.AfterSelect += OnTreeAfterSelect;

            m_BottomPanel = new Panel();
            m_BottomPanel.Dock = DockStyle.Bottom;
            m_BottomPanel.Height = 36;
            m_btDefault = new BaseButton();
            m_btDefault.Name = "btDefault";
            m_btDefault.Size = new Size(120, 24);
            m_btDefault.Location = new Point(m_BottomPanel.Width - m_btDefault.Width - 8, 6);
            m_btDefault.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            m_btDefault.Text = "#Default#";
            m_btDefault.VariableName = CVAR_BUTTONDEFAULT;
            m_BottomPanel.Controls.Add(m_btDefault);

            m_Header = new ctrlHeaderControl();
            m_Header.Dock = DockStyle.Top;
            m_Header.Height = 30;

            // Docking runs from the last child to the first: header and bottom line span the full
            // width, then the tree, then the page fills the rest.
            Controls.Add(m_PagePanel);
            Controls.Add(m_Tree);
            Controls.Add(m_BottomPanel);
            Controls.Add(m_Header);
        }
        #endregion

        #region Properties

        public enumWriteValueMode DefaultWriteValueMode { get; set; }

        public bool SupportDifferentStateIcon { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// nameVariable / familyVariable: data item or label key of the header's device name / family.
        /// </summary>
        public void SetHeaderVariables(string nameVariable, string familyVariable)
        {
            m_Header.VariableDeviceName = nameVariable;
            m_Header.VariableDeviceFamily = familyVariable;
        }

        public void AddTreeItem(string name, int level, string label, enumTreeSymbol symbol)
        {
            AddTreeItem(name, level, label, symbol, "", null);
        }

        /// <summary>
        /// Adds a node with the label text of label; a level above 0 nests it under the last item
        /// of a lower level. control is the page's type (created when first selected); extra is
        /// not used here.
        /// </summary>
        public void AddTreeItem(string name, int level, string label, enumTreeSymbol symbol, string extra, Type control, params clsTileDescriptionItem[] tiles)
        {
            TreeItem item = new TreeItem();
            item.Name = name ?? "";
            item.Level = level;
            item.Label = label ?? "";
            item.Symbol = symbol;
            item.ControlType = control;
            item.Tiles = tiles ?? new clsTileDescriptionItem[0];
            item.Node = new TreeNode(LabelText(item.Label));
            item.Node.Name = item.Name;
            item.Node.Tag = item;

            TreeItem parent = null;
            for (int i = m_Items.Count - 1; i >= 0 && parent == null; i--)
            {
                if (m_Items[i].Level < level)
                {
                    parent = m_Items[i];
                }
            }
            if (parent == null)
            {
                m_Tree.Nodes.Add(item.Node);
            }
            else
            {
                parent.Children.Add(item);
                parent.Node.Nodes.Add(item.Node);
                parent.Node.Expand();
            }
            m_Items.Add(item);
        }
        #endregion

        #region Pages

        private string LabelText(string key)
        {
            return Binding != null ? Binding.GetLabel(key, key) : key;
        }

        private void SelectFirstNode()
        {
            if (m_Tree.SelectedNode == null && m_Tree.Nodes.Count > 0)
            {
                m_Tree.SelectedNode = m_Tree.Nodes[0];
                ShowPage(m_Tree.Nodes[0].Tag as TreeItem);
            }
        }

        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowPage(e.Node != null ? e.Node.Tag as TreeItem : null);
        }

        /// <summary>Shows the item's page, creating (and binding) it the first time.</summary>
        private void ShowPage(TreeItem item)
        {
            if (item == null)
            {
                return;
            }
            if (item.Page == null)
            {
                item.Page = CreatePage(item);
                item.Page.Dock = DockStyle.Fill;
                item.Page.Visible = false;
                m_PagePanel.Controls.Add(item.Page);
                if (Dtm != null)
                {
                    DtmBinding.Bind(item.Page, Dtm);
                }
            }
            foreach (Control page in m_PagePanel.Controls)
            {
                if (page != item.Page)
                {
                    page.Visible = false;
                }
            }
            item.Page.Visible = true;
            item.Page.BringToFront();
        }

        private Control CreatePage(TreeItem item)
        {
            if (item.Symbol == enumTreeSymbol.LoadTilesFromControl)
            {
                List<KeyValuePair<string, clsTileDescriptionItem[]>> groups = new List<KeyValuePair<string, clsTileDescriptionItem[]>>();
                foreach (TreeItem child in item.Children)
                {
                    groups.Add(new KeyValuePair<string, clsTileDescriptionItem[]>(child.Label, child.Tiles));
                }
                return new ctrlTilePage(groups);
            }
            if (item.ControlType != null && typeof(Control).IsAssignableFrom(item.ControlType))
            {
                try
                {
                    return (Control)Activator.CreateInstance(item.ControlType);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("ctrlBaseContainerWithTree: page " + item.Name + " failed: " + ex);
                    Label error = new Label();
                    error.Text = item.Name + ": " + (ex.InnerException ?? ex).Message;
                    return error;
                }
            }
            return new Panel();
        }
        #endregion

        #region Overridden methods

        protected override void OnDtmAttached()
        {
            base.OnDtmAttached();
            OnDtmLanguageChanged();
            SelectFirstNode();
        }

        protected override void OnDtmLanguageChanged()
        {
            base.OnDtmLanguageChanged();
            foreach (TreeItem item in m_Items)
            {
                item.Node.Text = LabelText(item.Label);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SelectFirstNode();
        }
        #endregion
    }

    /// <summary>
    /// The page of a LoadTilesFromControl item: for each item below it a heading (its label text)
    /// and one line per tile with the caption (label of the tile's variable) and the value,
    /// following changes and language.
    /// </summary>
    internal class ctrlTilePage : Panel, IDtmBoundControl
    {
        #region Fields

        private readonly List<KeyValuePair<Label, string>> m_Headings = new List<KeyValuePair<Label, string>>();
        private DtmBinding m_Binding;
        #endregion

        #region Constructor

        /// <summary>
        /// groups: label key of each item below and its tiles.
        /// </summary>
        public ctrlTilePage(IEnumerable<KeyValuePair<string, clsTileDescriptionItem[]>> groups)
        {
            AutoScroll = true;
            int y = 4;
            foreach (KeyValuePair<string, clsTileDescriptionItem[]> group in groups)
            {
                Label heading = new Label();
                heading.Font = new Font(Font, FontStyle.Bold);
                heading.Location = new Point(4, y);
                heading.Size = new Size(400, 22);
                heading.TextAlign = ContentAlignment.MiddleLeft;
                heading.Text = group.Key;
                Controls.Add(heading);
                m_Headings.Add(new KeyValuePair<Label, string>(heading, group.Key));
                y += 24;
                foreach (clsTileDescriptionItem tile in group.Value ?? new clsTileDescriptionItem[0])
                {
                    ctrlVariableControl line = new ctrlVariableControl();
                    line.VariableControlType = enumVariableControlType.ComboBoxLabel;
                    line.VariableName = tile.Variable;
                    line.Location = new Point(16, y);
                    line.Size = new Size(400, 24);
                    line.TabStop = false;
                    Controls.Add(line);
                    y += 26;
                }
                y += 8;
            }
        }
        #endregion

        #region Binding

        void IDtmBoundControl.BindDtm(CWBaseDTM dtm)
        {
            m_Binding = DtmBinding.Renew(m_Binding, this, dtm, UpdateHeadings);
            DtmBinding.BindTree(this, dtm);
            UpdateHeadings();
        }

        private void UpdateHeadings()
        {
            foreach (KeyValuePair<Label, string> pair in m_Headings)
            {
                pair.Key.Text = m_Binding != null ? m_Binding.GetLabel(pair.Value, pair.Value) : pair.Value;
            }
        }
        #endregion
    }
}

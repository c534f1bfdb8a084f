// Stand-in for the maker's DTM base library SELBERO.DTM.Printing (missing): the print menus a
// business object documents itself with, rendered as text with labels and values.
using System.Collections.Generic;
using System.Text;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;

namespace SELBERO.DTM.Printing
{
    public abstract class PrintNode
    {
        protected PrintNode(CWTracer tracer, string name)
        {
            Tracer = tracer;
            Name = name;
        }

        public CWTracer Tracer { get; private set; }
        public string Name { get; private set; }

        internal abstract void Render(BaseBo bo, StringBuilder text, string indent);
    }

    public class PrintMenu : PrintNode
    {
        private List<PrintNode> m_SubNodes = new List<PrintNode>();

        public PrintMenu(CWTracer tracer, string name)
            : base(tracer, name)
        {
        }

        public void AddSubNode(PrintNode node)
        {
            m_SubNodes.Add(node);
        }

        internal override void Render(BaseBo bo, StringBuilder text, string indent)
        {
            text.Append(indent).Append(bo.GetLangString(Name, Name)).Append('\n');
            foreach (PrintNode node in m_SubNodes)
            {
                node.Render(bo, text, indent + "  ");
            }
        }
    }

    public class PrintRootMenu : PrintMenu
    {
        public PrintRootMenu(CWTracer tracer, string name)
            : base(tracer, name)
        {
        }
    }

    /// <summary>
    /// A data item's label and value; with an items variable ("value=label|" list) the value is
    /// printed by its label.
    /// </summary>
    public class PrintVariable : PrintNode
    {
        private string m_Unit = "";
        private string m_ItemsVariable = "";

        public PrintVariable(CWTracer tracer, string name)
            : base(tracer, name)
        {
        }

        public PrintVariable(CWTracer tracer, string name, string unit, bool reserved, object format, string itemsVariable)
            : base(tracer, name)
        {
            m_Unit = (unit != null) ? unit : "";
            m_ItemsVariable = (itemsVariable != null) ? itemsVariable : "";
        }

        internal override void Render(BaseBo bo, StringBuilder text, string indent)
        {
            DataItemBase item = bo.GetObject(Name);
            string value = (item != null) ? item.String : "";
            DataItemBase items = (m_ItemsVariable != "") ? bo.GetObject(m_ItemsVariable) : null;
            if (items != null)
            {
                foreach (string entry in items.String.Split('|'))
                {
                    int pos = entry.IndexOf('=');
                    if ((pos >= 0) && (entry.Substring(0, pos) == value))
                    {
                        value = entry.Substring(pos + 1);
                        break;
                    }
                }
            }
            text.Append(indent).Append(bo.GetLangString(Name, Name)).Append(": ").Append(value);
            text.Append((m_Unit != "") ? " " + m_Unit : "").Append('\n');
        }
    }
}

// Stand-in for the maker's DTM base library SELBERO.DTM.Functions (missing): the functions a DTM
// offers the frame, each with an id, a label and the ProgId of its GUI.
using System;

namespace SELBERO.DTM.Functions
{
    public enum FunctionTags { Configuration = 100, Help = 190, Monitor = 200, About = 300 }

    public enum enumUIStandardType { UserControl }

    public abstract class UIFunction
    {
        protected UIFunction(int id, string progid, string labelKey)
        {
            Id = id;
            ProgId = progid;
            LabelKey = labelKey;
        }

        public int Id { get; private set; }
        public string ProgId { get; private set; }
        public string LabelKey { get; private set; }
    }

    /// <summary>
    /// A standard function: its label is the name of its FunctionTags value.
    /// </summary>
    public class UIStandardFunction : UIFunction
    {
        public UIStandardFunction(int id, string progid, enumUIStandardType type)
            : base(id, progid, Enum.IsDefined(typeof(FunctionTags), id) ? ((FunctionTags)id).ToString() : id.ToString())
        {
            Type = type;
        }

        public enumUIStandardType Type { get; private set; }

        /// <summary>
        /// The print menu that documents what the function shows.
        /// </summary>
        public Enum PrintVariable { get; set; }
    }

    public class UIUserFunction : UIFunction
    {
        public UIUserFunction(int id, string progid, Enum label)
            : base(id, progid, label.ToString())
        {
        }
    }
}

// Stand-in for the maker's UI base library SELBERO.PF.BaseUi (missing): clsTileDescriptionItem, one
// tile of a tree item: a variable whose caption and value the parent's tile page shows.
namespace SELBERO.PF.BaseUi.Classes
{
    public class clsTileDescriptionItem
    {
        #region Constructor

        /// <summary>
        /// option and width are kept as given (the tile page here lays tiles out in rows).
        /// </summary>
        public clsTileDescriptionItem(enumDataset dataset, string variable, enumTileItemValueType valueType, bool option, int width)
        {
            Dataset = dataset;
            Variable = variable ?? "";
            ValueType = valueType;
            Option = option;
            Width = width;
        }
        #endregion

        #region Properties

        public enumDataset Dataset { get; }

        /// <summary>Name of the data item the tile shows.</summary>
        public string Variable { get; }

        public enumTileItemValueType ValueType { get; }

        public bool Option { get; }

        public int Width { get; }
        #endregion
    }
}

// Stand-in for the maker's UI base library SELBERO.PF.BaseUi (missing): the enums of its tree container.
namespace SELBERO.PF.BaseUi.Classes
{
    #region Enums

    /// <summary>
    /// What selecting a tree item shows: LoadTilesFromControl a page with the tiles of the items
    /// below it; LoadTiles and LoadControl the item's control (LoadTiles items give their tiles to
    /// the parent).
    /// </summary>
    public enum enumTreeSymbol
    {
        LoadTilesFromControl,
        LoadTiles,
        LoadControl
    }

    /// <summary>The data set a tile reads from.</summary>
    public enum enumDataset
    {
        FacTag0000
    }

    /// <summary>What a tile shows of its variable.</summary>
    public enum enumTileItemValueType
    {
        ValueAndUnit
    }

    #endregion
}

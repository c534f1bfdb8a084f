// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): the enums its controls share.
namespace SELBERO.BaseUI
{
    #region Enums

    /// <summary>
    /// How a control uses label texts; the GUIs here only use None.
    /// </summary>
    public enum enumLabelUsage
    {
        None
    }

    /// <summary>
    /// When a control writes its value. Both modes write through the business object's
    /// WriteGUIValue as soon as the control's value is committed.
    /// </summary>
    public enum enumWriteValueMode
    {
        OnControlChanged,
        Immediatetly
    }

    #endregion
}

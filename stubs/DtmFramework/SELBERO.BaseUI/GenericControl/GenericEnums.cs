// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): the enums of its generic controls.
namespace SELBERO.BaseUI.GenericControl
{
    #region Enums

    /// <summary>What a list shows of an entry (kept as set; the lists here show labels).</summary>
    public enum enumSDKShowEnumItems
    {
        Value,
        Title
    }

    /// <summary>Visibility of a control's status sign; the GUIs here keep it collapsed.</summary>
    public enum enumStatusVisibilty
    {
        Collapsed
    }

    /// <summary>
    /// The editor of a ctrlVariableControl: a text box that writes the value, a drop-down list of
    /// the value=label| entries of ComboBoxItemVariable, a button (a click writes 1), a label.
    /// </summary>
    public enum enumVariableControlType
    {
        TextBox,
        ComboBox,
        ComboBoxButton,
        ComboBoxLabel
    }

    #endregion
}

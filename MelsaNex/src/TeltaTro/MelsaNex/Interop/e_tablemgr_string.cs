namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The host's string resources of the layer control's status texts (GetResString). The
    /// numbers are those of the host stand-in.
    /// </summary>
    public enum e_tablemgr_string
    {
        STRING_LAYER_ADDED = 3270,
        STRING_MULTIPLE_LAYERS_ADDED,
        STRING_LAYER_REMOVED,
        STRING_MULTIPLE_LAYERS_REMOVED,
        STRING_CTRL_ADD_GROUP,
        STRING_CTRL_SINGLE_ITEM_SELECTED,
        STRING_CTRL_MULTIPLE_ITEMS_SELECTED,
        STRING_CTRL_SINGLE_OVERRIDE_SELECTED,
        STRING_CTRL_MULTIPLE_OVERRIDES_SELECTED,
        STRING_LIBSERVICE_DISABLED
    }
}

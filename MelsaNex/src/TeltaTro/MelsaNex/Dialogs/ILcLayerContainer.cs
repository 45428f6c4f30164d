namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The tree of maps, groups, layers and overrides inside the layer control's view.
    /// </summary>
    public interface ILcLayerContainer
    {
        bool ShowToolTips { get; set; }

        bool ShowLayerTypeIcons { get; set; }

        bool ShowFriendlyNames { get; set; }

        bool ReadFriendlyNamesFromTabFile { get; set; }

        MapDisplayCriteria MapDisplayCriteria { get; set; }

        bool RecycleControls { get; set; }

        void ClearSelection();

        /// <summary>
        /// Clears the selection; with notify false the controller is not told.
        /// </summary>
        void ClearSelection(bool notify);

        /// <summary>
        /// Adds the item to the selection; with notify the controller is told, with makeCurrent
        /// it becomes the focused item, with expand its map and groups open, with scrollIntoView
        /// it is scrolled to.
        /// </summary>
        void SelectItem(ItemId itemId, LayerDefinition layerDef, bool notify, bool makeCurrent, bool expand, bool scrollIntoView);

        /// <summary>
        /// Adds the map's layer layerId, or its group groupId when layerId is 0, to the selection.
        /// </summary>
        void SelectItem(MapDefinition mapDef, int layerId, int groupId, bool makeCurrent, bool expand, bool scrollIntoView);

        /// <summary>
        /// Selects count items of the group (0: the map's top level) from its position-th member.
        /// </summary>
        void SelectGroupMembers(MapDefinition mapDef, int groupId, int position, int count);

        void SetItemIsExpanded(ItemId itemId, bool isExpanded);

        /// <summary>
        /// Starts editing the name of the focused item.
        /// </summary>
        void EditItemName();

        void FinishPendingNameEdit(bool apply);

        /// <summary>
        /// The host's selection changed: the layers' selection marks are shown again.
        /// </summary>
        void OnTableSelectionChanged();

        /// <summary>
        /// Ungroups the selected group (all its nested groups too with all).
        /// </summary>
        void Ungroup(bool all);
    }
}

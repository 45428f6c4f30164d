using System;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer control's view (the docked pane or the modal dialog) as its controller drives it.
    /// </summary>
    public interface ILcView
    {
        ILcController LcController { get; set; }

        ILcLayerContainer LcLayerContainer { get; }

        /// <summary>
        /// The selected items, in list order.
        /// </summary>
        List<ItemId> SelectionCollection { get; }

        UIntPtr ActiveWindowID { get; set; }

        string StatusText { get; set; }

        bool ShowRemovalConfirmations { get; set; }

        bool IsMoveUpEnabled { get; set; }

        bool IsMoveDownEnabled { get; set; }

        bool IsAddLayerDialogEnabled { get; set; }

        bool IsAutomaticRedrawEnabled { get; set; }

        bool IsLabelPriorityEnabled { get; set; }

        bool DlgOverHideAdd { get; set; }

        bool DlgOverHideRemove { get; set; }

        bool DlgOverHideUp { get; set; }

        bool DlgOverHideDown { get; set; }

        bool DlgOverHideDisplay { get; set; }

        bool DlgOverHideLabel { get; set; }

        bool DlgOverHideTheme { get; set; }

        bool DlgOverHideHotlink { get; set; }

        bool DlgOverHideHelp { get; set; }

        /// <summary>
        /// Shows the controller's maps again, keeping the selection.
        /// </summary>
        void UpdateList();

        void UpdateList(bool keepSelection);

        void UpdateList(MapDefinition mapDef);

        void UpdateList(MapDefinition mapDef, int[] layerIds);

        void UpdateGroup(MapDefinition mapDef, int[] groupIds);

        void AddNewMap(MapDefinition mapDef);

        void RemoveMapItem(UIntPtr mapId);

        void RemoveLayerItem(UIntPtr mapId, int layerId, bool isGroup);

        void UngroupLayerItem(UIntPtr mapId, int groupId);

        void UpdateMapTitle(UIntPtr mapId, string title);

        void UpdateMapSelectableLabels(UIntPtr mapId, bool selectable);

        void ForceAutomaticRedrawOn();

        /// <summary>
        /// Asks to confirm the removal of the selected items when confirmations are on; true to go on.
        /// </summary>
        bool ConfirmRemovals();
    }
}

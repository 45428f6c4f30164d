using System;
using System.Windows;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The layer control's controller as its view calls it.
    /// </summary>
    public interface ILcController
    {
        /// <summary>
        /// The maps the view shows.
        /// </summary>
        LcViewInfo ViewInfo { get; }

        bool ShouldViewShowMap(UIntPtr MapId);

        void OnSelectionChanged(bool bShowCount);

        void OnDoubleClick();

        void ShowContextMenus(Point clickPoint);

        /// <summary>
        /// The selection was dropped above (-1), onto (0) or below (+1) the target.
        /// </summary>
        void OnDrop(LayerDefinition targetLayer, int relativePosition);

        void RenameMap(UIntPtr winID, string s);

        void RenameGroup(UIntPtr winID, int grpID, string s);

        void RenameLayer(UIntPtr winID, int lyrID, string s);

        void InvokeAddLayerView(bool bAddToGroup);

        void RemoveSelectedLayers();

        void OnMoveUpClicked();

        void OnMoveDownClicked();

        void InvokeDisplayPropsView(int nActiveTab);

        void InvokeThemeOptionsView();

        void InvokeHotlinkPropsView();

        void InvokeLabelPriorityView();

        void InvokeOptionsView();

        void FreezeMap(bool bFreeze);

        void Ungroup(UIntPtr mapId, int groupId, bool bUngroupAll);

        void ShowHelp();
    }
}

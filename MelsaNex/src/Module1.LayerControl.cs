using System;
using System.Windows.Interop;
using TeltaTro.MelsaNex;
using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Interop;

internal partial class Module1
{
    /// <summary>
    /// The dock window of the layer control.
    /// </summary>
    private const int LcPaneId = 31;

    private const int WS_CHILD = 0x40000000;
    private const int WS_CLIPCHILDREN = 0x02000000;

    /// <summary>
    /// Shows the layer control pane; the first call makes its view and controller and registers
    /// the pane with the docking manager.
    /// </summary>
    internal static unsafe void ShowLcDialog(short bReparent)
    {
        if (!DialogControllers.bLcStarted)
        {
            InteropUtility.ShowWaitCursor();
            if (0 == bReparent)
            {
                LcView view = new LcView();
                HwndSourceParameters parameters = new HwndSourceParameters("Layer Control");
                parameters.ParentWindow = (IntPtr)get_frame_hwnd();
                parameters.WindowStyle = WS_CHILD | WS_CLIPCHILDREN;
                HwndSource source = new HwndSource(parameters);
                source.RootVisual = view;
                LcController controller = new LcController(EventBroker.GetEventBroker(), source, view, true, ControllerIdentifier.LayerControl);
                DialogControllers.LcController = controller;
                // Closing the pane suspends its controller.
                DockingManager.GetDockingManager().PaneClosed += DockingManager_PaneClosed;
                RegisterDockWindow((HWND__*)source.Handle.ToPointer(), LcPaneId, 1, 1);
                DockingManager.GetDockingManager().SetPaneTitle(LcPaneId, "Layer Control");
                DialogControllers.bLcStarted = true;
            }
        }
        else if (DockingManager.GetDockingManager().IsPaneClosed(LcPaneId))
        {
            // Closing the pane suspended its controller: shown again, it reattaches and reloads.
            DialogControllers.LcController.Unsuspend();
        }
        ShowDockWindow(LcPaneId);
    }

    /// <summary>
    /// The last layer and group ids AddViewLayers gave; UpdateLayerList sets them to 0 first.
    /// </summary>
    internal static int CurrentLayerId;
    internal static int CurrentGroupId;

    /// <summary>
    /// Adds the layers and groups of a host layer list to the map's list, top to bottom and
    /// depth first; layers and groups are numbered apart, each in the order they come.
    /// </summary>
    internal static unsafe void AddViewLayers(PropertyCollection<LayerDefinition> layerList, MapDefinition mapDef, LayerList* viewLayers, int parentGroup)
    {
        if (viewLayers == null)
        {
            return;
        }
        for (int i = 0; i < viewLayers->count; i++)
        {
            LayerListEntry* entry = viewLayers->entries + i;
            if (entry->group != null)
            {
                int groupId = ++CurrentGroupId;
                LayerDefinition groupDef = new LayerDefinition(LayerType.Group, new LcDisplayPropsInfo(), new LcLabelPropsInfo());
                groupDef.Id = groupId;
                groupDef.ParentGroup = parentGroup;
                groupDef.MapId = mapDef.Id;
                groupDef.mapDef = mapDef;
                groupDef.Title.Value = new string(entry->name);
                groupDef.Visible.Value = entry->visible != 0;
                groupDef.Reset();
                layerList.Add(groupDef);
                AddViewLayers(layerList, mapDef, entry->group, groupId);
            }
            else if (entry->layer != null)
            {
                layerList.Add(LcModelOps.GetViewLayerDefinition(entry->layer, mapDef, ++CurrentLayerId, parentGroup));
            }
        }
    }
}

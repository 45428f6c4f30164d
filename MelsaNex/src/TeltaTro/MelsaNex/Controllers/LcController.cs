/*
 * Mediates between a layer list view (ILcView) and the host's map model. User actions on the view
 * become edits of the cached LcViewInfo or queued MB statements that LcModelOps.ApplyChanges runs,
 * and EventBroker notifications become targeted refreshes of that model and the view. Shared state
 * is _viewInfo, created on first read of ViewInfo, and _bFreezeMap, which every apply passes
 * along. Methods that edit the model themselves detach ViewInfo_DirtyChanged first and reattach it
 * after, so the dirty handler does not also commit those edits. Suspend and Unsuspend drop and
 * restore the broker subscriptions around an emptied model.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Preferences;
using System.Windows.Interop;
using System.Windows;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Controllers
{
    public unsafe partial class LcController : ILcController
    {
        //static member for tracking current parent when add by clicking thru
        static public int TmpLcParent;

        // Context menu ids shown for the layer control items
        private const int CONTEXT_MENU_LAYER = 33;
        /// <summary>
        /// Passed to InteropUtility.DisplayContextMenu by ShowContextMenus; the values are menu ids
        /// understood by the host, so changing one selects a different host menu rather than
        /// renaming anything here.
        /// </summary>
        private const int CONTEXT_MENU_MAP = 34;
        private const int CONTEXT_MENU_GROUP = 35;
        private const int CONTEXT_MENU_OVERRIDE = 38;

        // Window messages handled by the hook
        private const int WM_SIZE = 0x0005;
        /// <summary>
        /// Standard Win32 message ids. On WM_SIZE, HwndSourceHookHandler finishes a pending name
        /// edit. On WM_WINDOWPOSCHANGING, it checks whether the frame window is minimized.
        /// </summary>
        private const int WM_WINDOWPOSCHANGING = 0x0046;

        #region Data members
        //indentifies type of Layer Control controlled by this controller
        private ControllerIdentifier _controllerId;

        //The view information
        LcViewInfo _viewInfo;

        //Boolean to indicate whether the Freeze Map Display button has been pressed.
        bool _bFreezeMap;

        //Boolean to indicate whether the LayerControl is currently docked or floating.
        bool _bDockable;

        // represents the Library Service mode in LibSvc-AE Prefs.  
        bool _bIsLibraryServiceEnabled;

        //to know if the tblmgr is in view or edit mode
        bool _bIsViewEditing;

        /// <summary>
        /// Window source of the hosting pane. It may be null, in which case the constructor
        /// installs no message hook. HwndSourceHookHandler compares each incoming hwnd with its
        /// Handle, so messages for other windows are ignored.
        /// </summary>
        HwndSource _hwndSource;

        //Dialog 
        ILcView _lcView;

        // This is the event broker we are listening on
        EventBroker _eventBroker;

        /// <summary>
        /// Set to zero by RemoveSelectedLayers and incremented by EventBroker_LayerRemoved for each
        /// removal event whose map is known. RemoveSelectedLayers reads it right after
        /// LayerRemoveUpdate returns, so the status reports the events counted up to that point.
        /// </summary>
        int _removedLayerCount;

        /// <summary>
        /// True only while OnLayerSelectionFromOtherControllerChanged copies a foreign selection
        /// into this view. OnSelectionChanged checks it so that copied selection is not broadcast
        /// back to the broker, and SynchronizingLayerSelections exposes it to the view.
        /// </summary>
        bool _synchronizingLayerSelections;

        /// <summary>
        /// Picker kind last opened by ShowPickerDialog or ShowMultiPassPickerDialog.
        /// TurnOnStyleOverride reads it later, including from preview callbacks, to decide which
        /// layers hold objects of that kind.
        /// </summary>
        StyleDialogType _styleDialogType;

        /// <summary>
        /// Records whether ViewInfo_DirtyChanged is currently attached to _viewInfo.DirtyChanged.
        /// This lets SubscribeViewInfoDirtyChanged be called repeatedly with the same value without
        /// adding the handler twice or removing one that is absent.
        /// </summary>
        bool _subscribedDirtyChanged;
        #endregion

        /// <summary>
        /// Wires the controller to the broker, window hook and view, applies the layer-control
        /// preferences, then reads the model. _lcView.LcController is assigned before any view
        /// property or UpdateList call, and the ViewInfo read near the end creates _viewInfo if
        /// nothing earlier did. Many methods later use _viewInfo directly through the field rather
        /// than the property.
        /// </summary>
        public LcController(EventBroker eventBroker, HwndSource hwndSource, ILcView lcView, bool bDockable, ControllerIdentifier ciControllerIdentifier)
        {
            _synchronizingLayerSelections = false;

            _controllerId = ciControllerIdentifier;

            // The library service mode is sampled once here. Afterwards LibraryServiceChanged
            // keeps _bIsLibraryServiceEnabled current while that subscription exists, and
            // Unsuspend samples the mode again.
            eLibServiceMode nType = Methods.GetLibraryServiceInteractionMode();
            _bIsLibraryServiceEnabled = (nType == eLibServiceMode.Connected);

            _eventBroker = eventBroker;
            _hwndSource = hwndSource;
            _lcView = lcView;
            _bDockable = bDockable;
            _subscribedDirtyChanged = false;

            // list the ones we watch from now on
            _bFreezeMap = false;
            // Suspend, Unsuspend and EventBroker_ApplicationClosing detach and reattach handlers
            // by constructing new delegates. Removal still works because delegates to the same
            // method on the same instance compare equal. A new subscription added here has to be
            // mirrored in those places to keep attach and detach balanced.
            _eventBroker.LayerChanged += new LayerEventHandler(   EventBroker_LayerChanged      );
            _eventBroker.GroupLayerChanged += new LayerEventHandler(EventBroker_GroupLayerChanged   );
            _eventBroker.LayerAdded   += new LayerEventHandler(   EventBroker_LayerAdded        );
            _eventBroker.LayerRemoved += new LayerEventHandler(   EventBroker_LayerRemoved      );
            _eventBroker.LayerReordered += new LayerEventHandler( EventBroker_LayerReordered    );
            _eventBroker.ApplicationClosing += new EventHandler(  EventBroker_ApplicationClosing);
            _eventBroker.MapOpened    += new LayerEventHandler(   EventBroker_MapOpened         );
            _eventBroker.MdiWindowClosed += new WindowEventHandler(EventBroker_MdiWindowClosed   );
            _eventBroker.WindowVisibilityChanged += new WindowEventHandler(EventBroker_WindowVisibilityChanged);
            _eventBroker.ZoomChanged  += new WindowEventHandler(  EventBroker_ZoomChanged       );
            _eventBroker.DistanceUnitsChanged += new WindowEventHandler( EventBroker_DistanceUnitsChanged );
            _eventBroker.MultipleWindowsAdded += new MultipleWindowEventHandler( EventBroker_MultipleWindowsAdded );
            _eventBroker.CloseAllExecuted += new MultipleWindowEventHandler( EventBroker_CloseAllExecuted );
            _eventBroker.CommandExecuted += new CommandEventHandler( EventBroker_CommandExecuted );

            _eventBroker.ActiveMdiWindowChanged += new LayerEventHandler(EventBroker_ActiveMdiWindowChanged);
            _eventBroker.SelectionChanged += new EventHandler(           EventBroker_SelectionChanged);
            _eventBroker.WindowTitleChanged += new WindowEventHandler(   EventBroker_WindowTitleChanged);
            _eventBroker.SelectableLabelsChanged += new WindowEventHandler(EventBroker_SelectableLabelsChanged);

            // The library-service subscription depends on Methods.bOleServer being 0. The same
            // test guards its removal in Suspend and EventBroker_ApplicationClosing and its
            // re-adding in Unsuspend, so the pairs stay balanced.
            if (Methods.bOleServer == 0)
                DialogControllers.LibraryServiceController.LibraryServiceChanged += new LibraryServiceEventHandler( LibraryServiceChanged );

            // The hook sees every message for this window source; HwndSourceHookHandler only acts
            // when the hwnd is this source's own handle, and it never marks a message handled.
            if (_hwndSource != null)            
                _hwndSource.AddHook(new HwndSourceHook(HwndSourceHookHandler));
           
            // The view gets its back-reference before the preference setters and UpdateList below,
            // so view code run by those calls can already reach this controller.
            _lcView.LcController = this;

            // apply user preferences
            _lcView.LcLayerContainer.ShowToolTips = ProPrefs.LayerControl.ShowToolTips;
            _lcView.ShowRemovalConfirmations = ProPrefs.LayerControl.ConfirmLayerRemoval;
            _lcView.LcLayerContainer.ShowLayerTypeIcons = ProPrefs.LayerControl.ShowLayerTypeIcons;
            _lcView.LcLayerContainer.ShowFriendlyNames = ProPrefs.LayerControl.ShowFriendlyNames;
            _lcView.LcLayerContainer.ReadFriendlyNamesFromTabFile = ProPrefs.LayerControl.ReadFriendlyNameFromTabFile;


            // Both preferences are read and then passed to ApplyMapDisplayCriteriaToView, where
            // hide takes precedence over collapse. Its change result is ignored here because the
            // list is built afterwards anyway.
            bool bHideInactive = ProPrefs.LayerControl.HideInactiveMaps;
            bool bCollapseInactive = ProPrefs.LayerControl.CollapseInactiveMaps;

            ApplyMapDisplayCriteriaToView(bHideInactive, bCollapseInactive);
            
            // set the window ID in the title window in the situation where no
            // windows are open.
            UIntPtr active_id = (UIntPtr)InteropUtility.GetActiveMapWindow(1);
            // The active map window id is stored even when no document window is valid.
            // IsAddLayerDialogEnabled is set only when the id names a valid document window;
            // otherwise the view keeps whatever value it started with.
            _lcView.ActiveWindowID = active_id;
            if ( InteropUtility.IsValidDocumentWindowId( _lcView.ActiveWindowID.ToPointer() ) )
            {
                // Window type 1 is treated throughout this class as a map window. Any other
                // document window type leaves adding layers disabled.
                if ( InteropUtility.GetWindowType( _lcView.ActiveWindowID.ToPointer() )==1 )
                {
                    _lcView.IsAddLayerDialogEnabled = true;
                }
                else
                {
                    _lcView.IsAddLayerDialogEnabled = false;
                }
            }
            _lcView.UpdateList();

            // Automatic redraw is offered only when at least one map is loaded. Reading ViewInfo
            // here creates and fills _viewInfo if it does not exist yet.
            if (ViewInfo != null  &&  ViewInfo.Maps != null &&  ViewInfo.Maps.Count > 0)
                _lcView.IsAutomaticRedrawEnabled = true;
            else
                _lcView.IsAutomaticRedrawEnabled = false;

        }

        //
        // Properties
        //
        public virtual LcViewInfo ViewInfo
        {
            // Built lazily, once. GetLcViewInfo fills a new model, then Reset runs, and only then
            // is DirtyChanged attached. As a result, the fill and reset are never answered by
            // ViewInfo_DirtyChanged calling ApplyChanges.
            get
            {
                if (_viewInfo == null)
                {
                    _viewInfo = new LcViewInfo();
                    LcModelOps.GetLcViewInfo(_viewInfo, false);
                    _viewInfo.Reset();
                    SubscribeViewInfoDirtyChanged(true);
                }
                
                return _viewInfo;
            }
        }

        /// <summary>
        /// Asked of the host on every read; nothing is cached in the controller.
        /// </summary>
        public virtual string SelectionTableName
        {
            get
            {
                return InteropUtility.GetSelectionTableName();
            }
        }

        public virtual HwndSource LcHwndSource
        {
            get
            {
                return _hwndSource;
            }
        }

        public virtual ILcView LcView
        {
            get
            {
                return _lcView;
            }
        }

        //
        // Methods
        //

        public ControllerIdentifier GetControllerIdentifier()
        {                                             
            return _controllerId;
        }

        /// <summary>
        /// Every item may extend the selection in this controller; the item id is not consulted.
        /// The method is virtual so a derived controller can narrow the rule.
        /// </summary>
        public virtual bool AllowSelectionExtension(ItemId itemId)
        {
            return true;
        }

        /// <summary>
        /// Mirrors a selection made in another controller. It clears this view's selection without
        /// notification, selects each id that still resolves in this model, expands the parent
        /// group of grouped layers, and then runs OnSelectionChanged once. Ids unknown to this
        /// model are skipped, so the mirrored selection can be smaller than the source.
        /// </summary>
        public virtual void OnLayerSelectionFromOtherControllerChanged(List<ItemId> itemIdList)
        {
            // need to synchronize the selections between the Layer Control and Thematics Window.
            _synchronizingLayerSelections = true;
            _lcView.LcLayerContainer.ClearSelection(false);

            LayerDefinition layerDef;
            foreach (ItemId itemId in itemIdList)
            {
               
                // Lookup goes through _viewInfo directly, so the model must already exist; ids not
                // found return null and are skipped.
                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, itemId);
                if (layerDef != null) 
                {                   
                    _lcView.LcLayerContainer.SelectItem(itemId, layerDef, false, false, false, false);
                    // A selected layer inside a group gets its group expanded, so the item is
                    // visible after the selection is copied over.
                    if (layerDef.ParentGroup > 0)
                        _lcView.LcLayerContainer.SetItemIsExpanded(new ItemId(layerDef.MapId, 0, layerDef.ParentGroup), true);
                }
            }

            OnSelectionChanged(true);

            // turn this off only after the OnSelectionChanged() because this call is what fires the
            // SelectionChangedEvent that we would like to ignore if coming in the via the Thematics tab event.
            _synchronizingLayerSelections = false;
        }

        /// <summary>
        /// Applies another controller's expand or collapse only to items this model knows; an
        /// unknown id leaves the container untouched.
        /// </summary>
        public virtual void OnLayerExpansionFromOtherControllerChanged(ItemId item, bool isExpanded)
        {
            LayerDefinition layerDef;

            layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
            if (layerDef != null) 
            {
                _lcView.LcLayerContainer.SetItemIsExpanded(item, isExpanded);
            }
			
		}
		
		/// <summary>
		/// Pushes changed option values into the view and rebuilds the list at most once.
		/// bCollaspInactiveUpdate collects every change needing a redraw; a friendly-name change
		/// also re-reads layer definitions. Example: only ShowToolTips differs, so the flag is set,
		/// no definitions are re-read, and one UpdateList(false) follows. A null info does nothing.
		/// </summary>
		public void UpdateFromOptionsInfo( LcOptionsInfo info )
        {
            if (info != null)
            {
                bool bCollaspInactiveUpdate = false;
                bool bShowFriendlyNamesUpdate = false;
                // update any prefs
                if( info.ShowToolTips.Value != _lcView.LcLayerContainer.ShowToolTips )
                {
                    _lcView.LcLayerContainer.ShowToolTips = info.ShowToolTips.Value;
                    bCollaspInactiveUpdate = true;
                }
                if( info.ShowLayerTypeIcons.Value != _lcView.LcLayerContainer.ShowLayerTypeIcons )
                {
                    _lcView.LcLayerContainer.ShowLayerTypeIcons = info.ShowLayerTypeIcons.Value;
                    bCollaspInactiveUpdate = true;
                }

                // Removal confirmation only affects prompting, so it is copied every time without
                // forcing a rebuild.
                _lcView.ShowRemovalConfirmations = info.ConfirmLayerRemoval.Value;

                // The call sits on the left of the OR so it always runs; with the flag first,
                // short-circuiting would skip applying the display criteria once an earlier change
                // had set it.
                bCollaspInactiveUpdate = ApplyMapDisplayCriteriaToView(info.HideInactiveMaps.Value, info.CollapseInactiveMaps.Value) || bCollaspInactiveUpdate;

                if (info.ShowFriendlyNames.Value != _lcView.LcLayerContainer.ShowFriendlyNames)
                {
                    _lcView.LcLayerContainer.ShowFriendlyNames = info.ShowFriendlyNames.Value;
                    bCollaspInactiveUpdate = true;
                    bShowFriendlyNamesUpdate = true;
                }
                // A change to reading names from tab files re-reads all layer definitions and
                // rebuilds in one go. That path also covers a simultaneous friendly-name change,
                // which is why the else branch is skipped.
                if ( info.ReadFriendlyNameFromTabFile.Value != _lcView.LcLayerContainer.ReadFriendlyNamesFromTabFile)
                {
                    _lcView.LcLayerContainer.ReadFriendlyNamesFromTabFile = info.ReadFriendlyNameFromTabFile.Value;
                    LcModelOps.UpdateAllMapsLayersDefinitions(ViewInfo);
                    _lcView.UpdateList(false);
                }
                else if (bCollaspInactiveUpdate)
                {
                    if( bShowFriendlyNamesUpdate )
                        LcModelOps.UpdateAllMapsLayersDefinitions(ViewInfo);

                    _lcView.UpdateList(false);
                }
           }
        }

        /// <summary>
        /// A double-click on a single selected item opens display properties for drawable layer
        /// kinds, or the theme editor for a theme. Multi-selections, negative layer ids, unresolved
        /// items and all other layer types do nothing.
        /// </summary>
        public virtual void OnDoubleClick()
        {
            ItemId item;
            LayerDefinition layerDef;

            List<ItemId> itemIdList = _lcView.SelectionCollection;
            
            // Must be a single selection for double-click to have any effect
            if (itemIdList.Count == 1)
            {
                item = itemIdList[0];
                if (item.LayerId >= 0)  // must be a Map or Layer. Layer ids start at 0
                {
                    // Reads _viewInfo through the field; a null definition means the item is no
                    // longer in the model and the click is ignored.
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null)
                    {
                        if( ( layerDef.Type == LayerType.Vector ) ||
                            ( layerDef.Type == LayerType.Raster ) ||
                            ( layerDef.Type == LayerType.Seamless ) ||
                            ( layerDef.Type == LayerType.OutOfBoundsRaster) ||
                            ( layerDef.Type == LayerType.Grid ) ||
                            ( layerDef.Type == LayerType.Tab3d) ||
                            ( layerDef.Type == LayerType.TileServer) ||
                            ( layerDef.Type == LayerType.Webservice) )
                        {
                            // Launch the LcDisplayPropsController
                            InvokeDisplayPropsView(-1);
                        }
                        else if (layerDef.Type == LayerType.Theme)
                        {
                            // Launch the Theme Editor
                            InvokeThemeOptionsView();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each style button first refreshes the status with the live selection count, since any
        /// nonzero argument to ShowSelectionCount means recount. It then opens its picker with
        /// checkLayerContainsType true, so only layers holding that object kind take part.
        /// </summary>
        public virtual void OnSymbolStyleClicked()
        {
            ShowSelectionCount(-1);
            ShowPickerDialog(StyleDialogType.SymbolPicker, true);
        }

        public virtual void  OnLineStyleClicked()
        {
            ShowSelectionCount(-1);
            ShowPickerDialog(StyleDialogType.LinePicker, true);
        }

        public virtual void OnRegionStyleClicked()
        {
            ShowSelectionCount(-1);
            ShowPickerDialog(StyleDialogType.RegionPicker, true);
        }

        public virtual void OnTextStyleClicked()
        {
            ShowSelectionCount(-1);
            ShowPickerDialog(StyleDialogType.FontPicker, true);
        }
      
        /// <summary>
        /// Extends the selection with dependent themes, asks LcModelOps for the definition the
        /// block should land against, and reuses the drop path with relativePosition -1. A null
        /// target leaves the order unchanged. OnDrop extends the selection again, which finds
        /// nothing new.
        /// </summary>
        public virtual void OnMoveUpClicked()
        {                        
            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            if (itemIdList!=null  &&  itemIdList.Count >= 1) 
            {
                LayerDefinition targetDef = LcModelOps.GetLayerDefForMoveUp(_viewInfo, itemIdList);
                if (targetDef != null)
                    OnDrop(targetDef, -1);
            }
        }

        /// <summary>
        /// Counterpart of OnMoveUpClicked: the target comes from GetLayerDefForMoveDown and the
        /// drop is made with relativePosition +1.
        /// </summary>
        public virtual void OnMoveDownClicked()
        {            
            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);           
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            if (itemIdList != null && itemIdList.Count >= 1)
            {
                LayerDefinition targetDef = LcModelOps.GetLayerDefForMoveDown(_viewInfo, itemIdList);
                if (targetDef != null)
                    OnDrop(targetDef, +1);
            }
        }

        /// <summary>
        /// Turns a drop of the current selection onto targetLayer into one MB statement, queues it
        /// on the target map and applies it. The sign of relativePosition picks the side of the
        /// target. 0, or +1 on an expanded group, drops inside a group target. The statement is an
        /// override copy, a copy between maps, or a reorder within one map. Afterwards the moved
        /// items are reselected.
        /// </summary>
        public virtual void OnDrop(LayerDefinition targetLayer, int relativePosition)
        {
            int positionInGroup = 0;
            UIntPtr targetMapId = UIntPtr.Zero;

            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);

            List<ItemId> dragItemIdList = _lcView.SelectionCollection;

            LayerDefinition targetDef = targetLayer;   // The def for the layer items are dropped onto.
            
            bool bContiguousSelection = true;
            bool bDragFromMap = false;

            if (dragItemIdList != null && dragItemIdList.Count >= 1) 
            {
                // The target map comes from the dropped-on layer, not from the dragged items; an
                // unknown map skips the whole drop.
                targetMapId = targetLayer.MapId;

                MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, targetMapId.ToPointer());
                if (mapDef != null) 
                {
                    // Are we calculating a target for a Theme which takes a FeatureLayer's movements?
                    if (targetLayer.Type == LayerType.Tab3d  ||  targetLayer.Type == LayerType.Seamless)
                    {
                        // For Tab3d and Seamless targets, positions are computed from the
                        // definition found at (MapId, ParentLayer, -1) rather than from the
                        // dropped-on item itself; targetLayer keeps its original value for the map
                        // id and override cases below.
                        ItemId overrideId = new ItemId(targetLayer.MapId, targetLayer.ParentLayer, -1);
                        targetDef = LcModelOps.GetLayerDefinition(_viewInfo, overrideId);
                    }
                
                    // note when relative position is -- this case not handled in reorder.
                    // it is only handled on drop case.
                    
                    int nDropIndex = LcModelOps.GetLayerIndex(mapDef, targetDef, relativePosition);
                    // When dropping before a non-group item, the index from GetLayerIndex moves
                    // down one but never below 1. Example: nDropIndex 3 with relativePosition -1
                    // becomes 2, while 1 stays 1. Loops over Layers in this class begin at index
                    // 1, leaving entry 0 alone.
                    if (targetDef.Type != LayerType.GroupLayer && relativePosition < 0 && nDropIndex > 1)
                    {
                        nDropIndex--;
                    }
                    int parentId;
                    // Dropping on a group with 0, or with +1 while it is expanded, places the
                    // items first inside it and expands it. Every other case places them beside
                    // the target, inside the target's own parent group.
                    if (targetDef.Type == LayerType.GroupLayer && (relativePosition == 0 || (relativePosition == 1 && targetDef.IsExpanded == true)))
                    {
                        // Drop gets placed inside the group
                        // The group should be expanded if not already.
                        positionInGroup = 0;
                        parentId = targetDef.Id;
                        targetDef.IsExpanded = true;
                    }
                    else
                    {
                        parentId = targetDef.ParentGroup;
                        positionInGroup = LcModelOps.GetPositionInGroup(mapDef, targetDef, dragItemIdList);
                        // Before-target drops reduce the in-group position by one. At top level
                        // (parentId 0) this happens only from above 1; inside a group, from 1
                        // upward. Examples: top level, 2 becomes 1 and 1 stays 1; inside a group,
                        // 1 becomes 0.
                        if (relativePosition < 0)
                        {
                            if (parentId == 0)
                            {
                                if (positionInGroup > 1)
                                    positionInGroup--;
                            }
                            else if (positionInGroup >= 1)
                                positionInGroup--;
                        }

                    }

                    // The next chunk of code checks to see that all items are at the same level
                    // of the hierarchy, that there is no dragging from map to map,
                    // and sets booleans that define the drag drop situation to be used later.
                    int parentGroup = -1;
                    bContiguousSelection = true;
                    bool bDraggingAGroup = false;
                    LayerDefinition dragLayer;
                    ItemId dragItemZero;
                    // parentGroup starts at -1 as unset, and the first dragged item fixes it. A
                    // later item with another ParentGroup, or any item without a definition, marks
                    // the selection non-contiguous and stops the scan. bDraggingAGroup reflects
                    // only the first item's type.
                    for (int i = 0; i < dragItemIdList.Count; i++)
                    {
                        ItemId dragItem = dragItemIdList[i];
                        dragLayer = LcModelOps.GetLayerDefinition(_viewInfo, dragItem);

                        if (dragLayer == null)
                        {
                            bContiguousSelection = false;
                            break;
                        }

                        // We can drup from different groups into the same group as long as
                        // each drag item doesn't belong to a (different) group selected 
                        // on the Control itself. Do that handling here.
                        if (parentGroup == -1)
                        {
                            parentGroup = dragLayer.ParentGroup;
                            if (dragLayer.Type == LayerType.GroupLayer)
                                bDraggingAGroup = true;
                        }                           
                        else if (parentGroup != dragLayer.ParentGroup)
                        {
                            bContiguousSelection = false;
                            break;
                        }
                    }

                    // The first dragged item decides the kind of drop for the whole list: its
                    // override flag and its map stand for all the items.
                    dragItemZero = dragItemIdList[0];

                    string statement = null;
                    // Decide whether we are doing a reorder in same map or a drag copy to wholly different map.
                    if (dragItemZero.IsOverride)
                    {
                        // Override items are copied onto the dropped-on layer, which is expanded
                        // so the copies show under it.
                        statement = LcModelOps.GetMBForOverrideCopy(dragItemIdList, targetMapId.ToPointer(), targetLayer.Id);
                        targetLayer.IsExpanded = true;
                    }
                    else if (dragItemZero.MapId != targetMapId)
                    {
                        // Dragging from map to map. Note that mb copy object doesn't support
                        // the transfer of just Map style or just Label style, so such transfers
                        // are not possible in the drag drop case but still possible using Cut/Paste.
                        statement = LcModelOps.GetMBForDragCopy(_viewInfo, dragItemIdList, mapDef, parentId, positionInGroup, nDropIndex);
                        bDragFromMap = true;
                    }
                    else
                        statement = LcModelOps.GetMBForDragReorder(dragItemIdList, targetMapId.ToPointer(), parentId, positionInGroup);                    

                    // run the mb statement which does the reorder actual drop
                    if (statement != null)
                    {
                        // Activate the Map
                        LcModelOps.ActivateWindow(targetMapId.ToPointer());                        

                        // Statements are appended, not replaced, so anything already queued on
                        // this map runs ahead of this one in the same ApplyChanges.
                        mapDef.PendingMBStatements = mapDef.PendingMBStatements + statement;
                        LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                        // The apply changes forces a LayerContainer.RefreshList() which calls
                        // SelectItem for all the item ids selected before it did that refresh.
                        // This results in images from the control which reflect the selections even
                        // though the selections have not been applied to the underlying objects.

                        // Fix this by doing another SelectItem on all the selected groups.
                        if (!bDraggingAGroup || bDragFromMap || (bContiguousSelection && parentGroup == parentId))
                        {
                            // Reselection is skipped only when a group is dragged within one map
                            // and either the selection is mixed or its parent differs from the
                            // drop parent. Override drops select one item keyed by the target's
                            // id; other drops select nCount items starting at positionInGroup
                            // under parentId.
                            if (dragItemZero.IsOverride)
                                _lcView.LcLayerContainer.SelectGroupMembers(mapDef, parentId, targetDef.Id, 1);
                            else
                            {
                                int nCount = dragItemIdList.Count;
                                _lcView.LcLayerContainer.SelectGroupMembers(mapDef, parentId, positionInGroup, nCount);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Resets the labels of each selected vector layer to default. It batches the layers of
        /// consecutive same-map items into one command and runs the pending command whenever the
        /// map changes. Example: layers 2 and 3 of map A, then layer 1 of map B, give one command
        /// ending "Layer 2 Label Default Layer 3 Label Default " and a second for B with "Layer 1
        /// Label Default ".
        /// </summary>
        public virtual void OnClearCustomLabelsClicked()
        {
            // DirtyChanged stays detached while the commands run, so model updates they cause are
            // not answered by ViewInfo_DirtyChanged with an ApplyChanges.
            SubscribeViewInfoDirtyChanged(false);
            const string SET_MAP = " Set Map Window ";

            
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            LayerDefinition layerDef;
                        
            UIntPtr nCurrentMapId = (UIntPtr)0;
            String tmpStr = null;
            
            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId itemId = itemIdList[i];                
                
                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, itemId);
                if (layerDef != null && layerDef.MapId != UIntPtr.Zero && layerDef.Type == LayerType.Vector)
                {
                    UIntPtr nNewMapId = layerDef.MapId;

                    // The first batch starts with the full prefix. Later batches after a map
                    // change start from SET_MAP plus the window id, then clauses are appended.
                    if (tmpStr == null)
                        tmpStr = " Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(itemId.MapId.ToPointer()) + " Layer " + itemId.LayerId + " Label Default ";
                    else
                    {
                        // nCurrentMapId only moves on vector layers, so other item kinds in
                        // between do not split a batch.
                        if (nCurrentMapId !=(UIntPtr)0 && nCurrentMapId != nNewMapId )
                        {
                            InteropUtility.RunMapBasicCommand(tmpStr, false, false);
                            tmpStr = SET_MAP + InteropUtility.MapBasicWindowIDFromWindow(itemId.MapId.ToPointer()) + " ";
                        }
                        
                        tmpStr = tmpStr + "Layer " + itemId.LayerId + " Label Default ";
                    }

                    nCurrentMapId = nNewMapId;
                }
            }

            // The last batch is still pending after the loop and runs here; with no vector layer
            // selected, no command runs.
            if (tmpStr != null)            
                InteropUtility.RunMapBasicCommand(tmpStr, false, false);

            SubscribeViewInfoDirtyChanged(true);
        }
      

        /// <summary>
        /// Only a single selected map item opens map options, and that map's window is activated
        /// before ShowMapOptions is called.
        /// </summary>
        public virtual void InvokeMapOptionsView()
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            if (itemIdList.Count == 1)
            {
                ItemId item = itemIdList[0];

                if (item.IsMap)
                {
                    LcModelOps.ActivateWindow(item.MapId.ToPointer());
                    LcModelOps.ShowMapOptions();
                }
            }
        }

        /// <summary>
        /// Copies the seven layer-control preferences into an LcOptionsInfo and shows the options
        /// dialog owned by the layer-control window. On acceptance it writes them back to ProPrefs,
        /// then UpdateFromOptionsInfo compares the same values against the view. Cancelling leaves
        /// preferences and view as they were.
        /// </summary>
        public virtual void InvokeOptionsView()
        {
            LcOptionsInfo infoDialog = new LcOptionsInfo();
            infoDialog.ShowToolTips.Value = ProPrefs.LayerControl.ShowToolTips;    
            infoDialog.ConfirmLayerRemoval.Value = ProPrefs.LayerControl.ConfirmLayerRemoval;
            infoDialog.CollapseInactiveMaps.Value = ProPrefs.LayerControl.CollapseInactiveMaps;
            infoDialog.HideInactiveMaps.Value = ProPrefs.LayerControl.HideInactiveMaps;
            infoDialog.ShowLayerTypeIcons.Value = ProPrefs.LayerControl.ShowLayerTypeIcons;
            infoDialog.ShowFriendlyNames.Value = ProPrefs.LayerControl.ShowFriendlyNames;
            infoDialog.ReadFriendlyNameFromTabFile.Value = ProPrefs.LayerControl.ReadFriendlyNameFromTabFile;

            ILcOptionsController optionsController = new LcOptionsController(infoDialog);
            IntPtr hWnd = (IntPtr)Methods.obtain_dialog_owner(e_win_type.WIN_LAYER_CONTROL);

            if (optionsController.InvokeView(hWnd))
            {
                // Transfer values from infoDialog into preferences
                ProPrefs.LayerControl.ShowToolTips = infoDialog.ShowToolTips.Value;    
                ProPrefs.LayerControl.ConfirmLayerRemoval = infoDialog.ConfirmLayerRemoval.Value;
                ProPrefs.LayerControl.CollapseInactiveMaps = infoDialog.CollapseInactiveMaps.Value;
                ProPrefs.LayerControl.HideInactiveMaps = infoDialog.HideInactiveMaps.Value;
                ProPrefs.LayerControl.ShowLayerTypeIcons = infoDialog.ShowLayerTypeIcons.Value;
                ProPrefs.LayerControl.ShowFriendlyNames = infoDialog.ShowFriendlyNames.Value;
                ProPrefs.LayerControl.ReadFriendlyNameFromTabFile = infoDialog.ReadFriendlyNameFromTabFile.Value;                
                UpdateFromOptionsInfo(infoDialog);
                
            }
        }


        /// <summary>
        /// Gathers the definition of every resolvable selected item and opens display properties on
        /// the requested tab, where -1 comes from double-click and the 1 and 2 tabs from menu
        /// commands. The dialog's DisplayPropsDirtyChanged is routed to ViewInfo_DirtyChanged, so
        /// its edits are committed through ApplyChanges. The model's own DirtyChanged handler is
        /// detached meanwhile.
        /// </summary>
        public virtual void InvokeDisplayPropsView(int nActiveTab)
        {   
            LcDisplayPropsController displayController;

            SubscribeViewInfoDirtyChanged(false);

            UIntPtr mapId = (UIntPtr)0xffffffff; // Actual range is 0-0xFFFF, so use as a dummy value just in case.
            bool bMultipleMaps = false;
            LayerDefinition layerDef;

            LayerDefinitionList displayList = new LayerDefinitionList();
            List<ItemId> itemIdList = _lcView.SelectionCollection;            

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId itemId = itemIdList[i];

                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, itemId);
                if (layerDef != null)
                {
                    displayList.Add(layerDef);
                    // The first resolved item's map becomes the reference; any later item on
                    // another map sets bMultipleMaps, and no window is activated in that case.
                    if (mapId == (UIntPtr)0xffffffff)
                        mapId = itemId.MapId;
                    else if (itemId.MapId != mapId)
                        bMultipleMaps = true;
                }
            }

            displayController = new LcDisplayPropsController(displayList, false);            
            displayController.DisplayPropsDirtyChanged += new EventHandler(ViewInfo_DirtyChanged);

            // Any nonzero argument makes ShowSelectionCount recount the selection itself; only 0
            // clears the status.
            ShowSelectionCount(itemIdList.Count);
            if (bMultipleMaps == false)
            {
                LcModelOps.ActivateWindow((int)mapId);
            }

            IntPtr hWnd = (IntPtr)Methods.obtain_dialog_owner(e_win_type.WIN_LAYER_CONTROL);
            ((ILcDisplayPropsController)displayController).InvokeView(hWnd, nActiveTab);                     

            if (displayController != null)
            {
                // The routing handler is removed and the controller disposed once InvokeView
                // returns, so it no longer feeds ViewInfo_DirtyChanged afterwards.
                displayController.DisplayPropsDirtyChanged -= new EventHandler(ViewInfo_DirtyChanged);            
                ((IDisposable)displayController).Dispose();
               
            }
            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// Shows the add-layer dialog over the mappable open tables and inserts each chosen table
        /// as a new layer. The target is the active map, or the selected group's map when
        /// bAddToGroup is set and exactly one group is selected. Definitions, the add statement for
        /// nTargetGroup and any auto-theme Shade statements are applied in a single ApplyChanges.
        /// </summary>
        public virtual void InvokeAddLayerView(bool bAddToGroup)
        {
            int nWinId = InteropUtility.GetActiveMapWindow(1);
            int nTargetGroup = 0;

            if (bAddToGroup)
            {
                List<ItemId> itemIdList = _lcView.SelectionCollection;
                if (itemIdList.Count == 1)
                {
                    ItemId item = itemIdList[0];
                    if (item.IsGroup)
                    {
                        nTargetGroup = item.GroupId;
                        nWinId = (int)item.MapId;
                    }
                }           
            }

            // With window id 0 there is neither an active map nor a group target, and no dialog is
            // shown.
            if (nWinId != 0)   // if is a Map or Group 
            {
                SubscribeViewInfoDirtyChanged(false);
                ILcAddLayerController addLayerController;
                addLayerController = new LcAddLayerController(InteropUtility.GetOpenTableList(new filterproc((Methods.filter_mappabletables)), true));
                IntPtr hWnd = (IntPtr)Methods.obtain_dialog_owner(e_win_type.WIN_LAYER_CONTROL);
                // Cancelling reattaches DirtyChanged before the early return, so the subscription
                // is not left off.
                if (!addLayerController.InvokeView(hWnd))
                {
                    SubscribeViewInfoDirtyChanged(true);
                    return;
                }

                List<TableDefinition> tableDefs = addLayerController.GetSelectedTables();
                int automatedThemeCount = 0;

                if (tableDefs.Count > 0)
                {
                    MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinId);
                    if (mapDef != null)
                    {
                        string autoShade = "";
                        LayerDefinition newLayerDef;
                        for (int ii = 0; ii < tableDefs.Count; ii++)
                        {
                            newLayerDef = LcModelOps.CreateLayerDefinition(tableDefs[ii].Name, mapDef.Id.ToPointer());

                            if (newLayerDef != null)
                            {
                                // Each new definition goes to index 1, so with several tables the
                                // last one chosen ends up first after entry 0.
                                mapDef.Layers.Insert(1, newLayerDef);
                                // A Shade statement is added only when the table has a default
                                // theme and the host's auto-theme preference is on; each such
                                // statement also counts toward the status total.
                                if (tableDefs[ii].HasDefaultTheme && InteropUtility.GetAutoDefaultThemePreference())
                                {
                                    autoShade = autoShade + " Shade Window " + InteropUtility.MapBasicWindowIDFromWindow(mapDef.Id.ToPointer()) + 
                                        " " + newLayerDef.TableName.Value + " With Metadata";
                                    
                                    automatedThemeCount ++;
                                    
                                }
                            }
                        }

                        // GetMBForAdd builds its statement from mapDef after the inserts above,
                        // and the Shade statements follow it, so themes are applied after their
                        // layers are added.
                        mapDef.PendingMBStatements = mapDef.PendingMBStatements + LcModelOps.GetMBForAdd(mapDef, nTargetGroup, true);
                        mapDef.PendingMBStatements = mapDef.PendingMBStatements + autoShade;                        
                        
                        LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                    }

                    // After adding, the selection is cleared; with a group target that group is
                    // selected again.
                    _lcView.LcLayerContainer.ClearSelection();
                    if (nTargetGroup > 0)
                        _lcView.LcLayerContainer.SelectItem(mapDef, 0, nTargetGroup, false, true, true);
                }

                SubscribeViewInfoDirtyChanged(true);

                // The status counts tables plus automatic themes. Example: one table and no theme
                // gives the single-layer message; two tables, one with an auto theme, give the
                // multiple message formatted with 3.
                if (tableDefs.Count + automatedThemeCount == 1)
                    _lcView.StatusText = InteropUtility.GetResString( (int)e_tablemgr_string.STRING_LAYER_ADDED );
                else if (tableDefs.Count + automatedThemeCount > 1)
                    _lcView.StatusText = string.Format(InteropUtility.GetResString((int)e_tablemgr_string.STRING_MULTIPLE_LAYERS_ADDED), tableDefs.Count + automatedThemeCount);

            }                              
       }

        /// <summary>
        /// Removes the selection after extending it with themes. When an item would trigger the
        /// host's own save or discard prompt, the view's confirmation is skipped; otherwise the
        /// view asks first. Removal goes ahead only if at least one selected non-map item still
        /// exists in its map definition. The status then reports how many removal events arrived.
        /// </summary>
        public virtual void RemoveSelectedLayers()
        {
            _removedLayerCount = 0;
            List<ItemId> itemIdList;
            
            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);           
            
            itemIdList = _lcView.SelectionCollection;

            // Check whether the removal of the selected objects will prompt the user to save or
            // discard their changes. If it will not, ask the user to confirm the removal.
            bool bDoWarning = false;

            // The scan runs only when the label or theme warning preference is on. Groups are
            // checked with HasModifiedLayers over their members, layers with LayerId > 0
            // individually, and the first hit ends the scan.
            if (InteropUtility.GetLabelWarningPreference() || InteropUtility.GetThemeWarningPreference())
            {                
                for (int i = 0; i < itemIdList.Count; i++)
                {
                    ItemId item = itemIdList[i];
                    if (item.IsGroup)
                    {
                        MapDefinition md = LcModelOps.GetMapDefinition(_viewInfo, (item.MapId).ToPointer());
                        if (md != null)
                        {
                            bDoWarning = Methods.HasModifiedLayers(md, item.GroupId);
                            if (bDoWarning)
                                break;
                        }
                    }
                    else if (item.LayerId > 0)
                    {
                        if (InteropUtility.GetLayerNeedsSaveDiscardPrompt(item.MapId, item.LayerId))
                        {
                            bDoWarning = true;
                            break;
                        }
                    }
                }
            }

            if (bDoWarning == false)
            {
                // A declined confirmation returns with nothing removed and the status untouched.
                if (_lcView.ConfirmRemovals() == false)
                    return;       
            }

            // See if any of the selected items currently exist in the MapDefinition. Parent items might have   
            // been deleted already. If an item no longer exists in the MapDefinition, the TeltaTro program would
            // respond with an error if we attempt to remove them
            bool bIdsValid = false;
            // Map-default items (LayerId 0 and not a group) are skipped. The rest are looked up
            // from index 1, layers by Id and groups by GroupId. One match anywhere is enough to
            // pass the whole list to LayerRemoveUpdate.
            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId == 0 && !item.IsGroup) // ignore map default - do not remove maps using this
                    continue;

                MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, (item.MapId).ToPointer());
                if (mapDef != null)
                {
                    for (int j = 1; j < mapDef.Layers.Count; j++)
                    {
                        LayerDefinition lyrDef = mapDef.Layers[j];
                        if ((lyrDef.Type != LayerType.GroupLayer && lyrDef.Id == item.LayerId) ||
                            (lyrDef.Type == LayerType.GroupLayer && lyrDef.Id == item.GroupId))
                        {
                            bIdsValid = true;
                            break;
                        }
                    }
                }
                if (bIdsValid == true)
                    break;
            }

            if (bIdsValid)
            {
                LcModelOps.LayerRemoveUpdate(_lcView, _viewInfo, itemIdList, false, _bFreezeMap);
            }

            // Read after LayerRemoveUpdate. A count of 0 leaves the status text unchanged; 1 uses
            // the single message; more uses the formatted one.
            int nCount = _removedLayerCount;
            if (nCount == 1)
                _lcView.StatusText = InteropUtility.GetResString( (int)e_tablemgr_string.STRING_LAYER_REMOVED );
            else if (nCount > 1)
                _lcView.StatusText = string.Format( InteropUtility.GetResString((int)e_tablemgr_string.STRING_MULTIPLE_LAYERS_REMOVED), nCount);
        }

        /// <summary>
        /// For one selected layer, opens the hotlink properties dialog. Seamless layers also pass
        /// their seamless table name. Acceptance applies the model, and since DirtyChanged is
        /// detached throughout, that explicit ApplyChanges is what commits the edits.
        /// </summary>
        public virtual void InvokeHotlinkPropsView()
        {
            SubscribeViewInfoDirtyChanged(false);
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            if (itemIdList.Count == 1)
            {
                ShowSelectionCount(1);
                ItemId itemId = itemIdList[0];    
                LayerDefinition layerDef;
                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, itemId);
                if (layerDef != null)
                {
                    ILcHotlinkPropsController hotlinkController;
                    if (layerDef.IsSeamless)
                    {
                        hotlinkController = new LcHotlinkPropsController(layerDef.HotlinkProps, layerDef.TableName.Value, layerDef.SeamlessTableName);
                    }
                    else
                    {
                        hotlinkController = new LcHotlinkPropsController(layerDef.HotlinkProps, layerDef.TableName.Value);
                    }
                    if (hotlinkController != null)
                    {
                        IntPtr hWnd = (IntPtr)Methods.obtain_dialog_owner(e_win_type.WIN_LAYER_CONTROL);
                        if (hotlinkController.InvokeView(hWnd) == true)
                        {
                            LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                        }
                    }
                }
            }
            SubscribeViewInfoDirtyChanged(true);
        }   
     
        /// <summary>
        /// Activates the active map window, then opens the label priority dialog for it. The
        /// M_TABLE_LABEL_PRIORITY command case repeats these steps inline.
        /// </summary>
        public virtual void InvokeLabelPriorityView()
        {
            int nWinId = InteropUtility.GetActiveMapWindow(1);
            LcModelOps.ActivateWindow(nWinId);
            ILabelPriorityController labelPriorityController = new LabelPriorityController(nWinId);
            labelPriorityController.InvokeView();
        }

        /// <summary>
        /// True once the map has at least two vector layers, and the scan stops at the second.
        /// Example: vector, raster, vector gives true; a single vector layer gives false. An
        /// unknown window id gives false.
        /// </summary>
        public virtual bool DoesMapSupportPriority(int winID)
        {
            MapDefinition md = MapDefFromMapId(winID);
            bool bTwoLayers = false;

            if (md != null)
            {
                int nLayerCount = 0;
                foreach (LayerDefinition ld in md.Layers)
                {
                    if (ld.Type == LayerType.Vector)
                    {
                        nLayerCount++;
                        if (nLayerCount > 1)
                        {
                            bTwoLayers = true;
                            break;
                        }
                    }
                }
            }
            return bTwoLayers;
        }

        /// <summary>
        /// Maps two preferences onto one container setting: hide gives HighlightClosed, else
        /// collapse gives CollapseClosed, else None. Hide wins when both are true. It returns true
        /// only when the setting actually changed, which lets UpdateFromOptionsInfo skip a rebuild.
        /// </summary>
        public virtual bool ApplyMapDisplayCriteriaToView(bool bHideInactive, bool bCollapseInactive)
        {
            bool bChange = false;
            if (bHideInactive)
            {
                if (_lcView.LcLayerContainer.MapDisplayCriteria != MapDisplayCriteria.HighlightClosed)
                {
                    _lcView.LcLayerContainer.MapDisplayCriteria = MapDisplayCriteria.HighlightClosed;
                    bChange = true;
                }
            }
            else if (bCollapseInactive)
            {
                if (_lcView.LcLayerContainer.MapDisplayCriteria != MapDisplayCriteria.CollapseClosed)
                {
                    _lcView.LcLayerContainer.MapDisplayCriteria = MapDisplayCriteria.CollapseClosed;
                    bChange = true;
                }
            }
            else
            {
                if (_lcView.LcLayerContainer.MapDisplayCriteria != MapDisplayCriteria.None)
                {
                    _lcView.LcLayerContainer.MapDisplayCriteria = MapDisplayCriteria.None;
                    bChange = true;
                }
            }
            return bChange;
        }

        /// <summary>
        /// The model is told first, then the flag is stored; every later ApplyChanges in this
        /// controller passes _bFreezeMap along.
        /// </summary>
        public virtual void FreezeMap(bool bFreeze)
        {
            LcModelOps.FreezeMap(_viewInfo, bFreeze);
            _bFreezeMap = bFreeze;
        }

        /// <summary>
        /// Only the title in the model changes here. Unlike DeleteFriendlyName, no ApplyChanges is
        /// called.
        /// </summary>
        public unsafe virtual void RenameMap(UIntPtr winID, string s)
        {
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, winID.ToPointer());
            if (mapDef != null)
            {
                mapDef.Title.Value = s;
            }                
        }

        /// <summary>
        /// Groups are addressed as ItemId(map, 0, groupId). RenameLayer uses ItemId(map, layerId,
        /// 0) and sets the friendly name rather than the title.
        /// </summary>
        public virtual void RenameGroup(UIntPtr winID, int grpID, string s)
        {
            LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, new ItemId(winID, 0, grpID));
            if (layerDef != null)
            {
                layerDef.Title.Value = s;
            }
        }

        public virtual void RenameLayer(UIntPtr winID, int lyrID, string s)
        {
            LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, new ItemId(winID, lyrID, 0));
            if (layerDef != null)
            {
                layerDef.FriendlyName.Value = s;
            }
        }
        
        /// <summary>
        /// Marks the deletion, blanks the name, and applies immediately so the change reaches the
        /// host now.
        /// </summary>
        public virtual void DeleteFriendlyName(UIntPtr winID, int lyrID)
        {
            ItemId item = new ItemId(winID, lyrID, 0);
            LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
            if (layerDef != null)
            {
                layerDef.DeleteFriendlyName = true;
                layerDef.FriendlyName.Value = "";
                LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
            }
        }

        public virtual bool AreFriendlyNamesOn()
        {
            return Methods.IsShowFriendlyNamesForLayers();
        }

        /// <summary>
        /// Returns null for a null map or a LayoutId of 0; otherwise the caption of the window
        /// whose id is LayoutId.
        /// </summary>
        public virtual unsafe string GetParentLayoutName(MapDefinition mapDef)
        {
            if (null == mapDef)
            {
                return null;
            }

            int layoutId = (int)mapDef.LayoutId.ToPointer();
            if (layoutId==0)
            {
                return null;
            }
            return InteropUtility.GetCaption(layoutId);
        }

        /// <summary>
        /// With one map selected, it adds an empty group under id 0 and selects group 1. With one
        /// group selected, it passes that group's id and selects GroupId + 1, so group 3 selected
        /// leads to group 4. The new group is put into name editing. Layers, multi-selections and
        /// empty selections add nothing.
        /// </summary>
        public virtual unsafe void AddGroup()
        {
            List<ItemId> itemlist = _lcView.SelectionCollection;
            if (itemlist.Count == 1)
            {
                bool bAdded = false;

                SubscribeViewInfoDirtyChanged(false);
                ItemId item = itemlist[0];
                int groupNumber;

                MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, item.MapId.ToPointer());
                if (item.IsMap)
                {
                    LcModelOps.AddEmptyGroup(item.MapId.ToPointer(), 0);
                    bAdded = true;
                    groupNumber = 1;

                    if (mapDef != null)
                        _lcView.LcLayerContainer.SelectItem(mapDef, 0, groupNumber, true, false, false);
                }
                else if (item.IsGroup)
                {
                    LcModelOps.AddEmptyGroup(item.MapId.ToPointer(), item.GroupId);
                    bAdded = true;
                    groupNumber = item.GroupId + 1;
                    if (mapDef != null)
                        _lcView.LcLayerContainer.SelectItem(mapDef, 0, groupNumber, true, true, false);
                }

                SubscribeViewInfoDirtyChanged(true);

                if (bAdded == true)
                {
                    _lcView.StatusText = InteropUtility.GetResString((int)e_tablemgr_string.STRING_CTRL_ADD_GROUP);

                    // Allow precipitous renaming of newly added group.
                    _lcView.LcLayerContainer.EditItemName();
                }

            }

        }
    
        /// <summary>
        /// Zooms the selected layer's map to that layer with one command, such as "Set Map Window 5
        /// Zoom Entire Layer 2". The window id goes through MapBasicWindowIDFromWindow before
        /// entering the text, as in every command built here.
        /// </summary>
        public virtual void LcViewEntireLayer()
        {
            SubscribeViewInfoDirtyChanged(false);
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList.Count == 1)
            {
                ItemId item = itemIdList[0];
                InteropUtility.RunMapBasicCommand("Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(item.MapId.ToPointer()) + " Zoom Entire Layer " + item.LayerId, false, false);
            }
            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// Same shape as LcViewEntireLayer, with "Zoom Tileserver Layer" in place of "Zoom Entire
        /// Layer".
        /// </summary>
        public virtual void LcZoomToNearestTileServerLevel()
        {
            SubscribeViewInfoDirtyChanged(false);
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList.Count == 1)
            {
                ItemId item = itemIdList[0];
                InteropUtility.RunMapBasicCommand("Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(item.MapId.ToPointer()) + " Zoom Tileserver Layer " + item.LayerId, false, false);
            }
            SubscribeViewInfoDirtyChanged(true);
        }



        /// <summary>
        /// Collects label tool settings from every selected item with LayerId &gt; 0 and opens one
        /// font picker over all of them, with PreviewLabelFont as the preview callback.
        /// PreviewLabelFont also runs once after the picker returns, whatever the outcome.
        /// </summary>
        public virtual void ShowLabelFont()
        {
            SubscribeViewInfoDirtyChanged(false);
            ToolSettingsWrapperList toolSettingsList = new ToolSettingsWrapperList();

            List<ItemId> itemIdList = _lcView.SelectionCollection;
            LayerDefinition layerDef;

            for (int i = 0; i < itemIdList.Count; i++)
           {
               ItemId item = itemIdList[i];
               if (item.LayerId > 0)
               {
                   layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                   if (layerDef != null)
                   {
                       toolSettingsList.Add(layerDef.LabelProps.ToolSettings);
                   }
               }
            }
         
            if( toolSettingsList != null && toolSettingsList.Count > 0 )
            {
                // The picker's return value is ignored; any label changes are picked up by the
                // PreviewLabelFont call that follows.
                StyleInterop.ShowFontPicker(toolSettingsList, new OnPreviewHandler(PreviewLabelFont));

               // The OnPreviewHandler was causing problems when we canceled the LabelFont dialog.
               // So this is a safe fix as its the same as in the preview function.  It makes sure
               // it updates if there is any changes.
               PreviewLabelFont(); 
            }

            SubscribeViewInfoDirtyChanged(true);
    
        }


        /// <summary>
        /// ApplyChanges commits the whole _viewInfo and runs once for each selected vector layer
        /// whose label properties are dirty. If no such layer exists, nothing is applied.
        /// </summary>
        public virtual void PreviewLabelFont()
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);

                // Items that do not resolve to a layer definition are skipped.
                if (layerDef != null && layerDef.Type == LayerType.Vector && layerDef.LabelProps.Dirty == true)
                {
                    LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                }
            }
        }
      

        /// <summary>
        /// For the single selected layer, issues "Browse * from &lt;table&gt;" using the
        /// definition's table name; unresolved items or missing names run nothing.
        /// </summary>
        public virtual void BrowseTable()
        {
            SubscribeViewInfoDirtyChanged(false);
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList.Count == 1)
            {
                ItemId item = itemIdList[0];
                LayerDefinition layerDef;
                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);

                if (layerDef != null && layerDef.TableName != null)
                {
                    String tableName = layerDef.TableName.Value;
                    InteropUtility.RunMapBasicCommand("Browse * from " + tableName, false, false);
                }
            }
            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// Same pattern as BrowseTable, issuing "Select * from &lt;table&gt;" for the single
        /// selected layer.
        /// </summary>
        public virtual void SelectAllFromLayer()
        {
            SubscribeViewInfoDirtyChanged(false);
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList!=null  &&  itemIdList.Count == 1)
            {
                ItemId item = itemIdList[0];
                LayerDefinition layerDef;
                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                if (layerDef !=null  &&  layerDef.TableName != null)
                    InteropUtility.RunMapBasicCommand("Select * from " + layerDef.TableName.Value, false, false);
            }
            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// A selection starting with a map shows the map menu. One group, override or layer shows
        /// its own menu. For several items: only overrides gives the override menu, no overrides
        /// plus any group gives the group menu, and no overrides or groups gives the layer menu.
        /// Overrides mixed with other items show nothing, as does an empty selection.
        /// </summary>
        public virtual void ShowContextMenus(Point clickPoint)
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection; 

            if (itemIdList.Count > 0)
            {
                if( itemIdList[0].IsMap )
                { 
                    // The map activated is the one GetActiveMap reports, and only when it is not
                    // already the front document window.
                    int nMap = InteropUtility.GetActiveMap();

                    // Make this map the Front Window
                    if (nMap != InteropUtility.GetFrontDocWindow())
                        LcModelOps.ActivateWindow(nMap);

                    InteropUtility.DisplayContextMenu(CONTEXT_MENU_MAP);
                }
                else
                {
                    LayerDefinition layerDef;
                 
                    if (itemIdList.Count == 1)
                    {
                        ItemId item = itemIdList[0];
                        if (null == item)
                        {
                            InteropUtility.DisplayContextMenu(CONTEXT_MENU_LAYER);
                            return;
                        }
                        layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);

                        if (item.IsGroup)
                        {
                            InteropUtility.DisplayContextMenu(CONTEXT_MENU_GROUP);
                            return;
                        }
                        else if (item.IsOverride)
                            InteropUtility.DisplayContextMenu(CONTEXT_MENU_OVERRIDE);
                        else
                            InteropUtility.DisplayContextMenu(CONTEXT_MENU_LAYER);
                    }
                    else if (itemIdList.Count > 1)
                    {                    
                        // Decisions for what do for various combinations are now made here.
                        // In particular cases, where feasible, we make select all into, 
                        // single other type the defining factor. So selection of groups
                        // or overrides only will display the limited menu pertinent to those
                        // items.

                        int nOverrideCount = 0;
                        int nGroupCount = 0;
                        
                        // Groups are counted only among non-override items, so the counts never
                        // overlap.
                        foreach (ItemId item in itemIdList)
                        {
                            if (item.IsOverride)
                                nOverrideCount++;
                            else if (item.IsGroup)
                                nGroupCount++;
                        }
                       
                        if (nOverrideCount == itemIdList.Count)
                        {   // contains only overrides
                            InteropUtility.DisplayContextMenu(CONTEXT_MENU_OVERRIDE);
                        }
                        else if (nOverrideCount == 0)
                        {
                            if (nGroupCount > 0)
                            {   
                                InteropUtility.DisplayContextMenu(CONTEXT_MENU_GROUP);
                            }
                            else
                                InteropUtility.DisplayContextMenu(CONTEXT_MENU_LAYER);

                        }
                    }
                }                 
            }
        }

        /// <summary>
        /// Asks the host for the view-layer handle of (map, layer). A null id or a zero handle
        /// means not editable; otherwise the table's editability flag decides.
        /// </summary>
        public virtual bool IsLayerEditable(ItemId selItemId)
        {
            UInt32 layerViewH;
            bool bIsEditable = false;
            if (selItemId != null)
            {
                layerViewH = InteropUtility.GetViewLayerHandle(selItemId.MapId, selItemId.LayerId);
                if (layerViewH != 0)
                {
                    bIsEditable = Methods.ViewLayersTableIsEditable(layerViewH) != 0 ? true : false;
                }
            }
            return bIsEditable;
        }

        public virtual bool IsUserEditForcedOff(LayerDefinition layerDef)
        {
            bool bForcedOff = false;
            if (LcModelOps.IsUserEditForcedOff(layerDef))
                bForcedOff = true;

            return bForcedOff;
        }

        /// <summary>
        /// Returns true for every call; virtual so a derived controller can forbid copying
        /// overrides.
        /// </summary>
        public virtual bool AllowCopyingOverrides()
        {
            bool bAllow = true;
            return bAllow;
        }

        /// <summary>
        /// The help topic follows the controller kind: LayerControl gets the layer-control topic,
        /// and any other identifier gets the thematics topic.
        /// </summary>
        public virtual void ShowHelp()
        {
            if (_controllerId == ControllerIdentifier.LayerControl)
            {
                InteropUtility.OpenHelpContext((uint)e_help_context.IDH_LAYER_CONTROL);
            }
            else
            {
                InteropUtility.OpenHelpContext((uint)e_help_context.IDH_THEMATICS_WINDOW);
            }

            
        }
        
        /// <summary>
        /// Queues the ungroup statement on the map and applies. When groupId &gt; 1 it then selects
        /// group groupId - 1, so ungrouping group 3 selects group 2. ApplyChanges runs even when no
        /// statement was produced, which still commits anything already pending.
        /// </summary>
        public virtual unsafe void Ungroup(UIntPtr mapId, int groupId, bool bUngroupAll)
        {
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, mapId.ToPointer());
            if (mapDef != null)
            {
                String statement = LcModelOps.GetMBForUngroup(mapId.ToPointer(), groupId, bUngroupAll);
                if (statement != null)
                    mapDef.PendingMBStatements = mapDef.PendingMBStatements + statement;
                
                LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                if (groupId > 1)
                    _lcView.LcLayerContainer.SelectItem(mapDef, 0, groupId - 1, true, true, true);
            }
        }

        /// <summary>
        /// Label priority is enabled only for a valid document window of type 1 that has at least
        /// two vector layers.
        /// </summary>
        public virtual void UpdateLabelPriorityButton()
        {
            bool bEnabled = false;
            if (InteropUtility.IsValidDocumentWindowId(_lcView.ActiveWindowID.ToPointer()))
            {
                if (InteropUtility.GetWindowType(_lcView.ActiveWindowID.ToPointer()) == 1)
                {
                    bEnabled = DoesMapSupportPriority((int)_lcView.ActiveWindowID.ToPointer());
                }
            }
            _lcView.IsLabelPriorityEnabled = bEnabled;
        }

        //called by control container itself and by priority dialog to find map
        public virtual MapDefinition MapDefFromMapId(int WindowID)
        {
            // Linear search of _viewInfo.Maps by window id, returning null when absent. It reads
            // the field directly, so _viewInfo must already exist.
            int i;
            MapDefinition rmap = null;
            for (i = 0; i < _viewInfo.Maps.Count; i++)
            {
                if (_viewInfo.Maps[i].Id == (UIntPtr)WindowID)
                {
                    rmap = _viewInfo.Maps[i];
                    break;
                }
            }
            return rmap;
        }           


        /// <summary>
        /// i works only as a flag: 0 clears the status, and any other value is replaced by the live
        /// selection count. The message kind, item or override, follows the first selected item
        /// only. Example: three items with an override first give the multiple-overrides message
        /// formatted with 3.
        /// </summary>
        public virtual void ShowSelectionCount(int i)
        {
            if (i == 0)
            {
                _lcView.StatusText = String.Empty;
            }
            else
            {
                bool overrideSelection;

                List<ItemId> itemIds = _lcView.SelectionCollection;

                i = itemIds.Count;

                if (i == 0)
                {
                    _lcView.StatusText = String.Empty;
                }
                else
                {
                    overrideSelection = itemIds[0].IsOverride;

                    if (i == 1)
                    {
                        e_tablemgr_string nTableMgrStr = (overrideSelection == false ? e_tablemgr_string.STRING_CTRL_SINGLE_ITEM_SELECTED : e_tablemgr_string.STRING_CTRL_SINGLE_OVERRIDE_SELECTED);
                        _lcView.StatusText = InteropUtility.GetResString( (int)nTableMgrStr);

                    }
                    else
                    {
                        e_tablemgr_string nTableMgrStr = (overrideSelection == false ? e_tablemgr_string.STRING_CTRL_MULTIPLE_ITEMS_SELECTED : e_tablemgr_string.STRING_CTRL_MULTIPLE_OVERRIDES_SELECTED);

                        _lcView.StatusText = string.Format(InteropUtility.GetResString( (int)nTableMgrStr), i);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches from the broker and library service, drops DirtyChanged, empties the model's
        /// map list and refreshes the view so it shows nothing. _viewInfo itself is kept, not
        /// disposed, because Unsuspend reloads into the same object.
        /// </summary>
        public void Suspend()
        {
            // Unsubscribe from all event broker events.
            _eventBroker.LayerChanged    -= new LayerEventHandler(   EventBroker_LayerChanged      );
            _eventBroker.GroupLayerChanged    -= new LayerEventHandler(EventBroker_GroupLayerChanged   );
            _eventBroker.LayerAdded      -= new LayerEventHandler(   EventBroker_LayerAdded        );
            _eventBroker.LayerRemoved    -= new LayerEventHandler(   EventBroker_LayerRemoved      );
            _eventBroker.LayerReordered  -= new LayerEventHandler(   EventBroker_LayerReordered    );
            _eventBroker.ApplicationClosing -= new EventHandler(     EventBroker_ApplicationClosing  );
            _eventBroker.MapOpened -=    new LayerEventHandler(    EventBroker_MapOpened );
            _eventBroker.MdiWindowClosed -= new  WindowEventHandler(   EventBroker_MdiWindowClosed   );
            _eventBroker.WindowVisibilityChanged -= new WindowEventHandler(EventBroker_WindowVisibilityChanged);
            _eventBroker.ActiveMdiWindowChanged -= new LayerEventHandler(EventBroker_ActiveMdiWindowChanged );
            _eventBroker.SelectionChanged -= new EventHandler(EventBroker_SelectionChanged);
            _eventBroker.WindowTitleChanged -= new WindowEventHandler(EventBroker_WindowTitleChanged);
            _eventBroker.DistanceUnitsChanged -= new WindowEventHandler(EventBroker_DistanceUnitsChanged);
            _eventBroker.CommandExecuted  -= new CommandEventHandler(EventBroker_CommandExecuted );
            _eventBroker.ZoomChanged     -= new WindowEventHandler(  EventBroker_ZoomChanged      );
            _eventBroker.MultipleWindowsAdded -= new MultipleWindowEventHandler( EventBroker_MultipleWindowsAdded );
            _eventBroker.CloseAllExecuted -= new MultipleWindowEventHandler( EventBroker_CloseAllExecuted );
            if (Methods.bOleServer == 0)
                DialogControllers.LibraryServiceController.LibraryServiceChanged -= new LibraryServiceEventHandler( LibraryServiceChanged );

            // DirtyChanged is detached before Maps.Clear, so emptying the model cannot trigger an
            // ApplyChanges.
            SubscribeViewInfoDirtyChanged(false);
            _viewInfo.Maps.Clear();
            _lcView.UpdateList();

            if (_lcView.LcLayerContainer.RecycleControls == true)
            {
                _lcView.LcLayerContainer.RecycleControls = true;
            }

            GC.Collect();
            GC.Collect();
        }

        /// <summary>
        /// Reattaches the broker handlers that Suspend removed, re-reads the library mode, reloads
        /// maps into the existing _viewInfo, refreshes the view and active-window state, and
        /// reattaches DirtyChanged last so the reload is not answered by ApplyChanges.
        /// </summary>
        public unsafe void Unsuspend()
        {            
            // Subscribe to all event broker events.
            _eventBroker.LayerChanged    += new LayerEventHandler(   EventBroker_LayerChanged      );
            _eventBroker.GroupLayerChanged    += new LayerEventHandler(EventBroker_GroupLayerChanged   );
            _eventBroker.LayerAdded      += new LayerEventHandler(   EventBroker_LayerAdded        );
            _eventBroker.LayerRemoved    += new LayerEventHandler(   EventBroker_LayerRemoved      );
            _eventBroker.LayerReordered  += new LayerEventHandler(   EventBroker_LayerReordered    );
            _eventBroker.ApplicationClosing += new EventHandler(     EventBroker_ApplicationClosing  );

            _eventBroker.MapOpened +=    new LayerEventHandler(    EventBroker_MapOpened );
            _eventBroker.MdiWindowClosed += new  WindowEventHandler(   EventBroker_MdiWindowClosed   );
            _eventBroker.WindowVisibilityChanged += new WindowEventHandler(EventBroker_WindowVisibilityChanged);
            _eventBroker.ZoomChanged     += new WindowEventHandler(  EventBroker_ZoomChanged      );
            _eventBroker.DistanceUnitsChanged += new WindowEventHandler( EventBroker_DistanceUnitsChanged );
            _eventBroker.MultipleWindowsAdded += new MultipleWindowEventHandler( EventBroker_MultipleWindowsAdded );
            _eventBroker.CloseAllExecuted += new MultipleWindowEventHandler( EventBroker_CloseAllExecuted );
            _eventBroker.CommandExecuted += new CommandEventHandler(EventBroker_CommandExecuted);

            _eventBroker.ActiveMdiWindowChanged += new LayerEventHandler(EventBroker_ActiveMdiWindowChanged);
            _eventBroker.SelectionChanged += new EventHandler(EventBroker_SelectionChanged);
            _eventBroker.WindowTitleChanged += new WindowEventHandler(EventBroker_WindowTitleChanged);

            if( Methods.bOleServer == 0)
                DialogControllers.LibraryServiceController.LibraryServiceChanged += new LibraryServiceEventHandler( LibraryServiceChanged );

            // The mode may have changed while suspended, since no library-service event was heard
            // then.
            eLibServiceMode nType = Methods.GetLibraryServiceInteractionMode();
            _bIsLibraryServiceEnabled = (nType == eLibServiceMode.Connected);

            // Reloads into the object Suspend emptied. This relies on _viewInfo already existing,
            // which the constructor arranges.
            LcModelOps.GetLcViewInfo(_viewInfo, false);
            _viewInfo.Reset();
            _lcView.UpdateList();   


            UIntPtr active_id = (UIntPtr)InteropUtility.GetActiveMapWindow(1);
            _lcView.ActiveWindowID = active_id;
            // Unlike the constructor, an invalid or non-map window here explicitly disables adding
            // layers.
            if 
                ( InteropUtility.IsValidDocumentWindowId( _lcView.ActiveWindowID.ToPointer() ) && InteropUtility.GetWindowType( _lcView.ActiveWindowID.ToPointer() )==1 ) 
            {
                _lcView.IsAddLayerDialogEnabled = true;
            }
            else
            {
                _lcView.IsAddLayerDialogEnabled = false;
            }
            
            SubscribeViewInfoDirtyChanged(true);
        }

        public virtual void LcAddStyleOverride()
        {
            LcAddOverride(true); // true is add style override. 
        }

        public virtual void LcAddLabelOverride()
        {
            LcAddOverride(false);   // False is add label override
        }
        
        /// <summary>
        /// Splits the single selected override using its own OverrideId, carrying properties over;
        /// the statements run at once, not through PendingMBStatements.
        /// </summary>
        public virtual void LcSplitOverride()
        {
            SubscribeViewInfoDirtyChanged(false);

            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList.Count == 1)
            {
                ItemId item = itemIdList[0];
                LayerDefinition overrideDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                SplitOverrideHelper(item, item.OverrideId, overrideDef, true);
            }

            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// Override removal goes through RemoveSelectedLayers, including its theme extension,
        /// warning checks and confirmation.
        /// </summary>
        public virtual void LcRemoveOverride()
        {
            SubscribeViewInfoDirtyChanged(false);

            List<ItemId> itemIdList = _lcView.SelectionCollection;
           
            RemoveSelectedLayers();

            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// The live selection size, read from the view on every access.
        /// </summary>
        public virtual int SelectionCount
        {
            get
            {
                List<ItemId> itemIdList = _lcView.SelectionCollection;

                return itemIdList.Count;
            }
        }

        // index is 1-based
        // returns -1 if module in trouble
        // returns enum if valid index -- eItemId.MAP etc
        //                              -- eItemId.MISC if item is group
        public int SelectionType( int index )
        {

            // The incoming index is 1-based, so index 1 reads element 0 and index 0 or less gives
            // -1. Any exception while reading the selection also gives -1. Kinds are tested in
            // order: map, group, override (split by IsLabelOverride into style and label), else
            // layer.
            index--;
            int type;
            try {
                List<ItemId> itemIdList = _lcView.SelectionCollection;
                if( ( index < 0 ) || index >= itemIdList.Count )  
                    return -1;

                ItemId itemId = itemIdList[index];
                
                // no test for vector -- if not mapdef or group must be vector

                if( itemId.IsMap )
                    type = (int)eItemType.eItemIdTypeMap;
                else if( itemId.IsGroup )
                    type = (int)eItemType.eItemIdTypeGroup;
                else if( itemId.IsOverride)
                {
                    if (itemId.IsLabelOverride == false)
                        type = (int)eItemType.eItemIdTypeOverride;
                    else
                        type = (int)eItemType.eItemIdTypeLabelOverride;
                }
                else
                    type = (int)eItemType.eItemIdTypeLayer;
            }
            catch( System.Exception ) {
                return -1;
            }

            return type;
        }
        // returns -1 if module in trouble
        // returns mapId if index valid
        public unsafe UIntPtr SelectionMapId( int index )
        {
            // For a bad index or an exception, -1 is cast unchecked to UIntPtr, giving the
            // all-ones value of the pointer width.
            index--;
            UIntPtr wid;
            try {
                List<ItemId> itemIdList = _lcView.SelectionCollection;
                if( ( index < 0 ) || index >= itemIdList.Count )  
                    return unchecked((UIntPtr)(-1));

                ItemId itemId = itemIdList[index];

                wid = itemId.MapId;
            }
            
            catch( System.Exception ) {
                return unchecked((UIntPtr)(-1));
            }
            return wid;
        }
        // returns -1 if module in trouble
        // returns layer id
        public int SelectionLayerId( int index )
        {
            // Maps report -1, groups their GroupId, and other items their LayerId. A selected map
            // and an invalid index therefore return the same value.
            index--;
            int lyrId;
            try {
                List<ItemId> itemIdList = _lcView.SelectionCollection;
                if( ( index < 0 ) || index >= itemIdList.Count )  
                    return -1;

                ItemId itemId = itemIdList[index];
                if (itemId.IsMap)
                {
                    lyrId = -1;
                     
                }
                else if (itemId.IsGroup)
                {
                    lyrId = itemId.GroupId; 
                }
                else
                    lyrId = itemId.LayerId; 
            }
            catch( System.Exception ) {
                return -1;
            }
            return lyrId;
        }

        // returns -1 if module in trouble
        // returns override id
        public int SelectionOverrideId( int index )
        {
            // Returns -1 when the item is neither a style nor a label override, else its
            // OverrideId.
            index--;
            int lyrId;
            try {
                List<ItemId> itemIdList = _lcView.SelectionCollection;
                if( ( index < 0 ) || index >= itemIdList.Count )  
                    return -1;

                ItemId itemId = itemIdList[index];
                if (!itemId.IsOverride && !itemId.IsLabelOverride)
                {
                    lyrId = -1;
                }
                else
                    lyrId = itemId.OverrideId; 
            }
            catch( System.Exception ) {
                return -1;
            }
            return lyrId;
        }

        // returns null if module in trouble
        // returns name for some items
        // does not support layers (muliple maps etc.)
        public unsafe string SelectionName( int index )
        {
            // Unlike the sibling accessors, index is not checked for values below 1. Index 0 gives
            // nIndex -1, the list access throws, and the catch returns null. Maps give their
            // title, and other items give their layer's table name; a failed lookup also ends in
            // null through the catch.
            string name = null;
            try {
                List<ItemId> itemIdList = _lcView.SelectionCollection;
                int nIndex = index - 1;
                if( nIndex < itemIdList.Count ) 
                {
                    ItemId itemId = itemIdList[nIndex];
                    if( itemId.IsMap )
                        name = string.Copy( LcModelOps.GetMapDefinition( _viewInfo, itemId.MapId.ToPointer() ).Title.Value );
                    else
                        name = string.Copy( LcModelOps.GetLayerDefinition( _viewInfo, itemId ).TableName.Value );
                }
            }
            catch( System.Exception ) {
                return null;
            }
            return name;
        }

        /// <summary>
        /// Returns true as soon as any single map has no unselected major layer, according to
        /// MapHasUnselectedMajorLayer. An empty list or no model gives false.
        /// </summary>
        public virtual bool DoesMapHaveAllLyrsSelected(List<TeltaTro.MelsaNex.Dialogs.ItemId> itemIdList)
        {
            bool allLyrsSelected = false;

            if (_lcView != null &&  itemIdList.Count > 0 ) 
            {
                LcViewInfo viewInfo = this._viewInfo;

                if (viewInfo != null)
                {
                    MapDefinition mapDef;

                    for (int i = 0; i < viewInfo.Maps.Count; i++)
                    {
                        mapDef = this._viewInfo.Maps[i];
                        if (mapDef != null && !LcModelOps.MapHasUnselectedMajorLayer(viewInfo, mapDef, itemIdList))
                        {
                            allLyrsSelected = true;
                            break;
                        }
                    }

                }
        }
        return allLyrsSelected;
        
        }

        public virtual void GetDpiScaleFactors(System.Windows.Media.Visual visual, ref double horizontalFactor, ref double verticalFactor)
        {
            InteropUtility.GetDPIScaleFactors (visual, ref horizontalFactor, ref verticalFactor);
        }

        /// <summary>
        /// Collects table-list definitions for selected layers (LayerId &gt; 0) that are not
        /// groups, Tab3d or seamless and have a GIDBaseTableName, then adds them to the library in
        /// one call. Nothing is sent when no table resolves, and any exception ends the method
        /// silently.
        /// </summary>
        public virtual void LcAddToLibrary()
        {
            LayerDefinition layerDef = null;
            List<TlvTableDefinition> tableDefList = null;
            TlvTableDefinition tableDef = null;

            ItemId item= null;
            try {

                List<ItemId> itemIdList = _lcView.SelectionCollection;

                if (itemIdList.Count > 0 )
                {
                    tableDefList = new List<TlvTableDefinition>();

                    foreach (ItemId id in itemIdList)
                    {
                        // we need to decode the ItemId into the TableName
                        item = id;


                        if (item.LayerId > 0 )
                        {                        
                            layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                            if (layerDef != null
                                && layerDef.Type != LayerType.GroupLayer
                                && layerDef.Type != LayerType.Tab3d
                                && layerDef.Type != LayerType.Seamless
                                && layerDef.GIDBaseTableName != null)
                            {
                                tableDef = InteropUtility.GetTableListTableDefinitionObject(layerDef.GIDBaseTableName);

                                if (tableDef != null)
                                {
                                    tableDefList.Add(tableDef);
                                }
                            }
                        }
                    }

                    if (tableDefList.Count > 0)
                        DialogControllers.TlvController.Tlv_AddToLibrary(tableDefList);
                }

            }
            catch (System.Exception ) { }


        }

        /// <summary>
        /// With the library service enabled, opens the metadata viewer for the single selected
        /// eligible layer through its base table's handle; otherwise it shows the library-disabled
        /// message. The check asks Methods.IsLibraryServiceEnabled live instead of using
        /// _bIsLibraryServiceEnabled. Exceptions are swallowed.
        /// </summary>
        public virtual void LcViewMetadataFromLibrary()
        {
            try
            {
                if (Methods.IsLibraryServiceEnabled() != 0)
                {
                    LayerDefinition layerDef;
                    ItemId item = null;

                    List<ItemId> itemIdList = _lcView.SelectionCollection;
                    
                    if (itemIdList.Count == 1)
                    {
                        item = itemIdList[0];
                        if (item!=null  &&  item.LayerId > 0)
                        {
                            layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                            if (layerDef != null && 
                                layerDef.Type != LayerType.GroupLayer &&
                                layerDef.Type != LayerType.Tab3d &&
                                layerDef.Type != LayerType.Seamless)
                            {
                                UInt32 uTableHandle = 0;
                                if (layerDef.GIDBaseTableName != null)
                                {
                                    uTableHandle = InteropUtility.TableAliasToHandle(layerDef.GIDBaseTableName);
                                    if (DialogControllers.TlvController != null)
                                    {
                                        DialogControllers.TlvController.Tlv_ViewMetaData(uTableHandle);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    TeltaTro.MelsaNex.Interop.InteropUtility.ShowMessage(TeltaTro.MelsaNex.Interop.InteropUtility.GetResString((int)TeltaTro.MelsaNex.Interop.e_tablemgr_string.STRING_LIBSERVICE_DISABLED));
                }
            }
            catch (System.Exception) { }


        }

        public virtual LayerDefinition GetLayerDefinition(ItemId selItemId)
        {
            return LcModelOps.GetLayerDefinition(_viewInfo, selItemId);
        }

        /// <summary>
        /// Null or empty commands return false without calling the host; otherwise the host's
        /// result is passed back.
        /// </summary>
        public virtual bool RunMapBasicCommand(string mbCommand, bool bReportErrors, bool bNoPost)
        {
            bool success = false;

            // In this situation we pretty much need
            // the mb command run to succeed so we can do the control image
            // update after this returns and see the right images.
            if (mbCommand != null && mbCommand.Length > 0)
                success = InteropUtility.RunMapBasicCommand(mbCommand, bReportErrors, bNoPost);

            return success;
        }


        /// <summary>
        /// Only stores the flag in _bIsViewEditing.
        /// </summary>
        public virtual void SetIsViewEditing(bool edit)
        {
            _bIsViewEditing = edit;
        }

        /// <summary>
        /// True only for a nonzero id whose window type is 1; id 0 returns false without asking the
        /// host.
        /// </summary>
        public virtual unsafe bool ShouldViewShowMap(UIntPtr MapId)
        {
            int type;
            int id;

            id = (int)MapId.ToPointer();

            if (id != 0)
            {
                type = InteropUtility.GetWindowType(id);

                if (type == 1)         // 1 if map, 0 if table or layout
                    return true;
            }

            return false;
        }

        public virtual bool SynchronizingLayerSelections()
        {
            return _synchronizingLayerSelections;
        }

        public virtual UIntPtr GetFrontDocWindow()
        {
            return (UIntPtr)InteropUtility.GetFrontDocWindow();
        }

        /// <summary>
        /// The view's selection changed: the move buttons follow it, the status shows its count
        /// when bShowCount, and the other layer views hear of it unless it came from them.
        /// </summary>
        public virtual void OnSelectionChanged(bool bShowCount)
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            LcModelOps.UpdateUpDownButtons(_lcView, _viewInfo, itemIdList);
            if (bShowCount)
                ShowSelectionCount(-1);
            if (!_synchronizingLayerSelections)
            {
                // Only layer-like items are broadcast, as (map id, layer id) pairs, with the map
                // id narrowed to uint and then int. Example: layer 4 in window 0x1234 becomes
                // (4660, 4). When only maps or groups are selected, an empty list is still
                // broadcast.
                List<KeyValuePair<int, int>> layers = new List<KeyValuePair<int, int>>();
                foreach (ItemId itemId in itemIdList)
                {
                    if (!itemId.IsMap && !itemId.IsGroup)
                        layers.Add(new KeyValuePair<int, int>((int)(uint)itemId.MapId, itemId.LayerId));
                }
                _eventBroker.OnLayerSelectionChanged(layers);
            }
        }

        /// <summary>
        /// Opens the host's theme editor on the selected theme's map.
        /// </summary>
        public virtual void InvokeThemeOptionsView()
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList.Count == 1)
            {
                // The theme command runs with that map window active.
                LcModelOps.ActivateWindow(itemIdList[0].MapId.ToPointer());
                LcModelOps.RunMenuCommand((int)e_menucmd.M_MAP_MODIFY_THEMATIC);
            }
        }

        /// <summary>
        /// Makes every layer of the selected layers' maps but the selected ones not selectable.
        /// </summary>
        public virtual void MakeOtherLayersNonSelectable()
        {
            Dictionary<UIntPtr, ArrayList> hTable = new Dictionary<UIntPtr, ArrayList>();
            // hTable maps each map id to the layer ids to switch off, and one command per map is
            // built from them. Example: ids 1 and 3 add " Layer 1 Selectable Off Layer 3
            // Selectable Off". A map whose list ends empty issues nothing.
            GetDeSelectableLayers(hTable);
            foreach (KeyValuePair<UIntPtr, ArrayList> entry in hTable)
            {
                string statement = "";
                foreach (int layerId in entry.Value)
                    statement += " Layer " + layerId + " Selectable Off";
                if (statement.Length > 0)
                    InteropUtility.RunMapBasicCommand(" Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(entry.Key.ToPointer()) + statement, false, false);
            }
        }

        #region Private Methods

        /// <summary>
        /// Binds the current freeze flag to an apply of the given model.
        /// </summary>
        private bool ApplyChanges(LcViewInfo dialogInfo)
        {
            return LcModelOps.ApplyChanges(dialogInfo, _bFreezeMap);
        }

        /// <summary>
        /// A newly opened map becomes the active window id and turns automatic redraw on, but only
        /// when AddMapItemForWindow actually added it. Already listed or invisible windows change
        /// nothing.
        /// </summary>
        private unsafe void EventBroker_MapOpened(Object sender, LayerEventArgs e)
        {
            int nWinID = e.GetMapWindowID();
            //simply update entire layers list if maps were opened
            if (AddMapItemForWindow(nWinID))
            {
                _lcView.ActiveWindowID = (UIntPtr)nWinID;
                _lcView.IsAutomaticRedrawEnabled = true;
                _lcView.ForceAutomaticRedrawOn();
            }
        }

        /// <summary>
        /// A map window shown comes into the list, one hidden leaves it.
        /// </summary>
        private void EventBroker_WindowVisibilityChanged(object sender, WindowEventArgs e)
        {
            // Only map windows (type 1) are considered. A newly shown map that gets added also
            // becomes the active one.
            if (InteropUtility.GetWindowType(e.WindowID) == 1)
            {
                if (InteropUtility.IsWindowVisible(e.WindowID))
                {
                    if (AddMapItemForWindow(e.WindowID))
                        SetActiveMapWindow(e.WindowID);
                }
                else
                    RemoveMapItemForWindow(e.WindowID);
            }
        }

        /// <summary>
        /// The view marks the active map; adding layers and the label priority follow it.
        /// </summary>
        private unsafe void SetActiveMapWindow(int nWinID)
        {
            _lcView.ActiveWindowID = (UIntPtr)nWinID;
            // Adding layers is allowed only for a valid document window of type 1. The
            // label-priority menu is then enabled (1) or disabled (0) to match the button just
            // computed.
            _lcView.IsAddLayerDialogEnabled = InteropUtility.IsValidDocumentWindowId(nWinID) && InteropUtility.GetWindowType(nWinID) == 1;
            UpdateLabelPriorityButton();
            InteropUtility.EnableMenu((int)e_menucmd.M_TABLE_LABEL_PRIORITY, (short)(_lcView.IsLabelPriorityEnabled ? 1 : 0));
        }

        /// <summary>
        /// Keeps the cached mode in step with the library service controller between samples.
        /// </summary>
        private void LibraryServiceChanged(object sender, LibraryServiceEventArgs e)
        {
            _bIsLibraryServiceEnabled = (e.LibSrvcMode == eLibServiceMode.Connected);
        }

        /// <summary>
        /// A name being edited is taken when the pane changes size, as its edit box would be left
        /// in the wrong place.
        /// </summary>
        private void OnHwndSourceSize()
        {
            FinishPendingNameEdit(true);
        }

        private void EventBroker_MdiWindowClosed(object sender, WindowEventArgs e)
        {
            // Only map windows leave the list; RemoveMapItemForWindow repeats the type-1 test
            // itself.
            int nType = InteropUtility.GetWindowType(e.WindowID);
            if (nType == 1)  // not a layout and not a table.
                RemoveMapItemForWindow(e.WindowID);
        }

        private void EventBroker_ActiveMdiWindowChanged(Object sender, LayerEventArgs e)
        {
            int nWinID = e.GetMapWindowID();
            SetActiveMapWindow(nWinID);
        }

        // This function would only work if the Layer had data to read. Currently, the
        // function gets called when a Layer name changes. However, the new name has not been
        // updated yet so the name will only get updated once the object is toggled, selected,
        // or table changes
        private void EventBroker_LayerChanged(object sender, LayerEventArgs e)
        {
            int nWinID = e.GetMapWindowID();
            int layerID = e.GetLayerID();

            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinID);
            if (mapDef != null)
            {
                // Only this layer's definition is refreshed and the map's state reset before the
                // view redraws that single layer id.
                LcModelOps.UpdateLayerDefinition(mapDef, layerID);
                mapDef.Reset();
            }

            int[] layerIDList = new int[1];
            layerIDList[0] = layerID;
            _lcView.UpdateList(mapDef, layerIDList);
        }

        /// <summary>
        /// Same as EventBroker_LayerChanged, but it refreshes group definitions through
        /// Methods.UpdateGroupLayerDefinitions and redraws through UpdateGroup.
        /// </summary>
        private void EventBroker_GroupLayerChanged(object sender, LayerEventArgs e)
        {
            int nWinID = e.GetMapWindowID();
            int layerID = e.GetLayerID();

            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinID);
            if (mapDef != null)
            {
                Methods.UpdateGroupLayerDefinitions(mapDef, layerID);

                mapDef.Reset();
            }
            int[] layerIDList = new int[1];
            layerIDList[0] = layerID;
            _lcView.UpdateGroup(mapDef, layerIDList);
        }

        /// <summary>
        /// An added layer refreshes the whole map definition, with DirtyChanged detached so the
        /// refresh is not answered by ApplyChanges. An unknown map makes the view rebuild
        /// everything. Label priority is then recomputed for the active map, since it may now have
        /// a second vector layer.
        /// </summary>
        private void EventBroker_LayerAdded(Object sender, LayerEventArgs e)
        {
            int nWinID = e.GetMapWindowID();

            // Update the map definition for the specific layer          
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinID);

            if (mapDef != null)
            {
                SubscribeViewInfoDirtyChanged(false);
                LcModelOps.UpdateMapDefinition(mapDef);
                SubscribeViewInfoDirtyChanged(true);
                _viewInfo.Reset();
                _lcView.UpdateList(mapDef);
            }
            else
            {
                _lcView.UpdateList();
            }
            
            _lcView.IsLabelPriorityEnabled = DoesMapSupportPriority( InteropUtility.GetActiveMap());
            InteropUtility.EnableMenu((int)e_menucmd.M_TABLE_LABEL_PRIORITY, (short)(_lcView.IsLabelPriorityEnabled ? 1 : 0));               

        }

        /// <summary>
        /// Three cases. An ungroup-all event reloads the whole map. Removing a group ungroups its
        /// item in the view and drops its definition. Any other removal drops the single item. Each
        /// runs with DirtyChanged detached, then selection and status are refreshed and
        /// _removedLayerCount is incremented for RemoveSelectedLayers.
        /// </summary>
        private unsafe void EventBroker_LayerRemoved(Object sender, LayerEventArgs e)
        {
            int nWinID = e.GetMapWindowID();
            int layerID = e.GetLayerID()+1;       // Be off by one because we talking to native layer control.
            bool bIsGroup = e.GetIdIsGroup();

            // group is 1 only when the id is a group and the event type is eRemoved; other event
            // types on a group id take the single-item branch. Example: event layer 2 is passed on
            // as 3.
            int group = ((bIsGroup && e.GetLayerEventType() == LayerEventTypes.eRemoved) ? 1 : 0); 
            bool bUngroupAll = e.IsUngroupAll();

            // Update the map definition for the specific layer          
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinID);
            if (mapDef != null)
            {
                if (bUngroupAll )
                {
                    SubscribeViewInfoDirtyChanged(false);
                    LcModelOps.UpdateMapDefinition(mapDef);
                    SubscribeViewInfoDirtyChanged(true);
                    _viewInfo.Reset();
                    _lcView.UpdateList(mapDef);
                }
                else if (group != 0)
                {
                    _lcView.UngroupLayerItem((UIntPtr)nWinID, layerID);
                    SubscribeViewInfoDirtyChanged(false);
                    LcModelOps.RemoveLayerDefinition(mapDef, layerID, bIsGroup, true);
                    SubscribeViewInfoDirtyChanged(true);
                    _viewInfo.Reset();
                }
                else
                {
                    _lcView.RemoveLayerItem((UIntPtr)nWinID, layerID, bIsGroup);
                    SubscribeViewInfoDirtyChanged(false);
                    LcModelOps.RemoveLayerDefinition(mapDef, layerID, bIsGroup, true);
                    SubscribeViewInfoDirtyChanged(true);
                    _viewInfo.Reset();
                }
                OnSelectionChanged(true);
                _removedLayerCount++;
            }
            // Runs even when the map was unknown, because removing a layer can drop the active map
            // below two vector layers.
            _lcView.IsLabelPriorityEnabled = DoesMapSupportPriority(InteropUtility.GetActiveMap());
            InteropUtility.EnableMenu((int)e_menucmd.M_TABLE_LABEL_PRIORITY, (short)(_lcView.IsLabelPriorityEnabled ? 1 : 0));               
        }

        /// <summary>
        /// Update the UI with reordered values
        /// </summary>
        private void EventBroker_LayerReordered(Object sender, LayerEventArgs e)
        {
            int nWinID = e.GetMapWindowID();

            // Update the map definition for the specific layer          
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinID);

            if (mapDef != null)
            {
                // A reorder reloads the whole map definition, with DirtyChanged detached so the
                // reload is not committed back.
                SubscribeViewInfoDirtyChanged(false);
                LcModelOps.UpdateMapDefinition(mapDef);
                SubscribeViewInfoDirtyChanged(true);
                _viewInfo.Reset();
            }

            _lcView.UpdateList(mapDef);
        }

        /// <summary>
        /// Final teardown. It detaches every handler, including SelectableLabelsChanged, clears the
        /// container selection, and disposes _viewInfo. No counterpart reattaches them afterwards.
        /// </summary>
        private void EventBroker_ApplicationClosing(object sender, EventArgs e)
        {
            // Dehook from controller events
            // Unsubscribe from all event broker events.
            _eventBroker.LayerChanged    -= new LayerEventHandler(   EventBroker_LayerChanged      );
            _eventBroker.GroupLayerChanged    -= new LayerEventHandler(EventBroker_GroupLayerChanged   );
            _eventBroker.LayerAdded      -= new LayerEventHandler(   EventBroker_LayerAdded        );
            _eventBroker.LayerRemoved    -= new LayerEventHandler(   EventBroker_LayerRemoved      );
            _eventBroker.LayerReordered  -= new LayerEventHandler(   EventBroker_LayerReordered    );
            _eventBroker.ApplicationClosing -= new EventHandler(     EventBroker_ApplicationClosing  );
            _eventBroker.MapOpened -=    new LayerEventHandler(    EventBroker_MapOpened );
            _eventBroker.MdiWindowClosed -= new WindowEventHandler(EventBroker_MdiWindowClosed);
            _eventBroker.WindowVisibilityChanged -= new WindowEventHandler(EventBroker_WindowVisibilityChanged);
            _eventBroker.ActiveMdiWindowChanged -= new LayerEventHandler(EventBroker_ActiveMdiWindowChanged);
            _eventBroker.SelectionChanged  -= new EventHandler(EventBroker_SelectionChanged);
            _eventBroker.WindowTitleChanged -= new WindowEventHandler(EventBroker_WindowTitleChanged);
            _eventBroker.DistanceUnitsChanged -= new WindowEventHandler(EventBroker_DistanceUnitsChanged);
            _eventBroker.CommandExecuted -= new CommandEventHandler( EventBroker_CommandExecuted  );
            _eventBroker.ZoomChanged     -= new WindowEventHandler( EventBroker_ZoomChanged      );
            _eventBroker.MultipleWindowsAdded -= new MultipleWindowEventHandler( EventBroker_MultipleWindowsAdded );
            _eventBroker.CloseAllExecuted -= new MultipleWindowEventHandler( EventBroker_CloseAllExecuted );
            _eventBroker.SelectableLabelsChanged -= new WindowEventHandler(EventBroker_SelectableLabelsChanged);

            if( Methods.bOleServer == 0 )
                DialogControllers.LibraryServiceController.LibraryServiceChanged -= new LibraryServiceEventHandler( LibraryServiceChanged );
            
            // The container may already be gone at shutdown, hence the null checks before clearing
            // the selection.
            if ((_lcView != null) && (_lcView.LcLayerContainer != null))
            {
                _lcView.LcLayerContainer.ClearSelection();
            }

           
            IDisposable d = _viewInfo;
            if (d != null)
            {
                d.Dispose();
            }

        }

        private void EventBroker_SelectionChanged(object sender, EventArgs e)
        {
            // Called to adjust check marks in the Control container.
            _lcView.LcLayerContainer.OnTableSelectionChanged();
        }

        private unsafe void EventBroker_WindowTitleChanged(object sender, WindowEventArgs e)
        {
            // Map windows only. The caption is copied into the model with DirtyChanged detached,
            // so ViewInfo_DirtyChanged does not apply it back to the host, then only that map's
            // title is updated in the view.
            int nType = InteropUtility.GetWindowType(e.WindowID );
            if ( nType == 1 )  // not a layout and not a table.
            {                
                int nWinID = e.WindowID;
                MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinID);
                if (mapDef != null)                
                {
                    SubscribeViewInfoDirtyChanged(false);
                    mapDef.Title.Value = InteropUtility.GetCaption(nWinID);
                    SubscribeViewInfoDirtyChanged(true);
                    _viewInfo.Reset();

                    _lcView.UpdateMapTitle(mapDef.Id, mapDef.Title.Value);
                }
            }

        }

        /// <summary>
        /// After a zoom, re-reads display attributes only for layers whose drawing can depend on
        /// zoom: display zoom range on, label Visibility_Mode 0, or any style or label overrides.
        /// Each such layer is redrawn on its own. bZoomUnitsChanged is fixed at true and only
        /// serves as the value compared against.
        /// </summary>
        private void EventBroker_ZoomChanged( Object sender, WindowEventArgs e ) {
            bool bZoomUnitsChanged = true ;
            int nWinId = e.WindowID;
            LayerDefinition layerDef;
            
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinId);
            if (mapDef != null)
            {
                for (int i = 0; i < mapDef.Layers.Count; ++i)
                {
                    layerDef = mapDef.Layers[i];
                    bool bDisplayUnits = false;
                    bool bLabelUnits = false;
                    bool bOverrideUnits = false;

                    if( layerDef.DisplayProps != null && layerDef.DisplayProps.DisplayZoomRange.Value == bZoomUnitsChanged)
                        bDisplayUnits = true;

                    if (layerDef.LabelProps != null && layerDef.LabelProps.Visibility_Mode.Value == 0)
                        bLabelUnits = true;

                    if( ( layerDef.StyleOverrides != null && layerDef.StyleOverrides.Count > 0 )
                        || ( layerDef.LabelOverrides != null && layerDef.LabelOverrides.Count > 0 ) )
                                bOverrideUnits = true;
                    if( bDisplayUnits || bLabelUnits || bOverrideUnits )
                    {
                        LcModelOps.UpdateDisplayAttrInfo(mapDef, i, layerDef.Id);
                        _lcView.UpdateList(mapDef, new int[]{layerDef.Id});
                    }                    
                }
            }                       
          
        }

        private void EventBroker_DistanceUnitsChanged( Object sender, WindowEventArgs e ) {
            int nWinId = e.WindowID;

            // Update the MapDefinition
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinId);
            if (mapDef != null)
            {
                // Every entry of Layers, index 0 included, is re-read and redrawn one at a time.
                // The list index i is passed both as the layer to update and as the id to redraw.
                for (int i = 0; i < mapDef.Layers.Count; i++)
                {
                    LcModelOps.UpdateLayerDefinition(mapDef, i);
                    _lcView.UpdateList(mapDef, new int[]{i});
                }
            }
        }

        // The commands might come from either the Connexion Keys or Toolbar.
        // If they come from either of these two instances, we need to handle these by code.
        // *** NOTE: The order in which we set the e.Handled is VERY IMPORTANT!!!
        private void EventBroker_CommandExecuted(object sender, CommandEventArgs e)
        {
            // If the event hasn't been handled
            if (e.Handled == false)
            {
                // *** We want to set the handled depending on if we want our controller process or
                // the EventBroker to process it. If we want our Controller to process it, SET it
                // to true before performing the command.
                e.Handled = true;
                // The listed cases run this controller's own handlers. The explicit list at the
                // end and the default both set Handled back to false, so the broker's normal
                // processing runs for them. The rename cases take Handled from OnRenameMapOrGroup,
                // which returns true.
                switch (e.CommandID)
                {
                    case (int)e_menucmd.M_TABLE_VIEW_LAYER:
                        LcViewEntireLayer();
                        break;
                    case (int)e_menucmd.M_TABLE_PROPERTIES:
                        InvokeDisplayPropsView(-1);
                        break;
                    case (int)e_menucmd.M_TABLE_FONT:
                        ShowLabelFont();
                        break;
                    case (int)e_menucmd.M_TABLE_NON_SELECT_OTHERS:  // make other layers non-selectable in map window
                        MakeOtherLayersNonSelectable();
                        break;
                    case (int)e_menucmd.M_TABLE_RENAME:
                    case (int)e_menucmd.M_TABLE_RENAME_SHIFT_F2:
                    case (int)e_menucmd.M_TABLE_RENAME_MAP:
                        // The same rename path serves maps, groups and layers; it only starts an
                        // inline edit in the container.
                        e.Handled = OnRenameMapOrGroup();
                        break;
                    case (int)e_menucmd.M_TABLE_MAP_OPTIONS:
                        InvokeMapOptionsView();
                        break;
                    case (int)e_menucmd.M_TABLE_ADD_GROUP:
                        AddGroup();
                        break;
                    case (int)e_menucmd.M_TABLE_UNGROUP:
                        _lcView.LcLayerContainer.Ungroup(false);
                        break;
                    case (int)e_menucmd.M_TABLE_ADD_LAYER:
                        InvokeAddLayerView(true);
                        break;
                    case (int)e_menucmd.M_TABLE_MODIFY_STYLE_ADD_SYM:
                        LcAddStyleOverride();
                        break;
                    case (int)e_menucmd.M_TABLE_MODIFY_LABEL_ADD:
                        LcAddLabelOverride();
                        break;
                    case (int)e_menucmd.M_TABLE_OVERRIDE_FONT:
                    case (int)e_menucmd.M_TABLE_OVERRIDE_SYM:
                        InvokeDisplayPropsView(-1);
                        break;
                    case (int)e_menucmd.M_TABLE_OVERRIDE_SPLIT:
                        LcSplitOverride();
                        break;
                    case (int)e_menucmd.M_TABLE_OVERRIDE_REMOVE:
                        LcRemoveOverride();
                        break;
                    case (int)e_menucmd.M_TABLE_BROWSE:
                        BrowseTable();
                        break;
                    case (int)e_menucmd.M_TABLE_VIEW_METADATA:
                        LcViewMetadataFromLibrary();
                        break;
                    case (int)e_menucmd.M_TABLE_ADD_TO_LIBRARY:
                        LcAddToLibrary();
                        break;
                    case (int)e_menucmd.M_TABLE_ZOOM_TO_NEAREST_TILE_LEVEL:
                        LcZoomToNearestTileServerLevel();
                        break;
                    case (int)e_menucmd.M_TABLE_CLEAR_CUSTOM_LABELS:
                        OnClearCustomLabelsClicked();
                        break;
                    case (int)e_menucmd.M_TABLE_LABEL_PRIORITY:
                        {
                            // Inline copy of InvokeLabelPriorityView: the active map window is
                            // activated, then the priority dialog opens for it.
                            int nWinId = InteropUtility.GetActiveMapWindow(1);
                            LcModelOps.ActivateWindow(nWinId);
                            ILabelPriorityController labelPriorityController = new LabelPriorityController(nWinId);
                            labelPriorityController.InvokeView();
                        }
                        break;
                    case (int)e_menucmd.M_TABLE_SELECT_ALL:
                        SelectAllFromLayer();
                        break;
                    case (int)e_menucmd.M_TABLE_OPTIONS:
                        InvokeOptionsView();
                        break;
                    case (int)e_menucmd.M_TABLE_LABEL_FIELDS:
                        InvokeHotlinkPropsView();
                        break;
                    case (int)e_menucmd.M_TABLE_STYLE_TRANSPARENCY:
                        InvokeDisplayPropsView(1);
                        break;
                    case (int)e_menucmd.M_TABLE_STYLE_OVERRIDE_ON_OFF:
                        InvokeDisplayPropsView(2);
                        break;
                    case (int)e_menucmd.M_TABLE_MODIFY_STYLE_ADD_REGION:
                    case (int)e_menucmd.M_TABLE_RENDER_BY_PIX_PER_INCH:
                    case (int)e_menucmd.M_TABLE_CLOSE:
                    case (int)e_menucmd.M_TABLE_CLOSE_DEL_FILE:
                    case (int)e_menucmd.M_TABLE_REMOVE_MAP:
                    case (int)e_menucmd.M_TABLE_MODIFY_STYLE_ADD_LINE:
                    case (int)e_menucmd.M_TABLE_PACK:
                    case (int)e_menucmd.M_TABLE_SAVE_COPY_AS:
                    case (int)e_menucmd.M_TABLE_EXPORT_HIDDEN_COLUMNS:
                    case (int)e_menucmd.M_TABLE_MODIFY_LABEL_REMOVE:
                    case (int)e_menucmd.M_TABLE_POINT_AS_CENTROID:
                    case (int)e_menucmd.M_TABLE_DETAILS_MAP_RENDER_DEFAULTS:
                    case (int)e_menucmd.M_TABLE_DISPLAY_MODE_QUERY:
                    case (int)e_menucmd.M_TABLE_CHANGE_FILE_COORD_DEFAULT:
                    case (int)e_menucmd.M_TABLE_RENDER_VECT_RASTER_BL:
                    default:
                        // Handled false returns these commands to the broker, which processes them
                        // without this controller.
                        e.Handled = false;
                        break;
                }
            }
        }

        private void EventBroker_MultipleWindowsAdded(Object sender, MultipleWindowEventArgs e)
        {
            // When events are suspended nothing happens. Otherwise known maps are refreshed and
            // visible unknown ones are added, with DirtyChanged detached for the whole batch. The
            // list is then rebuilt once and the active map marked.
            if (e.SuspendEvents == false)
            {
                List<int> mapList = InteropUtility.GetMapWindowList();
                if (mapList != null)
                {
                    SubscribeViewInfoDirtyChanged(false);
                    for (int i = 0; i < mapList.Count; i++)
                    {
                        MapDefinition mapDef = MapDefFromMapId(mapList[i]);
                        if (mapDef != null)
                        {
                            LcModelOps.UpdateMapDefinition(mapDef);
                        }
                        else if (InteropUtility.IsWindowVisible(mapList[i]))
                        {
                            // Invisible new windows are not added;
                            // EventBroker_WindowVisibilityChanged adds them once they are shown.
                            LcModelOps.AddMapDefinition(_viewInfo, mapList[i]);
                        }
                    }
                    SubscribeViewInfoDirtyChanged(true);
                    _viewInfo.Reset();
                    _lcView.UpdateList();
                    // Set the current active map, because nothing is selected at this moment.
                    int nWinId = InteropUtility.GetActiveMapWindow(1);
                    SetActiveMapWindow(nWinId);
                }
            }
        }

        private void EventBroker_CloseAllExecuted(Object sender, MultipleWindowEventArgs e)
        {
            if (e.SuspendEvents == false)
            {
                // All maps are dropped from the list in one step, without disposing each one as
                // RemoveMapItemForWindow does, then the view is rebuilt and window 0 is made
                // active.
                _viewInfo.Maps.Clear();
                _viewInfo.Reset();
                _lcView.UpdateList();
                SetActiveMapWindow(0);
            }
        }

        private unsafe void EventBroker_SelectableLabelsChanged(object sender, WindowEventArgs e)
        {
            int nType = InteropUtility.GetWindowType(e.WindowID );
            if ( nType == 1 )  // not a layout and not a table.
            {                
                int nWinID = e.WindowID;
                MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, nWinID);
                if (mapDef != null)                
                {
                    SubscribeViewInfoDirtyChanged(false);
                    // Same pattern as the title handler: the model is updated with DirtyChanged
                    // detached, then only that map's selectable-labels state is updated in the
                    // view.
                    mapDef.SelectableLabels.Value = LcModelOps.GetMapSelectableLabels(nWinID);
                    SubscribeViewInfoDirtyChanged(true);
                    _viewInfo.Reset();

                    _lcView.UpdateMapSelectableLabels(mapDef.Id, mapDef.SelectableLabels.Value);
                }
            }
        }

        /// <summary>
        /// Attaches or detaches the dirty handler at most once each way, guarded by
        /// _subscribedDirtyChanged; calls made before _viewInfo exists do nothing. There is no
        /// nesting count, so a true from an inner call reattaches the handler before an outer
        /// caller reaches its own true.
        /// </summary>
        private void SubscribeViewInfoDirtyChanged(bool subscribe)
        {
            if (_viewInfo != null)
            {
                if (subscribe == true)
                {
                    if (_subscribedDirtyChanged == false)
                    {
                        _viewInfo.DirtyChanged += new EventHandler(ViewInfo_DirtyChanged);
                        _subscribedDirtyChanged = true;
                    }
                }
                else
                {
                    if (_subscribedDirtyChanged == true)
                    {
                        _viewInfo.DirtyChanged -= new EventHandler(ViewInfo_DirtyChanged);
                        _subscribedDirtyChanged = false;
                    }                   
                }
            }
        }

        /// <summary>
        /// Any dirty change in the model, or in a display-properties controller routed here,
        /// commits the whole model at once with the current freeze flag.
        /// </summary>
        private void ViewInfo_DirtyChanged(object sender, EventArgs e)
        {
            // DirtyFlag was set in LcViewInfo, 
            // So we need to commit our changes
            LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
        }

        /// <summary>
        /// Preview callback for the pickers. Matching layers are switched to Restored through
        /// TurnOnStyleOverride before the apply, so the preview draws with the picked style.
        /// </summary>
        private void OnStylePickerPreview()
        {
            TurnOnStyleOverride();
            LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
        }

        private void FinishPendingNameEdit(bool bApply)
        {
            _lcView.LcLayerContainer.FinishPendingNameEdit(bApply);
        }

        /// <summary>
        /// Removes a map's definition and view item, then disposes the definition. When the last
        /// map goes, adding layers, redraw and label priority are disabled, and the active id is
        /// cleared if it pointed at this window. The selection is recomputed afterwards.
        /// </summary>
        private unsafe void RemoveMapItemForWindow(int win)
        {
            int nType = InteropUtility.GetWindowType(win);
            if (nType == 1)  // not a layout and not a table.
            {
                MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, win);
                if (mapDef != null)
                {
                    SubscribeViewInfoDirtyChanged(false);
                    // The model is changed with DirtyChanged detached, and the view item is
                    // removed before the definition is disposed.
                    _viewInfo.Maps.Remove(mapDef);
                    SubscribeViewInfoDirtyChanged(true);
                    _viewInfo.Reset();
                    _lcView.RemoveMapItem((UIntPtr)win);
                    ((IDisposable)mapDef).Dispose();

                    if (_viewInfo.Maps.Count == 0)
                    {
                        _lcView.IsAddLayerDialogEnabled = false;
                        _lcView.IsAutomaticRedrawEnabled = false;
                        _lcView.IsLabelPriorityEnabled = false;
                        InteropUtility.EnableMenu((int)e_menucmd.M_TABLE_LABEL_PRIORITY, 0);
                        if (_lcView.ActiveWindowID == (UIntPtr)win)
                        {
                            _lcView.ActiveWindowID = UIntPtr.Zero;
                        }
                    }
                    OnSelectionChanged(true);

                }
            }
        }

        /// <summary>
        /// Returns false when the window is already listed or not visible. Otherwise it builds the
        /// definition and looks it up again in Maps to hand to the view. It returns true even if
        /// that lookup found nothing.
        /// </summary>
        private unsafe bool AddMapItemForWindow(int win)
        {
            for (int i = 0; i < _viewInfo.Maps.Count; i++)
            {
                if (_viewInfo.Maps[i].Id == (UIntPtr)win)
                {
                    return false;
                }
            }

            bool visible = InteropUtility.IsWindowVisible(win);

            // Check for window in trouble 
            if( visible == false )
            {
               return false;
            }

            SubscribeViewInfoDirtyChanged(false);
            LcModelOps.AddMapDefinition(_viewInfo, win);
            SubscribeViewInfoDirtyChanged(true);
            _viewInfo.Reset();

            // Pass to the view the added Window id
            for (int i = 0; i < _viewInfo.Maps.Count; i++)
            {
                if (_viewInfo.Maps[i].Id == (UIntPtr)win)
                {
                    _lcView.AddNewMap(_viewInfo.Maps[i]);
                    break;
                }
            }

            return true;
        }

        // This should only be called if the selection is for just one item
        private bool OnRenameMapOrGroup()
        {            
            // The container starts an inline name edit on its current item; the true return tells
            // EventBroker_CommandExecuted the command was handled.
            _lcView.LcLayerContainer.EditItemName();

            return true;
        }

        /// <summary>
        /// Builds one ToolSettingsWrapperList from the style stacks of every eligible selected
        /// layer and opens the matching picker on it. Unequal stack heights abort with a note.
        /// Stacks taller than one use the multi-pass dialog and are copied back per layer;
        /// otherwise the single picker edits the shared wrappers directly. Acceptance either undoes
        /// preview state or turns the override on, then applies.
        /// </summary>
        private unsafe void ShowPickerDialog(StyleDialogType styleType, bool checkLayerContainsType)
        {
            _styleDialogType = styleType;

            LayerDefinition layerDef;
            ToolSettingsWrapperList toolSettingsList;

            bool bDialogAccepted = false;

            // Account for Overrides situation
            bool hasLayerTypeDefined = false;
            toolSettingsList = new ToolSettingsWrapperList();

            List<ItemId> itemIdList = _lcView.SelectionCollection;
            // An empty selection returns before DirtyChanged is touched.
            if (itemIdList == null || itemIdList.Count == 0)
            {
                return;
            }

            List<ItemId> resetables = new List<ItemId>();
            int nMinToolSet = -1;
            int nMaxToolSet = -1;
            int nTotalLayers = 0; // Total layers selected (used for toolSettingsList.Count)

            bool bIsTextStyle = false;
            int nMapCount;
            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    // A selected layer that no longer resolves stops the scan, and items after it
                    // are ignored.
                    if (layerDef == null)
                        break;
                    // Eligible are vector layers not in Max display mode, or visible Tab3d and
                    // seamless layers, that hold objects of the picker's kind when
                    // checkLayerContainsType is set.
                    if ((layerDef.Type == LayerType.Vector && layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max)
                        || ((layerDef.Type == LayerType.Tab3d || layerDef.Type == LayerType.Seamless) && layerDef.Visible.Value))
                    {
                        if (checkLayerContainsType == false ||
                            ((styleType == StyleDialogType.SymbolPicker && layerDef.DisplayProps.HasPointObj) ||
                            (styleType == StyleDialogType.LinePicker && layerDef.DisplayProps.HasLineObj) ||
                            (styleType == StyleDialogType.RegionPicker && layerDef.DisplayProps.HasRegionObj) ||
                            (styleType == StyleDialogType.FontPicker &&
                                (layerDef.DisplayProps.HasMiscObj || layerDef.Type == LayerType.Seamless))))
                        {
                            hasLayerTypeDefined = true;
                            nTotalLayers++;
                            // bIsTextStyle reflects the last eligible layer only. A seamless layer
                            // contributes its label font settings rather than its display stack.
                            bIsTextStyle = layerDef.Type == LayerType.Seamless;
                            if (bIsTextStyle == false)
                            {
                                // Min and max stack heights across eligible layers, with -1
                                // meaning none seen yet. Example: heights 2, 2, 3 give min 2 and
                                // max 3, which aborts below; heights 2, 2 give both 2.
                                nMapCount = layerDef.DisplayProps.ToolSettingsList.Count;
                                if (nMapCount < nMinToolSet || nMinToolSet == -1)
                                    nMinToolSet = nMapCount;

                                if (nMapCount > nMaxToolSet || nMaxToolSet == -1)
                                    nMaxToolSet = nMapCount;

                                for (int j = 0; j < nMapCount; j++)
                                {
                                    // The font picker takes only the first wrapper of each stack;
                                    // other pickers take the whole stack.
                                    if (j==0 || styleType!=StyleDialogType.FontPicker)
                                       toolSettingsList.Add(layerDef.DisplayProps.ToolSettingsList[j]);
                                }
                            }
                            else
                            {
                                toolSettingsList.Add(layerDef.LabelProps.ToolSettings);
                            }
                        }
                    }

                    // Layers now in Minimum mode, and seamless layers whose font is not set, are
                    // remembered so a cancelled preview can be undone on exactly those.
                    if (layerDef.DisplayProps.Display_Mode.Value == DisplayMode.Minimum
                        && layerDef.Type != LayerType.Seamless)
                    {
                        resetables.Add(item);
                    }                    

                    if( layerDef.Type == LayerType.Seamless 
                        && (layerDef.LabelProps.IsSetFont == null || !layerDef.LabelProps.IsSetFont.Value) )
                    {
                        resetables.Add( item );                        
                    }
                }
            }

            // The font picker counts as one pass and skips the height check. The other pickers
            // need equal heights, or resource string 18036 is passed to xvt_note2 and the method
            // returns before DirtyChanged is detached.
            if (styleType == StyleDialogType.FontPicker)
                nMaxToolSet = 1;
            else if (nMinToolSet != nMaxToolSet)
            {
                Methods.xvt_note2(Methods.strres(18036));

                return;
            }

            if( hasLayerTypeDefined == true )
            {
                SubscribeViewInfoDirtyChanged(false);

                // Seamless selections open the font picker whatever picker was asked for.
                if (bIsTextStyle == true)
                {
                    // Seamless layers, aka layers with only the MISCOBJ kind of styles
                    bDialogAccepted = StyleInterop.ShowFontPicker(toolSettingsList, new OnPreviewHandler(OnStylePickerPreview));
                }
                else if (nMaxToolSet > 1)
                {
                    switch (styleType)
                    {
                        case StyleDialogType.RegionPicker:
                        case StyleDialogType.LinePicker:
                        case StyleDialogType.SymbolPicker:
                            bDialogAccepted = StyleInterop.ShowMultiPassDialog(toolSettingsList, nMaxToolSet, styleType);
                            break;
                    }

                    if (bDialogAccepted)
                    {
                        // decrease list if overrides
                        int numberToShow = 1;
                        if (nTotalLayers > 0)
                        {
                            // numberToShow is each layer's share of the edited list, using integer
                            // division. Example: 3 layers with 2 wrappers each give 6 entries and
                            // numberToShow 2.
                            numberToShow = toolSettingsList.Count / nTotalLayers;
                        }

                        for (int i = 0, j = 0; i < itemIdList.Count; i++)
                        {
                            ItemId item = itemIdList[i];
                            if (item.LayerId > 0)
                            {
                                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                                if ((layerDef.Type == LayerType.Vector && layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max)
                                    || ((layerDef.Type == LayerType.Tab3d || layerDef.Type == LayerType.Seamless) && layerDef.Visible.Value))
                                {
                                    if (checkLayerContainsType == false ||
                                        (styleType == StyleDialogType.SymbolPicker && layerDef.DisplayProps.HasPointObj) ||
                                        (styleType == StyleDialogType.LinePicker && layerDef.DisplayProps.HasLineObj) ||
                                        (styleType == StyleDialogType.RegionPicker && layerDef.DisplayProps.HasRegionObj) ||
                                        (styleType == StyleDialogType.FontPicker && layerDef.Type == LayerType.Seamless))
                                    {
                                        // Each stack is first trimmed from the end to numberToShow
                                        // entries. Example: a stack of 3 with numberToShow 2 gives
                                        // numToRemove 1 and removeBase 1, removing index 2. j
                                        // walks the shared list in the order it was built.
                                        int numToRemove = (layerDef.DisplayProps.ToolSettingsList).Count - numberToShow;
                                        int removeBase = layerDef.DisplayProps.ToolSettingsList.Count - 1 - numToRemove;
                                        for (int y = numToRemove; y > 0; y--)
                                        {
                                            ToolSettingsWrapper tsw = layerDef.DisplayProps.ToolSettingsList[removeBase + y];
                                            layerDef.DisplayProps.ToolSettingsList.Remove(tsw);
                                        }
                                        int start = j;
                                        j += numberToShow;
                                        for (int tempIndex = 0; tempIndex < numberToShow; tempIndex++)
                                        {
                                            // Positions past the stack's end get a clone of the
                                            // edited wrapper; positions holding a different
                                            // wrapper object are merged with the edited one.
                                            if (tempIndex > layerDef.DisplayProps.ToolSettingsList.Count - 1)
                                            {
                                                layerDef.DisplayProps.ToolSettingsList.Add((ToolSettingsWrapper)toolSettingsList[tempIndex + start].Clone());
                                            }
                                            else if (layerDef.DisplayProps.ToolSettingsList[tempIndex] != toolSettingsList[start + tempIndex])
                                            {
                                                layerDef.DisplayProps.ToolSettingsList[tempIndex].Merge(toolSettingsList[start + tempIndex]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    switch (styleType)
                    {
                        case StyleDialogType.RegionPicker:
                            bDialogAccepted = StyleInterop.ShowRegionPicker(toolSettingsList, new OnPreviewHandler(OnStylePickerPreview));
                            break;
                        case StyleDialogType.LinePicker:
                            bDialogAccepted = StyleInterop.ShowLinePicker(toolSettingsList, new OnPreviewHandler(OnStylePickerPreview), true);
                            break;
                        case StyleDialogType.SymbolPicker:
                            bDialogAccepted = StyleInterop.ShowSymbolPicker(toolSettingsList, new OnPreviewHandler(OnStylePickerPreview));
                            break;
                        case StyleDialogType.FontPicker:
                            bDialogAccepted = StyleInterop.ShowFontPicker(toolSettingsList, new OnPreviewHandler(OnStylePickerPreview), false);
                            break;
                    }
                }

                // Acceptance is checked first, then UserCanceledStyleDialog. The second check
                // decides between undoing preview changes on the remembered layers and turning the
                // style override on for real.
                if (bDialogAccepted)
                {
                    if (StyleInterop.UserCanceledStyleDialog())
                    {
                        // Size is not changed If User is cancelled. 
                        // Make sure all items, even those already showing, get their
                        // Display_Mode flags reset if a pickerdialog was canceled.  This is done only
                        // for Seamless layers and Layers which had their Display_Mode
                        // set to Restored because they have no point/region/line objects.
                        LayerDefinition definition;
                        // Reset applies only to remembered items: Restored goes back to Minimum
                        // with the override off, seamless layers have their font flag cleared, and
                        // PreviewCanceled is set on each.
                        for (int i = 0; i < resetables.Count; i++)
                        {
                            ItemId item = resetables[i];
                            if (item.LayerId > 0)
                            {
                                definition = LcModelOps.GetLayerDefinition(_viewInfo, item);
                                if (definition.DisplayProps.Display_Mode.Value == DisplayMode.Restored
                                    && definition.Type != LayerType.Seamless)
                                {
                                    definition.DisplayProps.Display_Mode.Value = DisplayMode.Minimum;
                                    definition.DisplayProps.IsSetStyleOverride.Value = false;
                                    definition.PreviewCanceled = true;
                                }
                                
                                if (definition.Type == LayerType.Seamless
                                    && definition.LabelProps.IsSetFont != null)
                                {
                                    definition.LabelProps.IsSetFont.Value = false;
                                    definition.PreviewCanceled = true;
                                }
                            }
                        }

                        LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                    }
                    else
                    {
                        // A real acceptance marks layers holding the picked kind as Restored
                        // before applying.
                        TurnOnStyleOverride();
                        LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                    }
                }

                SubscribeViewInfoDirtyChanged(true);
            }
        }

        /// <summary>
        /// Variant of ShowPickerDialog for region, line and symbol pickers only; the font picker
        /// and seamless selections open nothing. Stacks always go through the multi-pass dialog
        /// with nMaxToolSet passes, and stack heights are not compared. The copy-back into each
        /// layer happens before the cancel check.
        /// </summary>
        private void ShowMultiPassPickerDialog(StyleDialogType styleType, bool checkLayerContainsType)
        {
            _styleDialogType = styleType;
            // We need to be able to pass in stacks of styles when
            // they are multipassed. Will accomplish that by constructing a ToolSettingsWrapperList
            // from the system styles of the matching type from all the selected Layers.
            // Then we allow the picker to make changes to this constructed list, while preserving
            // each Layer's style object identities in memory. For each particular source layer,
            // we now copy back the contents from this constructed list -- but only for objects
            // that are different between this constructed list object count array and the object count
            // arrays from each of the Layers. 
            LayerDefinition layerDef;
            ToolSettingsWrapperList toolSettingsList;

            bool bDialogAccepted = false;

            // Account for Overrides situation
            bool hasLayerTypeDefined = false;
            toolSettingsList = new ToolSettingsWrapperList();

            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList == null || itemIdList.Count == 0)
            {
                return;
            }

            List<ItemId> resetables = new List<ItemId>();
            int nMinToolSet = -1;
            int nMaxToolSet = -1;
            int nTotalLayers = 0; // Total layers selected (used for toolSettingsList.Count)

            bool bIsTextStyle = false;
            int nMapCount;
            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef == null)
                        break;
                    if ((layerDef.Type == LayerType.Vector && layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max)
                        || ((layerDef.Type == LayerType.Tab3d || layerDef.Type == LayerType.Seamless) && layerDef.Visible.Value))
                    {
                        if (checkLayerContainsType == false ||
                            ((styleType == StyleDialogType.SymbolPicker && layerDef.DisplayProps.HasPointObj) ||
                            (styleType == StyleDialogType.LinePicker && layerDef.DisplayProps.HasLineObj) ||
                            (styleType == StyleDialogType.RegionPicker && layerDef.DisplayProps.HasRegionObj) ||
                            (styleType == StyleDialogType.FontPicker && (layerDef.DisplayProps.HasMiscObj || layerDef.Type == LayerType.Seamless))))
                        {
                            hasLayerTypeDefined = true;
                            nTotalLayers++;
                            bIsTextStyle = layerDef.Type == LayerType.Seamless;
                            if (bIsTextStyle == false)
                            {
                                nMapCount = layerDef.DisplayProps.ToolSettingsList.Count;
                                if (nMapCount < nMinToolSet || nMinToolSet == -1)
                                    nMinToolSet = nMapCount;

                                if (nMapCount > nMaxToolSet || nMaxToolSet == -1)
                                    nMaxToolSet = nMapCount;

                                for (int j = 0; j < nMapCount; j++)
                                {
                                    if (j == 0 || styleType != StyleDialogType.FontPicker)
                                        toolSettingsList.Add(layerDef.DisplayProps.ToolSettingsList[j]);
                                }
                            }
                            else
                            {
                                toolSettingsList.Add(layerDef.LabelProps.ToolSettings);
                            }
                        }
                    }

                    if (layerDef.DisplayProps.Display_Mode.Value == DisplayMode.Minimum
                        && layerDef.Type != LayerType.Seamless)
                    {
                        resetables.Add(item);
                    }

                    if (layerDef.Type == LayerType.Seamless
                        && (layerDef.LabelProps.IsSetFont == null || !layerDef.LabelProps.IsSetFont.Value))
                    {
                        resetables.Add(item);
                    }
                }
            }

            // FontPicker is excluded here, so for it the method ends after building the list with
            // nothing shown.
            if( styleType != StyleDialogType.FontPicker && hasLayerTypeDefined == true )
            {
                SubscribeViewInfoDirtyChanged(false);

                if (bIsTextStyle == false)
                {
                    switch (styleType)
                    {
                        case StyleDialogType.RegionPicker:
                        case StyleDialogType.LinePicker:
                        case StyleDialogType.SymbolPicker:
                            bDialogAccepted = StyleInterop.ShowMultiPassDialog(toolSettingsList, nMaxToolSet, styleType);
                            break;
                    }

                    if (bDialogAccepted)
                    {
                        // decrease list if overrides
                        int numberToShow = 1;
                        if (nTotalLayers > 0)
                        {
                            // Same share computation as ShowPickerDialog: integer division of the
                            // edited list's length by the number of eligible layers.
                            numberToShow = toolSettingsList.Count / nTotalLayers;
                        }

                        for (int i = 0, j = 0; i < itemIdList.Count; i++)
                        {
                            ItemId item = itemIdList[i];
                            if (item.LayerId > 0)
                            {
                                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                                if ((layerDef.Type == LayerType.Vector && layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max)
                                    || ((layerDef.Type == LayerType.Tab3d || layerDef.Type == LayerType.Seamless) && layerDef.Visible.Value))
                                {
                                    if (checkLayerContainsType == false ||
                                        (styleType == StyleDialogType.SymbolPicker && layerDef.DisplayProps.HasPointObj) ||
                                        (styleType == StyleDialogType.LinePicker && layerDef.DisplayProps.HasLineObj) ||
                                        (styleType == StyleDialogType.RegionPicker && layerDef.DisplayProps.HasRegionObj))
                                    {
                                        int numToRemove = (layerDef.DisplayProps.ToolSettingsList).Count - numberToShow;
                                        // Same trimming arithmetic as ShowPickerDialog, written
                                        // with the terms in another order.
                                        int removeBase = layerDef.DisplayProps.ToolSettingsList.Count - numToRemove - 1;
                                        for (int y = numToRemove; y > 0; y--)
                                        {
                                            ToolSettingsWrapper tsw = layerDef.DisplayProps.ToolSettingsList[removeBase + y];
                                            layerDef.DisplayProps.ToolSettingsList.Remove(tsw);
                                        }
                                        int start = j;
                                        j += numberToShow;
                                        for (int tempIndex = 0; tempIndex < numberToShow; tempIndex++)
                                        {
                                            if (tempIndex > layerDef.DisplayProps.ToolSettingsList.Count - 1)
                                            {
                                                layerDef.DisplayProps.ToolSettingsList.Add((ToolSettingsWrapper)toolSettingsList[tempIndex + start].Clone());
                                            }
                                            else if (layerDef.DisplayProps.ToolSettingsList[tempIndex] != toolSettingsList[start + tempIndex])
                                            {
                                                layerDef.DisplayProps.ToolSettingsList[tempIndex].Merge(toolSettingsList[start + tempIndex]);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (StyleInterop.UserCanceledStyleDialog())
                        {
                            // Size is not changed If User is cancelled. 
                            // Make sure all items, even those already showing, get their
                            // Display_Mode flags reset if a pickerdialog was canceled.  This is done only
                            // for Seamless layers and Layers which had their Display_Mode
                            // set to Restored because they have no point/region/line objects.
                            LayerDefinition definition;
                            for (int i = 0; i < resetables.Count; i++)
                            {
                                ItemId item = resetables[i];
                                if (item.LayerId > 0)
                                {
                                    definition = LcModelOps.GetLayerDefinition(_viewInfo, item);
                                    if (definition.DisplayProps.Display_Mode.Value == DisplayMode.Restored
                                        && definition.Type != LayerType.Seamless)
                                    {
                                        definition.DisplayProps.Display_Mode.Value = DisplayMode.Minimum;
                                        definition.DisplayProps.IsSetStyleOverride.Value = false;
                                        definition.PreviewCanceled = true;
                                    }

                                    if (definition.Type == LayerType.Seamless
                                        && definition.LabelProps.IsSetFont != null)
                                    {
                                        definition.LabelProps.IsSetFont.Value = false;
                                        definition.PreviewCanceled = true;
                                    }
                                }
                            }

                            LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                        }
                        else
                        {
                            TurnOnStyleOverride();
                            LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                        }
                    }
                }

                SubscribeViewInfoDirtyChanged(true);
            }
        }


        /// <summary>
        /// Opens the label style picker (argument 1) from a display-properties controller over the
        /// resolvable selected items and previews the changes on acceptance. Its dirty event is
        /// routed to ViewInfo_DirtyChanged while it lives.
        /// </summary>
        private void ShowLabelLineStyleDialog()
        {
            SubscribeViewInfoDirtyChanged(false);

            LcDisplayPropsController displayController;

            LayerDefinitionList displayList = new LayerDefinitionList();
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            UInt32 winId = UInt32.MaxValue;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];

                LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                if (layerDef != null)
                {
                    displayList.Add(layerDef);
                    if (winId == UInt32.MaxValue) // Actual range is 0-0xFFFF, so use as a dummy value just in case.
                        winId = (UInt32)item.MapId;
                }
            }

            displayController = new LcDisplayPropsController(displayList, false);
            displayController.DisplayPropsDirtyChanged += new EventHandler(ViewInfo_DirtyChanged);

            // PreviewChanges runs only when the picker returns true; the controller is disposed
            // either way.
            if (displayController.LabelStylePicker(1) == true)
            {
                displayController.PreviewChanges();
            }
            if (displayController != null)
            {
                displayController.DisplayPropsDirtyChanged -= new EventHandler(ViewInfo_DirtyChanged);
                ((IDisposable)displayController).Dispose();
            }
            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// For each selected vector or Tab3d layer holding objects of the last picker's kind
        /// (_styleDialogType), switches Display_Mode to Restored unless it is Max. Seamless layers
        /// are not touched, and nothing is applied here.
        /// </summary>
        private void TurnOnStyleOverride()
        {
            LayerDefinition layerDef;

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    // account for overrides in tab3d types.
                    if (layerDef != null && (layerDef.Type == LayerType.Vector || layerDef.Type == LayerType.Tab3d))
                    {
                        if ((_styleDialogType == StyleDialogType.SymbolPicker && layerDef.DisplayProps.HasPointObj) ||
                            (_styleDialogType == StyleDialogType.LinePicker && layerDef.DisplayProps.HasLineObj) ||
                            (_styleDialogType == StyleDialogType.RegionPicker && layerDef.DisplayProps.HasRegionObj) ||
                            (_styleDialogType == StyleDialogType.FontPicker && layerDef.DisplayProps.HasMiscObj))
                        {
                            if (layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max)
                                layerDef.DisplayProps.Display_Mode.Value = DisplayMode.Restored;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Restored when on and Minimum when off, for selected vector and Tab3d layers not in
        /// Max mode. Nothing is applied here.
        /// </summary>
        private void ToggleStyleOverride(bool bOverride)
        {
            LayerDefinition layerDef;

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null && (layerDef.Type == LayerType.Vector || layerDef.Type == LayerType.Tab3d))
                    {
                        if (layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max)
                        {
                            if (bOverride)
                                layerDef.DisplayProps.Display_Mode.Value = DisplayMode.Restored;
                            else
                                layerDef.DisplayProps.Display_Mode.Value = DisplayMode.Minimum ;
                        }
                    }
                }
            }
        }

        private void ToggleStyleOverrideGui(bool toggle)
        {
        }

        /// <summary>
        /// Makes the same assignments as ToggleStyleOverride: Restored when stacked, Minimum
        /// otherwise, skipping layers in Max mode.
        /// </summary>
        private void ToggleStackedStyle(bool bStacked)
        {
            LayerDefinition layerDef;

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null && (layerDef.Type == LayerType.Vector || layerDef.Type == LayerType.Tab3d))
                    {
                        if (layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max)
                        {
                            if (bStacked)
                                layerDef.DisplayProps.Display_Mode.Value = DisplayMode.Restored;
                            else
                                layerDef.DisplayProps.Display_Mode.Value = DisplayMode.Minimum;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Multi-selections count as not grayscale. For a single layer whose raster style handle is
        /// nonzero, reads the 16-bit value 8 bytes past the handle, and nonzero means grayscale. A
        /// zero handle leaves the result false.
        /// </summary>
        private bool IsImageGrayScaleSet()
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (_lcView.SelectionCollection.Count > 1)
                return false;
            bool isGrayScale = false;
            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null)
                    {
                        ImageStylesWrapper imageStyle = layerDef.DisplayProps.RasterStyles;
                        unsafe
                        {
                            if (imageStyle.FHandle != UIntPtr.Zero)
                            {
                                short* pGrayScale = (short*)((byte*)(void*)imageStyle.FHandle + 8);
                                bool gs = *pGrayScale != 0 ? true : false;
                                isGrayScale = gs;
                            }
                        }
                    }
                }
            }
            return isGrayScale;
        }

        /// <summary>
        /// Writes 1 or 0 into the same 16-bit slot IsImageGrayScaleSet reads, marks the style
        /// dirty, and switches the layer to an override in Restored mode. Layers with a zero handle
        /// are skipped, and nothing is applied here.
        /// </summary>
        private unsafe void ToggleImageGrayScale(bool toggle)
        {
            LayerDefinition layerDef;
            ImageStylesWrapper imageStyle;

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null)
                    {
                        imageStyle = layerDef.DisplayProps.RasterStyles;

                        unsafe
                        {
                            if (imageStyle.FHandle != UIntPtr.Zero)
                            {
                                short* pGrayScale = (short*)((byte*)(void*)imageStyle.FHandle + 8);
                                *pGrayScale = (short)(toggle == false ? 0 : 1);
                                imageStyle.SetDirty(true);

                                // Need to return a valid Style Override
                                layerDef.DisplayProps.IsSetStyleOverride.Value = true;
                                layerDef.DisplayProps.Display_Mode.Value = DisplayMode.Restored;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets ShowNodes on every resolvable selected layer with LayerId &gt; 0; nothing is
        /// applied here.
        /// </summary>
        private void ToggleShowNodes(bool bShow)
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null)
                    {
                        layerDef.DisplayProps.ShowNodes.Value = bShow;
                    }
                }
            }
        }
        /// <summary>
        /// Sets ShowCentroids on every resolvable selected layer with LayerId &gt; 0; nothing is
        /// applied here.
        /// </summary>
        private void ToggleShowCentroids(bool bShow)
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null)
                    {
                        layerDef.DisplayProps.ShowCentroids.Value = bShow;
                    }
                }
            }
        }

        /// <summary>
        /// Sets ShowLineDirection on every resolvable selected layer with LayerId &gt; 0; nothing
        /// is applied here.
        /// </summary>
        private void ToggleShowLineDirection(bool bShow)
        {
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null)
                    {
                        layerDef.DisplayProps.ShowLineDirection.Value = bShow;
                    }
                }
            }
        } 

        /// <summary>
        /// Return true iff there is at least one layer in the selection, and all
        /// selected layer items are vector or tab3d layers with DisplayMode == restored.
        /// Return false if there are no layer items,
        /// or one or more selected items with DisplayMode != restored.
        ///</summary>
        private bool SelectionHasGlobalDisplayMode()
        {
            LayerDefinition layerDef = null;

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            bool hasoverride = false;
            // Any selected item with LayerId not above 0, such as a map, makes the result false,
            // as does an unresolved item. Example: layer 1 Restored and layer 2 Minimum gives
            // false.
            if (itemIdList.Count > 0)
            {
                hasoverride = true;
                for (int i = 0; i < itemIdList.Count; i++)
                {
                    ItemId item = itemIdList[i];
                    if (item.LayerId > 0)
                    {
                        layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                        if (layerDef != null)
                        {
                            if (layerDef.Type == LayerType.Vector || layerDef.Type == LayerType.Tab3d)
                            {
                                if (layerDef.DisplayProps.Display_Mode.Value == DisplayMode.Restored)
                                    continue;
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                } // end of for loop
            }
            return hasoverride;
        }

        /// <summary>
        /// Return true iff there is at least one layer in the selection, and all
        /// selected layer items are vector or tab3d layers with more than one style.
        /// Return false if there are no layer items,
        /// or one or more selected items with a single style.
        ///</summary>
        private bool SelectionHasStackedStyle()
        {
            LayerDefinition layerDef = null;

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            bool hasoverride = false;
            if (itemIdList.Count > 0)
            {
                hasoverride = true;
                for (int i = 0; i < itemIdList.Count; i++)
                {
                    ItemId item = itemIdList[i];
                    if (item.LayerId > 0)
                    {
                        layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                        if (layerDef != null)
                        {
                            if (layerDef.Type == LayerType.Vector || layerDef.Type == LayerType.Tab3d)
                            {
                                // More than one wrapper in ToolSettingsList counts as stacked; a
                                // single style fails the whole test.
                                if (layerDef.DisplayProps.ToolSettingsList.Count > 1)
                                    continue;
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                } // end of for loop
            }
            return hasoverride;
        }
        /// <summary>
        /// Return true iff there is at least one layer in the selection, and all
        /// selected layer items have ShowNodes == true.
        /// Return false if there are no layer items,
        /// or one or more selected items with ShowNodes != true.
        ///</summary>
        private bool SelectionHasShowNodes()
        {
            // Same structure as SelectionHasGlobalDisplayMode, testing ShowNodes, and without the
            // vector or Tab3d type restriction.
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            bool hasoverride = false;
            if (itemIdList.Count > 0)
            {
                hasoverride = true;
                for (int i = 0; i < itemIdList.Count; i++)
                {
                    ItemId item = itemIdList[i];
                    if (item.LayerId > 0)
                    {
                        LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                        if (layerDef == null)
                            return false;

                        if (layerDef.DisplayProps.ShowNodes.Value == true)
                            continue;
                        else
                            return false;
                    }
                    else
                        return false;
                }
            }
            return hasoverride;
        }


        /// <summary>
        /// Return true iff there is at least one layer in the selection, and all
        /// selected layer items have ShowCentroids == true.
        /// Return false if there are no layer items,
        /// or one or more selected items with ShowCentroids != true.
        ///</summary>
        private bool SelectionHasShowCentroids()
        {
            // Same structure as SelectionHasShowNodes, testing ShowCentroids.
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            bool hasoverride = false;
            if (itemIdList.Count > 0)
            {
                hasoverride = true;
                for (int i = 0; i < itemIdList.Count; i++)
                {
                    ItemId item = itemIdList[i];
                    if (item.LayerId > 0)
                    {
                        LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                        if (layerDef == null)
                            return false;

                        if (layerDef.DisplayProps.ShowCentroids.Value == true)
                            continue;
                        else
                            return false;
                    }
                    else
                        return false;
                } // end of for loop
            }
            return hasoverride;
        }


        /// <summary>
        /// Return true iff there is at least one layer in the selection, and all
        /// selected layer items have ShowLineDirection == true.
        /// Return false if there are no layer items,
        /// or one or more selected items with ShowLineDirection != true.
        ///</summary>
        private bool SelectionHasShowLineDirection()
        {
            // Same structure as SelectionHasShowNodes, testing ShowLineDirection.
            List<ItemId> itemIdList = _lcView.SelectionCollection;
            bool hasoverride = false;
            if (itemIdList.Count > 0)
            {
                hasoverride = true;
                for (int i = 0; i < itemIdList.Count; i++)
                {
                    ItemId item = itemIdList[i];
                    if (item.LayerId > 0)
                    {
                        LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                        if (layerDef == null)
                            return false;

                        if (layerDef.DisplayProps.ShowLineDirection.Value == true)
                            continue;
                        else
                            return false;
                    }
                    else
                        return false;
                } // end of for loop
            }
            return hasoverride;
        }
        /// <summary>
        /// Checks to see if the selected LayerDefinition is of a type specified
        /// </summary>
        /// <param name="type">Type of LayerDefinition</param>
        /// <returns></returns>
        private bool IsLayerTypeSelected(LayerType type)
        {
            // True at the first resolvable selected layer (LayerId > 0) of the given type.
            // Unresolved items are skipped rather than failing the test as they do in the
            // SelectionHas checks.
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef != null)
                    {
                        if (layerDef.Type == type)
                            return true;
                    }
                }
            }
            return false;
        }

        private void SetSymbolRotation(int degrees)
        {
            // The cast to uint rejects negatives and values over 360 in one test; -1, for
            // instance, becomes 4294967295. Rejection happens before DirtyChanged is touched.
            if ((uint)degrees > 360)
                return;

            SubscribeViewInfoDirtyChanged(false);

            LayerDefinition layerDef;
            ToolSettingsWrapperList toolSettingsList = new ToolSettingsWrapperList();

            List<ItemId> itemIdList = _lcView.SelectionCollection;
            if (itemIdList == null || itemIdList.Count == 0)
            {
                return;
            }

            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId item = itemIdList[i];
                if (item.LayerId > 0)
                {
                    layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                    if (layerDef == null)
                        break;

                    // account for tab3d type ids setting rotation
                    
                    if ( (layerDef.Type == LayerType.Vector && layerDef.DisplayProps.Display_Mode.Value != DisplayMode.Max) ||
                         ((layerDef.Type == LayerType.Tab3d || layerDef.Type == LayerType.Seamless) && layerDef.Visible.Value         ))
                    {
                        // Every wrapper of each eligible layer joins the list, with eligibility as
                        // in ShowPickerDialog but without checking for point objects.
                        int nMapCount = layerDef.DisplayProps.ToolSettingsList.Count;
                        for (int j = 0; j < nMapCount; j++)
                            toolSettingsList.Add(layerDef.DisplayProps.ToolSettingsList[j]);
                    }
                }
            }

            // Only a true result from StyleInterop.SetSymbolRotation turns the override on and
            // applies; otherwise the model is left as the call left it.
            if ( toolSettingsList != null && toolSettingsList.Count > 0 &&
                 StyleInterop.SetSymbolRotation(toolSettingsList, degrees ) )
            {
                TurnOnStyleOverride();
                LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
            }

            SubscribeViewInfoDirtyChanged(true);
        }

        // Gets a list of layers that need to be non-selectable, keyed by map id
        private unsafe void GetDeSelectableLayers(Dictionary<UIntPtr, ArrayList> hTable)
        {
            // The first selected item of a map seeds its list with every layer id except groups,
            // rasters, out-of-bounds rasters, grids, themes and the item itself. Later items of
            // the same map remove their own ids. Example, with non-excluded ids 1 to 4: selecting
            // 2 then 4 seeds [1, 3, 4], then leaves [1, 3].
            List<ItemId> itemIdList = _lcView.SelectionCollection;

            foreach (ItemId item in itemIdList)
            {
                if (hTable.ContainsKey(item.MapId))
                {
                    ArrayList arrList = hTable[item.MapId];
                    // ArrayList stores boxed ints, and Contains and Remove compare them by value,
                    // so the layer id is found.
                    if (arrList != null && arrList.Count > 0 && arrList.Contains(item.LayerId))
                    {
                        arrList.Remove(item.LayerId);
                    }
                }
                else
                {
                    MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, (item.MapId).ToPointer());
                    ArrayList arrList = new ArrayList();
                    foreach (LayerDefinition thisDef in mapDef.Layers)
                    {
                        if (thisDef.Type == LayerType.GroupLayer ||
                            thisDef.Type == LayerType.Raster ||
                            thisDef.Type == LayerType.OutOfBoundsRaster ||
                            thisDef.Type == LayerType.Grid ||
                            thisDef.Type == LayerType.Theme ||
                            thisDef.Id == item.LayerId)
                        {
                            continue;

                        }
                        arrList.Add(thisDef.Id);
                    }

                    hTable.Add(item.MapId, arrList);
                }
            }
        }

        /// <summary>
        /// Moves the selected layers of the first item's map to destinationIdx in the model list,
        /// then builds and applies the reorder statement, rebuilds the view and reselects the
        /// block. Upward moves insert each item after the previous one; downward moves insert each
        /// at one index, shifting reselection back by Count - 1. Example: down to 5 with 3 items
        /// selects 3, 4, 5.
        /// </summary>
        private unsafe void MoveSelectionCollection(int destinationIdx, bool bDownward)
        {
            MapDefinition mapDef;
            List<ItemId> itemIdList;
            int index;

            LayerDefinition layerDef;
            int i;
            bool bLayerWasMoved = false;

            int nInsertIdx = destinationIdx;
            int nSelectionOffset = 0;

            SubscribeViewInfoDirtyChanged(false);
            // Layer add, remove and reorder events are detached while the list is rebuilt here, so
            // the engine's echo of this reorder does not rebuild the map definition mid-move. They
            // are reattached at the end of the method on every path, so any early return added
            // before that would leave them detached.
            _eventBroker.LayerAdded   -= new LayerEventHandler(   EventBroker_LayerAdded        );
            _eventBroker.LayerRemoved -= new LayerEventHandler(   EventBroker_LayerRemoved      );
            _eventBroker.LayerReordered -= new LayerEventHandler( EventBroker_LayerReordered    );
            itemIdList = _lcView.SelectionCollection;
            if (itemIdList.Count > 0)
            {

                ItemId item = itemIdList[0];

                mapDef = LcModelOps.GetMapDefinition(_viewInfo, item.MapId.ToPointer());

                for (i = 0; i < itemIdList.Count; i++)
                {
                    item = itemIdList[i];

                    // A map-default item (LayerId 0) stops the loop; items after it stay where
                    // they were.
                    if (item.LayerId == 0)  //Default Map, can't move
                        break;

                    if( bDownward )
                    {
                        nSelectionOffset = itemIdList.Count - 1;

                        for (index = 1; index < mapDef.Layers.Count; index++)
                        {
                            layerDef = mapDef.Layers[index];
                            if (layerDef.Id == item.LayerId)
                            {
                                mapDef.Layers.Remove(layerDef);
                                mapDef.Layers.Insert(nInsertIdx, layerDef);
                                bLayerWasMoved = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (index = 1; index < mapDef.Layers.Count; index++)
                        {
                            layerDef = mapDef.Layers[index];
                            if (layerDef.Id == item.LayerId)
                            {
                                mapDef.Layers.Remove(layerDef);
                                mapDef.Layers.Insert(nInsertIdx, layerDef);
                                // Upward moves advance the insert point so items keep their
                                // relative order; downward moves reuse the index, so each later
                                // item lands in front of the one before it.
                                nInsertIdx++;
                                bLayerWasMoved = true;
                                break;
                            }
                        }
                    }
                }

                if (bLayerWasMoved == true)
                {
                    ShowSelectionCount(itemIdList.Count);

                    // The reorder statement is built from the rearranged list before
                    // RefreshLayerIds renumbers the definitions.
                    string str = LcModelOps.GetMBForReorder(mapDef);
                    LcModelOps.RefreshLayerIds(mapDef);

                    if (str != null)
                    {
                        mapDef.PendingMBStatements = mapDef.PendingMBStatements + str;
                        LcModelOps.RefreshLayerIds(mapDef);
                    }
                    LcModelOps.ApplyChanges(_viewInfo, _bFreezeMap);
                    _lcView.UpdateList();

                    _lcView.LcLayerContainer.ClearSelection();
                    for (i = 0; i < itemIdList.Count; i++)
                    {
                        _lcView.LcLayerContainer.SelectItem(mapDef, i - nSelectionOffset + destinationIdx, 0, false, (i == 0)? true: false, false);
                    }
                }


            }
            _eventBroker.LayerAdded += new LayerEventHandler(EventBroker_LayerAdded);
            _eventBroker.LayerRemoved += new LayerEventHandler(EventBroker_LayerRemoved);
            _eventBroker.LayerReordered += new LayerEventHandler(EventBroker_LayerReordered);
            SubscribeViewInfoDirtyChanged(true);
        }

        /// <summary>
        /// Reacts to two messages on this window only and sets handled to false on every path, so
        /// default processing always continues. On WM_WINDOWPOSCHANGING, when a docking manager
        /// exists and the frame window reports iconic, pane 31 is closed if it floats. The
        /// controller registered in DialogControllers.LcController is suspended first. An exception
        /// from IsPaneFloating counts as not floating.
        /// </summary>
        private IntPtr HwndSourceHookHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (hwnd == _hwndSource.Handle)
            {
                if (msg == WM_SIZE)
                {
                    OnHwndSourceSize();
                }
                else if (msg == WM_WINDOWPOSCHANGING)
                {
                    DockingManager dockingManager = DockingManager.GetDockingManager();
                    var hFrameWindow = Methods.get_value(Methods.get_value(0, 301), 602);
                    if (dockingManager != null && Methods.IsIconic(hFrameWindow) != 0)
                    {
                        // When the application is minimized, close the floating layer control pane.
                        int paneId = 31;
                        bool bFloating = false;
                        try
                        {
                            bFloating = dockingManager.IsPaneFloating(31);
                        }
                        catch (Exception)
                        {
                            bFloating = false;
                        }

                        // Suspension comes before ClosePane, so the registered controller already
                        // holds no broker subscriptions when its pane goes away.
                        if (bFloating)
                        {
                            if (DialogControllers.LcController != null)
                            {
                                DialogControllers.LcController.Suspend();
                            }
                            dockingManager.ClosePane(paneId);
                        }
                    }
                }
            }

            handled = false;
            return IntPtr.Zero;
        }
 
        /// <summary>
        /// For one selected layer, clears the selection and expands the layer. With no overrides of
        /// the requested kind, it issues an "Override Add" command using the layer's own zoom range
        /// and units. Otherwise it splits the first existing override (id 1) without carrying
        /// properties. The layer is selected again at the end.
        /// </summary>
        private void LcAddOverride(bool isStyleOverride)
        {
            SubscribeViewInfoDirtyChanged(false);

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            // Only a single selection is supported
            if (itemIdList.Count == 1)
            {
                string overrideType = "Label";
                if (isStyleOverride == true)
                    overrideType = "Style";


                ItemId item = itemIdList[0];

                LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, item);
                if (layerDef != null)
                {
                    _lcView.LcLayerContainer.ClearSelection();
                    layerDef.IsExpanded = true;
                    // Missing override lists count as zero, so a layer without any goes down the
                    // Override Add path.
                    int nCount = isStyleOverride ?
                        (layerDef.StyleOverrides == null ? 0 : layerDef.StyleOverrides.Count) : ((layerDef.LabelOverrides == null) ? 0 : layerDef.LabelOverrides.Count);

                    if (nCount == 0)
                    {

                        double zoomFrom;
                        double zoomTo;
                        string units;

                        if( isStyleOverride == true )
                        {
                            LcDisplayPropsInfo dispInfo = layerDef.DisplayProps;
                            units = dispInfo.ZoomUnit.Value;
                            zoomFrom = dispInfo.DisplayMinZoom.Value;
                            zoomTo = dispInfo.DisplayMaxZoom.Value;
                        }
                        else
                        {
                            LcLabelPropsInfo lblInfo = layerDef.LabelProps;
                            units = lblInfo.ZoomUnit.Value;
                            zoomFrom = lblInfo.LabelMinZoom.Value;
                            zoomTo = lblInfo.LabelMaxZoom.Value;
                        }

                        // Example result: Set Map Window 5 Layer 2 Style Override Add Zoom(0, 100)
                        // Units "mi". The zoom numbers are formatted with DoubleToMBString and the
                        // units string is quoted as stored.
                        string retString = "Set Map Window {0} Layer {1} {2} Override Add Zoom({3}, {4}) Units \"{5}\"";
                        string strZoomFrom = InteropUtility.DoubleToMBString(zoomFrom, true);
                        string strZoomTo = InteropUtility.DoubleToMBString(zoomTo, true);

                        object[] paramsInfo =
                        {
	                        InteropUtility.MapBasicWindowIDFromWindow(item.MapId.ToPointer()),
	                        item.LayerId,
	                        overrideType,
	                        strZoomFrom,
	                        strZoomTo,
	                        units
					    };

                        InteropUtility.RunMapBasicCommand(string.Format(retString, paramsInfo), false, false);
                    }
                    else
                    {
                        LayerDefinition subLayerDef = isStyleOverride ? layerDef.StyleOverrides[0] : layerDef.LabelOverrides[0];
                        SplitOverrideHelper(item, 1, subLayerDef, false);
                    }
                    _lcView.LcLayerContainer.SelectItem(item, layerDef, false, false, true, true);
                }
            }
            SubscribeViewInfoDirtyChanged(true);
        }



        /// <summary>
        /// Runs each statement from GetMBForOverrideSplit in order, at once and without error
        /// reporting; an empty list runs nothing.
        /// </summary>
        private void SplitOverrideHelper(ItemId layerItem, int overrideId, LayerDefinition overrideDefinition, bool carryProperties)
        {
            List<string> splitStatementList = LcModelOps.GetMBForOverrideSplit(layerItem, overrideId, overrideDefinition, carryProperties);
            for (int i = 0; i < splitStatementList.Count; i++)
            {
                InteropUtility.RunMapBasicCommand(splitStatementList[i], false, false);
            }
        }
        #endregion
    }
}

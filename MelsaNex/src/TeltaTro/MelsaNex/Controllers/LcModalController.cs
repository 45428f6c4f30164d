using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows.Media;

using TeltaTro.MelsaNex.Collections;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    // The purpose of this controller *implementation* is to serve as 
    // a linker between the Layer Control view, and the various sub-dialogs.
    // The Layer Control view has logic to pass various properties back
    // to the owning dialog.
    public partial class LcModalController : ModalDialogController, ILcModalController
    {
        private bool m_bReordered;
        public int XvtWindow = 0;
        // If the dialog is canceled, we don't return the edited layer definitions.
        // This property records that the user clicked "OK":
        private bool _bOK = false;
        private bool _bProhibitModifyTheme;
        private bool _bIsViewEditing;

        private LcViewInfo _viewInfo;

        private HwndSource _hwndSource;
        
        // The DisplayPropsView, LabelPropsView, etc are ALL wrapped up in the LcView class.
        // The LcView class has logic that controls which dialog is being shown.
        // The reason this class exists is to serve as a gatekeeper for what dialog(s) can be shown:
        private ILcView _lcView = null;

        // The modal control that hosts the user interface components:
        private LcModalDialog _lcModalControl = null;
        private LcAlterTeltatroDialogInfo _alterTeltatroDialogInfo;

        private int _nextNewLayerId;

        public LcModalController()
        {
            _nextNewLayerId = -1;
        }

        /// <summary>
        /// Makes the dialog and its layer control view over the active map.
        /// </summary>
        unsafe public void CreateLcView(HWND__* hParent)
        {
            _lcModalControl = new LcModalDialog(this);
            _lcView = _lcModalControl.LcView;
            _lcView.LcController = this;
            _lcView.ActiveWindowID = (UIntPtr)InteropUtility.GetActiveMapWindow(Win_Types.WIN_MAPPER);
            _lcView.UpdateList();
            LcModelOps.UpdateUpDownButtons(_lcView, ViewInfo, _lcView.SelectionCollection);
        }

        public virtual void OnSelectionChanged([MarshalAs(UnmanagedType.U1)] bool bShowCount)
        {
            LcModelOps.UpdateUpDownButtons(_lcView, _viewInfo, _lcView.SelectionCollection);
        }

        /// <summary>
        /// Opens the host's theme editor on the selected theme's map.
        /// </summary>
        unsafe public virtual void InvokeThemeOptionsView()
        {
            List<ItemId> selectionList = _lcView.SelectionCollection;
            if (selectionList.Count == 1)
            {
                LcModelOps.ActivateWindow(selectionList[0].MapId.ToPointer());
                LcModelOps.RunMenuCommand((int)e_menucmd.M_MAP_MODIFY_THEMATIC);
            }
        }

        #region Public properties

        /// <summary>
        /// Built lazily from the active map on first access and then cached for the dialog's
        /// lifetime. Reset() is called after loading.
        /// </summary>
        public virtual LcViewInfo ViewInfo
        {
            get
            {
                if (_viewInfo == null)
                {
                    // Construct the list of maps, layer definitions, etc:
                    _viewInfo = new LcViewInfo();
                    LcModelOps.GetLcViewInfoForActiveMap(_viewInfo);

					_viewInfo.Reset();
				}
                return _viewInfo;
            }
        }

        public virtual String SelectionTableName
        {
            get { return InteropUtility.GetSelectionTableName(); }
        }
        #endregion


        unsafe public void ShowDialog(HWND__* hParent)
        {
            // Create the wrapper and host stuff:
            LcModalGlobals.LcModalController.CreateLcView(hParent);

            LcModalGlobals.LcModalController.ProcessDialogOverrides(); //added to hide buttons in the dialog

            IntPtr hWndOwner = new IntPtr(hParent);

            // Setting the topmost setting to false allows the dialog to hide when the application loses focus.
            _lcModalControl.ShowModalDialog(hWndOwner, false);

            // If the user cancels the dialog, we don't want to persist any changes they may have made
            // in the dialog:
            if (_bOK)
                LcModelOps.UpdateMaps(_viewInfo);
        }

        #region Event handlers for buttons, etc

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AllowSelectionExtension(ItemId itemId)
        {
            return true;
        }

        public virtual void OnDoubleClick()
        {
            // A double click invokes either the Display Properties or the Theming Options dialog, as appropriate.
            List<ItemId> selectedLayers = _lcView.SelectionCollection;

            // With several items selected it is unclear which dialog applies, so a double click
            // does nothing. Map rows, which have no layer definition, are ignored as well.
            if (selectedLayers.Count == 1) // any more than this and we won't know which dialog we should show.
            {
                ItemId itemId = selectedLayers[0];
                if (itemId.LayerId >= 0)
                {
                    LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, itemId);
                    if (null != layerDef)
                    switch (layerDef.Type)
                    {
                        // show the display props:
                        case LayerType.FeatureLayer:
                        case LayerType.Table:
                        case LayerType.DbmsDirect:
                        case LayerType.Raster:
                        case LayerType.Image:
                        case LayerType.GridTheme:
                        case LayerType.MetaDataTheme:
                        case LayerType.MetaDataBaseTheme:
                            InvokeDisplayPropsView(-1);
                            break;

                        // Theming?
                        case LayerType.Theme:
                            if (!_bProhibitModifyTheme)
                                InvokeThemeOptionsView();
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        public virtual void OnSymbolStyleClicked()
        {
        }

        public virtual void OnLineStyleClicked()
        {
        }

        public virtual void OnRegionStyleClicked()
        {
        }

        public virtual void OnTextStyleClicked()
        {
        }

        public virtual void OnMoveUpClicked()
        {
            // Themes are pulled into the selection so that moving a layer also moves the themes
            // attached to it. OnDrop extends the selection again, which does nothing more by then.
            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);
            List<ItemId> selectionList = _lcView.SelectionCollection;
            if( (null != selectionList) && (selectionList.Count >= 1))
            {
                LayerDefinition layerDef = LcModelOps.GetLayerDefForMoveUp(_viewInfo, selectionList);
                if (null != layerDef)
                {
                    // A move-up is treated as a drop above the layer chosen by
                    // GetLayerDefForMoveUp (-1). A move-down is a drop below (+1).
                    OnDrop(layerDef, -1);
                }
            }
        }

        public virtual void OnMoveDownClicked()
        {
            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);
            List<ItemId> selectionList = _lcView.SelectionCollection;
            if ((null != selectionList) && (selectionList.Count >= 1))
            {
                LayerDefinition layerDef = LcModelOps.GetLayerDefForMoveDown(_viewInfo, selectionList);
                if (null != layerDef)
                {
                    OnDrop(layerDef, 1);
                }
            }
        }

        public virtual unsafe void OnDrop(LayerDefinition layerDef, int relativePosition)
        {
            int insertionIndex = 0;

            // Need to extend the selection to include thematic definitions...
            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);

            List<ItemId> itemList = _lcView.SelectionCollection;

            if ((null != itemList) && (itemList.Count >= 1))
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    if (null == LcModelOps.GetLayerDefinition(_viewInfo, itemList[i]))
                        break;
                }

                // Once the layer order has changed, the theme options dialog is no longer opened
                // by double click.
                _bProhibitModifyTheme = true;

                MapDefinition mapDef = null;
                UIntPtr mapId = UIntPtr.Zero;
                int parentGroup;

                ItemId itemId = itemList[0];

                // GroupLayers or MetaThemes can't be changed in Drag & Drop:
                // If we are dropping a metatheme then switch the layerDef to the metatheme's group

                LayerDefinition mdTargetLayer = layerDef; // just use layerDef for non-metas

                // if we are dropping a metatheme we need to set the mdTargetLayer to be the group layer to be able to move metas using the mouse
                if (layerDef.Type == LayerType.MetaDataTheme || layerDef.Type == LayerType.MetaDataBaseTheme)
                {
                    ItemId groupId = new ItemId(layerDef.MapId, layerDef.ParentLayer, -1);
                    mdTargetLayer = LcModelOps.GetLayerDefinition(_viewInfo, groupId); // now we want the group
                }

                mapId = mdTargetLayer.MapId;

                mapDef = LcModelOps.GetMapDefinition(_viewInfo, mapId.ToPointer());

                if (mdTargetLayer.Id > 0)
                {
                    GetTrueLayerIndex(mapDef, mdTargetLayer);
                }

                // Handle the case where the target is an expanded group. In this case, we need to
                //   modify the insertion index and target parent.
                if ((mdTargetLayer.Type == LayerType.LayerGroup) &&
                    ((relativePosition == 0) ||
                    ((relativePosition == 1) && (mdTargetLayer.IsExpanded))))
                {
                    parentGroup = mdTargetLayer.Id;
                    mdTargetLayer.IsExpanded = true;
                }
                else
                {
                    parentGroup = mdTargetLayer.ParentGroup;
                    insertionIndex = LcModelOps.GetPositionInGroup(mapDef, mdTargetLayer, itemList);

                    // When dropping above the target, the position moves up by one. At the map's
                    // top level it never goes below 1, while inside a group it can reach 0.
                    if (relativePosition < 0)
                    {
                        if (parentGroup == 0)
                        {
                            if (insertionIndex > 1)
                                insertionIndex--;
                        }
                        else
                        {
                            if (insertionIndex >= 1)
                                insertionIndex--;
                        }
                    }
                }

                // Validate that all layers in the collection are in the same group:
                int rootId = -1;
                bool  bSimpleDrop = true;
                bool bHasGroupLayers = false;
                int count = itemList.Count;
                for( int x = 0; x < itemList.Count; x++) 
                {
                    ItemId tempItemId = itemList[x];
                    LayerDefinition tempLayerDef = LcModelOps.GetLayerDefinition(_viewInfo, tempItemId);

                    if (null == tempLayerDef)
                    {
                        bSimpleDrop = false;
                        break;
                    }

                    if (-1 == rootId)
                    {
                        rootId = tempLayerDef.ParentGroup;
                        if (tempLayerDef.Type == LayerType.LayerGroup)
                            bHasGroupLayers = true;
                    }
                    else
                    {
                        if (rootId != tempLayerDef.ParentGroup)
                        {
                            // Not an invalid drop, but it's not a simple drop either.
                            bSimpleDrop = false;
                            break;
                        }
                    }
                }

                // Get the reordering commands from the library... Note that this unfortunate workaround is required because
                // we have BROKEN MapBasic commands like "Reorder Layer 3 In Map 2 To 1" which puts Layer 3 at the BOTTOM of the
                // layer order.

                string mbOut = null;
                // Reorder commands are only produced when the selection belongs to the same map as
                // the drop target. Dragging across maps leaves mbOut null and queues nothing,
                // although m_bReordered is still set.
                if (itemId.MapId == mapId)
                {
                    mbOut = LcModelOps.GetMBForDragReorder(itemList, mapId.ToPointer(),parentGroup,  insertionIndex);
                    // BuildNewLayerList renumbers ids and rearranges mapDef.Layers, while
                    // GetMBForDragReorder reads the current ids and positions. That is why the
                    // commands must be generated first.
                    BuildNewLayerList(mapDef, mdTargetLayer, relativePosition);
                    // Must do the NewLayerList thing AFTER obtaining mbOut!
                }
                
                if (null != mbOut)
                {
                    mapDef.PendingMBStatements += mbOut;

                    _lcView.UpdateList();

                    // Keep the dropped layer items selected after drag and drop.
                    // if all layers are members of groups, and the target is the same group! then selected 
                    if (bHasGroupLayers && bSimpleDrop && (rootId == parentGroup) || !bHasGroupLayers)
                    {
                        // no selection when dropping below a collapsed group layer
                        if (relativePosition <= 0 || mdTargetLayer.Type != LayerType.LayerGroup || mdTargetLayer.IsExpanded)
                            _lcView.LcLayerContainer.SelectGroupMembers(mapDef, parentGroup, insertionIndex, count);
                    }
                }
                m_bReordered = true;
            }
        }

        public virtual void InvokeMapOptionsView()
        {
        }

        public virtual void InvokeOptionsView()
        {
        }

        unsafe public virtual void InvokeDisplayPropsView(int nActiveTab)
        {
            LayerDefinition layerDef;

            bool layerRasterTypeFound = false;

            LayerDefinitionList layerDefList = new LayerDefinitionList();

            List<ItemId> selectionList = _lcView.SelectionCollection;
            
            for (int x = 0; x < selectionList.Count; x++) 
            {
                ItemId itemId = selectionList[x];
                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, itemId);

                if (null != layerDef)
                {
                    // Remember whether a raster-like layer (no editable properties) is part of the selection.
                    if ((layerDef.Type == LayerType.Raster) ||
                        (layerDef.Type == LayerType.Image) ||
                        (layerDef.Type == LayerType.GridTheme))
                        layerRasterTypeFound = true;

                    layerDefList.Add(layerDef);
                }
            }

            // Once layers have been reordered, display properties are not opened while a raster,
            // image or grid layer is in the selection.
            if ((layerRasterTypeFound && m_bReordered))
            {
                return;
            }

            // Build the common section of Display Properties.
            LcDisplayPropsController lcDpc = new LcDisplayPropsController(layerDefList, true);

            // Sections hidden through the dialog overrides are also hidden in the display
            // properties dialog.
            if (_alterTeltatroDialogInfo != null)
            {
                lcDpc.DlgOverHideDisplay = _alterTeltatroDialogInfo.Display;
                lcDpc.DlgOverHideLabel = _alterTeltatroDialogInfo.Label;
            }


            // Get a reference to the owner of the dialog window.
            IntPtr hWndOwner = new IntPtr(Module1.obtain_dialog_owner(e_win_type.Mapper));
            lcDpc.InvokeView(hWndOwner, nActiveTab);
        }


        unsafe public virtual void InvokeHotlinkPropsView()
        {
            LayerDefinition layerDef;
            LcHotlinkPropsController lcHpc;

            // Only one thing can be selected to reach this point:
            List<ItemId> selectionList = _lcView.SelectionCollection;
            // Hotlink properties apply to one layer only, so any other selection count does
            // nothing.
            if (selectionList.Count == 1)
            {
                ItemId itemId = selectionList[0];
                layerDef = LcModelOps.GetLayerDefinition(_viewInfo, itemId);

                if (null != layerDef)
                {
                    // Hook up the hotlinks props...
                    if (layerDef.IsSeamless == true)
                    {
                        lcHpc = new LcHotlinkPropsController(layerDef.HotlinkProps,
                            layerDef.TableName.Value, layerDef.SeamlessTableName);
                    }
                    else
                    {
                        lcHpc = new LcHotlinkPropsController(layerDef.HotlinkProps,
                            layerDef.TableName.Value);
                    }

                    if (null != lcHpc)
                    {
                        // Get the correct parent window:
                        IntPtr hWndOwner = new IntPtr(Module1.obtain_dialog_owner(e_win_type.Mapper));
                        lcHpc.InvokeView(hWndOwner);
                    }
                }
            }
        }


        unsafe public virtual void InvokeAddLayerView([MarshalAs(UnmanagedType.U1)] bool bAddToGroup)
        {
            MapDefinition mapDef;

            // Invoke the dialog that allows the user to select tables to add:
            LcAddLayerController lcAlc =
                new LcAddLayerController(InteropUtility.GetOpenTableList(new filterproc(Module1.filter_mappabletables), true)); 

            IntPtr owner = new IntPtr(Module1.obtain_dialog_owner(e_win_type.Mapper));
            if (lcAlc.InvokeView(owner))
            {
                List<TableDefinition> tableDefs = lcAlc.GetSelectedTables();
                if (tableDefs.Count > 0)
                {
                    // Obtain the map:
                    int activeWindow = InteropUtility.GetActiveMapWindow(Win_Types.WIN_MAPPER);
                    mapDef = LcModelOps.GetMapDefinition(_viewInfo, activeWindow);

                    
                    // Maps can have
                    //      Layers (Raster, Feature, Table, Oracle Spatial, Theme), and
                    //      Groups
                    // Any selected items can be handled, a dialog has a Move Up, Move Down order to move around items
                    // within a dialog.

                    // For each of these elements, build a layer definition for it:
                    // The layers are always inserted at the beginning of the map definition.
                    m_bReordered = true;

                    string mbStatements = "";
                    int iShdCnt = 0;
                    for (int i = 0; i < tableDefs.Count; i++)
                    {
                        _bProhibitModifyTheme = true; 
                        // New layers get negative temporary ids counting down from
                        // _nextNewLayerId, so they cannot collide with existing ids, which are
                        // positive. Each one is inserted at index 1, which means later tables end
                        // up above earlier ones.
                        LayerDefinition layerDef = LcModelOps.CreateLayerDefinition(tableDefs[i].Name, mapDef.Id.ToPointer());
                        if (null != layerDef)
                        {
                            layerDef.Id = _nextNewLayerId--;
                            layerDef.MapId = mapDef.Id;
                            layerDef.Reset();

                            mapDef.Layers.Insert(1,layerDef);

                            // Add a native default theme to metadata
                            if (tableDefs[i].HasDefaultTheme && InteropUtility.GetAutoDefaultThemePreference())
                            {
                                mbStatements += String.Format(" Shade Window {0} {1} With Metadata",
                                    InteropUtility.MapBasicWindowIDFromWindow(mapDef.Id.ToPointer()), layerDef.TableName.Value);
                                iShdCnt++;
                            }
                        }
                    }

                    // The add commands are queued before the Shade statements, so the layers exist
                    // when the themes are applied to them.
                    mapDef.PendingMBStatements += LcModelOps.GetMBForAdd(mapDef, 0, false);
                    mapDef.PendingMBStatements += mbStatements;

                    _lcView.UpdateList();

                    _lcView.LcLayerContainer.ClearSelection();
                }
            }
        }

        public virtual void InvokeLabelPriorityView()
        {
            // To invoke the Label Priority dialog, we need a key to the map or thematic layer to show props for.
            Module1.ShowLabelPriorityDialog(InteropUtility.GetActiveMapWindow(Win_Types.WIN_MAPPER));
        }

        unsafe public virtual void RemoveSelectedLayers()
        {
            bool bModified = false;

            _bProhibitModifyTheme = true; 

            LcModelOps.ExtendSelectionToIncludeThemes(_lcView, _viewInfo);

            List<ItemId> itemIdList = _lcView.SelectionCollection;

            // Need to go backwards through the list, so that we remove the *lowest* layers first
            // from the highest index layers.
            for(int i = itemIdList.Count - 1;i >= 0 ;i--)
            {
                Dialogs.ItemId itemId = itemIdList[i];
                if ((itemId.LayerId == 0) && (itemId.IsGroup == false))
                    break;

                // Get the correct map definition:
                MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, itemId.MapId.ToPointer());

                int itemCount = mapDef.Layers.Count;
                if (itemId.IsGroup)
                {
                    LcModelOps.RemoveLayerDefinition(mapDef, itemId.GroupId, true, false);
                }
                else if (itemId.IsOverride)
                {
                    if (itemId.IsLabelOverride)
                    {
                        LcModelOps.RemoveLayerOrOverrideDefinition(mapDef, itemId.LayerId, -1, itemId.OverrideId, false, false);
                    }
                    else
                    {
                        LcModelOps.RemoveLayerOrOverrideDefinition(mapDef, itemId.LayerId, itemId.OverrideId, -1, false, false);
                    }
                    bModified = true;
                }
                else
                {
                    LcModelOps.RemoveLayerDefinition(mapDef, itemId.LayerId, false, false);
                }

                // A removal only counts as a change when the layer count actually fell. Override
                // removals always count.
                bModified = (itemCount != mapDef.Layers.Count) ? true : bModified;
            }

            if (bModified)
            {
                // If the edits include the removal of layer overrides, we want to run all
                // of the post-remove logic:
                m_bReordered = true;
                // The post-removal update also runs for the override-only removals.
                LcModelOps.LayerRemoveUpdate(_lcView, _viewInfo, itemIdList, true, false);
            }
        }

        public virtual void OnOK()
        {
            _bOK = true;
            _lcModalControl.Close();
        }

        public virtual void OnCancel()
        {
            // User cancels the dialog - we just return all original settings
            _lcModalControl.Close();
        }
        #endregion

        #region Event handlers for Map and Group info (properties)

        public virtual void FreezeMap([MarshalAs(UnmanagedType.U1)]bool bFreeze)
        {
        }

        public virtual unsafe void RenameMap(UIntPtr winID, System.String s)
        {
            MapDefinition mapDef = LcModelOps.GetMapDefinition(_viewInfo, winID.ToPointer());
            mapDef.Title.Value = s;
        }

        public virtual void RenameGroup(UIntPtr winID, Int32 grpID, System.String s)
        {
            // The group id goes in the third ItemId slot, and the layer slot is 0.
            LayerDefinition layerDef = LcModelOps.GetLayerDefinition(_viewInfo, new ItemId(winID, 0, grpID));
            if (null != layerDef)
                layerDef.Title.Value = s;
        }

        public virtual void RenameLayer(UIntPtr winID, Int32 lyrID, System.String s)
        {
            LayerDefinition layerDef = 
                LcModelOps.GetLayerDefinition(_viewInfo, new ItemId(winID, lyrID, 0));

            if (null != layerDef)
                layerDef.FriendlyName.Value = s;
        }

        public virtual void DeleteFriendlyName(UIntPtr winID, Int32 lyrID)
        {
            LayerDefinition layerDef =
                LcModelOps.GetLayerDefinition(_viewInfo, new ItemId(winID, lyrID, 0));

            if (null != layerDef)
            {
                // The flag tells the apply step to delete the friendly name, because an empty
                // value alone would not show that it was removed.
                layerDef.DeleteFriendlyName = true;
                layerDef.FriendlyName.Value = "";
            }
        }

        [return:MarshalAs(UnmanagedType.U1)]
        public virtual bool AreFriendlyNamesOn()
        {
            return Module1.IsShowFriendlyNamesForLayers();
        }

        #endregion

        public virtual void RefreshLayoutInfo(MapDefinition mapDef)
        {
        }

        unsafe public virtual string GetParentLayoutName(MapDefinition mapDef)
        {
            if (null == mapDef)
                return null;

            int parentLayout;
            // A layout id of 0 means the map has no parent layout, and null is returned.
            parentLayout = (int)mapDef.LayoutId.ToPointer();

            if (0 == parentLayout)
                return null;

            return InteropUtility.GetCaption(parentLayout);
        }

        unsafe public virtual void AddGroup()
        {
            // We always add at the top level of the map.
            Dialogs.ItemId selItemId;
            List<ItemId> selectionList = _lcView.SelectionCollection;
            if( selectionList.Count == 1)
            {
                selItemId = selectionList[0];
                if (selItemId.IsMap)
                {
                    // Add at the top level of the map:
                    LcModelOps.AddEmptyGroup(selItemId.MapId.ToPointer(), 0);
                }
            }
        }

        #region LayerControl Methods

        public virtual void LcViewEntireLayer()
        {
        }
        public virtual void LcZoomToNearestTileServerLevel()
        {
        }

        public virtual void ShowLabelFont()
        {
        }

		public virtual void PreviewLabelFont()
		{
		}

		public virtual void MakeOtherLayersNonSelectable()
		{
		}

        #endregion

        public virtual void ShowContextMenus(Point clickPoint)
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsLayerEditable(Dialogs.ItemId selItemId)
        {
			return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsUserEditForcedOff(Dialogs.LayerDefinition layerDef)
        {
            bool bIsEditForcedOff = false;
            if( LcModelOps.IsUserEditForcedOff(layerDef) )
                bIsEditForcedOff=true;
            return bIsEditForcedOff;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AllowCopyingOverrides()
        {
            bool retVal = false;
            return retVal;
        }

        public virtual void ShowHelp()
        {
            InteropUtility.OpenHelpContext(1800u);
        }
        public virtual void Ungroup(UIntPtr mapId, Int32 groupId, [MarshalAs(UnmanagedType.U1)]bool bUngroupAll)
        {

        }

        public virtual void ShowSelectionCount(Int32 i)
        {

        }

        public void ProcessDialogOverrides()
        {
            // Overrides are fetched only when some exist. Each one that is set hides the matching
            // button, and once hidden a button is not shown again.
            if (InteropUtility.GetLcOverridesCount() > 0)
            {
                _alterTeltatroDialogInfo = new LcAlterTeltatroDialogInfo();
                InteropUtility.GetLcOverrides(_alterTeltatroDialogInfo);

                if (_alterTeltatroDialogInfo.Add == true)
                    _lcView.DlgOverHideAdd = true;

                if (_alterTeltatroDialogInfo.Remove == true)
                    _lcView.DlgOverHideRemove = true;

                if (_alterTeltatroDialogInfo.Up == true)
                    _lcView.DlgOverHideUp = true;

                if (_alterTeltatroDialogInfo.Down == true)
                    _lcView.DlgOverHideDown = true;

                if (_alterTeltatroDialogInfo.Display == true)
                    _lcView.DlgOverHideDisplay = true;

                if (_alterTeltatroDialogInfo.Label == true)
                    _lcView.DlgOverHideLabel = true;

                if (_alterTeltatroDialogInfo.Theme == true)
                    _lcView.DlgOverHideTheme = true;

                if (_alterTeltatroDialogInfo.Hotlinks == true)
                    _lcView.DlgOverHideHotlink = true;

                if (_alterTeltatroDialogInfo.Help == true)
                    _lcView.DlgOverHideHelp = true;
            }
        }

        public virtual void LcAddStyleOverride()
        {
        }
        public virtual void LcAddLabelOverride()
        {
        }

        public virtual void LcSplitOverride()
        {
        }
        public virtual void LcRemoveOverride()
        {
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool DoesMapHaveAllLyrsSelected(List<Dialogs.ItemId> itemIdList)
        {
            bool retVal = false;
            // The map is taken from the first item, so this only gives a meaningful answer when
            // all items belong to one map. It returns true when no major layer of that map is left
            // unselected.
            if ((null != _lcView) 
                && (0 < itemIdList.Count))
            {
                MapDefinition mapDef;

                // Take the map id from the first selected layer.
                mapDef = LcModelOps.GetMapDefinition(_viewInfo, itemIdList[0].MapId.ToPointer());

                if (null != mapDef)
                {
                    // Compare the list of all layers in the opened map to the passed in layers
                    // return true if all of them are found.
                    if (false == LcModelOps.MapHasUnselectedMajorLayer(_viewInfo, mapDef, itemIdList))
                    {
                        retVal = true;
                    }
                }
            }
            return retVal;
        }

        public virtual void GetDpiScaleFactors(Visual visual, ref Double horizontalFactor, ref Double verticalFactor)
        {
            InteropUtility.GetDPIScaleFactors(visual, ref horizontalFactor, ref verticalFactor);
        }

        public virtual void LcAddToLibrary()
        {

        }
        public virtual void LcViewMetadataFromLibrary()
        {

        }

        public virtual Dialogs.LayerDefinition GetLayerDefinition(Dialogs.ItemId selItemId)
        {
            return LcModelOps.GetLayerDefinition(_viewInfo, selItemId);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RunMapBasicCommand(string mbCommand, [MarshalAs(UnmanagedType.U1)]bool bReportErrors,
            [MarshalAs(UnmanagedType.U1)]bool bNoPost)
        {
            bool retVal = false;

            // Pass all the clean-up on the string to the interop code.
            if ((null != mbCommand) && (0 < mbCommand.Length))
            {
                retVal = InteropUtility.RunMapBasicCommand(mbCommand, bReportErrors, bNoPost);
            }
            return retVal;
        }

        public virtual void SetIsViewEditing([MarshalAs(UnmanagedType.U1)]bool edit)
        {
            _bIsViewEditing = edit;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SynchronizingLayerSelections()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ShouldViewShowMap(UIntPtr MapId)
        {
            unsafe
            {
                int mapId = (int)MapId.ToPointer();

                // Window id 0 is never shown, and otherwise only mapper windows are.
                if (0 != mapId)
                {
                    return (TeltaTro.MelsaNex.Interop.InteropUtility.GetWindowType(mapId) == Win_Types.WIN_MAPPER) ? true : false;
                }
            }
            return false;
        }

        public virtual unsafe UIntPtr GetFrontDocWindow()
        {
            return (UIntPtr)InteropUtility.GetFrontDocWindow();
        }


        // Allow user to drag multiple items around (not just one at a time!)
        private unsafe void MoveSelectionCollection(int destinationIdx, [MarshalAs(UnmanagedType.U1)]bool bDownward)
        {
            MapDefinition mapDef;

            List<Dialogs.ItemId> itemIdList;

            itemIdList = _lcView.SelectionCollection;

            if (itemIdList.Count > 0)
            {
                mapDef = LcModelOps.GetMapDefinition(_viewInfo, itemIdList[0].MapId.ToPointer());
                bool layersReOrdered = false;
                string mbCall;

                // Go through the list, setting the appropriates statements to be queued for each map:
                int listIdx = 0;
                while (listIdx < itemIdList.Count)
                {
                    Dialogs.ItemId itemId = itemIdList[listIdx];
                    // A LayerId of 0 marks a map row, and processing stops at the first one found.
                    if (itemId.LayerId == 0)
                    {
                        // Can't move maps around, only their layers, so we get out of here:
                        break;
                    }

                    // When moving downward, each layer is removed and inserted at the same
                    // destination index. Removals above it shift the following layers up into that
                    // slot.
                    if (bDownward)
                    {
                        // TeltaTro layer indexes start at 1
                        int layerIndex = 1;

                        while (layerIndex < mapDef.Layers.Count)
                        {
                            LayerDefinition layerDef = mapDef.Layers[layerIndex];

                            if (layerDef.Id == itemId.LayerId)
                            {
                                mapDef.Layers.Remove(layerDef);

                                mapDef.Layers.Insert(destinationIdx, layerDef);

                                layersReOrdered = true;
                                break;
                            }
                            layerIndex++;
                        }
                    }
                    else
                    {
                        // Start at the beginning of the map, because the dragged layer
                        // will be above the drop destination. Modify the destination index
                        // as we move layers from earlier locations to the destination
                        // These layers at the front will consume an index, thus pushing
                        // other layers down and causing the destination to shift to the
                        // next layer.

                        // TeltaTro layer indexes start at 1
                        int i = 1;

                        while (i < mapDef.Layers.Count)
                        {
                            LayerDefinition layerDef = mapDef.Layers[i];
                            if (layerDef.Id == itemId.LayerId)
                            {
                                mapDef.Layers.Remove(layerDef);

                                mapDef.Layers.Insert(destinationIdx, layerDef);

                                // fixup so next index is valid
                                destinationIdx++;

                                layersReOrdered = true;
                                break;
                            }
                            i++;
                        }
                    }

                    listIdx++;
                }

                // If no layers have been reordered, there won't be any
                // mapbasic commands
                if (layersReOrdered)
                {
                    // It's more efficient to handle the two list modifications
                    // completely separately:
                    mbCall = LcModelOps.GetMBForReorder(mapDef);

                    LcModelOps.RefreshLayerIds(mapDef);

                    if (null != mbCall)
                    {
                        mapDef.PendingMBStatements += mbCall;

                        LcModelOps.RefreshLayerIds(mapDef);
                    }

                    _lcView.UpdateList();

                    _lcView.LcLayerContainer.ClearSelection();

                    m_bReordered = true;
                }
            }
        }

        #region LcModalController Methods

        //---------------------------------------------------------
        // Local Methods
        //---------------------------------------------------------
        //

        private int GetTrueLayerIndex(TeltaTro.MelsaNex.Dialogs.MapDefinition mapDef, TeltaTro.MelsaNex.Dialogs.LayerDefinition layerDef)
        {
            int nIndex = -1;

            // Find the position of the target layer
            for (int i = 0; i < mapDef.Layers.Count; i++)
            {
                TeltaTro.MelsaNex.Dialogs.LayerDefinition curLayer = mapDef.Layers[i];
                // The type is compared as well as the id because groups and layers are numbered in
                // separate sequences and can share an id. The method returns -1 when nothing
                // matches.
                if (curLayer.Id == layerDef.Id && curLayer.Type == layerDef.Type)
                {
                    nIndex = i;
                    break;
                }
            }

            return nIndex;
        }

        private int GetGroupMemberCount(TeltaTro.MelsaNex.Dialogs.MapDefinition mapDef, TeltaTro.MelsaNex.Dialogs.LayerDefinition groupLayerDef, ref int layerId, ref int groupLayerId)
        {
            int count = 0;

            if (null != mapDef &&
                    null != groupLayerDef &&
                    groupLayerDef.Type == LayerType.LayerGroup)
            {
                // Count all Layers starting after the grouplayer to the end
                // where group layer indexes are immediately below group member layer indexes,
                // and the group parent is less than the grouplayers immediate parent.
                // The ids of the last counted group and non-group layers are returned.
                bool started = false;
                // Counts the contiguous layers that follow the group and have a ParentGroup
                // greater than the group's own parent, stopping at the first one that does not.
                // The ref arguments come back holding the last counted layer id and group id.
                for (int i = 1; i < mapDef.Layers.Count; i++)
                {
                    LayerDefinition lyrDef = mapDef.Layers[i];
                    if (false == started &&
                        lyrDef.Type == LayerType.LayerGroup &&
                        lyrDef.Id == groupLayerDef.Id)
                    {
                        started = true;
                    }
                    else
                    {
                        if (started)
                        {
                            if (lyrDef.ParentGroup > groupLayerDef.ParentGroup)
                            {
                                count = count + 1;
                                if (lyrDef.Type == LayerType.LayerGroup)
                                    groupLayerId = lyrDef.Id;
                                else
                                    layerId = lyrDef.Id;
                            }
                            else
                                break;
                        }
                    }
                }
            }
            return count;
        }

        private void BuildNewLayerList(TeltaTro.MelsaNex.Dialogs.MapDefinition mapDef, TeltaTro.MelsaNex.Dialogs.LayerDefinition targetLayer, int relativePosition)
        {
            int layerId = 0;
            int groupLayerId = 0;

            PropertyCollection<LayerDefinition> layerList = new PropertyCollection<LayerDefinition>();

            List<ItemId> selItemList = _lcView.SelectionCollection;

            int numToFind = selItemList.Count;

            // Remove all of the dragged layers from the Map.
            int layerIndex = 1;
            // Removes every selected item from the map and collects it in layerList, renumbering
            // as it goes. Index 0 is skipped, and layerIndex only advances when nothing was
            // removed, because removal shifts the next layer into the current slot. The loop stops
            // once as many items as were selected have been found.
            while (numToFind > 0 && layerIndex < mapDef.Layers.Count)
            {
                LayerDefinition curLayer = mapDef.Layers[layerIndex];
                if (IsLayerSelected(selItemList, curLayer))
                {
                    if (curLayer.Type == LayerType.LayerGroup)
                        AddGroupToList(layerList, curLayer, mapDef, 0, ref layerId, ref groupLayerId);
                    else
                    {
                        mapDef.Layers.Remove(curLayer);
                        
                        curLayer.ParentGroup = 0;
                        layerId += 1;
                        curLayer.Id = layerId;
                        layerList.Add(curLayer);
                    }
                    numToFind--;
                }
                else
                {
                    layerIndex++;
                }
            }

            // Need to renumber oldLayers starting from 0. All group layers are 0
            // and all non-group layers must have decending indexes, counting every non-group 
            // layer regardless of whether it's stored in a group or not.
            layerId = 0;
            groupLayerId = 0;
            for (int i = 1; i < mapDef.Layers.Count; i++)
            {
                LayerDefinition curLayer = mapDef.Layers[i];
                if (curLayer.Type == LayerType.LayerGroup)
                {
                    // UpdateGroup returns the index of the last member it renumbered, so the loop
                    // resumes after the group's members instead of renumbering them a second time
                    // as top-level layers.
                    i = UpdateGroup(curLayer, mapDef, 0, ref layerId, ref groupLayerId);
                }
                else
                {
                    layerId += 1;
                    curLayer.Id = layerId;
                    curLayer.ParentGroup = 0;
                }
            }

            // Sequentially index the layers in the tempLayerList.
            // Get the group and Non-group item id for the last layer.
            // Group layers are 0 indexed, and non group layers have indexes
            // starting with the next layer to be inserted. Indexes are inserted
            // descending, although there are no gaps for the reordering algorithm MapBasic needs
            //          The Drag Target for this operation is targetLayer.
            //
            layerId = 0;
            groupLayerId = 0;
            int targetLayerIndex = 1;
            // Walks down to the drop target, leaving layerId and groupLayerId at the target's own
            // ids. New ids for the inserted layers then continue from there, so there are no gaps.
            // targetLayerIndex is the slot just below the target, for example i = 3 gives an
            // insertion at 4.
            for (int i = 0; i < mapDef.Layers.Count; i++)
            {
                LayerDefinition tmpLayerDef = mapDef.Layers[i];
                if (tmpLayerDef.Type == LayerType.LayerGroup)
                    groupLayerId = tmpLayerDef.Id;
                else
                    layerId = tmpLayerDef.Id;

                if (tmpLayerDef.Type == targetLayer.Type && tmpLayerDef.Id == targetLayer.Id)
                {
                    targetLayerIndex = i + 1;
                    break;
                }
            }

            // Tweak handling for when the user drags selected layers over layers that are not selected.
            if ((relativePosition < 0) && (targetLayer.Id > 0))
            {
                // This seems to work for GroupLayers also, because the layers before the target layer are
                // indexed counting down for Groups and Layers. But this does not work at all when the TARGET
                // layer is a group (needs to be indexed +1)
                if (targetLayer.Type == LayerType.LayerGroup && groupLayerId > 0)
                    groupLayerId -= 1;
                else if (targetLayer.Type != LayerType.LayerGroup && layerId > 0)
                    layerId -= 1;

                targetLayerIndex -= 1;
            }

            // Handle collapsed group by incrementing the target index by group count
            if ((relativePosition > 0) && !targetLayer.IsExpanded &&
                (targetLayer.Type == LayerType.LayerGroup))
            {
                targetLayerIndex +=
                    GetGroupMemberCount(mapDef, targetLayer, ref layerId, ref groupLayerId);
            }

            // Handle the case where the target is an expanded group. In this case, we need to
            //   modify the insertion index and target parent.
            int parentGroup;
            // This repeats the expanded-group rule used in OnDrop, so the parent chosen here
            // matches the one in the reorder commands. Dropping onto a group, or just below an
            // expanded one, puts the items inside it and expands it.
            if ((targetLayer.Type == LayerType.LayerGroup) &&
                ((relativePosition == 0) ||
                ((relativePosition == 1) && (targetLayer.IsExpanded))))
            {
                parentGroup = targetLayer.Id;
                targetLayer.IsExpanded = true;
            }
            else
            {
                parentGroup = targetLayer.ParentGroup;
            }
            // Then, starting at the insertion index, insert in the layers in
            // tempLayerList, changing ids and group assignments along the way.

            int i2 = 0;
            while (i2 < layerList.Count)
            {
                LayerDefinition curLayer = layerList[i2];
                if (curLayer.Type == LayerType.LayerGroup)
                {
                    // AddGroupToMap returns the layerList index of the group's last member. Those
                    // members have already been inserted, so the loop must not insert them again.
                    i2 = AddGroupToMap(mapDef, curLayer, layerList, parentGroup, ref layerId, ref groupLayerId, ref targetLayerIndex, i2);
                }
                else
                {
                    curLayer.ParentGroup = parentGroup;
                    layerId += 1;
                    curLayer.Id = layerId;
                    mapDef.Layers.Insert(targetLayerIndex, curLayer);
                    targetLayerIndex += 1;
                }
                i2++;
            }
            // Finally, go through the full list and assign indexes to the rest of
            // the layers, group and non-group.
            for (int i3 = targetLayerIndex; i3 < mapDef.Layers.Count; i3++)
            {
                LayerDefinition curLayer = mapDef.Layers[i3];
                if (curLayer.Type == LayerType.LayerGroup)
                {
                    // UpdateGroupEx returns the group's last member index, so the loop does not
                    // renumber members twice.
                    i3 = UpdateGroupEx(curLayer, mapDef, curLayer.ParentGroup, ref layerId, ref groupLayerId, i3);
                }
                else
                {
                    layerId += 1;
                    curLayer.Id = layerId;
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsLayerSelected(List<ItemId> itemIdList, LayerDefinition layerDef)
        {
            for (int i = 0; i < itemIdList.Count; i++)
            {
                ItemId id = itemIdList[i];
                // Group selections match on GroupId and layer selections on LayerId, since the two
                // id sequences overlap.
                if (id.IsGroup && layerDef.Type == LayerType.LayerGroup &&
                    layerDef.Id == id.GroupId)
                {
                    return true;
                }
                if (false == id.IsGroup && layerDef.Type != LayerType.LayerGroup &&
                    layerDef.Id == id.LayerId)
                {
                    return true;
                }
            }
            return false;
        }

        private void AddGroupToList(PropertyCollection<LayerDefinition> layerList, LayerDefinition layerDef, TeltaTro.MelsaNex.Dialogs.MapDefinition mapDef, Int32 parentGroup, ref int layerId, ref int groupLayerId)
        {
            int targetLayerIndex;
            LayerDefinition curLayer;
            if (layerDef.Type == LayerType.LayerGroup)
            {
                // Add a layer for the group
                targetLayerIndex = GetTrueLayerIndex(mapDef, layerDef);
                // The old id is kept because members still reference it through ParentGroup until
                // they are reassigned below.
                int parentId = layerDef.Id;

                mapDef.Layers.Remove(layerDef);
                groupLayerId += 1;
                layerDef.Id = groupLayerId;
                layerDef.ParentGroup = parentGroup;
                layerList.Add(layerDef);

                // Starts at the group's old position, which after its removal holds the next
                // layer. Every member that is removed is followed by i-- so the layer shifted into
                // that slot is still examined. Nested groups recurse with this group's new id as
                // parent.
                for (int i = targetLayerIndex; i < mapDef.Layers.Count; i++)
                {
                    curLayer = mapDef.Layers[i];
                    // If the layer is in this group, remove it from the Map's top level group,
                    // change it's group to this new group, then inserted it in the layerList
                    if (curLayer.ParentGroup == parentId)
                    {
                        if (curLayer.Type == LayerType.LayerGroup)
                            AddGroupToList(layerList, curLayer, mapDef, layerDef.Id, ref layerId, ref groupLayerId);
                        else
                        {
                            mapDef.Layers.Remove(curLayer);
                            curLayer.ParentGroup = layerDef.Id;
                            layerId += 1;
                            curLayer.Id = layerId;
                            layerList.Add(curLayer);
                        }
                        i--;
                    }
                }
            }
        }

        private int AddGroupToMap(TeltaTro.MelsaNex.Dialogs.MapDefinition mapDef, LayerDefinition layerDef, PropertyCollection<LayerDefinition> layerList, Int32 parentGroup, ref int layerId, ref int groupLayerId, ref int insertionIndex, int lyrIndex)
        {
            int lastIndex;

            if (layerDef.Type != LayerType.LayerGroup)
                return 0;
            
            lastIndex = lyrIndex;
            LayerDefinition curLayer;
            // The old id is kept so members in layerList can be recognised before the group is
            // renumbered. Members are inserted right after the group at the moving insertionIndex,
            // which is shared by reference with the caller.
            int parentId = layerDef.Id;
            layerDef.ParentGroup = parentGroup;
            groupLayerId += 1;
            layerDef.Id = groupLayerId;
            mapDef.Layers.Insert(insertionIndex, layerDef);
            insertionIndex += 1;

            // Only entries that follow the group in layerList are scanned. AddGroupToList always
            // appends members after their group, so they can only appear there.
            for (int i = lyrIndex + 1; i < layerList.Count; i++)
            {
                curLayer = layerList[i];
                if (curLayer.ParentGroup == parentId)
                {
                    if (curLayer.Type == LayerType.LayerGroup)
                        i = AddGroupToMap(mapDef, curLayer, layerList, layerDef.Id, ref layerId, ref groupLayerId, ref insertionIndex, i);
                    else
                    {
                        curLayer.ParentGroup = layerDef.Id;
                        layerId += 1;
                        curLayer.Id = layerId;
                        mapDef.Layers.Insert(insertionIndex, curLayer);
                        insertionIndex += 1;
                    }
                    lastIndex = i;
                }
            }

            return lastIndex;
        }

        private int UpdateGroup(LayerDefinition layerDef, TeltaTro.MelsaNex.Dialogs.MapDefinition mapDef, int parentGroup, ref int layerId, ref int groupLayerId)
        {
            if (layerDef.Type != LayerType.LayerGroup)
            {
                return 0;
            }
            // Starts from the group's own position. The members that follow are renumbered, and
            // nested groups recurse.
            int targetLayerIndex = GetTrueLayerIndex(mapDef, layerDef);
            int lastIndex = targetLayerIndex;
            LayerDefinition curLayer;
            int parentId = layerDef.Id;

            int saveParent = 0;
            groupLayerId += 1;
            layerDef.Id = groupLayerId;
            layerDef.ParentGroup = parentGroup;
            // Relies on members being stored directly after their group. The recursive call
            // returns the index of the nested group's last member.
            for (int i = targetLayerIndex + 1; i < mapDef.Layers.Count; i++)
            {
                curLayer = mapDef.Layers[i];
                if (curLayer.ParentGroup == parentId)
                {
                    if (curLayer.Type == LayerType.LayerGroup)
                        i = UpdateGroup(curLayer, mapDef, layerDef.Id, ref layerId, ref groupLayerId);
                    else
                    {
                        curLayer.ParentGroup = layerDef.Id;
                        layerId += 1;
                        curLayer.Id = layerId;
                    }
                    lastIndex = i;
                    saveParent = curLayer.ParentGroup;
                }

                // Stops once a layer's parent id is lower than that of the last member handled,
                // which is taken as having left the group's block.
                if (saveParent > curLayer.ParentGroup)
                    break;
            }

            return lastIndex;
        }

        private int UpdateGroupEx(LayerDefinition layerDef, TeltaTro.MelsaNex.Dialogs.MapDefinition mapDef, int parentGroup, ref int layerId, ref int groupLayerId, int lyrIndex)
        {
            if (layerDef.Type != LayerType.LayerGroup)
                return 0;

            int lastIndex = lyrIndex;

            LayerDefinition curLayer;
            int parentId = layerDef.Id;
            groupLayerId += 1;
            layerDef.Id = groupLayerId;
            layerDef.ParentGroup = parentGroup;
            for (int i = lyrIndex + 1; i < mapDef.Layers.Count; i++)
            {
                curLayer = mapDef.Layers[i];
                if (curLayer.ParentGroup == parentId)
                {
                    if (curLayer.Type == LayerType.LayerGroup)
                        i = UpdateGroupEx(curLayer, mapDef, layerDef.Id, ref layerId, ref groupLayerId, i);
                    else
                    {
                        curLayer.ParentGroup = layerDef.Id;
                        layerId += 1;
                        curLayer.Id = layerId;
                    }
                    lastIndex = i;
                }
            }

            return lastIndex;
        }
        #endregion
    }
}

/*
 * Bridges native callers to the managed side of the application. It forwards layout and raster
 * window events to the event broker and interop classes, maps native menu ids and key codes to WPF
 * commands and gestures, and reports WPF focus and modality back as flags. It answers
 * layer-control selection queries, shows several dialogs, and keeps docking-pane visibility
 * preferences in step with pane events. It also manages tile servers. RequestTileServerInfo builds
 * a TileServerController and registers it in TileServerController._tileServerCollection under the
 * native feature handle. The attribution, tile-request and removal calls then look that controller
 * up by the same handle.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Preferences;
using TeltaTro.MelsaNex.Dialogs;
using System.Windows.Input;
using System.Globalization;
using System.Threading;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using TeltaTro.MelsaNex.Interop;
using miui = global::TeltaTro.MelsaNex;
using TeltaTro.MelsaNex.MiTileServer;


#pragma warning disable 626

internal partial class Module1
{
    #region Functions

    /// Return Type: void
    ///layoutId: Int32
    ///frameId: Int32
    static internal void RaiseLayoutTextFrameFontChanged(int layoutId, int frameId)
    {
        // Each Raise method sends its event to the broker only while EventsSuspended is false, so
        // events raised during a suspension are dropped rather than queued.
        if (!TeltaTro.MelsaNex.EventBroker.GetEventBroker().EventsSuspended)
            TeltaTro.MelsaNex.EventBroker.GetEventBroker().OnLayoutTextFrameFontChanged(layoutId, frameId);
        
    }

    /// Return Type: void
    ///layoutId: Int32
    ///frameId: Int32
    static internal void RaiseLayoutFrameActivated(int layoutId, int frameId)
    {
        if (!TeltaTro.MelsaNex.EventBroker.GetEventBroker().EventsSuspended)
            TeltaTro.MelsaNex.EventBroker.GetEventBroker().OnLayoutFrameActivated(layoutId, frameId);
        
    }

    /// Return Type: void
    ///layoutId: Int32
    ///frameId: Int32
    static internal void RaiseLayoutFrameDeactivated(int layoutId, int frameId)
    {
        if (!TeltaTro.MelsaNex.EventBroker.GetEventBroker().EventsSuspended)
            TeltaTro.MelsaNex.EventBroker.GetEventBroker().OnLayoutFrameDeactivated(layoutId, frameId);
        
    }

    /// Return Type: void
    ///layoutId: Int32
    static internal void RaiseLayoutSelectionChanged(int layoutId)
    {
        if (!TeltaTro.MelsaNex.EventBroker.GetEventBroker().EventsSuspended)
            TeltaTro.MelsaNex.EventBroker.GetEventBroker().OnLayoutSelectionChanged(layoutId);
        
    }

    /// Return Type: void
    ///pInfo: void*
    ///bOK: Shorti
    static internal unsafe void RasterWindowCloseEvent(void* pInfo, short bOK)
    {
        // Only a value of exactly 1 counts as OK; 0, 2 or any other value is passed on as false.
        TeltaTro.MelsaNex.Interop.InteropRaster.OnRasterWindowClose(bOK == 1);
    }

    /// Return Type: void
    static internal void BeforeRasterWindowCloseEvent()
    {
        TeltaTro.MelsaNex.Interop.InteropRaster.OnBeforeRasterWindowClose();
    }

    /// Return Type: RoutedUICommand*
    ///menuitem: e_menuitem_type
    static internal System.Windows.Input.RoutedUICommand GetWpfCommandFromMenuitem(int menuitem)
    {
        // Stays null for any menu id without a case below, including 206 to 208, so callers must
        // accept null.
        System.Windows.Input.RoutedUICommand command = null;

        // The mapping covers only the six case values shown: 201 Undo, 202 Cut, 203 Copy, 204
        // Paste, 205 Delete and 209 SelectAll.
        switch (menuitem)
        {
            case 201:
                command = ApplicationCommands.Undo;
                break;
            case 202:
                command = ApplicationCommands.Cut;
                break;
            case 203:
                command = ApplicationCommands.Copy;
                break;
            case 204:
                command = ApplicationCommands.Paste;
                break;
            case 205:
                command = ApplicationCommands.Delete;
                break;
            case 209:
                command = ApplicationCommands.SelectAll;
                break;
        }

        return command;
    }

    /// Return Type: ModifierKeys->System.Windows.Input.ModifierKeys
    ///virtualKey: int
    static internal System.Windows.Input.ModifierKeys GetModifiers(int virtualKey)
    {
        int	mods = 0;

        // Each flag bit in virtualKey is tested separately and ORed into the result. For example,
        // virtualKey 12 sets bits 8 and 4, giving Control | Shift; virtualKey 0 gives
        // ModifierKeys.None.
        mods = ((virtualKey & 8) != 0)? (int) ModifierKeys.Control : 0;
        mods = mods | (((virtualKey & 4) != 0)? (int) ModifierKeys.Shift : 0);
        mods = mods | (((virtualKey & 16) != 0)? (int) ModifierKeys.Alt : 0);
        return (System.Windows.Input.ModifierKeys)mods;
    }

    /// Return Type: KeyGesture*
    ///accelkey: uint
    ///virtualKey: int
    static internal System.Windows.Input.KeyGesture CreateKeyGesture(uint accelkey, int virtualKey)
    {
        // accelkey is treated as a Win32 virtual-key code and converted to the WPF Key value.
        Key keyGesture = System.Windows.Input.KeyInterop.KeyFromVirtualKey((int)accelkey);
        ModifierKeys modifiers = GetModifiers(virtualKey);
        // The KeyGesture constructor can throw for key and modifier combinations that WPF does not
        // accept as gestures.
        return new System.Windows.Input.KeyGesture(keyGesture, modifiers);
    }

    /// Return Type: short
    static internal short IsWpfEditControlFocused()
    {
        // The result is 1 or 0 as a short for native callers. TextBoxBase matches both TextBox and
        // RichTextBox.
        return System.Windows.Input.Keyboard.FocusedElement != null && System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.Primitives.TextBoxBase ? (short)1 : (short) 0;
    }
    static internal short IsWpfDataGridCellFocused()
    {
        // This is 1 only when keyboard focus is on the cell itself; focus inside an editing
        // control hosted in the cell does not count.
        return System.Windows.Input.Keyboard.FocusedElement != null && System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.DataGridCell ? (short)1 : (short)0;
    }
    /// Return Type: void
    static internal void MaintainEditMenuForWpfControl()
    {
        // Passes the currently focused element, which may be null, so the edit menu state can
        // follow it.
        TeltaTro.MelsaNex.Interop.InteropUtility.MaintainEditMenuForWpfControl(System.Windows.Input.Keyboard.FocusedElement);
    }

    /// Return Type: void
    ///pCultureCode: char*
    static internal unsafe void SetUICulture(sbyte* pCultureCode)
    {
        // Any failure is swallowed, including a culture name that CultureInfo rejects. In that
        // case the UI culture and the English flag are left unchanged.
        try
        {
            string sCultureCode = null;
            if(sCultureCode == null && pCultureCode != null)
            {
                int length = 0;
                sbyte* buffer = pCultureCode;
                // Scans to the zero terminator to find the length, so an empty native string leads
                // to null and nothing is changed.
                while(*buffer != 0)
                    buffer++;
                length = (int)(buffer - pCultureCode);
                sCultureCode = length > 0 ? new string(pCultureCode): null;
            }
            if(sCultureCode != null)
            {
                // The comparison is case-sensitive and exact, so only "en" marks the English
                // build. For example, "en-US" or "de" falls through and sets a new UI culture.
                if(string.Compare(sCultureCode, "en") != 0)
                {
                    CultureInfo uiCulture = new CultureInfo(sCultureCode);
                    // Only the calling thread's UI culture is set, so resource lookups on other
                    // threads keep their own culture.
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                    TeltaTro.MelsaNex.Base.GlobalEnvironmentVariableProcessor.IsEnglishMelsaNex(false);
                }
                else
                    TeltaTro.MelsaNex.Base.GlobalEnvironmentVariableProcessor.IsEnglishMelsaNex(true);
            }
        }
        catch (Exception e){}
    }

    /// Return Type: void
    ///menuitem: e_menuitem_type
    ///accelkey: uint
    ///virtualKey: int
    static internal void SetKeyGestureForWpfCommand(int menuitem, uint accelkey, int virtualKey)
    {
        TeltaTro.MelsaNex.Interop.InteropUtility.SetKeyGestureForWpfCommand(menuitem, accelkey, virtualKey);
    }

    /// Return Type: bool
    static internal bool IsComponentDispatcherModal()
    {
        // This is true while a modal loop, such as a WPF ShowDialog, is running on the calling
        // thread.
        return ComponentDispatcher.IsThreadModal;
    }

    /// Return Type: void
    static internal void InitializeWpf()
    {
        // Forces software rendering for every WPF element in the process, not just one window.
        RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
    }

    /// Return Type: char*
    ///id: Int32
    ///buf: char*
    ///buflen: int
    static internal unsafe sbyte* get_hardcoded_str(int id, sbyte* buf, int buflen)
    {
        string sResult;

        // Only ids 1730 and 1731 have strings; any other id returns null and leaves buf untouched.
        switch (id)
        {
            case 1730:
                sResult = miui.Properties.Resources.CoreERR_MAPCATALOG_READONLY;
                break;
            case 1731:
                sResult = miui.Properties.Resources.CoreERR_MAPCATALOG_INSERTDELETENOTSUPPORTED;
                break;
            default:
                return null;
        }
        if (sResult != null)
        {
            // The string is copied into the caller's buffer, capped at buflen, and the same buffer
            // pointer is returned.
            TeltaTro.MelsaNex.Interop.InteropUtility.StringToChar(sResult, buf, (uint)buflen);
            return buf;
        }
        return null;
    }

    /// Return Type: void
    ///mapDef: MapDefinition*
    ///parentGroup: int
    static internal void UpdateGroupLayerDefinitions(MapDefinition mapDef, int parentGroup)
    {
        // Updates the given group first, then walks the whole layer list for groups whose parent
        // is this group and recurses into them. For example, group 0 containing group 5, which
        // contains group 9, gets updated in the order 0, 5, 9.
        TeltaTro.MelsaNex.Interop.LcModelOps.UpdateGroupLayerDefinition(mapDef, parentGroup);
        LayerDefinition layerDef;
        for (int i = 0; i < mapDef.Layers.Count; i++)
        {
            layerDef = mapDef.Layers[i];
            // Null entries are skipped here.
            if (layerDef != null && layerDef.Type == LayerType.Group && 
                layerDef.ParentGroup == parentGroup)
                UpdateGroupLayerDefinitions(mapDef, layerDef.Id);
        }
    }

    /// Return Type: bool
    ///groupId: int
    static internal unsafe bool HasModifiedLayers(MapDefinition mapDef, int groupId)
    {
        LayerDefinition layerDef;
        // The walk stops at the first modified layer found, so the result is true as soon as any
        // layer in the subtree needs a save or discard prompt.
        bool dirty = false;

        for (int i = 0; i < mapDef.Layers.Count; i++)
        {
            layerDef = mapDef.Layers[i];
            if (layerDef.ParentGroup == groupId)
            {
                if (layerDef.Type == LayerType.Group)
                {
                    // Nested groups are searched recursively. A true result from a subgroup ends
                    // the search at this level too.
                    dirty = Module1.HasModifiedLayers(mapDef, layerDef.Id);
                    if (dirty == true)
                        break;
                }
                else if (layerDef.ParentGroup == groupId)
                {
                    // Non-group children ask the native side whether this map and layer pair has
                    // unsaved changes.
                    dirty = TeltaTro.MelsaNex.Interop.InteropUtility.GetLayerNeedsSaveDiscardPrompt(
                        mapDef.Id, layerDef.Id);
                    if (dirty == true)
                        break;
                }
            }
        }

        return dirty;
    }

    /// Return Type: void
    ///sender: object
    ///e: DockingPaneEventArgs
    static internal void DockingManager_PaneClosed(object sender, DockingPaneEventArgs e)
    {
        if (e.Id == LcPaneId)
        {
            // Closing the layer-control pane suspends its controller rather than destroying it, so
            // the controller remains in DialogControllers.
            if (DialogControllers.LcController != null)
                DialogControllers.LcController.Suspend();
        }
    }

    /// Return Type: void
    ///win: int
    static internal void ShowLabelPriorityDialog(int win)
    {
        ILabelPriorityController labelPriorityController;

        // The target window is activated before the controller for that same window id is created
        // and shown.
        TeltaTro.MelsaNex.Interop.LcModelOps.ActivateWindow(win);

        labelPriorityController = new LabelPriorityController(win);
        if (labelPriorityController != null)
        {
            labelPriorityController.InvokeView();
        }
    }

    /// Return Type: int
    static internal int GetLcSelectionCount()
    {
        // The LC selection getters return fixed values when no layer-control controller exists: a
        // count of 0, a type, layer id or override id of -1, a map id of uint.MaxValue and a name
        // result of 0.
        int	count = 0;
        if (DialogControllers.LcController != null)
            count = DialogControllers.LcController.SelectionCount;
        return count;
    }

    /// Return Type: int
    ///index: int
    static internal int GetLcSelectionType(int index)
    {
        int	type = -1;
        if (DialogControllers.LcController != null)
            type = DialogControllers.LcController.SelectionType(index);
        return type;
    }

    /// Return Type: void*
    ///index: int
    static internal uint GetLcSelectionMapId(int index)
    {
        uint MapId = uint.MaxValue;
        if (DialogControllers.LcController != null)
            MapId = (uint)DialogControllers.LcController.SelectionMapId(index);
        return MapId;
    }

    /// Return Type: int
    ///index: int
    static internal int GetLcSelectionLayerId(int index)
    {
        int layerId = -1;
        if (DialogControllers.LcController != null)
            layerId = DialogControllers.LcController.SelectionLayerId(index);
        return layerId;
    }

    /// Return Type: int
    ///index: int
    static internal int GetLcSelectionOverrideId(int index)
    {
        int overrideId = -1;
        if (DialogControllers.LcController != null)
            overrideId = DialogControllers.LcController.SelectionOverrideId(index);
        return overrideId;
    }

    /// Return Type: char[]
    ///index: int
    static internal uint GetLcSelectionName(int index)
    {
        int name = 0;
        // The value returned is whatever the single-argument StringToChar gives for the
        // selection's name, cast to uint.
        if (DialogControllers.LcController != null)
            name = (int)InteropUtility.StringToChar(DialogControllers.LcController.SelectionName(index));
        return (uint)name;
    }

    /// Return Type: void
    ///hTable: basetable*
    static internal unsafe void ShowTableHotlinkOptions(uint hTable)
    {
        ILcHotlinkPropsController hotlinkPropsController;
        uint nativeHotlinks = 0;
        uint convertedHotlinks = 0;
        // The native hotlink list is converted into managed property info and then destroyed right
        // away. The dialog works only on the managed copy.
        nativeHotlinks = InteropUtility.ReadHotlinkMetaData(hTable);
        // The table name is read as a zero-terminated string starting 4 bytes into the native
        // table structure.
        hotlinkPropsController = new LcHotlinkPropsController(LcModelOps.HotlinksToHotlinkPropInfo(nativeHotlinks), new string((sbyte*)hTable + 4));
        Module1.HotlinkDestroy(nativeHotlinks);
        // Setting this before the dialog opens applies it to the whole editing session.
        hotlinkPropsController.AlwaysWriteMetaData = true;
        if (hotlinkPropsController != null)
        {
            // The dialog is owned by a map-type window. A false result, meaning the dialog was
            // cancelled, skips writing.
            if (hotlinkPropsController.InvokeView(new IntPtr(obtain_dialog_owner(e_win_type.MAP))))
            {
                LcHotlinkPropsInfo hotlinkPropInfo;
                hotlinkPropInfo = hotlinkPropsController.GetHotlinkInfo();
                // Metadata is written back only when it can be written and the user actually
                // changed something.
                if (hotlinkPropsController.CanWriteMetaData() && hotlinkPropInfo.Dirty)
                {
                    // A new native hotlink list is built from the edited info for this table,
                    // written as metadata, then destroyed, so no native list outlives this call.
                    convertedHotlinks = LcModelOps.HotlinkPropInfoToHotlinks(
                        hotlinkPropsController.GetHotlinkInfo(), hTable);
                    Module1.HotlinkWriteMetadata(convertedHotlinks);
                    Module1.HotlinkDestroy(convertedHotlinks);
                }
            }
        }
    }

    /// Return Type: void
    static internal unsafe void ShowLcModalDialog()
    {
        // The controller is stored in LcModalGlobals before the dialog opens, so other code can
        // reach it while the modal dialog runs.
        LcModalGlobals.LcModalController = new LcModalController();
        LcModalGlobals.LcModalController.ShowDialog(obtain_dialog_owner(e_win_type.MAP));
    }

    /// Return Type: bool
    ///layerDef: LayerDefinition*
    ///itemIdList: List<ItemId>
    static internal bool IsLayerInItemIdList(LayerDefinition layerDef, System.Collections.Generic.List<ItemId> itemIdList)
    {
        // Returns true on the first entry that matches both the item kind and the ids; an empty
        // list gives false.
        for (int j = 0; j < itemIdList.Count; j++)
        {
            ItemId	itemId = itemIdList[j];
			
            // Group entries match only group layers, using GroupId and MapId.
            if (itemId.IsGroup == true && layerDef.Type == LayerType.Group)
            {
                if ((itemId.GroupId == layerDef.Id) && (itemId.MapId == layerDef.MapId))
                    return true;
            }
            else
            {
                // Layer entries match only non-group layers, using LayerId and MapId. A group
                // entry never matches a plain layer, and the reverse also holds.
                if (itemId.IsGroup == false && layerDef.Type != LayerType.Group)
                {
                    if ((itemId.LayerId == layerDef.Id) && (itemId.MapId == layerDef.MapId))
                        return true;
                }
            }
        }
        return false;
    }

    #region GlobalMapListWindow
    /// Return Type: HWND__*
    static internal unsafe HWND__* GetMapListWindowHwnd()
    {
        // A handle of 0 means the popup window was never created, so null is returned. Otherwise
        // the window handle is read from the popup with value key 602.
        return s_MapListWindow != 0
            ? (HWND__*)get_value(s_MapListWindow, 602)
            : null;
    }

    /// Return Type: void
    ///showtype: int
    ///pDPnt: DPnt*
    ///pDSize: DPnt*
    static internal unsafe void ShowMapListWindow(int showtype, DPNT *pDPnt, DPNT *pDSize)
    {
        // The popup is shown at position 0,0 with the given show type.
        ShowPopupWindow(s_MapListWindow, 
            showtype, 0, 0);
    }

    /// Return Type: void
    ///sender: object
    ///e: DockingPaneEventArgs
    static internal void TrackDockingPanesClosed(object sender, DockingPaneEventArgs e)
    {
        // The pane ids map to preference flags: 29 is the table list, 31 is layer control and 34
        // is the Bing geocode pane. Other ids are ignored. ShowProDockingPanes reads these flags.
        switch (e.Id)
        {
            case 29:
                {
                    ProPrefs.TableControl.IsTLVisible = false;
                    break;
                }
            case 31:
                {
                    ProPrefs.LayerControl.IsLCVisible = false;
                    break;
                }
            case 34:
                {
                    ProPrefs.BingGeocodeControl.IsBGVisible = false;
                    break;
                }
        }
    }

    /// Return Type: void
    ///sender: object
    ///e: DockingPaneEventArgs
    static internal void TrackDockingPanesOpened(object sender, DockingPaneEventArgs e)
    {
        // Opening a pane marks it visible so it is restored next time.
        switch (e.Id)
        {
            case 29:
                {
                    ProPrefs.TableControl.IsTLVisible = true;
                    break;
                }
            case 31:
                {
                    ProPrefs.LayerControl.IsLCVisible = true;
                    break;
                }
            case 34:
                {
                    ProPrefs.BingGeocodeControl.IsBGVisible = true;
                    break;
                }
        }
    }

    /// Return Type: void
    ///sender: object
    ///e: DockingPaneEventArgs
    static internal void TrackDockingPanesCreated(object sender, DockingPaneEventArgs e)
    {
        // Creating a pane also counts as visible, the same as opening it.
        switch (e.Id)
        {
            case 29:
                {
                    ProPrefs.TableControl.IsTLVisible = true;
                    break;
                }
            case 31:
                {
                    ProPrefs.LayerControl.IsLCVisible = true;
                    break;
                }
            case 34:
                {
                    ProPrefs.BingGeocodeControl.IsBGVisible = true;
                    break;
                }
        }
    }
    #endregion GlobalMapListWindow

    /// Return Type: void
    static internal void SaveManagedPreferences()
    {
        bool mutexAlreadyExists;
        // The mutex name uses the Global\ prefix, which makes it visible across sessions on the
        // machine.
        Mutex preferenceSavingMutex = new Mutex(true, "Global\\LANVARIO_MELSANEX_MANAGED_PREF_MUTEX", out mutexAlreadyExists);
        if (!mutexAlreadyExists)
           preferenceSavingMutex.WaitOne();
        //Save .Net Preferences
        try
        {
            // Each save has its own try block, so a failure saving preferences does not stop the
            // dock state from being saved.
            PreferenceController.GetPreferenceController().Save();
        }
        catch (System.Exception ex){}
        // Save Dock Preferences.
        try
        {
            // Dock state is saved after the other preferences.
            PreferenceController.GetPreferenceController().SaveDockState();
        }
        catch (System.Exception ex){}
        preferenceSavingMutex.ReleaseMutex();
    }

    /// Return Type: void
    static internal void LoadManagedPreferences()
    {
        // Load errors are swallowed, so a failed load leaves the preference values as they were
        // before the call.
        try
        {
            PreferenceController.GetPreferenceController().Load();
        }
        catch (System.Exception ex){}
    }

    /// Return Type: void
    static internal void LoadDockingState()
    {
        try
        {
            // Docking layout errors are swallowed the same way, leaving the current pane layout in
            // place.
            PreferenceController.GetPreferenceController().LoadDockState();
        }
        catch (System.Exception ex){}
    }

    /// Return Type: void
    static internal void ShowProDockingPanes()
    {
        // Each pane is shown only if its visibility flag was left true by the TrackDockingPanes
        // handlers.
        if (ProPrefs.LayerControl.IsLCVisible)
            ShowLcDialog(0);
        if (ProPrefs.TableControl.IsTLVisible)
            ShowTlvDialog(0);
        // The Bing geocode pane also needs DoesAllowBingPremium, so a visible flag alone is not
        // enough to show it.
        if (ProPrefs.BingGeocodeControl.IsBGVisible && DoesAllowBingPremium())
            ShowBgDialog(0);
    }

    /// Return Type: void
    static internal void CredentialManagerUpdateProxySettings()
    {
        // Copies the current proxy settings into the default credential manager. Authenticate in
        // RequestTileServerInfo uses that same manager.
        TeltaTro.MelsaNex.micm.CredentialManager.DefaultCredentialManager.Proxy = TeltaTro.MelsaNex.Interop.InteropWebServices.GetProxySettings();
    }

    /// Return Type: bool
    static internal bool IsShowFriendlyNamesForLayers()
    {
        return ProPrefs.LayerControl.ShowFriendlyNames;
    }

    /// Return Type: bool
    static internal bool IsReadFriendlyNameFromTabFile()
    {
        return ProPrefs.LayerControl.ReadFriendlyNameFromTabFile;
    }

    /// Return Type: short
    ///pMIMatrixInfo: mi_matric_info_struct*
    ///numEntries: int
    static internal unsafe short InitReferenceGrid(mi_matric_info_struct *pMIMatrixInfo,
        int numEntries)
    {
        bool	success = true;
        bool	error = false;
        // The current cursor is saved so it can be put back after the wait cursor is shown during
        // grid setup.
        System.Windows.Forms.Cursor	currentCursor = System.Windows.Forms.Cursor.Current;

        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

        // A single controller is created lazily and kept in a static field. ShowReferenceGrid and
        // DestroyReferenceGrid use this same instance.
        if (ReferenceGridViewController.ptrController == null)
        {
            ReferenceGridViewController.ptrController = new ReferenceGridViewController();
        }

        if(ReferenceGridViewController.ptrController != null)
        {
            //Call Initialize Reference Grid
            HBITMAP__* phBitmap   = pMIMatrixInfo->hBitmap;
            // The bitmap, style, color, map window id, font size, flip flag and label all come
            // from the native matrix info struct.
            error = ReferenceGridViewController.ptrController.InitReferenceGrid(
                phBitmap, 
                numEntries, 
                pMIMatrixInfo->iStyleType,
                pMIMatrixInfo->iColor,
                pMIMatrixInfo->iWindIdMap, 
                pMIMatrixInfo->iFontSize,
                pMIMatrixInfo->TextLineFlip,
                pMIMatrixInfo->Label);
        }
        System.Windows.Forms.Cursor.Current = currentCursor;
        // The result is 1 exactly when the controller's InitReferenceGrid returned true, and 0
        // otherwise.
        return(error == success) ? (short)1 : (short)0;
    }

    /// Return Type: short
    ///x: int
    ///y: int
    ///pSelectedCol: int*
    ///pSelectedRow: int*
    static internal unsafe short ShowReferenceGrid(int x, int y, int* pSelectedCol, int* pSelectedRow)
    {
        // Shows the picker InitReferenceGrid filled at the point; the chosen column and row are
        // written back when the user accepts one.
        if (ReferenceGridViewController.ptrController == null)
        {
            // Returns 0 when InitReferenceGrid has not run or DestroyReferenceGrid has already
            // cleared the controller.
            return 0;
        }
        return ReferenceGridViewController.ptrController.ShowReferenceGridView(new Point(x, y), pSelectedCol, pSelectedRow) ? (short)1 : (short)0;
    }

    /// Return Type: void
    static internal void DestroyReferenceGrid()
    {
        if (ReferenceGridViewController.ptrController != null)
        {
            // The view is hidden before the controller is disposed.
            ReferenceGridViewController.ptrController.HideReferenceGridView();
            ReferenceGridViewController.ptrController.Dispose();
            // Clearing the field makes the next InitReferenceGrid call create a new controller.
            ReferenceGridViewController.ptrController = null;
        }
    }

    /// Return Type: BOOL->int
    ///a: FONT_DESC*
    ///b: FONT_DESC*
    static internal unsafe bool EQUAL_FONT_DESCS(FONT_DESC* a, FONT_DESC* b)
    {
        byte* p = (byte*)a;
        byte* q = (byte*)b;

        // Compares the first 32 bytes of the two descriptors one byte at a time and returns false
        // at the first difference. Every byte is compared, including any padding bytes.
        for (int n = 0; n < 32; n++)
        {
            if (p[n] != q[n])
                return false;
        }
        return true;
    }

    /// Return Type: void
    ///pTools: TOOL_SETTINGS*
    ///ChangedTools: uint
    static internal unsafe void OnPreview(TOOL_SETTINGS *pTools, uint ChangedTools)
    {
        TeltaTro.MelsaNex.Interop.StyleInterop.OnPreview(pTools, ChangedTools);
    }
    #region TableListWindow
    /// Return Type: HWND__*
    static internal unsafe HWND__* GetTableListWindowHwnd()
    {
        // Same approach as GetMapListWindowHwnd, applied to the table list popup handle.
        return s_TableListWindow != 0
            ? (HWND__*)get_value(s_TableListWindow, 602)
            : null;
    }

    /// Return Type: void
    ///showtype: int
    ///pDPnt: DPnt*
    ///pDSize: DPnt*
    static internal unsafe void ShowTableListWindow(int showtype, DPNT *pDPnt, DPNT *pDSize)
    {
        ShowPopupWindow(s_TableListWindow, 
            showtype, 0, 0);
    }
    #endregion TableListWindow
    /// Return Type: int
    ///pText: wchar_t*
    ///len: int
    ///level: int
    ///mbr: DRect*
    ///fHandle: FeatureGeometry*
    static internal unsafe int GetAttributionText(char *pText, int len, int level, DRECT *mbr, uint fHandle)
    {
        string attributionText = null;
        int bytes = 0;

        // try to obtain the TileServerController from the ITileServerController.
        if (TileServerController._tileServerCollection.ContainsKey(fHandle))
        {
            // The controller registered for this feature handle supplies text for the zoom level
            // and bounding rectangle.
            attributionText = TileServerController._tileServerCollection[fHandle].GetAttributionText(level, mbr);
            if (!string.IsNullOrEmpty(attributionText))
            {
                // The result is the string's length in UTF-16 characters. For example, "abc"
                // returns 3. With a null pText nothing is copied, so the call acts as a length
                // query.
                bytes = attributionText.Length;

                // If the text does not fit into len characters, the result becomes 0 and the
                // buffer gets an empty string.
                if (pText != null && !InteropUtility.StringToWChar(attributionText, pText, len))
                {
                    bytes = 0;
                    /* Terminate the pText */
                    *pText = '\0';
                }
            }
            else if (pText != null)
            {
                *pText = '\0';
            }
        }
        // Returns 0 when no controller is registered for the handle, and leaves pText unwritten in
        // that case.
        return bytes;
    }

    /// Return Type: bool
    ///fHandle: FeatureGeometry*
    ///pFilename: char*
    ///len: int
    static internal unsafe bool GetAttributionLogoFile(uint fHandle, sbyte *pFilename, int len)
    {
        string logoFile = null;
        bool status = false;

        // try to obtain the TileServerController from the ITileServerController.
        if (TileServerController._tileServerCollection.ContainsKey(fHandle))
        {
            // logoFile stays null when no controller is registered, which makes the result false.
            logoFile = TileServerController._tileServerCollection[fHandle].GetAttributionLogoFile();
        }
        if (!string.IsNullOrEmpty(logoFile))
        {
            // The result is whatever StringToChar reports for copying the path into the len-byte
            // buffer.
            status = InteropUtility.StringToChar(logoFile, pFilename, (uint)len);

        }


        return status;
    }

    /// Return Type: bool
    ///level: int
    ///minX: int
    ///minY: int
    ///maxX: int
    ///maxY: int
    ///pTSViewLayer: TileServerViewLayer*
    ///fHandle: FeatureGeometry*
    ///maxTiles: int
    ///pTileServerDrawTiles: TileServerDrawTile*
    static internal unsafe bool RequestTileServer(
        int level,
        int minX,
        int minY,
        int maxX,
        int maxY,
        TileServerViewLayer* pTSViewLayer,
        uint fHandle,
        int maxTiles,
        TileServerDrawTile* pTileServerDrawTiles)
    {
        // Tile requests go to the controller registered for the handle; an unknown handle returns
        // false without writing any tiles.
        if (TileServerController._tileServerCollection.ContainsKey(fHandle))
        {
            return TileServerController._tileServerCollection[fHandle].RequestTiles(level, minX, minY, maxX, maxY, pTSViewLayer, maxTiles, pTileServerDrawTiles);
        }
        return false;
    }

    /// Return Type: bool
    ///fHandle: FeatureGeometry*
    static internal bool RemoveTileServerInfo(uint fHandle)
    {
        // An unknown handle is ignored.
        if (TileServerController._tileServerCollection.ContainsKey(fHandle))
        {
            TileServerController._tileServerCollection.Remove(fHandle);
        }

        // The result is false whether or not an entry was removed.
        return false;
    }

    /// Return Type: bool
    ///pXMLPath: char*
    ///pTempDir: char*
    ///fHandle: FeatureGeometry*
    static internal unsafe bool RequestTileServerInfo(sbyte *pXMLPath, sbyte *pTempDir, uint fHandle)
    {
        ITileServerInfo tileServerInfo = null;
        // An already registered handle returns true at once, without reloading the XML or
        // authenticating again.
        bool status = TileServerController._tileServerCollection.ContainsKey(fHandle);
        if (!status)
        {
            tileServerInfo = null;
            try
            {
                IntPtr hwndMap = new IntPtr(TeltaTro.MelsaNex.Interop.InteropUtility.GetApplicationHWND());
                // The server definition is loaded from the XML path and the temp directory. A name
                // is read as a zero-terminated string starting 16 bytes into the native feature
                // structure at fHandle.
                tileServerInfo = 
                    TileServerInfo.TileServerInfoFactory(
                        hwndMap,
                        new string(pXMLPath), 
                        new string((sbyte*)(fHandle + 16)),
                        new string(pTempDir), new TsUtilityController());
                //Get Credential for the connection if its available.
                IntPtr hwndApplication = new IntPtr(TeltaTro.MelsaNex.Interop.InteropUtility.GetApplicationHWND());
                // Authentication runs against the URL of the definition's test tile, using its
                // request and read timeouts.
                TeltaTro.MelsaNex.micm.CredentialManager.DefaultCredentialManager.Authenticate(hwndApplication,
                    TileServerController.CreateUri(tileServerInfo.GetUrl(tileServerInfo.TestLevel,
                    tileServerInfo.TestColumn, tileServerInfo.TestRow)),
                    tileServerInfo.RequestTimeout, tileServerInfo.ReadTimeout, false);
                TileServerController tileServer = new TileServerController(tileServerInfo);
                // The controller is registered only after loading and authentication succeed, so
                // any failure leaves no entry and the next call tries again.
                TileServerController._tileServerCollection.Add(fHandle, tileServer);
                status = true;
            }
            catch (System.IO.FileNotFoundException fnfe)
            {
                // Each failure is reported through SetMIMBError and status stays false. Most cases
                // use code 1782 with the exception message.
                InteropUtility.SetMIMBError(4, 1782, fnfe.Message, null);
            }
            catch (System.Security.SecurityException sece)
            {
                InteropUtility.SetMIMBError(4, 1782, sece.Message, null);
            }
            catch (System.Net.WebException we)
            {
                InteropUtility.SetMIMBError(4, 1782, we.Message, null);
                if (tileServerInfo != null)
                {
                    // For a web failure, a second error with code 1784 names the host taken from
                    // the URL of the minimum-level tile at column 0 and row 0.
                    InteropUtility.SetMIMBError(
                        4, 
                        1784, 
                        new Uri(tileServerInfo.GetUrl(tileServerInfo.MinLevel, 0, 0)).Host, 
                        null);
                }
                
            }
            catch (TileServerInfo.TileServerLoadException tele)
            {
                InteropUtility.SetMIMBError(4, 1782, tele.Message, null);
            }
            catch (System.UriFormatException ufe)
            {
                // A malformed URL is reported with code 1789 and the server URL instead of the
                // exception message.
                InteropUtility.SetMIMBError(4,
                                            1789, tileServerInfo.TileServerUrl, null);
            }
            catch (System.Exception e)
            {
                InteropUtility.SetMIMBError(4, 1782, e.Message, null);
            }
        }
        return status;
    }

    /// Return Type: bool
    ///pXMLPath: char*
    ///pTempDir: char*
    ///pTileServer: tileserver*
    static internal unsafe bool TileServerWriteXML(sbyte *pXMLPath, sbyte *pTempDir, tileserver *pTileServer)
    {
        bool status = false;
        ITileServerInfo TileServer;

        sbyte *pTileServerUrl = pTileServer->pUrl;
        sbyte *pTileServerType = pTileServer->pType;
        // Builds an empty definition for the native type string and URL. A null result means
        // nothing is written and the method returns false.
        TileServer = TileServerInfo.TileServerInfoFactoryByType(
            new string(pTileServerType),
            new string(pTileServerUrl), 
            new string(pTempDir), new TsUtilityController());
        if (TileServer != null)
        {

            TileServer.TileServerType = new string(pTileServerType);
            TileServer.TileServerUrl = new string(pTileServerUrl);
            // The level count, tile size (from the native Columns and Rows fields), type and URL
            // are always set. The fields below are copied only when their bit is set in Flags.
            TileServer.MaxLevel = pTileServer->Levels;
            TeltaTro.MelsaNex.MiTileServer.Size	tileSize = new TeltaTro.MelsaNex.MiTileServer.Size(pTileServer->Columns, pTileServer->Rows);
            TileServer.TileSize = tileSize;
            // The bits are 8 MinLevel, 4 StartTileNum, 128 ReadTimeout, 256 RequestTimeout, 512
            // attribution text, 1024 attribution font, 2048 origin and 4096 IgnoreExceptions. For
            // example, Flags 264 (256 plus 8) sets only MinLevel and RequestTimeout.
            if ((pTileServer->Flags & 8) != 0)
            {
                TileServer.MinLevel = pTileServer->MinLevel;
            }
            if ((pTileServer->Flags & 4) != 0)
            {
                TileServer.StartTileNum = pTileServer->StartTileNum;
            }
            if ((pTileServer->Flags & 128) != 0)
            {
                // The native client timeout becomes ReadTimeout, and the server timeout below
                // becomes RequestTimeout.
                TileServer.ReadTimeout = pTileServer->ClientTimeout;
            }
            if ((pTileServer->Flags & 256) != 0)
            {
                TileServer.RequestTimeout = pTileServer->ServerTimeout;
            }
            if ((pTileServer->Flags & 512) != 0)
            {
                if (pTileServer->pAttributionText != null)
                {
                    TeltaTro.MelsaNex.MiGeometry.DRect r = new TeltaTro.MelsaNex.MiGeometry.DRect(0.0, 0.0, 0.0, 0.0);

                    sbyte *pAttributionText = pTileServer->pAttributionText;
                    // Attribution text is applied to levels 0 through 23 with an all-zero
                    // rectangle.
                    TileServer.SetAttributionText(new string(pAttributionText), 0, 23, r);
                }
            }
            if ((pTileServer->Flags & 1024) != 0)
            {
                uint fontDesc = (uint)(pTileServer->pAttributionFont);
                if (fontDesc != 0)
                {
                    sbyte *pFontDesc = (sbyte *) fontDesc;
                    TileServer.AttributionFont = new string(pFontDesc);
                }
            }
            if ((pTileServer->Flags & 2048) != 0)
            {
                uint attribOrigin = (uint)(pTileServer->pOrigin);
                if (attribOrigin != 0)
                {
                    sbyte *pOrigin = (sbyte *) attribOrigin;
                    TileServer.Origin = new string(pOrigin);
                }
            }
            if ((pTileServer->Flags & 4096) != 0)
            {
                // Any nonzero native value counts as true.
                bool	bIgnoreExceptions = (pTileServer->ignoreExceptions == 0) ? false : true;
                TileServer.IgnoreExceptions = bIgnoreExceptions;
            }
            try
            {
                // Write errors are reported with code 1783 and make the result false.
                status = TileServer.WriteXml(new string(pXMLPath));
            }
            catch (System.Exception e)
            {
                InteropUtility.SetMIMBError(4,
                    1783, e.Message, null);
                status = false;
            }
        }
        return status;
    }

    /// Return Type: bool
    ///pUrl: char*
    static internal unsafe bool TileServerValidateUrl(sbyte *pUrl)
    {
        bool validateUri = true;
        try
        {
            // Only a UriFormatException makes the URL invalid. Any other exception from CreateUri
            // reaches the caller.
            Uri uri = TileServerController.CreateUri(new string(pUrl));
        }
        catch (UriFormatException ufe) 
        {
            validateUri = false;
        }
        return validateUri;
    }
    #region Proxy Callback
    /// Return Type: int
    ///pvoid: void*
    static internal unsafe int RequestTileServerProxyCallback(void* data)
    {
        ((TileServerRequestProxyWaitData *)data)->result = RequestTileServer(((TileServerRequestProxyWaitData *)data)->Level,
                        (((TileServerRequestProxyWaitData *)data)->MinX),
                        (((TileServerRequestProxyWaitData *)data)->MinY),
                        (((TileServerRequestProxyWaitData *)data)->MaxX),
                        (((TileServerRequestProxyWaitData *)data)->MaxY),
                        (((TileServerRequestProxyWaitData *)data)->pTSViewLayer),
                        ((TileServerRequestProxyWaitData*)data)->fHandle,
                        (((TileServerRequestProxyWaitData *)data)->MaxTiles),
                        (((TileServerRequestProxyWaitData *)data)->pTileServerDrawTiles));
                        // The tile request's result is stored in the wait data's result field, and
                        // this callback always returns 0.
                        return 0;
    }
    #endregion Proxy Callback

    #endregion Functions
}

/*
 * Connects a table-list view to the host application. It fills the view's type labels and table
 * data through TlvModelOps, and it keeps that data current by refreshing whenever the event broker
 * reports tables opened, closed, renamed or changed, a new selection, or close-all. Numeric
 * command IDs 2601–2612 map to actions on the view's current selection; several of these build
 * MapBasic command strings and run them. A window hook keeps the WPF root visual sized to its host
 * window. Suspend drops the subscriptions and the cached table list, and Unsuspend restores both,
 * so the two calls must be paired.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Preferences;

namespace TeltaTro.MelsaNex.Controllers
{
    public partial class TlvController : ITlvController
    {
        /// <summary>
        /// The constructor's order matters. The view's ViewInfo is captured before
        /// UpdateTlvViewInfo fills it. The view gets its controller and sorting preference. The
        /// window hook is added only when there is a window. Events are subscribed, which needs
        /// DialogControllers.LibraryServiceController to be non-null. Last, the library-service
        /// handler is called directly to set the view's initial enabled state.
        /// </summary>
        public TlvController(EventBroker eventBroker, System.Windows.Interop.HwndSource hwndSource, ITlvView tlvView)
        {
            // hold onto the event broker that we will be using to interact with the
            // application control and elements.
            _eventBroker = eventBroker;
            _hwndSource = hwndSource;
            // Localized name of the selection table. Browse, close, create points, update column
            // and export compare table names against it to tell the selection table apart from
            // real tables.
            this.m_strSelection = InteropUtility.GetResString(6651);
            // hold onto the view this controller is attached to (it will set the controller it self)
            this._TlvView = tlvView;
            // UpdateTlvViewInfo passes this same object to TlvModelOps.GetTlvViewInfo rather than
            // replacing it, so the view and controller share one TlvViewInfo.
            this.m_TlvViewInfo = tlvView.ViewInfo;
            FillTlvWithTableTypes();
            UpdateTlvViewInfo();
            this._TlvView.TlvController = this;
            // The preference is stored as an int; SavePreferences casts the view's value back and
            // writes it.
            this._TlvView.SortingType =
                (enSortingType)ProPrefs.TableControl.SortingType;
            // HwndSourceHookHandler and OnHwndSourceSize dereference _hwndSource, so the hook is
            // only installed when one was supplied.
            if (_hwndSource != null)
                _hwndSource.AddHook(
                    new HwndSourceHook(HwndSourceHookHandler));
            SubscribeEvents();
            // Uses the same handler that later LibraryServiceChanged notifications reach, so the
            // startup state and later updates follow one rule.
            eLibServiceMode libServiceMode = Module1.GetLibraryServiceInteractionMode();
            LibraryServiceChanged(this, new LibraryServiceEventArgs(libServiceMode));
        }

        public HwndSource TlvHwndSource { get { return _hwndSource; } }

        public virtual ITlvView TlvView => this._TlvView;

        /// <summary>
        /// With an empty selection nothing is shown. Otherwise TlvModelOps sets each menu item's
        /// state from the selected tables and selection type, and only then is native context menu
        /// 37 displayed.
        /// </summary>
        public virtual void ShowContextMenus(Point clickPoint)
        {
            List<TlvTableDefinition> tablesSelected = _TlvView.SelectionCollection;
            if (tablesSelected.Count > 0)
            {
                TlvModelOps.SetContextMenuState(tablesSelected, _TlvView.SelectionType);
                InteropUtility.DisplayContextMenu(37);
            }
        }

        public virtual void ShowHelp()
        {
            InteropUtility.OpenHelpContext(10023);
        }

        public virtual void GetDpiScaleFactors(Visual visual, ref double horizontalFactor, ref double verticalFactor)
        {
            InteropUtility.GetDPIScaleFactors(visual, ref horizontalFactor, ref verticalFactor);
        }

        /// <summary>
        /// Asks TlvModelOps whether the command applies to the current selection and type before
        /// dispatching. It returns false when the command is not allowed or Execute does not
        /// recognise the ID. The return is marshalled as a one-byte boolean for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ExecuteTableListCommand(TableListCommandId id)
        {
            bool ret = false;
            if (TlvModelOps.CanExecuteTableListCommand(_TlvView.SelectionCollection, _TlvView.SelectionType, (int)id))
                ret = Execute((int)id);
            return ret;

        }

        // Used by the dialog views
        [return: MarshalAs(UnmanagedType.U1)]
        public bool DraggedFromTlvControl()
        {
            return _TlvView.DraggedFromTlvControl();
        }

        public virtual void SavePreferences()
        {
            // Sorting Type
            ProPrefs.TableControl.SortingType = (int)_TlvView.SortingType;
        }
    
        /// <summary>
        /// Counts only table selections; any other selection type gives 0. If reading the view
        /// throws, the message goes to debug output and 0 is returned.
        /// </summary>
        public virtual int SelectionCount
        {
            get
            {
                try
                {
                    if (_TlvView.SelectionType == enSelectionType.Table)
                        return _TlvView.SelectionCollection.Count;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
                return 0;
            }
        }

        /// <summary>
        /// The index is one-based. For example, 1 maps to element 0. An index of 0, one past the
        /// count, a non-table selection or an exception all give null.
        /// </summary>
        public string SelectionName(int index)
        {
            index = index - 1;
            try
            {
                if (_TlvView.SelectionType == enSelectionType.Table &&
                    index >= 0 && index < _TlvView.SelectionCollection.Count)
                    return _TlvView.SelectionCollection[index].Name;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Stops reacting to broker events, empties the cached table list and selection state, then
        /// forces two full garbage collections.
        /// </summary>
        public void Suspend()
        {
            UnSubscribeEvents();
            Reset();
            System.GC.Collect();
            System.GC.Collect();
        }

        /// <summary>
        /// The library-service flag is first cleared, then set only when the service is enabled and
        /// the interaction mode is eElaborate. This is the same rule LibraryServiceChanged applies.
        /// </summary>
        public void Unsuspend()
        {
            SubscribeEvents();
            UpdateTlvViewInfo();       
            if (_TlvView != null)
            {
                ITlvView view = _TlvView;
                view.IsLibraryServiceEnabled = false;
                if (Module1.IsLibraryServiceEnabled() != 0
                    && Module1.GetLibraryServiceInteractionMode() == eLibServiceMode.eElaborate)
                {
                    _TlvView.IsLibraryServiceEnabled = true;
                }
            }
        }

        private void Tlv_AddToLibrary()
        {
            List<TlvTableDefinition> selectedTableList = _TlvView.SelectionCollection;
            Tlv_AddToLibrary(selectedTableList);
        }

        /// <summary>
        /// Nothing happens for a null or empty list, or when no LibraryServiceController exists. If
        /// the service is disabled, resource message 738 is shown instead of adding.
        /// </summary>
        public void Tlv_AddToLibrary(List<TlvTableDefinition> _TlvTableDefinitionList)
        {
            if ((_TlvTableDefinitionList != null) && (_TlvTableDefinitionList.Count >= 1) &&
                    (DialogControllers.LibraryServiceController != null))
            {
                if (Module1.IsLibraryServiceEnabled() != 0)
                {
                    DialogControllers.LibraryServiceController.AddToLibrary(_TlvTableDefinitionList);
                }
                else
                {
                    InteropUtility.ShowMessage(InteropUtility.GetResString(738));
                }
            }
        }

        /// <summary>
        /// Converts a native list handle into table definitions and adds them only when the
        /// conversion succeeds.
        /// </summary>
        public void Tlv_AddToLibrary(UInt32 hList)
        {
            List<TlvTableDefinition> _TlvTableDefinitionList = new List<TlvTableDefinition>();
            if (TlvModelOps.ConvertToTlvTableDefinitionList(_TlvTableDefinitionList, hList))
                Tlv_AddToLibrary(_TlvTableDefinitionList);
        }

        /// <summary>
        /// Works only when exactly one table is selected; other counts do nothing silently. The
        /// message is shown only when the service is disabled.
        /// </summary>
        private unsafe void Tlv_ViewMetaData()
        {
            if (Module1.IsLibraryServiceEnabled() != 0)
            {
                List<TlvTableDefinition> _TlvTableDefinitionList = _TlvView.SelectionCollection;
                if (_TlvTableDefinitionList.Count == 1)
                {
                    if (DialogControllers.LibraryServiceController != null)
                    {
                        // TableHandle is read as a pointer to a native table structure. Its htab
                        // member gives the GUID, and the second argument is the null-terminated
                        // byte string starting 4 bytes into the structure.
                        table* pTbl = (table*)(void*)(_TlvTableDefinitionList[0].TableHandle);
                        DialogControllers.LibraryServiceController.ViewEditMetaData(
                            TlvModelOps.GetTableGUID(pTbl->htab), new string((sbyte*)((IntPtr)pTbl + 4)));
                    }
                }
            }
            else
            {
                InteropUtility.ShowMessage(InteropUtility.GetResString(738));
            }
        }

        /// <summary>
        /// Only WFS, Linked, DBMS and FME tables have a refresh command, and any other type returns
        /// without running anything. TlvModelOps writes the MapBasic text for the table's type into
        /// strMapBasic, and that text is then run.
        /// </summary>
        public virtual unsafe void RefreshTable(TlvTableDefinition tableDef)
        {
            string strMapBasic = null;
            strMapBasic = string.Empty;
            switch (tableDef.Type)
            {
                case enTableType.WFS:
                    TlvModelOps.GetMBForWFSTableRefresh((uint)tableDef.TableHandle.ToPointer(), ref strMapBasic);
                    break;
                case enTableType.Linked:
                case enTableType.DBMS:
                    TlvModelOps.GetMBForLinkOrDBMSTableRefresh((uint)tableDef.TableHandle.ToPointer(), ref strMapBasic);
                    break;
                case enTableType.FME:
                    TlvModelOps.GetMBForFMETableRefresh((uint)tableDef.TableHandle.ToPointer(), ref strMapBasic);
                    break;
                default:
                    return;
            }
            InteropUtility.RunMapBasicCommand(strMapBasic, false, false);
        }

        /// <summary>
        /// The table handle is narrowed to 32 bits before being passed to TlvModelOps.
        /// </summary>
        public virtual unsafe void TableStructure(TlvTableDefinition tableDef)
        {
            TlvModelOps.ModifyTableStructure(((UInt32)(tableDef.TableHandle)));
        }

        /// <summary>
        /// Returns the number of open map windows, or 0 when the host returns no list.
        /// </summary>
        public virtual int GetNumberOfMappers()
        {
            List<int> oMapPropsHWndList = InteropUtility.GetMapWindowList();
            if (oMapPropsHWndList != null)
                return oMapPropsHWndList.Count;
            else
                return 0;
        }
    
        /// <summary>
        /// Each subscription here is mirrored in UnSubscribeEvents. Removing with a new delegate
        /// instance works because delegates to the same method on the same object compare equal.
        /// </summary>
        private void SubscribeEvents()
        {         
            _eventBroker.TableOpened += new TableEventHandler(EventBroker_TableOpened);
            _eventBroker.TableClosed += new TableEventHandler(EventBroker_TableClosed);
            _eventBroker.TableRenamed += new TableRenameEventHandler(EventBroker_TableRenamed);
            _eventBroker.MultipleTablesOpened += new MultipleTablesEventHandler(EventBroker_MultipleTablesOpened);            
            _eventBroker.TableTypeChanged += new TableEventHandler(EventBroker_TableTypeChanged);
            _eventBroker.TableInUseChanged += new TableEventHandler(EventBroker_TableInUseChanged);
            _eventBroker.CloseAllExecuted += new MultipleWindowEventHandler(EventBroker_CloseAllExecuted);
            _eventBroker.SelectionChanged += new EventHandler(EventBroker_SelectionChanged);
            _eventBroker.CommandExecuted += new CommandEventHandler(EventBroker_CommandExecuted);           
            DialogControllers.LibraryServiceController.LibraryServiceChanged += new LibraryServiceEventHandler(LibraryServiceChanged);
        }

        private void UnSubscribeEvents()
        {       
            _eventBroker.TableOpened -= new TableEventHandler(EventBroker_TableOpened);
            _eventBroker.TableClosed -= new TableEventHandler(EventBroker_TableClosed);
            _eventBroker.TableRenamed -= new TableRenameEventHandler(EventBroker_TableRenamed);
            _eventBroker.MultipleTablesOpened -= new MultipleTablesEventHandler(EventBroker_MultipleTablesOpened);
            _eventBroker.TableTypeChanged -= new TableEventHandler(EventBroker_TableTypeChanged);
            _eventBroker.TableInUseChanged -= new TableEventHandler(EventBroker_TableInUseChanged);
            _eventBroker.CloseAllExecuted -= new MultipleWindowEventHandler(EventBroker_CloseAllExecuted);
            _eventBroker.SelectionChanged -= new EventHandler(EventBroker_SelectionChanged);
            _eventBroker.CommandExecuted -= new CommandEventHandler(EventBroker_CommandExecuted);         
            DialogControllers.LibraryServiceController.LibraryServiceChanged -= new LibraryServiceEventHandler(LibraryServiceChanged);
        }

        // hook into the main window's wnd proc
        // for window resize and position changes
        private IntPtr HwndSourceHookHandler(IntPtr hwnd,
            int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (hwnd == _hwndSource.Handle)
            {
                if (msg == MiRawConstants.WM_SIZE)
                    OnHwndSourceSize();
                else if (msg == 70)
                {
                    if (Module1.bOleServer == 0)
                    {
                        DockingManager manager = DockingManager.GetDockingManager();
                        if (manager != null)
                            manager.CloseFloatingPaneIfMinimized(29);
                    }
                }
            }
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Bulk opens that flag SuspendEvents are skipped, so the list is not rebuilt for them.
        /// </summary>
        private void EventBroker_MultipleTablesOpened(object sender, MultipleTableEventArgs e)
        {
            if (!e.SuspendEvents)
                UpdateTlvViewInfo();
        }

        private void EventBroker_TableTypeChanged(object sender, TableEventArgs e)
        {
            UpdateTlvViewInfo();
        }

        /// <summary>
        /// Does a linear search of the cached tables by alias. Only the first match's IsInUse is
        /// updated, from the native in-use check, without rebuilding the whole list. A null
        /// argument is ignored.
        /// </summary>
        private unsafe void EventBroker_TableInUseChanged(object sender, TableEventArgs e)
        {
            if (e != null)
            {
                for (int i = 0; i < m_TlvViewInfo.TableCollection.Count; i++)
                {
                    if (m_TlvViewInfo.TableCollection[i].Name == e.GetTableAlias())
                    {
                        UInt32 handle = (UInt32)(m_TlvViewInfo.TableCollection[i].TableHandle);
                        m_TlvViewInfo.TableCollection[i].IsInUse = InteropUtility.IsInUse(handle);
                        break;
                    }
                }
            }              
        }

        /// <summary>
        /// Reset runs before the refresh so stale entries and selection state do not survive
        /// close-all.
        /// </summary>
        private void EventBroker_CloseAllExecuted(object sender, MultipleWindowEventArgs e)
        {
            if (!e.SuspendEvents)
            {
                Reset();
                UpdateTlvViewInfo();
            }
        }

        /// <summary>
        /// Tries only commands no earlier handler has taken, and marks one handled when Execute
        /// recognises its ID. Unlike ExecuteTableListCommand, there is no CanExecute check on this
        /// path.
        /// </summary>
        private void EventBroker_CommandExecuted(object sender, CommandEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = Execute(e.CommandID);
            }
        }

        /// <summary>
        /// The view is enabled only when the service is enabled and the mode is eElaborate; every
        /// other case disables it. When tables are already cached, the list is refreshed before the
        /// flag is set.
        /// </summary>
        private void LibraryServiceChanged(object sender, LibraryServiceEventArgs e)
        {
            bool bLibService = Module1.IsLibraryServiceEnabled() == 0 ? false : true;
            if ((e.LibSrvcMode == eLibServiceMode.eElaborate) && bLibService == true)
            {
                if ((this.m_TlvViewInfo != null) && (this.m_TlvViewInfo.TableCollection != null)
                    && (this.m_TlvViewInfo.TableCollection.Count > 0))
                {
                    UpdateTlvViewInfo();
                    int i = Module1.IsLibraryServiceEnabled();
                    bool bEnable = i == 0 ? false : true;
                    this._TlvView.IsLibraryServiceEnabled = bEnable;
                }
                else
                    this._TlvView.IsLibraryServiceEnabled = true;
            }
            else
                this._TlvView.IsLibraryServiceEnabled = false;
        }

        /// <summary>
        /// Empties the cached table list and resets selection tracking; Suspend and
        /// CloseAllExecuted both rely on it.
        /// </summary>
        private void Reset()
        {
            if (m_TlvViewInfo.TableCollection.Count > 0)
                m_TlvViewInfo.TableCollection.Clear();
            ResetSelectionVariables();
        }

        /// <summary>
        /// -1 marks "no selected index" and 0 marks "no selected handle".
        /// </summary>
        private void ResetSelectionVariables()
        {
            this.ul_SelTableHandle = 0;
            m_SelectionSet = false;
            this.m_SelTableIndex = -1;
        }

        /// <summary>
        /// Resource IDs 16000–16012 give the display label for each table type, one per view
        /// property.
        /// </summary>
        private void FillTlvWithTableTypes()
        {
            _TlvView.TableTypeNATIVE = InteropUtility.GetResString(16000);
            _TlvView.TableTypeRASTER =  InteropUtility.GetResString(16001);
            _TlvView.TableTypeGRID =  InteropUtility.GetResString(16002);
            _TlvView.TableTypeSEAMLESS =  InteropUtility.GetResString(16003); 
            _TlvView.TableTypeQUERIES = InteropUtility.GetResString(16004);
            _TlvView.TableTypeWFS = InteropUtility.GetResString(16005);
            _TlvView.TableTypeWMS = InteropUtility.GetResString(16006);
            _TlvView.TableTypeVIEWS =  InteropUtility.GetResString(16007);
            _TlvView.TableTypeLINKED = InteropUtility.GetResString(16008);
            _TlvView.TableTypeSHAPE =  InteropUtility.GetResString(16009);
            _TlvView.TableTypeDBMS = InteropUtility.GetResString(16010);
            _TlvView.TableTypeFME = InteropUtility.GetResString(16011);
            _TlvView.TableTypeTILE_SERVER = InteropUtility.GetResString(16012);
        }

        /// <summary>
        /// Runs one browse command per selected table, skipping null entries.
        /// </summary>
        private unsafe void Tlv_BrowseTable()
        {
            string strMapBasic = null;
            List<TlvTableDefinition> selectedTables = _TlvView.SelectionCollection;
            if (selectedTables.Count > 0)
            {
                strMapBasic = string.Empty;
                UInt32 handle;
                string tableAlias;
                foreach (TlvTableDefinition tableDef in selectedTables)
                {
                    if (tableDef != null)
                    {
                        handle = (UInt32)(tableDef.TableHandle);
                        tableAlias = tableDef.Name;
                        UInt32 selTable = InteropUtility.GetSelectionTable();
                        // A table counts as the selection table only when its handle matches the
                        // host's current selection table and its name matches the localized
                        // selection name. It is then browsed with a literal "Browse * from
                        // Selection".
                        if (handle == selTable && tableAlias == m_strSelection)
                        {
                            strMapBasic = "Browse * from Selection";
                            InteropUtility.RunMapBasicCommand(strMapBasic, false, false);
                            TlvTableDefinition tableSelect = m_TlvViewInfo.TableCollection[0];
                            if (tableSelect.Name != m_strSelection)
                            {
                                m_TlvViewInfo.TableCollection.RemoveAt(0);
                                if (m_SelectionSet == false)
                                    m_TlvViewInfo.TableCollection.Insert(0, tableSelect);
                                else
                                    m_TlvViewInfo.TableCollection.Insert(0, tableSelect);
                                _TlvView.SetSelectedItem(tableSelect);
                                ResetSelectionVariables();
                            }
                        }
                        else
                        {
                            // Every other table gets its browse command from TlvModelOps, which
                            // writes into strMapBasic.
                            TlvModelOps.GetMBForTableBrowse(handle, ref strMapBasic);
                            InteropUtility.RunMapBasicCommand(strMapBasic, false, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// All close commands are built before any is run, so every handle is read from the
        /// selection before any table closes.
        /// </summary>
        private unsafe void Tlv_CloseTable()
        {           
            string strMapBasic = null;
            List<TlvTableDefinition> selectedTables = _TlvView.SelectionCollection;
            if (selectedTables.Count > 0)
            {
                StringCollection MBCollection = new StringCollection();
                strMapBasic = string.Empty;
                UInt32 handle;
                foreach (TlvTableDefinition table in selectedTables)
                {
                    handle = (UInt32)(table.TableHandle);
                    if (table.Name != m_strSelection)
                        TlvModelOps.GetMBForTableClose(handle, ref strMapBasic);
                    else
                        strMapBasic = "Close Table Selection";
                    MBCollection.Add(strMapBasic);
                    // Cleared after each table so the next GetMBForTableClose starts from an empty
                    // string.
                    strMapBasic = string.Empty;
                }

                if (MBCollection.Count > 0)
                {
                    foreach (string strMapCmd in MBCollection)
                    {
                        InteropUtility.RunMapBasicCommand(strMapCmd, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Needs exactly one selected table. The isSelection flag tells the dialog whether that
        /// table is the selection table. Tlv_UpdateColumn and Tlv_ExportTable follow the same
        /// pattern.
        /// </summary>
        private unsafe void Tlv_CreatePoints()
        {
            List<TlvTableDefinition> selectedTables = _TlvView.SelectionCollection;
            TlvTableDefinition table;
            bool isSelection = false;
            if (selectedTables.Count == 1)
            {
                table = _TlvView.SelectionCollection[0];
                if (table != null)
                {
                    void* handle = (void*)(table.TableHandle);
                    if (table.Name == m_strSelection)
                        isSelection = true;
                    InteropUtility.ShowCreatePointsDialog(handle, isSelection);
                }
            }
        }

        private unsafe void Tlv_UpdateColumn()
        {
            List<TlvTableDefinition> selectedTables = _TlvView.SelectionCollection;
            TlvTableDefinition table;
            bool isSelection = false;
            if (selectedTables.Count == 1)
            {
                table = _TlvView.SelectionCollection[0];
                if (table != null)
                {
                    void* handle = (void*)(table.TableHandle);
                    if (table.Name == m_strSelection)
                        isSelection = true;
                    InteropUtility.ShowUpdateColumnDialog(handle, isSelection);
                }
            }
        }

        private unsafe void Tlv_ExportTable()
        {
            List<TlvTableDefinition> selectedTables = _TlvView.SelectionCollection;
            TlvTableDefinition table;
            bool isSelection = false;
            if (selectedTables.Count == 1)
            {
                table = _TlvView.SelectionCollection[0];
                if (table != null)
                {
                    void* handle = (void*)(table.TableHandle);
                    if (table.Name == m_strSelection)
                        isSelection = true;
                    TlvModelOps.ExportTable(handle, isSelection);
                }
            }
        }
        private void Tlv_ModifyTableStructure()
        {
            if ((_TlvView.SelectionCollection.Count == 1))
            {
                TlvTableDefinition table = _TlvView.SelectionCollection[0];
                if (table != null)
                    TableStructure(table);
            }
        }

        /// <summary>
        /// Needs exactly one selected table, and a handle of 0 is skipped.
        /// </summary>
        private unsafe void Tlv_RenameTable()
        {
            if (_TlvView.SelectionCollection.Count == 1)
            {
                UInt32 handle;
                TlvTableDefinition selTable = _TlvView.SelectionCollection[0];
                if (selTable != null)
                {
                    handle = (UInt32)(selTable.TableHandle);
                    if (handle != 0)
                        Module1.Table_Rename(handle + 4); // get the Pointer to the Table AAops Structure;
                }
            }          
        }

        private void Tlv_RefreshTable()
        {
            List<TlvTableDefinition> selectedTableList = _TlvView.SelectionCollection;
            if (selectedTableList.Count == 1)
                RefreshTable(selectedTableList[0]);
        }

        /// <summary>
        /// Maps command IDs to actions. For example, 2609 closes the selected tables and 2612
        /// compares two table structures. Unknown IDs return false, so the caller can leave the
        /// command to other handlers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool Execute(int commandId)
        {
            bool handled = true;
            switch (commandId)
            {
                case 2601:
                    this.Tlv_SelectAll();
                    break;
                case 2602:
                    this.Tlv_BrowseTable();
                    break;
                case 2603:
                    CreateNewMapperWindow();
                    break;
                case 2604:
                    Tlv_ExportTable();
                    break;
                case 2605:
                    Tlv_RefreshTable();
                    break;
                case 2606:
                    Tlv_ModifyTableStructure();
                    break;               
                case 2607:
                    Tlv_CreatePoints();
                    break;
                case 2608:
                    Tlv_UpdateColumn();
                    break;
                case 2609:
                    Tlv_CloseTable();
                    break;
                case 2610:
                    Tlv_ViewMetaData();
                    break;
                case 2611:
                    Tlv_AddToLibrary();
                    break;
                case 2612:
                    Tlv_CompareStructure();
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }

        /// <summary>
        /// Shows the library metadata of the table with this handle (the layer control's View
        /// Metadata).
        /// </summary>
        public unsafe void Tlv_ViewMetaData(uint hTable)
        {
            if (hTable != 0 && DialogControllers.LibraryServiceController != null)
            {
                // Uses the same native table layout as the private overload, but does not check
                // whether the library service is enabled.
                table* pTbl = (table*)hTable;
                DialogControllers.LibraryServiceController.ViewEditMetaData(
                    TlvModelOps.GetTableGUID(pTbl->htab), new string((sbyte*)((IntPtr)pTbl + 4)));
            }
        }

        /// <summary>
        /// The selection name is passed so TlvModelOps can identify the selection table while
        /// filling the shared view info.
        /// </summary>
        private void UpdateTlvViewInfo()
        {
            TlvModelOps.GetTlvViewInfo(m_TlvViewInfo, m_strSelection);
        }

        /// <summary>
        /// The view takes the size of its window, in WPF units.
        /// </summary>
        private unsafe void OnHwndSourceSize()
        {
            FrameworkElement view = _hwndSource.RootVisual as FrameworkElement;
            tagRECT rect;
            if (view != null && Module1.GetWindowRect(_hwndSource.Handle.ToInt32(), &rect) != 0)
            {
                double horizontal = 1.0, vertical = 1.0;
                GetDpiScaleFactors(view, ref horizontal, ref vertical);
                view.Width = (rect.right - rect.left) / horizontal;
                view.Height = (rect.bottom - rect.top) / vertical;
            }
        }

        private void EventBroker_TableOpened(object sender, TableEventArgs e)
        {
            UpdateTlvViewInfo();
        }

        private void EventBroker_TableClosed(object sender, TableEventArgs e)
        {
            UpdateTlvViewInfo();
        }

        private void EventBroker_TableRenamed(object sender, TableRenameEventArgs e)
        {
            UpdateTlvViewInfo();
        }

        /// <summary>
        /// The selection table comes and goes with the host's selection.
        /// </summary>
        private void EventBroker_SelectionChanged(object sender, EventArgs e)
        {
            UpdateTlvViewInfo();
        }

        private void Tlv_SelectAll()
        {
            _TlvView.SelectAll();
        }

        /// <summary>
        /// A new map window of the selected tables.
        /// </summary>
        private void CreateNewMapperWindow()
        {
            List<TlvTableDefinition> selectedTables = _TlvView.SelectionCollection;
            if (selectedTables.Count > 0)
                InteropUtility.RunMapBasicCommand("Map From " + string.Join(", ", selectedTables.ConvertAll(table => table.Name)), false, false);
        }

        /// <summary>
        /// Runs only when exactly two tables are selected, passing the first and second as 32-bit
        /// handles.
        /// </summary>
        private void Tlv_CompareStructure()
        {
            List<TlvTableDefinition> selectedTables = _TlvView.SelectionCollection;
            if (selectedTables.Count == 2)
                TlvModelOps.CompareTableStructure((UInt32)selectedTables[0].TableHandle, (UInt32)selectedTables[1].TableHandle);
        }
        
        ITlvView _TlvView;
        private string m_strSelection;
        private HwndSource _hwndSource;
        TlvViewInfo m_TlvViewInfo;
        /// <summary>
        /// Selection-tracking state. ResetSelectionVariables resets all three together, and
        /// Tlv_BrowseTable reads m_SelectionSet.
        /// </summary>
        bool m_SelectionSet;
        UInt32 ul_SelTableHandle;
        int m_SelTableIndex;
        EventBroker _eventBroker;
    }
}

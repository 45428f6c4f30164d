/*
 * Bridges the host program and the library service: it owns a LibraryServiceInfo built from the
 * program's preferences, opens the metadata and Add to Library dialogs, and keeps the library
 * records of managed tables current when tables are saved. Table-save events from the EventBroker
 * reach EventBroker_TableSaved, which updates one record directly, or
 * EventBroker_MultipleTablesSaved, which gathers the managed tables into a TableUpdateInfo and
 * runs the update under a modal progress window. Service exceptions go through the static
 * SetServiceStatus, which marks the service as failed on
 * DialogControllers.LibraryServiceController and raises LibraryServiceChanged. Suspend and
 * Unsuspend remove and add the broker subscriptions, so calls to them are expected to alternate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.LibraryServices;
using TeltaTro.MelsaNex.Preferences;
using SevenZip;

namespace TeltaTro.MelsaNex.Controllers
{
    public partial class LibraryServiceController : ILibraryServiceController
    {
        /// <summary>
        /// Win32 system-command message and its close command, sent to a progress window to shut it
        /// once the asynchronous record updates finish.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        private const uint SC_CLOSE = 0xF060;

        /// <summary>
        /// Only stores the broker and loads preferences; the broker events are subscribed by
        /// Unsuspend, not here.
        /// </summary>
        public LibraryServiceController(EventBroker eventBroker)
        {

            _eventBroker  = eventBroker;
            LoadLibSrvcPreferences();
        }

        public LibraryServices.LibraryServiceInfo LibServiceInfo
        {
            get { return _LibraryServiceInfo; }
        }

        /// <summary>
        /// The reverse of SaveLibSrvcPreferences: the service info takes the program's library
        /// service preferences, and its failed calls are reported to SetServiceStatus.
        /// </summary>
        public virtual void LoadLibSrvcPreferences()
        {
            // A new object on every call: any Exception or availability mode held by the earlier
            // one is dropped, and the delegate below is attached to the new object only.
            _LibraryServiceInfo = new LibraryServices.LibraryServiceInfo();
            DelegateOnException = new LibraryServices.callback_OnException(SetServiceStatus);
            _LibraryServiceInfo.OnException += DelegateOnException;
            // With no library service section in the program preferences, the new object keeps its
            // own defaults.
            if (null != TeltaTro.MelsaNex.Preferences.ProPrefs.LibService)
            {
                _LibraryServiceInfo.DefLibServiceURL = TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcDefaultURL;
                _LibraryServiceInfo.LibraryServicePrefs.LibSvcAuthenticationTimeOut = TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcAuthenticationTimeOut;
                _LibraryServiceInfo.LibraryServicePrefs.LibSvcGetCapabilitiesTimeOut = TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcGetCapabilitiesTimeOut;
                _LibraryServiceInfo.LibraryServicePrefs.LibSvcRequestTimeOut = TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcRequestTimeOut;
                _LibraryServiceInfo.LibraryServicePrefs.ViewMetadataOfManagedTable = TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.ViewMetadataOfManagedTable;
                _LibraryServiceInfo.LibraryServicePrefs.OpenManagedTable = TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.OpenManagedTable;
            }
        }

        public virtual void SaveLibSrvcPreferences()
        {
           // All three objects must exist, otherwise nothing is written. LibSvcAvailabilityMode is
           // not among the values copied back.
           if ((null != LibServiceInfo) && (null != LibServiceInfo.LibraryServicePrefs)
                && (null != TeltaTro.MelsaNex.Preferences.ProPrefs.LibService))
                {
                    TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcDefaultURL = LibServiceInfo.DefLibServiceURL;
                    TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcAuthenticationTimeOut = LibServiceInfo.LibraryServicePrefs.LibSvcAuthenticationTimeOut;
                    TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcGetCapabilitiesTimeOut = LibServiceInfo.LibraryServicePrefs.LibSvcGetCapabilitiesTimeOut;
                    TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.LibSvcRequestTimeOut = LibServiceInfo.LibraryServicePrefs.LibSvcRequestTimeOut;
                    TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.ViewMetadataOfManagedTable = LibServiceInfo.LibraryServicePrefs.ViewMetadataOfManagedTable;
                    TeltaTro.MelsaNex.Preferences.ProPrefs.LibService.OpenManagedTable =  LibServiceInfo.LibraryServicePrefs.OpenManagedTable;
                }
        }

        public LibraryServicePreferencesController LibServicePrefController
        {
            get
            {
                // Built once around the LibServiceInfo of that moment; a later
                // LoadLibSrvcPreferences does not rebuild it, so it keeps the earlier object.
                if (null == _libServPrefCtlr)
                {
                    _libServPrefCtlr = new LibraryServicePreferencesController(LibServiceInfo);
                }
                return _libServPrefCtlr;
            }
        }

        public void Suspend()
        {
            // Removes both broker handlers, so saves trigger no record updates until Unsuspend.
            UnSubscribeEvents();

            GC.Collect();
            GC.Collect();
        }

        public void Unsuspend()
        {
            // Adds both handlers again; calling it twice without a Suspend in between adds each
            // handler twice, and every save then updates its records twice.
            SubscribeEvents();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ViewEditMetaData(string strTableGUID, string TableName)
        {
            ViewMetadata viewMetadata;
            bool bResult = false;

            // The dialog opens only when Module1.bMappingServer and Module1.bOleServer are both
            // zero; otherwise no dialog is shown and the result is false.
            if ((global::Module1.bMappingServer == 0) && (global::Module1.bOleServer == 0))
            {                
                // The host's client window becomes the dialog's owner.
                nint uindow = InteropUtility.ObtainDialogOwner(e_win_type.win_type_client);
                viewMetadata = new ViewMetadata(this, uindow);

                if (null != viewMetadata)
                {
                    try
                    {
                        // Any exception from Display is shown to the user as a message and leaves
                        // the result false.
                        bResult = viewMetadata.Display(strTableGUID, TableName);
                    }
                    catch (Exception e)
                    {
                        InteropUtility.ShowMessage(e.Message);
                    }
                }
            }

            return bResult;         
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetCatalogServiceURLs(ref string CSWServersList)
        {
            // False is returned both when there is no service info and when the call fails; only
            // the second case can report an error.
            bool serviceCalled = false;

            if(null != LibServiceInfo)
            {
                ObservableCollection<string> csv = new ObservableCollection<string>();
                // csv is read only after this call, so it holds whatever URLs GetCatalogURLS put
                // into it.
                serviceCalled = LibServiceInfo.GetCatalogURLS(csv);

                if (serviceCalled == true)
                {
                    if (csv.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        // Joins the URLs with ";" and adds no trailing separator: ["a", "b", "c"]
                        // gives "a;b;c". An empty list leaves CSWServersList unchanged while still
                        // returning true.
                        for (int count = 0; count < csv.Count; count++)
                        {
                            sb.Append(csv[count]);

                            if (count != (csv.Count - 1))
                            {
                                sb.Append(";");
                            }
                        }
                        CSWServersList = sb.ToString();
                    }
                }
                else
                {
                    // The exception is read from the controller registered in DialogControllers,
                    // not from this instance.
                    Exception ex = DialogControllers.LibraryServiceController.LibServiceInfo.Exception;

                    // Ignore the cancel exception
                    if (null != ex && ex.GetType() != typeof(OperationCanceledException))
                    {
                        // The type test is exact, so exceptions derived from
                        // OperationCanceledException are still reported; the message goes to the
                        // host as a general error.
                        InteropUtility.SetMIMBError((int)e_mb_error.mb_e_general_error, (int)e_mb_error_other_resource_id.mb_strid_wfs_no_getcapabilities,
                           DialogControllers.LibraryServiceController.LibServiceInfo.Exception.Message, null);
                    }
                }
            }
            return serviceCalled;
        }

        public event LibraryServiceEventHandler LibraryServiceChanged;

        protected void raise_LibraryServiceChanged(object value0, LibraryServiceEventArgs value1)
        {
            // The handler list is copied to a local first, so a handler removed between the null
            // test and the call cannot leave a null to invoke.
            LibraryServiceEventHandler handlerLibrarySvcCh = LibraryServiceChanged;
            if (null != handlerLibrarySvcCh)
            {
                handlerLibrarySvcCh(value0, value1);
            }
        }

        /// <summary>
        /// Tells the listeners how the host now works with the library service.
        /// </summary>
        public void OnLibraryServiceChanged()
        {
            // The mode is read from the host at the moment of raising, and this controller is
            // passed as the sender.
            raise_LibraryServiceChanged(this, new LibraryServiceEventArgs(global::Module1.GetLibraryServiceInteractionMode()));
        }

        /// <summary>
        /// Add to Library: the user picks a library folder and the first table is uploaded into it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddToLibrary(List<TlvTableDefinition> tableCollection)
        {
            // A new view controller is made for each call; its last chosen library folder is
            // static and so survives between calls.
            LibraryViewController libraryViewController = new LibraryViewController(LibServiceInfo, InteropUtility.ObtainDialogOwner(e_win_type.win_type_client));
            return libraryViewController.AddToLibrary(tableCollection);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetManagedTablePath(ref string TableGuid)
        {
            bool bResult = false;

            // Without service info, the GUID is left as passed and false is returned.
            if (null != LibServiceInfo)
            {
                // The GUID is replaced by the managed table's path.
                bResult = LibServiceInfo.GetManagedResPath(ref TableGuid);
            }
            return bResult;
        }

        /// <summary>
        /// Static: it works on the controller registered in DialogControllers rather than on any
        /// particular instance, and it is the handler that LoadLibSrvcPreferences attaches to
        /// OnException.
        /// </summary>
        public static void SetServiceStatus(Exception e)
        {
            // Nothing changes for a null exception, for a FaultException carrying a
            // TeltaTroManagerException (exact type test), or when the controller, its info or its
            // preferences object is missing; any other exception sets FAILURE and raises
            // LibraryServiceChanged.
            if ((null != e) &&
                (e.GetType() != typeof(System.ServiceModel.FaultException<TeltaTro.MelsaNex.LibraryServices.TeltaTroManagerException>)) &&
                (null != DialogControllers.LibraryServiceController) &&
                ( null != DialogControllers.LibraryServiceController.LibServiceInfo) &&
                (null != DialogControllers.LibraryServiceController.LibServiceInfo.LibraryServicePrefs) )
            {
                DialogControllers.LibraryServiceController.LibServiceInfo.LibraryServicePrefs.LibSvcAvailabilityMode = AvailabilityMode.FAILURE;
                DialogControllers.LibraryServiceController.OnLibraryServiceChanged();
            }
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateRecordsForAllTables(uint hTableList, Int16 bOpenEditors)
        {
            // Bundles what the update work and the progress window share: this controller, the
            // service info, the editors flag and the GUID-to-alias map that is filled next.
            TableUpdateInfo tableUpdateInfo = new TableUpdateInfo();
            tableUpdateInfo.LibraryServiceController = this;
            tableUpdateInfo.TableIDs = new Dictionary<string, string>();
            tableUpdateInfo.LibraryServiceInfo = LibServiceInfo;
            tableUpdateInfo.OpenEditors = bOpenEditors;

            // With no usable service, or no managed table among the saved ones, no progress window
            // is shown and false is returned.
            if (BeforeAutomaticMetadataUpdate(tableUpdateInfo, hTableList))
            {
                winSynchronizedProgressBar winPgBar = new winSynchronizedProgressBar(new MetadataUpdateWork(this, tableUpdateInfo));
                tableUpdateInfo.WinProgressBar = winPgBar;
                nint topDialogHandle = InteropUtility.ObtainDialogOwner(e_win_type.win_type_client);
                // This call blocks until the progress window closes, when the update work returns.
                winPgBar.ShowModalDialog(topDialogHandle, true, 524288, 0);


                // check to see if showmodal was successful
                if (winPgBar.OperationCompletedSuccessfully)
                {
                    // Runs only after success. Its own result is ignored, and the method returns
                    // the progress window's flag.
                    tableUpdateInfo.LibraryServiceController.AfterAutomaticMetatadataUpdate(tableUpdateInfo);
                }
                return winPgBar.OperationCompletedSuccessfully;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformAutomaticMetadataUpdate(TableUpdateInfo tableUpdateInfo)
        {
            // Empty TableIDs leave the result false. An exception from any update ends the loop
            // and makes the result false, and the value is also stored in tableUpdateInfo.
            bool bReturnValue = false;
            try
            {
                foreach (KeyValuePair<string, string> entry in tableUpdateInfo.TableIDs)
                {
                    bReturnValue = SaveManagedTableMetadata(entry.Key);
                }
            }
            catch ( System.Exception ex)
            {
                bReturnValue = false;
            }

            tableUpdateInfo.OperationCompletedSuccessfully = bReturnValue;
            return bReturnValue;
        }


        private void SubscribeEvents()
        {
            // Delegates compare equal by target and method, so UnSubscribeEvents can remove these
            // with fresh instances.
            _eventBroker.TableSaved += new TableEventHandler(EventBroker_TableSaved);
            _eventBroker.MultipleTablesSaved += new MultipleTablesSavedEventHandler(EventBroker_MultipleTablesSaved);
        }

        /// <summary>
        /// A table saved on its own: the library record of a managed table is renewed from it.
        /// </summary>
        private void EventBroker_TableSaved(object sender, TableEventArgs e)
        {
            // An empty GUID means the library does not manage the table, so no request is sent.
            // The result of the update is not used.
            string tableGuid = InteropUtility.GetTableLibraryGuid(e.GetTableAlias());
            if (IsServiceSet() && tableGuid != string.Empty)
            {
                SaveManagedTableMetadata(tableGuid);
            }
        }

        private void EventBroker_MultipleTablesSaved(object sender, MultipleTablesSavedEventArgs e)
        {
            // Passing 0 means no metadata editors open afterwards; the update still runs under the
            // progress window.
            UpdateRecordsForAllTables(e.TableList, 0);
        }

        /// <summary>
        /// Puts the saved tables that the library manages into TableIDs (GUID and alias); false
        /// when there is none, or no service to update them.
        /// </summary>
        private bool BeforeAutomaticMetadataUpdate(TableUpdateInfo tableUpdateInfo, uint hTableList)
        {
            if (!IsServiceSet())
            {
                return false;
            }
            foreach (string alias in InteropUtility.GetTableListAliases(hTableList))
            {
                string tableGuid = InteropUtility.GetTableLibraryGuid(alias);
                if (tableGuid != string.Empty)
                {
                    // The map is keyed by GUID, so when two aliases share a GUID, one entry holds
                    // the later alias and the record is updated once.
                    tableUpdateInfo.TableIDs[tableGuid] = alias;
                }
            }
            return tableUpdateInfo.TableIDs.Count > 0;
        }

        /// <summary>
        /// A service address is set and the service is not turned off.
        /// </summary>
        private bool IsServiceSet()
        {
            return (null != LibServiceInfo) && (LibServiceInfo.DefLibServiceURL != string.Empty) &&
                (LibServiceInfo.LibraryServicePrefs.LibSvcAvailabilityMode != AvailabilityMode.Never);
        }

        private void UnSubscribeEvents()
        {
            _eventBroker.TableSaved -= new TableEventHandler(EventBroker_TableSaved);
            _eventBroker.MultipleTablesSaved -= new MultipleTablesSavedEventHandler(EventBroker_MultipleTablesSaved);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool SaveManagedTableMetadata(string TableGuid)
        {
            bool bResult = false;
            if (null != LibServiceInfo)
            {
                // Returns UpdateRecordById's result directly, or false when there is no service
                // info.
                bResult = LibServiceInfo.UpdateRecordById(TableGuid);
            }
            return bResult;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanUserEditMetadata(string TableGuid)
        { 
            bool bResult = false;
            if(null != LibServiceInfo)
            {
                // Without service info, editing is reported as not allowed.
                bResult = LibServiceInfo.CanEditMetadata(TableGuid);
            }
            return bResult;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool AfterAutomaticMetatadataUpdate(TableUpdateInfo tableUpdateInfo)
        {
            bool result = true;
            // check if updated table has to be opened for editing
            if( tableUpdateInfo.OpenEditors != 0)
            {
                foreach (KeyValuePair<string, string> entry in tableUpdateInfo.TableIDs)
                {
                    // The call comes before && so every table's metadata view still opens after an
                    // earlier one returns false; with results true, false, true the total is
                    // false.
                    result = (ViewEditMetaData(entry.Key, entry.Value) && result);
                }
            }

            // True only when the update succeeded and every opened view returned true; with
            // OpenEditors zero it is just the update's flag.
            return tableUpdateInfo.OperationCompletedSuccessfully && result;
        }

        private static unsafe void AsyncCallbackForBeginupdateRecordById(IAsyncResult iAsyncResult)
        {
            // AsyncState carries the TableUpdateInfo shared by all record updates of one run.
            TableUpdateInfo tableUpdateInfo = (TableUpdateInfo)iAsyncResult.AsyncState;

            try
            {
                bool bSuccess = tableUpdateInfo.LibraryServiceInfo.EndUpdateRecordById(iAsyncResult);
                if (bSuccess == true)
                {
                    // The lock keeps concurrent callbacks from losing increments. For three
                    // tables, the first two callbacks return here without closing the window, and
                    // the third sets success and falls through to close it.
                    lock (tableUpdateInfo)
                    {
                        tableUpdateInfo.TableUpdatedCount = tableUpdateInfo.TableUpdatedCount + 1;
                        if (tableUpdateInfo.TableIDs.Count == tableUpdateInfo.TableUpdatedCount)
                        {
                            tableUpdateInfo.OperationCompletedSuccessfully = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A failure or exception clears the flag and closes the window at once,
                    // without waiting for the other tables.
                    tableUpdateInfo.OperationCompletedSuccessfully = false;
                }
            }
            catch (Exception ex)
            {
                tableUpdateInfo.OperationCompletedSuccessfully = false;
            }
            // SendMessageA waits until the window has handled SC_CLOSE.
            global::Module1.SendMessageA(tableUpdateInfo.HWNDWinProgressBar, WM_SYSCOMMAND, SC_CLOSE, 0);
        }

        private LibraryServices.LibraryServiceInfo _LibraryServiceInfo;
        private TeltaTro.MelsaNex.EventBroker _eventBroker;
        private LibraryServicePreferencesController _libServPrefCtlr;
        private winProgressBar _winProgressBar;
        /// <summary>
        /// Holds the exact delegate instance attached to OnException.
        /// </summary>
        private LibraryServices.callback_OnException DelegateOnException;
    }
}

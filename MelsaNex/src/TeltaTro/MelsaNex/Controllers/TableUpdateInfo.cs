/*
 * State shared by one run of automatic metadata updates: the controller and service info used, the
 * map from library GUID to table alias, the progress window and its raw handle, and the success
 * flag read after the window closes.
 */
using System.Collections.Generic;
using System.Windows;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.LibraryServices;

namespace TeltaTro.MelsaNex.Controllers
{
    public class TableUpdateInfo
    {
#pragma warning disable 1591
        public LibraryServiceController        LibraryServiceController;
        public Dictionary<string, string>      TableIDs;
        public winSynchronizedProgressBar      WinProgressBar;
        public unsafe HWND__*                  HWNDWinProgressBar;
        public LibraryServices.LibraryServiceInfo     LibraryServiceInfo;
        /// <summary>
        /// Counts successful record-update callbacks; success is set when the count reaches
        /// TableIDs.Count.
        /// </summary>
        public int                             TableUpdatedCount;
        public bool                            OperationCompletedSuccessfully;
        public short                           OpenEditors;
#pragma warning restore 1591

        public TableUpdateInfo()
        {
            this.LibraryServiceController = null;
            this.TableIDs = null;
            this.WinProgressBar = null;
            this.LibraryServiceInfo = null;
            this.TableUpdatedCount = 0;
            this.OperationCompletedSuccessfully = false;
            this.OpenEditors = 0;
        }        
    }
}

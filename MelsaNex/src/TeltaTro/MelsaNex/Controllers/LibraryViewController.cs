/*
 * Runs Add to Library. A modal library view lets the user pick a folder and options, and its OnOK
 * or OnCancel sets _bOK; after the view closes, a progress window runs UploadWork over a
 * TableUploadInfo. PerformUploadOperation copies the table's files to a temporary folder, zips
 * them with SevenZip and starts an asynchronous upload to the chosen folder, and its callback
 * stores the result and closes the progress window. AddToLibrary then calls AfterUploadOperation
 * to delete the temporary files and report any service error. The chosen folder lives in a static
 * field, so all instances share it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.LibraryServices;
using SevenZip;

namespace TeltaTro.MelsaNex.Controllers
{
    public partial class LibraryViewController : ModalDialogController, ILibraryViewController
    {
        /// <summary>
        /// Win32 system-command message and close command, used to shut the progress window from
        /// the upload callback.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        private const uint SC_CLOSE = 0xF060;

        public LibraryViewController(LibraryServices.LibraryServiceInfo libraryServiceInfo, IntPtr hWndParent)
        {
            _libraryServiceInfo = libraryServiceInfo;
            m_hWndParent = hWndParent;
        }

        /// <summary>
        /// The window is kept in a field because AddToLibrary and OnOK read its folder and options.
        /// </summary>
        private void InvokeView()
        {
            m_objWinLibraryView = new winLibraryView(this);
            winLibraryView libraryViewWindow = m_objWinLibraryView;
            nint handle = m_hWndParent;
            libraryViewWindow.ShowModalDialog(handle, true);
        }

        private static unsafe void AsyncCallbackForBeginUploadData(IAsyncResult iAsyncResult)
        {
            TableUploadInfo tableUploadInfo = (TableUploadInfo)iAsyncResult.AsyncState;
            tableUploadInfo.OperationCompletedSuccessfully = tableUploadInfo.LibraryServiceInfo.EndUploadData(iAsyncResult);
            tableUploadInfo.WinProgressBar.TaskCompleted = true;
            // SendMessageA returns after the window handles SC_CLOSE, which lets ShowModalDialog
            // in AddToLibrary return.
            global::Module1.SendMessageA(tableUploadInfo.HWNDWinProgressBar, WM_SYSCOMMAND, SC_CLOSE, 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddToLibrary(List<TlvTableDefinition> tableCollection)
        {
            // pre-conditions
            byte bTemp;

            // Debug.Assert checks only in debug builds; the code below reads m_tableCollection[0],
            // so at least one table is required.
            if(tableCollection.Count < 1)
            {
                bTemp = 0;
            }
            else
            {
                bTemp = 1;
            }
            byte b = bTemp;
            System.Diagnostics.Debug.Assert(b != 0); 
            

            // flow
            InteropUtility.ShowWaitCursor();
            m_tableCollection = tableCollection;
            InvokeView();

            // When the service info holds an exception after the view closes, no upload is made,
            // and the result then depends on the OK flag inverted: exception and Cancel give true,
            // exception and OK give false, and no exception with Cancel gives false.
            if (!(_libraryServiceInfo.Exception != null))
            {
                if (_bOK == true)
                {
                    TableUploadInfo tableUploadInfo = new TableUploadInfo();
                    tableUploadInfo.LibraryViewController = this;
                    tableUploadInfo.TlvTableDefinition = m_tableCollection[0];
                    tableUploadInfo.LibraryServiceInfo = _libraryServiceInfo;
                    tableUploadInfo.ViewMetadataOfManagedTable = m_objWinLibraryView.ViewMetadataOfManagedTable;
                    tableUploadInfo.OpenManagedTable = m_objWinLibraryView.OpenManagedTable;

                    winProgressBar winPgBar = new winProgressBar(new UploadWork(this, tableUploadInfo));
                    tableUploadInfo.WinProgressBar = winPgBar;
                    nint topDialogHandle = m_hWndParent;
                    // This window is closed by the upload callback's SC_CLOSE, or by Close in
                    // PerformUploadOperation's catch block.
                    winPgBar.ShowModalDialog(topDialogHandle, true, 524288, 0);

                    // && binds before ?:, and AfterUploadOperation is called first and returns
                    // true, so cleanup always runs and the result is just the upload's success
                    // flag.
                    bTemp = tableUploadInfo.LibraryViewController.AfterUploadOperation(tableUploadInfo) && tableUploadInfo.OperationCompletedSuccessfully ? (byte)1 : (byte)0;
                    tableUploadInfo.OperationCompletedSuccessfully = (bTemp != 0);
                    return (bTemp != 0) ;
                }
                // Reached when the user cancelled.
                m_tableCollection = null;
                return false;
            }
            else
            {
                m_tableCollection = null;
                if (!_bOK)
                {
                    bTemp = 1;
                }
                else
                {
                    bTemp = 0;
                }
                return (bTemp != 0);
            }   
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PerformUploadOperation(TableUploadInfo tableUploadInfo)
        {
            // BeforeUploadOperation is called outside the try, so an exception while copying the
            // files reaches the caller rather than the catch below.
            bool success = false;
            if (true == BeforeUploadOperation(tableUploadInfo))
            {
                try
                {
                    // Create the zip file to be uploaded.
                    IntPtr wpfHandle = new WindowInteropHelper(tableUploadInfo.WinProgressBar).Handle;
                    unsafe
                    {
                        // The raw window handle is stored so the static upload callback can send
                        // it SC_CLOSE.
                        tableUploadInfo.HWNDWinProgressBar = (HWND__*)wpfHandle.ToPointer();
                    }

                    // The SevenZip wrapper loads 7z.dll from the application directory's "Catalog
                    // Browser" subfolder.
                    String strLibraryPath = InteropUtility.GetApplicationDirectory() + "Catalog Browser\\7z.dll";
                    SevenZipBase.SetLibraryPath(strLibraryPath);                    

                    SevenZipCompressor compressor = new SevenZipCompressor();
			        compressor.ArchiveFormat = OutArchiveFormat.Zip;
			        // The zip is written beside the folder, not inside it: for a folder
			        // ...\abc.xyz it is ...\abc.xyz.zip, so the archive does not contain itself.
			        compressor.CompressDirectory(tableUploadInfo.TempDataFolder, tableUploadInfo.TempDataFolder + ".zip");

                    // Set only after compression finishes, so AfterUploadOperation deletes a zip
                    // only when one was made.
                    tableUploadInfo.ZipFileCreated = true;

                    IAsyncResult iAsyncResult;
                    // Uploads to the static folder that OnOK stored; success here means the upload
                    // has started, not that it has finished.
                    iAsyncResult = _libraryServiceInfo.BeginUploadData(tableUploadInfo.TempDataFolder + ".zip", st_strLastSelectedFolder, AsyncCallbackForBeginUploadData, tableUploadInfo);
                    if (null != iAsyncResult)
                    {
                        success = true;
                    }
                }
               catch (Exception ex)
                {
                   // The progress window is closed here, since the upload callback runs only for a
                   // started upload.
                   tableUploadInfo.WinProgressBar.TaskCompleted = true;
                   tableUploadInfo.WinProgressBar.Close();
                   success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Copies the table's files (its table file and those beside it of the same name) into a
        /// new temporary folder, which the upload zips.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool BeforeUploadOperation(TableUploadInfo tableUploadInfo)
        {
            string tablePath = tableUploadInfo.TlvTableDefinition.Path;
            // GetRandomFileName gives a fresh name under the user's temp path, so each upload gets
            // its own folder.
            string tempDataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDataFolder);
            tableUploadInfo.TempDataFolder = tempDataFolder;
            // For C:\data\roads.tab this copies every C:\data\roads.* file, for instance roads.tab
            // and roads.dat.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(tablePath), Path.GetFileNameWithoutExtension(tablePath) + ".*"))
            {
                File.Copy(file, Path.Combine(tempDataFolder, Path.GetFileName(file)));
            }
            return true;
        }

        /// <summary>
        /// Removes the temporary copy and its zip, and tells the user why the service failed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AfterUploadOperation(TableUploadInfo tableUploadInfo)
        {
            if (tableUploadInfo.ZipFileCreated)
            {
                File.Delete(tableUploadInfo.TempDataFolder + ".zip");
            }
            if (tableUploadInfo.TempDataFolder != null)
            {
                Directory.Delete(tableUploadInfo.TempDataFolder, true);
            }
            // The method always returns true. The error is shown only when the upload failed and
            // the service info holds an exception.
            if (!tableUploadInfo.OperationCompletedSuccessfully && _libraryServiceInfo.Exception != null)
            {
                ShowMessage(_libraryServiceInfo.Exception.Message);
            }
            m_tableCollection = null;
            return true;
        }

        public virtual LibraryServices.LibraryServiceInfo LibServiceInfo
        {
            get
            {
                return _libraryServiceInfo;
            }
        }

        public virtual bool ViewMetadataOfManagedTable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _libraryServiceInfo.LibraryServicePrefs.ViewMetadataOfManagedTable;
            }
        }

        public virtual bool OpenManagedTable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _libraryServiceInfo.LibraryServicePrefs.OpenManagedTable;
            }
        }

        public virtual String SelectedFolderPath
        {
            get
            {
                // Static, so the folder chosen in one dialog is still returned by the next
                // instance until another OK replaces it.
                return st_strLastSelectedFolder;
            }
        }

        public virtual void OnCancel()
        {
            // With _bOK false, AddToLibrary makes no upload.
            _bOK = false;
        }

        /// <summary>
        /// Keeps the chosen folder, where the upload reads it, and the options ticked for the
        /// next time.
        /// </summary>
        public virtual bool OnOK()
        {
            st_strLastSelectedFolder = m_objWinLibraryView.GetSelectedFolderPath();
            // These change only the service info's preferences; SaveLibSrvcPreferences is what
            // writes them to the program preferences.
            _libraryServiceInfo.LibraryServicePrefs.ViewMetadataOfManagedTable = m_objWinLibraryView.ViewMetadataOfManagedTable;
            _libraryServiceInfo.LibraryServicePrefs.OpenManagedTable = m_objWinLibraryView.OpenManagedTable;
            _bOK = true;
            return true;
        }

        public virtual void ShowHelp()
        {
            InteropUtility.OpenHelpContext(10025);
        }

        public virtual void ShowMessage(String strMessage)
        {
            InteropUtility.ShowMessage(strMessage);
        }

        
	    /// <summary>
	    /// Starts false, so a view closed without OnOK counts as cancelled.
	    /// </summary>
	    private bool _bOK;
        private LibraryServices.LibraryServiceInfo _libraryServiceInfo;
		private IntPtr m_hWndParent;
        private winLibraryView m_objWinLibraryView; 
        List<TlvTableDefinition> m_tableCollection;
        static String		 st_strLastSelectedFolder;
    }
}

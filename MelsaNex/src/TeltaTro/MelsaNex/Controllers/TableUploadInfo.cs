/*
 * State for one Add to Library upload: the table, the temporary folder and whether its zip exists,
 * the progress window and its raw handle for the completion callback, the chosen options, and the
 * result that AddToLibrary returns.
 */
using System.Windows;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.LibraryServices;
namespace TeltaTro.MelsaNex.Controllers
{
    public class TableUploadInfo
    {
        public LibraryViewController LibraryViewController;
        public TlvTableDefinition TlvTableDefinition;
        public LibraryServices.LibraryServiceInfo LibraryServiceInfo;
        public string TempDataFolder;
        public string TableGuid;
        public winProgressBar   WinProgressBar;
        public unsafe HWND__* HWNDWinProgressBar;
        /// <summary>
        /// Tells AfterUploadOperation whether a "&lt;TempDataFolder&gt;.zip" file exists to delete.
        /// </summary>
        public bool ZipFileCreated;
        public bool ViewMetadataOfManagedTable;
        public bool OpenManagedTable;
        public bool OperationCompletedSuccessfully;       

        public TableUploadInfo()
        {
            this.LibraryViewController = null;
            this.TlvTableDefinition = null;
            this.LibraryServiceInfo = null;
            this.TempDataFolder = null;
            this.TableGuid = null;
            this.WinProgressBar = null;
            this.ZipFileCreated = false;
            this.ViewMetadataOfManagedTable = false;
            this.OpenManagedTable = false;
            this.OperationCompletedSuccessfully = false;
        }
    }
}

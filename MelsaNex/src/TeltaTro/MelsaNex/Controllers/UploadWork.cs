/*
 * Adapts the table upload to the progress window's work interface: AddToLibrary hands an instance
 * to that window, and DoWork forwards to PerformUploadOperation with the TableUploadInfo read
 * after the window closes.
 */
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows;
using System.Windows.Forms;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.LibraryServices;

namespace TeltaTro.MelsaNex.Controllers
{
    public partial class UploadWork : ModalDialogController, IBackgroundWork
    {
        public UploadWork(LibraryViewController libraryViewController, TableUploadInfo tableUploadInfo)
        {
            m_libraryViewController = libraryViewController;
            m_TableUploadInfo = tableUploadInfo;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool DoWork()
        {
            // True means only that the upload started; the callback sets the final result.
            return m_libraryViewController.PerformUploadOperation(m_TableUploadInfo);
        }

        private LibraryViewController m_libraryViewController;
        private TableUploadInfo m_TableUploadInfo;

    }
}

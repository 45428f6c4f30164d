/*
 * Adapts the automatic metadata update to the progress window's work interface:
 * UpdateRecordsForAllTables hands an instance to that window, and DoWork forwards to
 * PerformAutomaticMetadataUpdate with the TableUpdateInfo the controller reads once the window
 * closes.
 */
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows;
using System.Windows.Forms;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.LibraryServices;

namespace TeltaTro.MelsaNex.Controllers
{
    public partial class MetadataUpdateWork : ModalDialogController, IBackgroundWork
    {
        public MetadataUpdateWork(LibraryServiceController libraryServiceController, TableUpdateInfo tableUpdateInfo)
        {
            m_libraryServiceController = libraryServiceController;
            m_TableUpdateInfo = tableUpdateInfo;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool DoWork()
        {
            // Only the last table's result is returned, and it is also stored in TableUpdateInfo.
            return m_libraryServiceController.PerformAutomaticMetadataUpdate(m_TableUpdateInfo);
        }

        private LibraryServiceController m_libraryServiceController;
        private TableUpdateInfo m_TableUpdateInfo;
    }
}

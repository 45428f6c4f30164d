using System;
using System.Windows;
using System.Windows.Interop;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.LibraryServices;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// Shows the metadata of a table's library record, owned by the host's window.
    /// </summary>
    public partial class ViewMetadata : Window
    {
        private readonly ILibraryServiceController _libraryServiceController;

        public ViewMetadata(ILibraryServiceController libraryServiceController, IntPtr owner)
        {
            InitializeComponent();
            _libraryServiceController = libraryServiceController;
            new WindowInteropHelper(this).Owner = owner;
        }

        /// <summary>
        /// Shows the record's metadata, editable when the service allows it; OK saves a change into
        /// the record. True when closed with OK; a failed service call throws its error.
        /// </summary>
        public bool Display(string guid, string name)
        {
            LibraryServiceInfo libServiceInfo = _libraryServiceController.LibServiceInfo;
            Record record = libServiceInfo.GetRecord(guid);
            if (record == null)
            {
                throw libServiceInfo.Exception;
            }
            Title = name;
            txtMetadata.Text = record.Metadata;
            txtMetadata.IsReadOnly = !libServiceInfo.CanEditMetadata(guid);
            if (ShowDialog() != true)
            {
                return false;
            }
            if (!txtMetadata.IsReadOnly && txtMetadata.Text != record.Metadata)
            {
                record.Metadata = txtMetadata.Text;
                if (!libServiceInfo.UpdateRecord(record))
                {
                    throw libServiceInfo.Exception;
                }
            }
            return true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

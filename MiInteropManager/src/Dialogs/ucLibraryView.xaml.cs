using System.Windows;
using System.Windows.Controls;
using TeltaTro.MelsaNex.LibraryServices;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The library's folder tree (LibraryFolderViewModel items).
    /// </summary>
    public partial class ucLibraryView : UserControl
    {
        public ucLibraryView(LibraryServiceInfo libServiceInfo)
        {
            InitializeComponent();
            tvFolders.ItemsSource = LibraryFolderViewModel.LoadSubFolders(libServiceInfo, "/", null);
        }

        /// <summary>
        /// The selected tree item changed; the new value is the LibraryFolderViewModel chosen.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> FolderSelectionChanged
        {
            add { tvFolders.SelectedItemChanged += value; }
            remove { tvFolders.SelectedItemChanged -= value; }
        }
    }
}

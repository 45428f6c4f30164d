/*
 * Code-behind for the dialog that picks a library folder. The constructor sets shared static state
 * on LibraryFolderViewModel from the controller and adds the folder tree control to the top grid
 * row. It also restores the size the dialog had the last time OK was pressed. Selecting a folder
 * enables OK, and OK asks the service whether that folder is read-only before letting the
 * controller accept. A service error already present at load cancels the dialog.
 */
using TeltaTro.MelsaNex.Controllers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;

namespace TeltaTro.MelsaNex.Dialogs
{
    public partial class winLibraryView : Window
    {
        ILibraryViewController m_ILibraryViewController;
        ucLibraryView m_ucLibraryView;
        /// <summary>
        /// Size shared across all instances; 0 means OK has not been pressed yet, so the window
        /// keeps its own starting size.
        /// </summary>
        static double st_dHeight = 0;
        static double st_dWidth = 0;
        LibraryFolderViewModel m_SelectedLibraryFolderViewModel;

        private static string ATTEMPT_UPLOADTO_READONLY_FOLDER = MiInteropManager.Properties.Resources.LS_MsgBox_ReadOnlyFolder;
        private static string INSUFFICIENT_USER_RIGHTS = MiInteropManager.Properties.Resources.LS_MsgBox_InsufficentUserRights;

        public bool ViewMetadataOfManagedTable
        {
            // IsChecked is nullable, and this comparison treats an indeterminate box as unchecked.
            get { return cbViewMetadata.IsChecked == true; }
        }
        
        public bool OpenManagedTable
        {
            get { return cbOpenManagedTable.IsChecked == true; }
        }

        public winLibraryView(ILibraryViewController iLibraryViewController)
        {
            InitializeComponent();

            if (st_dHeight > 0)
            {
                this.Height = st_dHeight;
            }

            if (st_dWidth > 0)
            {
                this.Width = st_dWidth;
            }

            m_ILibraryViewController = iLibraryViewController;
            // These statics are shared by every folder view model and are set before the tree
            // control is created below.
            LibraryFolderViewModel.ILibraryViewController = m_ILibraryViewController;
            LibraryFolderViewModel.LastSelectedFolderPath = m_ILibraryViewController.SelectedFolderPath;
            cbViewMetadata.IsChecked = m_ILibraryViewController.ViewMetadataOfManagedTable;
            cbOpenManagedTable.IsChecked = m_ILibraryViewController.OpenManagedTable;
            Title = MiInteropManager.Properties.Resources.LS_SelectLibraryFolder;
            m_ucLibraryView = new ucLibraryView(m_ILibraryViewController.LibServiceInfo);
            m_ucLibraryView.BorderThickness = new Thickness(0, 0, 0, 1);
            m_ucLibraryView.Margin = new Thickness(7, 7, 7, 0);
            Grid.SetRow(m_ucLibraryView, 0);
            // Inserted first among the grid's children and placed in row 0.
            MainGrid.Children.Insert(0, m_ucLibraryView);
            m_ucLibraryView.FolderSelectionChanged += new RoutedPropertyChangedEventHandler<object>(m_ucLibraryView_FolderSelectionChanged);
            SourceInitialized += new EventHandler(AddToLibraryDialog_SourceInitialized);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                e.Handled = true;
                m_ILibraryViewController.ShowHelp();
            }
        }
        /// <summary>
        /// Same native style rewrite as the preferences dialog: it clears minimize and maximize,
        /// sets the two named bits, writes the style back and removes the icon, all after the
        /// handle exists.
        /// </summary>
        private void AddToLibraryDialog_SourceInitialized(object sender, EventArgs e)
        {
            const int GWL_STYLE = -16;
            const int WS_MINIMIZEBOX = 0x20000;
            const int WS_MAXIMIZEBOX = 0x10000;
            var helper = new WindowInteropHelper(this);
            IntPtr hwnd = helper.Handle;
            int style = Win32Helper.GetWindowLong(hwnd, GWL_STYLE);
            style &= ~WS_MINIMIZEBOX;
            style &= ~WS_MAXIMIZEBOX;
            int WS_EX_DLGMODALFRAME = unchecked((int)0x80000000);
            style |= WS_EX_DLGMODALFRAME;
            int WS_EX_CONTEXTHELP = 0x80;
            style |= WS_EX_CONTEXTHELP;
            Win32Helper.SetWindowLong(hwnd, GWL_STYLE, style);
            Win32Helper.RemoveIcon(this);
        }

        private void winLibraryView_Loaded(object sender, RoutedEventArgs e)
        {
            // An error left on the service object by an earlier call closes the dialog at once
            // through the cancel path. That handler does not read its event args, so passing null
            // is harmless.
            if (m_ILibraryViewController.LibServiceInfo.Exception != null)
            {
                btnCancel_Click(sender, null);
            }
        }

        void m_ucLibraryView_FolderSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Any selection that is not a folder view model, including none, disables OK.
            m_SelectedLibraryFolderViewModel = e.NewValue as LibraryFolderViewModel;
            if (m_SelectedLibraryFolderViewModel == null)
            {
                btnOK.IsEnabled = false;
                return;
            }
            
            btnOK.IsEnabled = true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The size is stored before the read-only check, so it is remembered even when the
            // dialog stays open.
            st_dHeight = this.Height;
            st_dWidth = this.Width;            
            // IsUploadLocationReadOnly also returns true when the service could not be asked, so
            // the else branch covers both cases. With no selection, the path checked is the empty
            // string.
            if (!m_ILibraryViewController.LibServiceInfo.IsUploadLocationReadOnly(GetSelectedFolderPath()))
            {
                if (m_ILibraryViewController.OnOK())
                {
                    DialogResult = true;
                }
            }
            else
            {
                // A failed call leaves its exception on the service object, so that message is
                // shown instead of the read-only warning.
                if (m_ILibraryViewController.LibServiceInfo.Exception != null)
                {
                    m_ILibraryViewController.ShowMessage(m_ILibraryViewController.LibServiceInfo.Exception.Message);
                    return;
                }
                m_ILibraryViewController.ShowMessage(ATTEMPT_UPLOADTO_READONLY_FOLDER);
            }
        }
        public string GetSelectedFolderPath()
        {
            // Empty when no folder is selected.
            if (m_SelectedLibraryFolderViewModel == null) return string.Empty;
            return m_SelectedLibraryFolderViewModel.GetCompleteFolderPath();

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_ILibraryViewController.OnCancel();
            DialogResult = false;
            Close();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            m_ILibraryViewController.ShowHelp();
        }
    }
}

/*
 * Keeps the user's preferred view for opening several tables: the combo box starts at the index
 * the controller stores, and OK writes the selected index back before the dialog closes with a
 * true result.
 */
using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    public partial class DBMSOpenMultipleTablesDialog : WpfModalDialog
    {
        private readonly IDBMSOpenMultipleTablesController _controller;

        public DBMSOpenMultipleTablesDialog(IDBMSOpenMultipleTablesController controller)
        {
            _controller = controller;
            InitializeComponent();
            cboPreferredView.SelectedIndex = _controller.GetPreferredView();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the index is -1, and the stored preference is left as it was.
            if (cboPreferredView.SelectedIndex >= 0)
            {
                _controller.SetPreferredView(cboPreferredView.SelectedIndex);
            }
            DialogResult = true;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            _controller.ShowHelp();
        }
    }
}

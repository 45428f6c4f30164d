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
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            _controller.ShowHelp();
        }
    }
}

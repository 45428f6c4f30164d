using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer control as a modal dialog: its changes reach the maps only on OK; Cancel closes
    /// it without them.
    /// </summary>
    public partial class LcModalDialog : WpfModalDialog
    {
        private readonly ILcModalController _controller;

        public LcModalDialog(ILcModalController controller)
        {
            _controller = controller;
            InitializeComponent();
        }

        public ILcView LcView
        {
            get { return lcView; }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _controller.OnOK();
        }
    }
}

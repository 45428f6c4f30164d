/*
 * Code-behind for a modal notifications preferences dialog: OK accepts the dialog, and Help is
 * passed on to the controller given at construction.
 */
using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.MIDisplayRssFeed.Dialogs
{
    public partial class NotificationsPreferencesDialog : WpfModalDialog
    {
        private readonly INotificationsPreferencesController _controller;

        public NotificationsPreferencesDialog(INotificationsPreferencesController controller)
        {
            _controller = controller;
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Acceptance is reported only through DialogResult; the dialog itself saves no
            // settings here.
            DialogResult = true;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            _controller.ShowHelp();
        }
    }
}

/*
 * Modal dialog for a workspace that has errors: it shows the workspace path and reports the user's
 * choice through the controller. Open sets WorkspaceAction.Open on the controller and a true
 * dialog result. Help asks the controller to show help and leaves the dialog as it is.
 */
using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// Tells of a workspace that has errors; Open opens it without resolving them.
    /// </summary>
    public partial class WorkspaceErrorDialog : WpfModalDialog
    {
        public enum WorkspaceAction
        {
            None,
            Open
        }

        private readonly IWorkspaceErrorController _controller;

        public WorkspaceErrorDialog(IWorkspaceErrorController controller, string workspacePath)
        {
            _controller = controller;
            InitializeComponent();
            txtWorkspacePath.Text = workspacePath;
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            _controller.Action = WorkspaceAction.Open;
            DialogResult = true;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            _controller.ShowHelp();
        }
    }
}

/*
 * Contract for a workspace error controller that holds the chosen WorkspaceAction and offers help.
 */
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface IWorkspaceErrorController
    {
        WorkspaceErrorDialog.WorkspaceAction Action { get; set; }

        void ShowHelp();
    }
}

/*
 * Shows the workspace error dialog modally with a beep and reports whether it closed with a true
 * result; the action chosen there is kept in a static field behind the Action property.
 */
using System;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Controllers
{
    public class WorkspaceErrorController : ModalDialogController, IWorkspaceErrorController
    {
        public WorkspaceErrorController(string workspacePath)
        {
            _workspaceErrorDialog = new WorkspaceErrorDialog(this, workspacePath);
        }

        public virtual void ShowHelp()
        {
            InteropUtility.OpenHelpContext(10020);	
        }
        public virtual WorkspaceErrorDialog.WorkspaceAction Action 
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }
        /// <summary>
        /// A dialog result of false or null gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ShowWorkspaceErrorDialog(IntPtr owner)
        {
            bool bResult = false;

            if (null != _workspaceErrorDialog)
            {
                global::Module1.MessageBeep(48);
                bool? result = _workspaceErrorDialog.ShowModalDialog(owner, true);
                bResult = (result.HasValue) && (result.Value) ? true : false;
            }
            return bResult;
        }		
        /// <summary>
        /// Static, so the last chosen action is shared by every instance and stays until it is set
        /// again.
        /// </summary>
        private static WorkspaceErrorDialog.WorkspaceAction _action = WorkspaceErrorDialog.WorkspaceAction.None;
        private WorkspaceErrorDialog _workspaceErrorDialog;
    }
}

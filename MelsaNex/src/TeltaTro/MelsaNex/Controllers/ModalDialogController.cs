namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The base of the controllers that run a modal dialog.
    /// </summary>
    public abstract class ModalDialogController
    {
        /// <summary>
        /// Shows the controller's dialog modally; true when the user accepted it.
        /// </summary>
        public virtual bool InvokeView()
        {
            return false;
        }
    }
}

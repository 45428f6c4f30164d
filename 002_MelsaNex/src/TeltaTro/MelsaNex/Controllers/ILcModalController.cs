namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The modal layer control dialog's controller.
    /// </summary>
    public interface ILcModalController : ILcController
    {
        /// <summary>
        /// Shows the dialog over the owner; on OK the maps take the changes.
        /// </summary>
        unsafe void ShowDialog(HWND__* hParent);

        unsafe void CreateLcView(HWND__* hParent);

        /// <summary>
        /// Hides the buttons a MapBasic program asked to hide.
        /// </summary>
        void ProcessDialogOverrides();

        void OnOK();
    }
}

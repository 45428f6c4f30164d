/*
 * Contract behind the folder-picking dialog: it supplies the starting folder and checkbox states,
 * and it decides what OK, Cancel, Help and messages do.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILibraryViewController
    {
        TeltaTro.MelsaNex.LibraryServices.LibraryServiceInfo LibServiceInfo { get; }
        string SelectedFolderPath{get;}
        bool ViewMetadataOfManagedTable { get; }
        bool OpenManagedTable { get;}
        bool OnOK();
        void OnCancel();
        void ShowHelp();
        void ShowMessage(string strMessage);
    }
}

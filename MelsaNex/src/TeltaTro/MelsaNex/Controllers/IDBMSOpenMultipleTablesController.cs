/*
 * Contract for a dialog controller that shows help and reads or stores a preferred view as an int.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    public interface IDBMSOpenMultipleTablesController
    {
        void ShowHelp();
        int GetPreferredView();
        void SetPreferredView(int view);
    }
}

namespace TeltaTro.MelsaNex.Controllers
{
    public interface IDBMSOpenMultipleTablesController
    {
        void ShowHelp();
    }
}

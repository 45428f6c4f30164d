/*
 * Controller for a modal dialog that opens several tables over one connection handle. It shows the
 * dialog, asks Module1 whether the connection is Oracle, and keeps a preferred view per instance.
 * Its table type and filter values are shared by all instances.
 */
using System;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    public class DBMSOpenMultipleTablesController : ModalDialogController, IDBMSOpenMultipleTablesController
    {
        private uint _hConnection;
        /// <summary>
        /// These are static, so changes persist across dialogs and instances until
        /// ResetFilterToDefaults restores 3 and 49.
        /// </summary>
        private static int _tableTypes = 3;
        private static int _tableFilter = 49;
        private int _preferredView;

        private DBMSOpenMultipleTablesDialog _dialog;

        public DBMSOpenMultipleTablesController(uint hConnection)
        {
            _hConnection = hConnection;
        }

        public unsafe bool ShowDBMSOpenMultipleTablesDialog(IntPtr owner, HWND__* mainOpenDlgHWND)
        {
            _dialog = new DBMSOpenMultipleTablesDialog(this);
            // Returns true only when ShowModalDialog returns true; false and null both give false.
            return _dialog.ShowModalDialog(owner, true) == true;
        }

        public virtual void ShowHelp()
        {
            InteropUtility.OpenHelpContext(10028u);
        }

        public virtual void ResetFilterToDefaults()
        {
            _tableTypes = 3;
            _tableFilter = 49;
        }

        public virtual bool IsOracleConnection()
        {
            bool result = false;

            result = Module1.IsOracle(_hConnection) != 0;

            return result;
        }

        /// <summary>
        /// Null until ShowDBMSOpenMultipleTablesDialog has run.
        /// </summary>
        public DBMSOpenMultipleTablesDialog Dialog()
        {
            return _dialog;
        }

        public void SetPreferredView(int view)
        {
            _preferredView = view;
        }

        public int GetPreferredView()
        {
            return _preferredView;
        }
    }
}

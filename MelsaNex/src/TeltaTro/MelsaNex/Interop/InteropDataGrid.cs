/*
 * Passes a data grid row selection change for a window and document handle to Module1, with the
 * unselect-previous flag sent as 1 or 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    public class InteropDataGrid
    {
        public static void FireSelectionChanged(int win, uint hDataGridDoc, [MarshalAs(UnmanagedType.U1)] bool bUnselectPrevious)
        {
            Module1.DataGridRowSelectionChanged(win, hDataGridDoc, (short) (bUnselectPrevious ? 1 : 0));
        }
    }
}

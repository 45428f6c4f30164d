using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The id the MapBasic WindowID function gives the host's window; 0 for a window the host
        /// doesn't know.
        /// </summary>
        public static int MapBasicWindowIDFromWindow(int windowId)
        {
            return Module1.WindowToMapBasicId(windowId);
        }

        /// <summary>
        /// The handle of the host's selection table; 0 while nothing is selected.
        /// </summary>
        public static uint GetSelectionTable()
        {
            return Module1.GetSelectionTable();
        }

        /// <summary>
        /// The handle of the open table with this alias; 0 when none is open under it.
        /// </summary>
        public static unsafe uint TableAliasToHandle(string alias)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(alias);
            try
            {
                return Module1.TableAliasToHandle((sbyte*)name);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }
}

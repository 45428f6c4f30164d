using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// contains all the interop calls related to tables
    /// </summary>
    public class TlvModelOps
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool GetMBForWFSTableRefresh(uint ulTableHandle, ref string MBCommandString)
        {
            // A zero handle leaves the command string unchanged while still returning true.
            if (ulTableHandle != 0)
            {
                // The table name is read as a null-terminated ANSI string 4 bytes past the handle
                // address.
                MBCommandString = "wfs refresh table " + new String((sbyte*)(ulTableHandle + 4)); 
            }
            return true;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool GetMBForFMETableRefresh(uint ulTableHandle, ref string MBCommandString)
        {
            if (ulTableHandle != 0)
            {
                MBCommandString = "fme refresh table " + new String((sbyte*)(ulTableHandle + 4));
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool GetMBForLinkOrDBMSTableRefresh(uint ulTableHandle, ref string MBCommandString)
        {
            if (ulTableHandle != 0)
            {
                // The command prefix comes from resource 6938, and the table name is read at the
                // same offset as in the other refresh commands.
                MBCommandString = InteropUtility.GetResString(6938) + new String((sbyte*)(ulTableHandle + 4));
            }
            return true;
        }

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool InValidateSelection(uint hTable)
		{
			global::Module1.sel_invalidate_table(hTable);
			return true;
		}

        public static unsafe void WfsTableProperties(uint hTable)
        {
            if (hTable != 0)
            {
                // The native call receives the address 4 bytes past the handle, the same offset as
                // the table name.
                global::Module1.mc_wfs_props_for_table(hTable + 4);
            }
        }

        public static unsafe void WmsTableProperties(uint hTable)
        {
            if (hTable != 0)
            {
                global::Module1.mc_wms_props_for_table(hTable + 4);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSelectionNewSet()
        {
            bool bIsSelectionNewSet = (bool)(0 != global::Module1.sel_selection_is_new_set()) ? true : false;
            return bIsSelectionNewSet;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSelectionEmpty()
        {
            bool bIsSelectionEmpty = (bool)(0 != global::Module1.sel_isempty()) ? true : false;
            return bIsSelectionEmpty;
        }

        /// <summary>
        /// This returns an empty string for a zero handle. Otherwise it reads a null-terminated
        /// ANSI string at a fixed offset of 1388 bytes.
        /// </summary>
        public static unsafe string GetTableGUID(uint hBaseTable)
        {
            string strGuid = String.Empty;
            if (hBaseTable != 0)
            {
                const uint OFFSET_TABLE_GUID = 1388;
                strGuid = new String((sbyte*)(hBaseTable + OFFSET_TABLE_GUID));
            }

            return strGuid;
        }
    }
}

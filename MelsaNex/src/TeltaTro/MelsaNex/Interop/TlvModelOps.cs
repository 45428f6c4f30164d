/*
 * Static helpers between the table list and the host. They build host command strings from table
 * handles, read strings stored in the host's table memory, and wrap host calls for selection,
 * properties and structure dialogs. They also fill the table list and decide which table list
 * commands and menu items apply to the selected tables. SetContextMenuState asks
 * CanExecuteTableListCommand about every command id in the enum range and passes each answer to
 * the host menu.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Dialogs;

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
            // A zero handle leaves MBCommandString unchanged, yet true is returned either way. The
            // suffix is the null-terminated 8-bit string stored 4 bytes into the table's memory.
            if (ulTableHandle != 0)
            {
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
                // The command prefix comes from the host's string resources rather than from a
                // literal.
                MBCommandString = InteropUtility.GetResString(6938) + new String((sbyte*)(ulTableHandle + 4));
            }
            return true;
        }

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool InValidateSelection(uint hTable)
		{
			// Always returns true; the host call's own outcome is not checked.
			global::Module1.sel_invalidate_table(hTable);
			return true;
		}

        public static unsafe void WfsTableProperties(uint hTable)
        {
            if (hTable != 0)
            {
                // The host call receives the address 4 bytes past the handle, not the handle
                // itself; a zero handle makes no call.
                global::Module1.mc_wfs_props_for_table(hTable + 4);
            }
        }

        public static unsafe void WmsTableProperties(uint hTable)
        {
            if (hTable != 0)
            {
                // Uses the same offset as WfsTableProperties.
                global::Module1.mc_wms_props_for_table(hTable + 4);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSelectionNewSet()
        {
            // Any nonzero host value counts as true.
            bool bIsSelectionNewSet = 0 != global::Module1.sel_selection_is_new_set() ? true : false;
            return bIsSelectionNewSet;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSelectionEmpty()
        {
            bool bIsSelectionEmpty = 0 != global::Module1.sel_isempty() ? true : false;
            return bIsSelectionEmpty;
        }

        public static unsafe string GetTableGUID(uint hBaseTable)
        {
            string strGuid = String.Empty;
            if (hBaseTable != 0)
            {
                // The GUID is read as a null-terminated 8-bit string at this byte offset from the
                // base table handle; a zero handle gives an empty string.
                const uint OFFSET_TABLE_GUID = 1388;
                strGuid = new String((sbyte*)(hBaseTable + OFFSET_TABLE_GUID));
            }

            return strGuid;
        }

        /// <summary>
        /// Fills the table list with the host's open tables, in the order opened, with the
        /// selection table first under the name given for it.
        /// </summary>
        public static void GetTlvViewInfo(TlvViewInfo viewInfo, string selectionName)
        {
            // The list is cleared first, so repeated calls do not stack entries.
            viewInfo.TableCollection.Clear();
            uint hSelection = InteropUtility.GetSelectionTable();
            if (hSelection != 0)
            {
                viewInfo.TableCollection.Add(InteropUtility.GetTableListTableDefinition(hSelection, selectionName));
            }
            // NextTable(0) returns the first open table, and a result of 0 ends the walk.
            for (uint hTable = global::Module1.NextTable(0); hTable != 0; hTable = global::Module1.NextTable(hTable))
            {
                viewInfo.TableCollection.Add(InteropUtility.GetTableListTableDefinition(hTable, null));
            }
        }

        /// <summary>
        /// The entries of the tables of a host table list; false, when one of them isn't open.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ConvertToTlvTableDefinitionList(List<TlvTableDefinition> tableDefinitions, uint hTableList)
        {
            // Tables found before a missing one stay in tableDefinitions when false is returned.
            foreach (string alias in InteropUtility.GetTableListAliases(hTableList))
            {
                TlvTableDefinition tableDefinition = InteropUtility.GetTableListTableDefinitionObject(alias);
                if (tableDefinition == null)
                {
                    return false;
                }
                tableDefinitions.Add(tableDefinition);
            }
            return true;
        }

        /// <summary>
        /// Whether the command applies to the selected tables: Select All always, the commands on
        /// one table to exactly one, Refresh to one WFS, linked, DBMS or FME table, Compare
        /// Structure to two, the others to one or more.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CanExecuteTableListCommand(List<TlvTableDefinition> tables, enSelectionType selectionType, int commandId)
        {
            // count is 0 unless the selection is of tables, so for any other selection only Select
            // All is allowed. With two tables selected, Browse and Compare Structure are allowed
            // and Export is not.
            int count = selectionType == enSelectionType.Table ? tables.Count : 0;
            switch ((TableListCommandId)commandId)
            {
                case TableListCommandId.SelectAll:
                    return true;
                case TableListCommandId.Browse:
                case TableListCommandId.NewMapper:
                case TableListCommandId.Close:
                case TableListCommandId.AddToLibrary:
                    return count > 0;
                case TableListCommandId.Refresh:
                    // count == 1 is tested first, so tables[0] is never read on an empty list.
                    return count == 1 && (tables[0].Type == enTableType.WFS || tables[0].Type == enTableType.Linked
                        || tables[0].Type == enTableType.DBMS || tables[0].Type == enTableType.FME);
                case TableListCommandId.CompareStructure:
                    return count == 2;
                case TableListCommandId.Export:
                case TableListCommandId.ModifyStructure:
                case TableListCommandId.CreatePoints:
                case TableListCommandId.UpdateColumn:
                case TableListCommandId.ViewMetadata:
                    return count == 1;
                // Unlisted ids, including any that lie between SelectAll and CompareStructure in
                // the enum, are disabled.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Enables the items of the host's table list menu that apply to the selected tables.
        /// </summary>
        public static void SetContextMenuState(List<TlvTableDefinition> tables, enSelectionType selectionType)
        {
            // Walks the ids by number from SelectAll to CompareStructure inclusive, so every
            // command it should cover must have a value in that range; each gets 1 or 0 for
            // EnableMenu.
            for (int id = (int)TableListCommandId.SelectAll; id <= (int)TableListCommandId.CompareStructure; id++)
            {
                global::Module1.EnableMenu(id, (short)(CanExecuteTableListCommand(tables, selectionType, id) ? 1 : 0));
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool GetMBForTableBrowse(uint ulTableHandle, ref string MBCommandString)
        {
            if (ulTableHandle != 0)
            {
                // Builds a Browse command over the string read 4 bytes into the table's memory; a
                // zero handle leaves the string as it was.
                MBCommandString = "Browse * From " + new String((sbyte*)(ulTableHandle + 4));
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool GetMBForTableClose(uint ulTableHandle, ref string MBCommandString)
        {
            if (ulTableHandle != 0)
            {
                // As in GetMBForTableBrowse, true is returned even for a zero handle.
                MBCommandString = "Close Table " + new String((sbyte*)(ulTableHandle + 4));
            }
            return true;
        }

        public static void ModifyTableStructure(uint hTable)
        {
            global::Module1.ModifyTableStructureDialog(hTable);
        }

        public static void CompareTableStructure(uint hTable1, uint hTable2)
        {
            global::Module1.CompareTableStructureDialog(hTable1, hTable2);
        }

        public static unsafe void ExportTable(void* pTable, bool isSelection)
        {
            // The host receives the flag as a short: 1 for a selection and 0 otherwise.
            global::Module1.ExportTableDialog(pTable, (short)(isSelection ? 1 : 0));
        }
    }
}

/*
 * Tests TlvModelOps, the table list's model code, against tables opened through Module1's host
 * functions: list entries, the command strings built for a table, table GUIDs, context-menu
 * enabling and conversion of a host table list. Module1 keeps its tables, in-use set, selection
 * table and menu states in static members, so tables opened by one test are still open in the
 * next. The selection is therefore reset in a finally block, and the first test checks only its
 * own entries.
 */
using System.Collections.Generic;
using System.Linq;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The table list's parts that run without WPF (TlvModelOps over the host stand-in's tables);
    /// the pane and its controller are WPF.
    /// </summary>
    public class TableListTests
    {
        [Fact]
        public unsafe void ListShowsTheOpenTablesWithTheSelectionFirstAndTheirCommandsNameThem()
        {
            uint hRivers = Module1.HostOpenTable("Rivers", "/data/rivers.tab", (int)enTableType.WFS);
            uint hQuery = Module1.HostOpenTable("Query7", "", (int)enTableType.Query);
            // Only Rivers is marked in use, so the last entry, Query7, must report IsInUse false.
            Module1.s_tablesInUse.Add(hRivers);
            Module1.HostSetTableLibraryGuid(hRivers, "6f1c2a40-0000-4000-8000-000000000001");
            // The selection table is set only around GetTlvViewInfo and cleared in finally, so
            // other tests never see it; the name passed, "Selection", becomes the first entry,
            // carrying the query table's handle.
            Module1.HostSelectionTable = hQuery;
            TlvViewInfo viewInfo = new TlvViewInfo();
            try
            {
                TlvModelOps.GetTlvViewInfo(viewInfo, "Selection");
            }
            finally
            {
                Module1.HostSelectionTable = 0;
            }

            // Tables opened by other tests may sit between the first entry and the two opened
            // here, so only those positions are checked.
            List<TlvTableDefinition> tables = viewInfo.TableCollection.ToList();
            Assert.Equal("Selection", tables[0].Name);
            Assert.Equal(hQuery, (uint)tables[0].TableHandle);
            Assert.Equal(new[] { "Rivers", "Query7" }, tables.Skip(tables.Count - 2).Select(t => t.Name));
            TlvTableDefinition rivers = tables[tables.Count - 2];
            Assert.Equal("/data/rivers.tab", rivers.Path);
            Assert.Equal(enTableType.WFS, rivers.Type);
            Assert.True(rivers.IsInUse);
            Assert.False(tables[tables.Count - 1].IsInUse);

            // The commands and the metadata GUID read the table through its handle, as the
            // controller does.
            string browse = string.Empty, close = string.Empty, refresh = string.Empty;
            TlvModelOps.GetMBForTableBrowse((uint)rivers.TableHandle, ref browse);
            TlvModelOps.GetMBForTableClose((uint)rivers.TableHandle, ref close);
            TlvModelOps.GetMBForWFSTableRefresh((uint)rivers.TableHandle, ref refresh);
            Assert.Equal(new[] { "Browse * From Rivers", "Close Table Rivers", "wfs refresh table Rivers" }, new[] { browse, close, refresh });
            // TableHandle holds the address of the host's table record; its htab field is what
            // GetTableGUID takes, and a table with no GUID set gives an empty string.
            Assert.Equal("6f1c2a40-0000-4000-8000-000000000001", TlvModelOps.GetTableGUID(((table*)(void*)rivers.TableHandle)->htab));
            Assert.Equal(string.Empty, TlvModelOps.GetTableGUID(((table*)hQuery)->htab));
        }

        [Fact]
        public void ContextMenuEnablesTheCommandsThatApplyToTheSelection()
        {
            TlvTableDefinition dbms = new TlvTableDefinition { Name = "Parcels", Type = enTableType.DBMS };
            TlvTableDefinition native = new TlvTableDefinition { Name = "Roads", Type = enTableType.Native };
            // SetContextMenuState writes one enabled flag per command id into
            // Module1.s_menuEnabled; the local function snapshots it keyed by TableListCommandId.
            Dictionary<TableListCommandId, bool> Menu(enSelectionType type, params TlvTableDefinition[] selected)
            {
                TlvModelOps.SetContextMenuState(selected.ToList(), type);
                return Module1.s_menuEnabled.ToDictionary(item => (TableListCommandId)item.Key, item => item.Value);
            }

            Dictionary<TableListCommandId, bool> one = Menu(enSelectionType.Table, dbms);
            Assert.True(one[TableListCommandId.Refresh] && one[TableListCommandId.Export] && one[TableListCommandId.Browse]);
            // CompareStructure stays off with one table and turns on with two below.
            Assert.False(one[TableListCommandId.CompareStructure]);

            Dictionary<TableListCommandId, bool> two = Menu(enSelectionType.Table, native, dbms);
            Assert.True(two[TableListCommandId.CompareStructure] && two[TableListCommandId.Close] && two[TableListCommandId.AddToLibrary]);
            Assert.False(two[TableListCommandId.Export] || two[TableListCommandId.Refresh] || two[TableListCommandId.ViewMetadata]);

            // With a native table Refresh is off, while the single DBMS table had it on, so
            // Refresh follows the table type.
            Assert.False(Menu(enSelectionType.Table, native)[TableListCommandId.Refresh]);

            Dictionary<TableListCommandId, bool> none = Menu(enSelectionType.None, native);
            // Assert.Single with a predicate passes only if exactly one command is enabled, and
            // that command must be SelectAll.
            Assert.Equal(TableListCommandId.SelectAll, Assert.Single(none, item => item.Value).Key);
            Assert.False(TlvModelOps.CanExecuteTableListCommand(new List<TlvTableDefinition> { native }, enSelectionType.Table, 2613));
        }

        [Fact]
        public void HostTableListBecomesEntriesOnlyWhenAllItsTablesAreOpen()
        {
            Module1.HostOpenTable("Wells", "/data/wells.tab", (int)enTableType.Native);
            Module1.HostOpenTable("Springs", "/data/springs.tab", (int)enTableType.Shape);
            List<TlvTableDefinition> tables = new List<TlvTableDefinition>();

            // The list names "springs" in lower case and still matches Springs; paths come back in
            // the list's order.
            Assert.True(TlvModelOps.ConvertToTlvTableDefinitionList(tables, Module1.HostTableList("Wells", "springs")));
            Assert.Equal(new[] { "/data/wells.tab", "/data/springs.tab" }, tables.Select(t => t.Path));

            // Closed was never opened, so the conversion reports false for the whole list.
            Assert.False(TlvModelOps.ConvertToTlvTableDefinitionList(new List<TlvTableDefinition>(), Module1.HostTableList("Wells", "Closed")));
        }
    }
}

// The plain stand-in of the native host: its open tables as the table list shows them (alias,
// file, kind, in use), the dialogs it opens for a table, the enabled state of its
// menu items and its selection calls. A table's handle is the address of its table struct (below
// 4 GB, as the program keeps it in 32 bits). The dialogs are not shown: the stand-in prints them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    private const int BaseTableSize = 1428, BaseTableGuidOffset = 1388;

    private static readonly List<uint> s_openTables = new List<uint>();
    private static readonly Dictionary<uint, IntPtr> s_tablePaths = new Dictionary<uint, IntPtr>();
    private static readonly Dictionary<uint, int> s_tableTypes = new Dictionary<uint, int>();

    /// <summary>
    /// The tables shown in a window or used as a layer.
    /// </summary>
    internal static readonly HashSet<uint> s_tablesInUse = new HashSet<uint>();

    /// <summary>
    /// The host's table list window (0 while it has none).
    /// </summary>
    internal static int s_TableListWindow;

    internal static readonly Dictionary<int, bool> s_menuEnabled = new Dictionary<int, bool>();

    /// <summary>
    /// Set while the host's selection is a new one.
    /// </summary>
    internal static bool s_selectionNewSet;

    /// <summary>
    /// The host opens a table of this file and kind (the table list's type number) under an alias.
    /// </summary>
    internal static uint HostOpenTable(string alias, string path, int type)
    {
        uint handle = HostOpenTable(alias);
        s_tablePaths[handle] = Marshal.StringToHGlobalAnsi(path);
        s_tableTypes[handle] = type;
        return handle;
    }

    /// <summary>
    /// The host opens a table under an alias with a new handle.
    /// </summary>
    internal static unsafe uint HostOpenTable(string alias)
    {
        table* pTable = LayerControlHost.Alloc<table>();
        LayerControlHost.SetText(pTable->name, 32, alias);
        pTable->htab = (uint)LayerControlHost.Alloc<byte>(BaseTableSize);
        s_openTables.Add((uint)pTable);
        return (uint)pTable;
    }

    private static unsafe void SetBaseTableGuid(uint hTable, string guid)
    {
        byte[] text = System.Text.Encoding.ASCII.GetBytes(guid);
        Marshal.Copy(text, 0, (IntPtr)(((table*)hTable)->htab + BaseTableGuidOffset), Math.Min(text.Length, BaseTableSize - BaseTableGuidOffset - 1));
    }

    /// <summary>
    /// The open table after hTable in the order opened; the first for 0, 0 after the last.
    /// </summary>
    internal static uint NextTable(uint hTable)
    {
        int next = s_openTables.IndexOf(hTable) + 1;
        return next < s_openTables.Count ? s_openTables[next] : 0;
    }

    internal static int TableType(uint hTable)
    {
        int type;
        return s_tableTypes.TryGetValue(hTable, out type) ? type : 0;
    }

    /// <summary>
    /// The table's file; empty for a table without one (a query).
    /// </summary>
    internal static unsafe sbyte* TablePath(uint hTable)
    {
        IntPtr path;
        if (!s_tablePaths.TryGetValue(hTable, out path))
        {
            path = Marshal.StringToHGlobalAnsi(string.Empty);
            s_tablePaths[hTable] = path;
        }
        return (sbyte*)path;
    }

    internal static short TableIsInUse(uint hTable)
    {
        return (short)(s_tablesInUse.Contains(hTable) ? 1 : 0);
    }

    internal static void EnableMenu(int id, short bEnable)
    {
        s_menuEnabled[id] = bEnable != 0;
    }

    /// <summary>
    /// The host's Rename Table dialog for the table whose alias is at pTableName.
    /// </summary>
    internal static unsafe void Table_Rename(uint pTableName)
    {
        Console.WriteLine("host: rename table {0}", new string((sbyte*)pTableName));
    }

    internal static unsafe void ModifyTableStructureDialog(uint hTable)
    {
        Console.WriteLine("host: modify structure of {0}", new string(((table*)hTable)->name));
    }

    internal static unsafe void CompareTableStructureDialog(uint hTable1, uint hTable2)
    {
        Console.WriteLine("host: compare structure of {0} and {1}", new string(((table*)hTable1)->name), new string(((table*)hTable2)->name));
    }

    internal static unsafe void ExportTableDialog(void* pTable, short bSelection)
    {
        Console.WriteLine("host: export {0}{1}", new string(((table*)pTable)->name), bSelection != 0 ? " (selection)" : "");
    }

    internal static unsafe void CreatePointsDialog(void* pTable, short bSelection)
    {
        Console.WriteLine("host: create points in {0}{1}", new string(((table*)pTable)->name), bSelection != 0 ? " (selection)" : "");
    }

    internal static unsafe void UpdateColumnDialog(void* pTable, short bSelection)
    {
        Console.WriteLine("host: update column of {0}{1}", new string(((table*)pTable)->name), bSelection != 0 ? " (selection)" : "");
    }

    internal static unsafe void mc_wfs_props_for_table(uint pTableName)
    {
        Console.WriteLine("host: WFS properties of {0}", new string((sbyte*)pTableName));
    }

    internal static unsafe void mc_wms_props_for_table(uint pTableName)
    {
        Console.WriteLine("host: WMS properties of {0}", new string((sbyte*)pTableName));
    }

    /// <summary>
    /// The host drops its selection of rows of the table.
    /// </summary>
    internal static void sel_invalidate_table(uint hTable)
    {
        if (hTable != 0 && hTable == HostSelectionTable)
        {
            HostSelectionTable = 0;
        }
    }

    internal static short sel_selection_is_new_set()
    {
        return (short)(s_selectionNewSet ? 1 : 0);
    }

    internal static short sel_isempty()
    {
        return (short)(HostSelectionTable == 0 ? 1 : 0);
    }
}

// The plain stand-in of the native host: the tables it has open, its selection and the ids MapBasic
// knows its windows by, as the program looks them up when it relays the host's notifications.
using System;
using System.Collections.Generic;

internal partial class Module1
{
    private static readonly Dictionary<string, uint> _hostTables = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<int, int> _hostMapBasicWindowIds = new Dictionary<int, int>();
    private static int _lastMapBasicWindowId;

    /// <summary>
    /// The handle of the host's current selection table; 0 while nothing is selected.
    /// </summary>
    internal static uint HostSelectionTable;

    /// <summary>
    /// The host opens a table under an alias (matched without regard to case) with a new handle.
    /// </summary>
    internal static uint HostOpenTable(string alias)
    {
        uint handle = NewHostTable(alias);
        _hostTables[alias] = handle;
        return handle;
    }

    /// <summary>
    /// The host opens a window; MapBasic numbers windows in the order they open.
    /// </summary>
    internal static int HostOpenWindow(int windowId)
    {
        int mapBasicId = ++_lastMapBasicWindowId;
        _hostMapBasicWindowIds[windowId] = mapBasicId;
        return mapBasicId;
    }

    internal static unsafe uint TableAliasToHandle(sbyte* alias)
    {
        uint handle;
        return _hostTables.TryGetValue(new string(alias), out handle) ? handle : 0;
    }

    internal static uint GetSelectionTable()
    {
        return HostSelectionTable;
    }

    internal static int WindowToMapBasicId(int windowId)
    {
        int mapBasicId;
        return _hostMapBasicWindowIds.TryGetValue(windowId, out mapBasicId) ? mapBasicId : 0;
    }
}

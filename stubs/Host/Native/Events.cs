// The plain stand-in of the native host: the tables it has open, its selection and the ids MapBasic
// knows its windows by, as the program looks them up when it relays the host's notifications.
using System;
using System.Collections.Generic;
using System.Linq;

internal partial class Module1
{
    private static readonly Dictionary<int, int> _hostMapBasicWindowIds = new Dictionary<int, int>();
    private static int _lastMapBasicWindowId;

    /// <summary>
    /// The handle of the host's current selection table; 0 while nothing is selected.
    /// </summary>
    internal static uint HostSelectionTable;

    /// <summary>
    /// The host opens a window; MapBasic numbers windows in the order they open.
    /// </summary>
    internal static int HostOpenWindow(int windowId)
    {
        int mapBasicId = ++_lastMapBasicWindowId;
        _hostMapBasicWindowIds[windowId] = mapBasicId;
        return mapBasicId;
    }

    /// <summary>
    /// The table last opened under the alias, matched without regard to case; 0 for none.
    /// </summary>
    internal static unsafe uint TableAliasToHandle(sbyte* alias)
    {
        string name = new string(alias);
        return s_openTables.LastOrDefault(hTable => string.Equals(new string(((table*)hTable)->name), name, StringComparison.OrdinalIgnoreCase));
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

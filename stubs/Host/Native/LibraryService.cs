// The plain stand-in of the native host: what the library service's controllers ask of it (whether
// it runs as a server, how it works with the library service, its question box, its string
// resources, the tables of a saved-tables list and the library GUID of a
// managed table) and the Win32 message the progress windows are closed with. The stand-in has no
// real windows or string table: it prints what the host would show and answers from the settings
// and lists below.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex;

internal partial class Module1
{
    private static readonly Dictionary<int, IntPtr> s_stringResources = new Dictionary<int, IntPtr>();
    private static readonly Dictionary<uint, List<IntPtr>> s_tableLists = new Dictionary<uint, List<IntPtr>>();
    private static uint s_lastTableList;

    /// <summary>
    /// Nonzero while the host runs as a mapping server or as an OLE server (no dialogs then).
    /// </summary>
    internal static int bMappingServer;
    internal static int bOleServer;

    /// <summary>
    /// How the host works with the library service.
    /// </summary>
    internal static eLibServiceMode s_libServiceMode = eLibServiceMode.eElaborate;

    /// <summary>
    /// The button the user answers the host's questions with: 0 the first, 1 the second.
    /// </summary>
    internal static int s_askAnswer;

    internal static eLibServiceMode GetLibraryServiceInteractionMode()
    {
        return s_libServiceMode;
    }

    /// <summary>
    /// The host's question box with up to three buttons; returns the index of the one chosen.
    /// </summary>
    internal static unsafe int xvt_ask2(sbyte* button1, sbyte* button2, int button3, sbyte* message)
    {
        Console.WriteLine("host: ask \"{0}\" [{1}] [{2}] -> {3}", new string(message), new string(button1), new string(button2), s_askAnswer);
        return s_askAnswer;
    }

    /// <summary>
    /// The host's string resource of this id; the stand-in names the id.
    /// </summary>
    internal static unsafe sbyte* strres(int id)
    {
        IntPtr text;
        lock (s_stringResources)
        {
            if (!s_stringResources.TryGetValue(id, out text))
            {
                text = Marshal.StringToHGlobalAnsi("string " + id);
                s_stringResources[id] = text;
            }
        }
        return (sbyte*)text;
    }

    internal static unsafe int SendMessageA(HWND__* hWnd, uint msg, uint wParam, int lParam)
    {
        Console.WriteLine("host: message 0x{0:x} (0x{1:x}) to window {2}", msg, wParam, (long)hWnd);
        return 0;
    }

    /// <summary>
    /// The host makes a list of tables (by alias), as it hands the saved tables to its events.
    /// </summary>
    internal static uint HostTableList(params string[] aliases)
    {
        List<IntPtr> list = new List<IntPtr>();
        foreach (string alias in aliases)
        {
            list.Add(Marshal.StringToHGlobalAnsi(alias));
        }
        lock (s_tableLists)
        {
            s_tableLists[++s_lastTableList] = list;
            return s_lastTableList;
        }
    }

    /// <summary>
    /// The host opened the table from the library: it is the managed table of this record.
    /// </summary>
    internal static void HostSetTableLibraryGuid(uint hTable, string guid)
    {
        SetBaseTableGuid(hTable, guid);
    }

    internal static int TableListCount(uint hTableList)
    {
        List<IntPtr> list;
        lock (s_tableLists)
        {
            return s_tableLists.TryGetValue(hTableList, out list) ? list.Count : 0;
        }
    }

    internal static unsafe sbyte* TableListAlias(uint hTableList, int index)
    {
        lock (s_tableLists)
        {
            return (sbyte*)s_tableLists[hTableList][index];
        }
    }

    /// <summary>
    /// The GUID of the library record of the table; null for a table the library doesn't manage.
    /// </summary>
    internal static unsafe sbyte* GetTableLibraryGuid(uint hTable)
    {
        sbyte* guid = hTable != 0 ? (sbyte*)(((table*)hTable)->htab + BaseTableGuidOffset) : null;
        return guid != null && *guid != 0 ? guid : null;
    }
}

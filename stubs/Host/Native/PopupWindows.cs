// The plain stand-in of the native host: its popup windows (the map list; the table list's is in
// TableList.cs), which it shows, hides or moves on request.
using System;
using System.Collections.Generic;

internal partial class Module1
{
    /// <summary>
    /// The host's map list window (0 while it has none).
    /// </summary>
    internal static int s_MapListWindow;

    /// <summary>
    /// The last show type each popup window was given.
    /// </summary>
    internal static readonly Dictionary<int, int> s_popupShowTypes = new Dictionary<int, int>();

    internal static void ShowPopupWindow(int win, int showtype, int x, int y)
    {
        Console.WriteLine("host: popup window {0} shown ({1})", win, showtype);
        s_popupShowTypes[win] = showtype;
    }
}

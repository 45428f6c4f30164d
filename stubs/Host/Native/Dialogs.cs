// The plain stand-in of the native host: what the program's dialogs call on it (the owner window
// of a dialog, help, message box, wait cursor, window styles). It prints what the host would show;
// a dialog's owner is the main frame (the stand-in has no document windows).
using System;
using System.Collections.Generic;
using TeltaTro;

internal partial class Module1
{
    /// <summary>
    /// The style words (GWL_STYLE -16, GWL_EXSTYLE -20) of the windows the program changed.
    /// </summary>
    internal static readonly Dictionary<long, int> s_windowLongs = new Dictionary<long, int>();

    internal static unsafe HWND__* obtain_dialog_owner(Engine.e_win_type type)
    {
        return (HWND__*)s_hFrameWnd;
    }

    internal static void show_help_context(uint helpId)
    {
        Console.WriteLine("host: help context {0}", helpId);
    }

    internal static unsafe void show_message(sbyte* text)
    {
        Console.WriteLine("host: message \"{0}\"", new string(text));
    }

    internal static void wait_cursor2()
    {
        Console.WriteLine("host: wait cursor");
    }

    internal static int GetWindowLongA(int hWnd, int index)
    {
        int value;
        s_windowLongs.TryGetValue(((long)hWnd << 32) | (uint)index, out value);
        return value;
    }

    internal static int SetWindowLongA(int hWnd, int index, int newLong)
    {
        int previous = GetWindowLongA(hWnd, index);
        s_windowLongs[((long)hWnd << 32) | (uint)index] = newLong;
        return previous;
    }
}

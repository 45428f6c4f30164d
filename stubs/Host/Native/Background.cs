// The plain stand-in of the native host: its licence check of the Bing premium services the
// geocode pane uses (the stand-in has no licence: it answers unpaid) and the Win32 message the
// pane's start posts to the host's frame (printed).
using System;

internal partial class Module1
{
    internal static bool DoesAllowBingPremium()
    {
        return false;
    }

    internal static int PostMessageA(int hWnd, uint msg, uint wParam, int lParam)
    {
        Console.WriteLine("host: post message 0x{0:x} (0x{1:x}) to window {2}", msg, wParam, hWnd);
        return 1;
    }
}

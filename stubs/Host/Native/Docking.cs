// The plain stand-in of the native host: its main frame window, which the dock panes stand against
// and are owned by, and the Win32 window calls the docking code makes. The stand-in has no real
// windows: the frame's handle is 0 (none) until whoever plays the host sets it, its rectangle and
// its minimized state.
using System.Collections.Generic;

internal partial class Module1
{
    internal static int s_hFrameWnd;
    internal static tagRECT s_frameRect;
    internal static bool s_frameIconic;

    /// <summary>
    /// The window a content window was last put into (0: none), by SetParent.
    /// </summary>
    internal static readonly Dictionary<int, int> s_windowParents = new Dictionary<int, int>();

    internal static int get_frame_hwnd()
    {
        return s_hFrameWnd;
    }

    internal static int IsIconic(int hWnd)
    {
        return hWnd != 0 && hWnd == s_hFrameWnd && s_frameIconic ? 1 : 0;
    }

    internal static unsafe int GetWindowRect(int hWnd, tagRECT* rect)
    {
        if (hWnd == 0 || hWnd != s_hFrameWnd)
        {
            return 0;
        }
        *rect = s_frameRect;
        return 1;
    }

    internal static int SetParent(int hWndChild, int hWndNewParent)
    {
        int previous;
        s_windowParents.TryGetValue(hWndChild, out previous);
        s_windowParents[hWndChild] = hWndNewParent;
        return previous;
    }
}

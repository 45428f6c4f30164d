using System;
using System.Windows;
using System.Windows.Interop;

namespace TeltaTro.MelsaNex
{
    public static class WindowExtensions
    {
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;

        /// <summary>
        /// Shows the window modally, owned by the host's window <paramref name="owner"/>, and
        /// returns its DialogResult. A topmost dialog stays above other applications' windows; the
        /// style bits given (e.g. WS_SYSMENU) are taken off its window.
        /// </summary>
        public static bool? ShowModalDialog(this Window window, IntPtr owner, bool topmost, int removeStyle = 0, int removeExStyle = 0)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);
            helper.Owner = owner;
            window.Topmost = topmost;
            if (removeStyle != 0 || removeExStyle != 0)
            {
                window.SourceInitialized += delegate
                {
                    int hwnd = helper.Handle.ToInt32();
                    Module1.SetWindowLongA(hwnd, GWL_STYLE, Module1.GetWindowLongA(hwnd, GWL_STYLE) & ~removeStyle);
                    Module1.SetWindowLongA(hwnd, GWL_EXSTYLE, Module1.GetWindowLongA(hwnd, GWL_EXSTYLE) & ~removeExStyle);
                };
            }
            return window.ShowDialog();
        }
    }
}

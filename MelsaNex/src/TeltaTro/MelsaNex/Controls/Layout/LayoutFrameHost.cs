using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// Shows a host window (a map, a browser) in a layout frame: the window is put into the frame
    /// while the frame is shown, and taken out again when it goes.
    /// </summary>
    public class LayoutFrameHost : HwndHost
    {
        private readonly int _win;

        public LayoutFrameHost(IntPtr win)
        {
            _win = win.ToInt32();
        }

        public IntPtr Window
        {
            get { return new IntPtr(_win); }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            int hwnd = InteropUtility.GetWindowHandle(_win);
            Module1.SetParent(hwnd, hwndParent.Handle.ToInt32());
            return new HandleRef(this, new IntPtr(hwnd));
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            Module1.SetParent(hwnd.Handle.ToInt32(), 0);
        }
    }
}

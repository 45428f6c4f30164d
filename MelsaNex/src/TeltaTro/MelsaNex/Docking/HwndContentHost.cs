using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace TeltaTro.MelsaNex.Docking
{
    /// <summary>
    /// Hosts a content window the host made: the window is put into the pane and handed back, not
    /// destroyed, when the pane goes.
    /// </summary>
    internal class HwndContentHost : HwndHost
    {
        private readonly IntPtr _hwnd;

        public HwndContentHost(IntPtr hwnd)
        {
            _hwnd = hwnd;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            Module1.SetParent(_hwnd.ToInt32(), hwndParent.Handle.ToInt32());
            return new HandleRef(this, _hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            Module1.SetParent(hwnd.Handle.ToInt32(), 0);
        }
    }
}

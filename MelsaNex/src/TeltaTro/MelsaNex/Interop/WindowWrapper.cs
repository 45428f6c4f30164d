using System;
using System.Windows.Forms;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// A native window handle as a WinForms owner window.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private readonly IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}

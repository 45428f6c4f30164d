using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The window handle of the application's main frame.
        /// </summary>
        public static int GetApplicationHWND()
        {
            return Module1.get_frame_hwnd();
        }

        /// <summary>
        /// The text as a string of the host's (ANSI), which the host frees; 0 when it can't be had.
        /// </summary>
        public static unsafe uint StringToChar(string text)
        {
            IntPtr value = Marshal.StringToHGlobalAnsi(text);
            try
            {
                return (uint)Module1._strdup((sbyte*)value);
            }
            finally
            {
                Marshal.FreeHGlobal(value);
            }
        }
    }
}

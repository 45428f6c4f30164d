using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// True while a host context menu is up.
        /// </summary>
        internal static bool ContextMenuShowing { get; private set; }

        /// <summary>
        /// Shows the host's popup menu id; it returns when the menu closes.
        /// </summary>
        internal static void DisplayContextMenu(uint id)
        {
            ContextMenuShowing = true;
            try
            {
                Module1.display_context_menu(id);
            }
            finally
            {
                ContextMenuShowing = false;
            }
        }

        internal static unsafe bool IsValidDocumentWindowId(int win)
        {
            return win != 0 && Module1.get_app_data(win) != null;
        }

        internal static unsafe string TokenText(int token)
        {
            sbyte* text = Module1.token_text(token);
            return text != null ? new string(text) : string.Empty;
        }

        /// <summary>
        /// Copies text and its terminating zero into a host buffer of len bytes; false, writing
        /// nothing, when it doesn't fit.
        /// </summary>
        internal static unsafe bool StringToChar(string text, sbyte* buffer, uint len)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            if (buffer == null || bytes.Length + 1 > len)
            {
                return false;
            }
            Marshal.Copy(bytes, 0, (IntPtr)buffer, bytes.Length);
            buffer[bytes.Length] = 0;
            return true;
        }

        /// <summary>
        /// The bytes StringToChar needs for text, its terminating zero included.
        /// </summary>
        internal static int GetStringSize(string text)
        {
            return Encoding.Default.GetByteCount(text) + 1;
        }

        /// <summary>
        /// Sets the host's error (subsystem, code) with its texts.
        /// </summary>
        internal static unsafe void SetMIMBError(int subsys, int code, string text = null, string text2 = null)
        {
            IntPtr p1 = text != null ? Marshal.StringToHGlobalAnsi(text) : IntPtr.Zero;
            IntPtr p2 = text2 != null ? Marshal.StringToHGlobalAnsi(text2) : IntPtr.Zero;
            try
            {
                Module1.SetError((short)subsys, (short)code, (sbyte*)p1, (sbyte*)p2);
            }
            finally
            {
                Marshal.FreeHGlobal(p1);
                Marshal.FreeHGlobal(p2);
            }
        }

        /// <summary>
        /// Runs a command of the host's command language; false when the host reports it failed.
        /// </summary>
        internal static unsafe bool RunMapBasicCommand(string command, bool bReportErrors = false, bool bNoPost = false)
        {
            IntPtr text = Marshal.StringToHGlobalAnsi(command);
            try
            {
                return Module1.run_command((sbyte*)text, (short)(bReportErrors ? 1 : 0), (short)(bNoPost ? 1 : 0)) != 0;
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }

        /// <summary>
        /// A host colour (0x00BBGGRR) as an opaque WPF colour.
        /// </summary>
        internal static System.Windows.Media.Color NativeToClrColor(uint color)
        {
            return System.Windows.Media.Color.FromRgb((byte)color, (byte)(color >> 8), (byte)(color >> 16));
        }
    }
}

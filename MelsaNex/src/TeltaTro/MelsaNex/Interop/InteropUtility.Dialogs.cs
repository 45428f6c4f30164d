using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The host window a dialog opened from a window of this type is to be owned by.
        /// </summary>
        public static unsafe IntPtr ObtainDialogOwner(TeltaTro.Engine.e_win_type winType)
        {
            return new IntPtr(Module1.obtain_dialog_owner(winType));
        }

        public static void OpenHelpContext(uint helpId)
        {
            Module1.show_help_context(helpId);
        }

        public static unsafe void ShowMessage(string message)
        {
            IntPtr text = Marshal.StringToHGlobalAnsi(message);
            try
            {
                Module1.show_message((sbyte*)text.ToPointer());
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }

        public static void ShowWaitCursor()
        {
            Module1.wait_cursor2();
        }
    }
}

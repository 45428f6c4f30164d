using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The host's main window.
        /// </summary>
        internal static int GetApplicationHWND()
        {
            return Module1.get_frame_hwnd();
        }

        /// <summary>
        /// A copy of text in native memory, for the host, which frees it.
        /// </summary>
        internal static uint StringToChar(string text)
        {
            return (uint)Marshal.StringToHGlobalAnsi(text).ToInt64();
        }

        /// <summary>
        /// Copies text and its terminating zero into a host buffer of len wide characters; false,
        /// writing nothing, when it doesn't fit.
        /// </summary>
        internal static unsafe bool StringToWChar(string text, char* buffer, int len)
        {
            if (buffer == null || text.Length + 1 > len)
            {
                return false;
            }
            for (int i = 0; i < text.Length; i++)
            {
                buffer[i] = text[i];
            }
            buffer[text.Length] = '\0';
            return true;
        }

        /// <summary>
        /// The hotlinks kept in a table's metadata, as a host hotlink list.
        /// </summary>
        internal static uint ReadHotlinkMetaData(uint hTable)
        {
            return Module1.HotlinkReadMetadata(hTable);
        }
    }
}

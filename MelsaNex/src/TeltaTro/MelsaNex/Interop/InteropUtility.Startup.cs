using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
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

namespace TeltaTro.MelsaNex.Registry
{
    using Microsoft.Win32;

    public partial class MelsaNexRegistry
    {
        /// <summary>
        /// The user's settings shared by every version, and those of this version.
        /// </summary>
        private const string CommonKey = "Software\\TeltaTro\\MelsaNex\\Common";
        private const string VersionKey = "Software\\TeltaTro\\MelsaNex\\12.0";

        /// <summary>
        /// Reads a DWORD from the common key, or from SubKey beneath it when one is given.
        /// </summary>
        public static bool GetIntCommonValue(string SubKey, string Value, ref int Data)
        {
            return GetIntValue(Microsoft.Win32.Registry.CurrentUser, KeyPath(CommonKey, SubKey), Value, ref Data);
        }

        public static bool GetIntVersionValue(string SubKey, string Value, ref int Data)
        {
            return GetIntValue(Microsoft.Win32.Registry.CurrentUser, KeyPath(VersionKey, SubKey), Value, ref Data);
        }

        private static string KeyPath(string root, string SubKey)
        {
            return string.IsNullOrEmpty(SubKey) ? root : root + "\\" + SubKey;
        }
    }
}

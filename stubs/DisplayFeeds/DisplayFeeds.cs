// A stand-in of the maker's product-update and news feed service (assembly MIDisplayRssFeed),
// which can't be had here: there are no feeds to read, so it shows no dialog and answers false
// (no dialog displayed).
using System;

namespace TeltaTro.MelsaNex.MIDisplayRssFeed
{
    public static class DisplayFeeds
    {
        public static bool ShowProductUpdateDlg(bool bForceDisplay, IntPtr owner, string productCode, string versionCode)
        {
            return false;
        }

        public static bool ShowNewsDlg(bool bForceDisplay, IntPtr owner, string productCode)
        {
            return false;
        }
    }
}

// A stand-in of the maker's product-update and news feed service (assembly MIDisplayRssFeed),
// which can't be had here. It reads its entries from a local feed file that the environment
// variable MELSANEX_FEEDS names, one entry a line: `kind;id;title`, kind `news` or `update` (no
// variable or file: no entries). A dialog prints the entries it would show, after the product and
// version codes it was asked for (`feeds: ` lines), and is shown, answering true, when forced and
// there are entries, or when an entry was not shown before. The entries shown are kept beside the
// feed file, in the feed file's name with `.shown` added, one `kind;id` a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TeltaTro.MelsaNex.MIDisplayRssFeed
{
    public static class DisplayFeeds
    {
        public static bool ShowProductUpdateDlg(bool bForceDisplay, IntPtr owner, string productCode, string versionCode)
        {
            return Show("update", bForceDisplay, "product updates for product " + productCode + " version " + versionCode);
        }

        public static bool ShowNewsDlg(bool bForceDisplay, IntPtr owner, string productCode)
        {
            return Show("news", bForceDisplay, "news for product " + productCode);
        }

        private static bool Show(string kind, bool bForceDisplay, string heading)
        {
            string feed = Environment.GetEnvironmentVariable("MELSANEX_FEEDS");
            if (string.IsNullOrEmpty(feed) || !File.Exists(feed))
            {
                return false;
            }
            string[][] entries = File.ReadAllLines(feed).Select(line => line.Split(new[] { ';' }, 3))
                .Where(fields => fields.Length == 3 && fields[0] == kind).ToArray();
            string shownFile = feed + ".shown";
            HashSet<string> shown = new HashSet<string>(File.Exists(shownFile) ? File.ReadAllLines(shownFile) : new string[0]);
            List<string> unseen = entries.Select(fields => kind + ";" + fields[1]).Where(id => !shown.Contains(id)).ToList();
            if (entries.Length == 0 || (!bForceDisplay && unseen.Count == 0))
            {
                return false;
            }
            Console.WriteLine("feeds: " + heading);
            foreach (string[] fields in entries)
            {
                Console.WriteLine("feeds:   {0} {1}", fields[1], fields[2]);
            }
            File.AppendAllLines(shownFile, unseen);
            return true;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows;

namespace TeltaTro.MelsaNex.MiBingGeocode
{
    /// <summary>
    /// Finds the locations of an address with the Bing Maps Locations service (REST, JSON) and
    /// keeps the addresses asked for this session.
    /// </summary>
    public class BingGeocode
    {
        private static readonly List<string> s_history = new List<string>();

        /// <summary>
        /// The Locations service and the Bing Maps key it is asked with.
        /// </summary>
        public static string ServiceUrl { get; set; } = "https://dev.virtualearth.net/REST/v1/Locations";

        public static string Key { get; set; } = string.Empty;

        /// <summary>
        /// The addresses asked before that begin with this text, the latest first.
        /// </summary>
        public virtual ObservableCollection<string> GetHistoryRequests(string address)
        {
            lock (s_history)
            {
                return new ObservableCollection<string>(s_history.Where(request => request.StartsWith(address, StringComparison.CurrentCultureIgnoreCase)));
            }
        }

        /// <summary>
        /// The locations the service finds for the address, in its language (e.g. en-US), of at
        /// least the confidence given (Low, Medium, High).
        /// </summary>
        public virtual List<MiLocation> FindLocations(string address, string lang, string confidence)
        {
            lock (s_history)
            {
                s_history.Remove(address);
                s_history.Insert(0, address);
            }
            string url = string.Format("{0}?query={1}&c={2}&key={3}", ServiceUrl, Uri.EscapeDataString(address), Uri.EscapeDataString(lang), Uri.EscapeDataString(Key));
            string json;
            using (WebClient client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                json = client.DownloadString(url);
            }
            List<MiLocation> locations = new List<MiLocation>();
            Dictionary<string, object> response = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
            foreach (Dictionary<string, object> resourceSet in (ArrayList)response["resourceSets"])
            {
                foreach (Dictionary<string, object> resource in (ArrayList)resourceSet["resources"])
                {
                    if (ConfidenceRank((string)resource["confidence"]) >= ConfidenceRank(confidence))
                    {
                        ArrayList point = (ArrayList)((Dictionary<string, object>)resource["point"])["coordinates"];
                        ArrayList bbox = (ArrayList)resource["bbox"];
                        double south = Convert.ToDouble(bbox[0]), west = Convert.ToDouble(bbox[1]);
                        locations.Add(new MiLocation((string)resource["name"],
                            new Point(Convert.ToDouble(point[1]), Convert.ToDouble(point[0])),
                            new Rect(west, south, Convert.ToDouble(bbox[3]) - west, Convert.ToDouble(bbox[2]) - south)));
                    }
                }
            }
            return locations;
        }

        private static int ConfidenceRank(string confidence)
        {
            return Array.IndexOf(new[] { "Low", "Medium", "High" }, confidence);
        }
    }
}

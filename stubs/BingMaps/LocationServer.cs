// A stand-in of the Bing Maps Locations service (GET /REST/v1/Locations?query=...): it answers
// with the places whose name holds the query, in the service's JSON (name, point [lat, lon], bbox
// [south, west, north, east], confidence: High for the name itself, Medium for a name that begins
// with the query, Low for the others). A place is a line "name;lat;lon;south;west;north;east".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace BingMaps
{
    public class LocationServer
    {
        private readonly string[] _places;
        private readonly HttpListener _listener = new HttpListener();

        public LocationServer(string[] places, int port)
        {
            _places = places;
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
        }

        public string Url { get; private set; }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            string query = context.Request.QueryString["query"];
            // Any key parameter is ignored here, whereas the real Locations service refuses a
            // request that lacks a valid Bing Maps key.
            if (context.Request.Url.AbsolutePath != "/REST/v1/Locations" || string.IsNullOrEmpty(query))
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            List<object> resources = new List<object>();
            foreach (string[] place in _places.Select(line => line.Split(';')).Where(fields => fields.Length == 7))
            {
                string name = place[0];
                if (name.IndexOf(query, StringComparison.CurrentCultureIgnoreCase) < 0)
                {
                    continue;
                }
                double[] numbers = place.Skip(1).Select(field => double.Parse(field, CultureInfo.InvariantCulture)).ToArray();
                resources.Add(new Dictionary<string, object>
                {
                    { "name", name },
                    { "point", new Dictionary<string, object> { { "type", "Point" }, { "coordinates", new[] { numbers[0], numbers[1] } } } },
                    { "bbox", numbers.Skip(2).ToArray() },
                    { "confidence", string.Equals(name, query, StringComparison.CurrentCultureIgnoreCase) ? "High"
                        : name.StartsWith(query, StringComparison.CurrentCultureIgnoreCase) ? "Medium" : "Low" }
                });
            }
            // This reply carries only statusCode and resourceSets, whereas the real service also
            // sends fields such as statusDescription, authenticationResultCode and traceId, and
            // gives each resource more, such as address and geocodePoints.
            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                { "statusCode", 200 },
                { "resourceSets", new[] { new Dictionary<string, object> { { "estimatedTotal", resources.Count }, { "resources", resources } } } }
            };
            byte[] body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(reply));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}

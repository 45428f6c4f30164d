// A stand-in of a WFS 1.0 service: GetFeature asked by GET (SERVICE=WFS&REQUEST=GetFeature&
// TYPENAME=...) or posted (wfs:GetFeature with a wfs:Query of a typeName, narrowed by an ogc:Filter
// of ogc:FeatureId elements) is answered with the features of that type as a GML 2
// wfs:FeatureCollection of points (elements app:type, the type without its prefix); anything else
// with a ServiceExceptionReport. A feature is a line "type;id;x;y;name".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace WfsServer
{
    /// <summary>
    /// This stub serves only GetFeature and ignores the FEATUREID and MAXFEATURES parameters of a
    /// GET; a WFS 1.0 service also answers GetCapabilities and DescribeFeatureType and honours both
    /// parameters.
    /// </summary>
    public class FeatureServer
    {
        private const string Wfs = "http://www.opengis.net/wfs";
        private const string Gml = "http://www.opengis.net/gml";
        private const string Ogc = "http://www.opengis.net/ogc";
        private readonly string[][] _features;
        private readonly HttpListener _listener = new HttpListener();

        public FeatureServer(string[] features, int port)
        {
            _features = features.Select(line => line.Split(';')).Where(fields => fields.Length == 5).ToArray();
            Url = "http://127.0.0.1:" + port + "/wfs";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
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
            string answer;
            try
            {
                answer = context.Request.HttpMethod == "POST" ? Posted(context.Request) : Asked(context.Request.QueryString);
            }
            catch (XmlException e)
            {
                answer = ExceptionReport("The request is not XML: " + e.Message);
            }
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string Asked(NameValueCollection query)
        {
            if (!string.Equals(query["SERVICE"], "WFS", StringComparison.OrdinalIgnoreCase) || !string.Equals(query["REQUEST"], "GetFeature", StringComparison.OrdinalIgnoreCase))
            {
                return ExceptionReport("Only the WFS request GetFeature is served.");
            }
            return FeatureCollection(query["TYPENAME"], null);
        }

        private string Posted(HttpListenerRequest request)
        {
            XmlDocument document = new XmlDocument();
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                document.LoadXml(reader.ReadToEnd());
            }
            // Only the first wfs:Query is answered here, while a WFS returns the features of every
            // Query in the request.
            XmlElement query = document.DocumentElement.LocalName == "GetFeature" ? (XmlElement)document.DocumentElement.GetElementsByTagName("Query", Wfs)[0] : null;
            if (query == null)
            {
                return ExceptionReport("Only the WFS request GetFeature is served.");
            }
            XmlNodeList ids = query.GetElementsByTagName("FeatureId", Ogc);
            // Only ogc:FeatureId narrows the result here: a filter with no FeatureId selects
            // nothing, where a WFS would evaluate its property comparisons.
            HashSet<string> selected = query.GetElementsByTagName("Filter", Ogc).Count > 0
                ? new HashSet<string>(ids.Cast<XmlElement>().Select(id => id.GetAttribute("fid")))
                : null;
            return FeatureCollection(query.GetAttribute("typeName"), selected);
        }

        private string FeatureCollection(string typeName, HashSet<string> selected)
        {
            string[][] features = _features.Where(feature => feature[0] == typeName).ToArray();
            if (features.Length == 0)
            {
                return ExceptionReport("Unknown feature type " + typeName + ".");
            }
            StringBuilder answer = new StringBuilder();
            answer.AppendFormat("<wfs:FeatureCollection xmlns:wfs=\"{0}\" xmlns:gml=\"{1}\" xmlns:app=\"http://127.0.0.1/app\">", Wfs, Gml);
            foreach (string[] feature in features.Where(feature => selected == null || selected.Contains(feature[1])))
            {
                answer.AppendFormat("<gml:featureMember><app:{0} fid=\"{1}\"><app:name>{4}</app:name><app:geometry><gml:Point><gml:coordinates>{2},{3}</gml:coordinates></gml:Point></app:geometry></app:{0}></gml:featureMember>",
                    feature[0].Substring(feature[0].IndexOf(':') + 1), feature[1], feature[2], feature[3], System.Security.SecurityElement.Escape(feature[4]));
            }
            answer.Append("</wfs:FeatureCollection>");
            return answer.ToString();
        }

        private static string ExceptionReport(string text)
        {
            return "<ServiceExceptionReport xmlns=\"" + Ogc + "\" version=\"1.2.0\"><ServiceException>" + System.Security.SecurityElement.Escape(text) + "</ServiceException></ServiceExceptionReport>";
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.MiWFS
{
    /// <summary>
    /// One exchange with a WFS service: a GET of a URL or a POST of a request file, its answer
    /// written to a file. An answer that is the service's exception report throws
    /// WfsExceptionReportException with the report's text; an exchange that fails throws
    /// WfsCommunicateException.
    /// </summary>
    public class WfsCommunicate
    {
        private readonly string _getUrl;
        private readonly string _postUrl;
        private readonly int _receiveTimeout;
        private readonly int _requestTimeout;

        /// <param name="getUrl">The URL a Get asks.</param>
        /// <param name="postUrl">The URL a Post sends to.</param>
        /// <param name="owner">The window the exchange is made for.</param>
        /// <param name="receiveTimeout">Seconds to wait for each part of the answer (0: no limit of ours).</param>
        /// <param name="requestTimeout">Seconds to connect and send the request (0: no limit of ours).</param>
        public WfsCommunicate(string getUrl, string postUrl, IntPtr owner, int receiveTimeout, int requestTimeout)
        {
            _getUrl = getUrl;
            _postUrl = postUrl;
            _receiveTimeout = receiveTimeout;
            _requestTimeout = requestTimeout;
        }

        public void Get(string responseFile)
        {
            Exchange(_getUrl, null, responseFile);
        }

        /// <summary>
        /// Posts the request file (XML); the file is deleted afterwards unless keepTempFiles.
        /// </summary>
        public void Post(string postFile, string responseFile, bool keepTempFiles)
        {
            try
            {
                Exchange(_postUrl, File.ReadAllBytes(postFile), responseFile);
            }
            finally
            {
                if (!keepTempFiles)
                {
                    File.Delete(postFile);
                }
            }
        }

        private void Exchange(string url, byte[] body, string responseFile)
        {
            HttpWebRequest request;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
            }
            catch (Exception e)
            {
                throw new WfsCommunicateException(e.Message, e);
            }
            if (_requestTimeout > 0)
            {
                request.Timeout = _requestTimeout * 1000;
            }
            if (_receiveTimeout > 0)
            {
                request.ReadWriteTimeout = _receiveTimeout * 1000;
            }
            try
            {
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "text/xml; charset=utf-8";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                {
                    Save(response, responseFile);
                }
            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    throw new WfsCommunicateException(e.Message, e);
                }
                using (WebResponse response = e.Response)
                {
                    Save(response, responseFile);
                }
                if (ReadExceptionReport(responseFile) == null)
                {
                    throw new WfsCommunicateException(e.Message, e);
                }
            }
            string report = ReadExceptionReport(responseFile);
            if (report != null)
            {
                throw new WfsExceptionReportException(report);
            }
        }

        private static void Save(WebResponse response, string responseFile)
        {
            using (Stream input = response.GetResponseStream())
            using (FileStream output = new FileStream(responseFile, FileMode.Create, FileAccess.Write))
            {
                input.CopyTo(output);
            }
        }

        /// <summary>
        /// The texts of the exceptions when the answer is an exception report (WFS 1.0's
        /// ServiceExceptionReport, OWS's ExceptionReport), one a line; null for any other answer.
        /// </summary>
        private static string ReadExceptionReport(string responseFile)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(responseFile))
                {
                    reader.MoveToContent();
                    if (reader.LocalName != "ServiceExceptionReport" && reader.LocalName != "ExceptionReport")
                    {
                        return null;
                    }
                    StringBuilder text = new StringBuilder();
                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element && (reader.LocalName == "ServiceException" || reader.LocalName == "ExceptionText"))
                        {
                            text.AppendLine(reader.ReadElementContentAsString().Trim());
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                    return text.ToString().Trim();
                }
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// The service answered with an exception report; the message is its text.
        /// </summary>
        public class WfsExceptionReportException : Exception
        {
            public WfsExceptionReportException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// The service could not be reached or did not answer as a service.
        /// </summary>
        public class WfsCommunicateException : Exception
        {
            public WfsCommunicateException(string message, Exception inner)
                : base(message, inner)
            {
            }
        }
    }
}

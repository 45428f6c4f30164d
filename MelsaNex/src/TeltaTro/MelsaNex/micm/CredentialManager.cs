using System;
using System.Net;

namespace TeltaTro.MelsaNex.micm
{
    /// <summary>
    /// The proxy the program's web requests go through, and the check that a server answers a
    /// request made with it and the user's credentials.
    /// </summary>
    public class CredentialManager
    {
        private static readonly CredentialManager _defaultCredentialManager = new CredentialManager();

        public static CredentialManager DefaultCredentialManager
        {
            get { return _defaultCredentialManager; }
        }

        public IWebProxy Proxy { get; set; }

        /// <summary>
        /// Requests uri through the proxy with the user's credentials (timeouts in seconds, 0 for
        /// the default); a refused or failed request throws its WebException. The program has no
        /// credentials dialog: owner and prompt are not used.
        /// </summary>
        public void Authenticate(IntPtr owner, Uri uri, int requestTimeout, int readTimeout, bool prompt)
        {
            HttpWebRequest request = CreateRequest(uri, requestTimeout, readTimeout);
            using (request.GetResponse())
            {
            }
        }

        /// <summary>
        /// A GET request of uri through the proxy with the user's credentials.
        /// </summary>
        public HttpWebRequest CreateRequest(Uri uri, int requestTimeout, int readTimeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            if (Proxy != null)
            {
                request.Proxy = Proxy;
            }
            request.Credentials = CredentialCache.DefaultCredentials;
            if (requestTimeout > 0)
            {
                request.Timeout = requestTimeout * 1000;
            }
            if (readTimeout > 0)
            {
                request.ReadWriteTimeout = readTimeout * 1000;
            }
            return request;
        }
    }
}

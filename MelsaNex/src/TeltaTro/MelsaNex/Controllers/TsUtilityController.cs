using System;
using System.IO;
using System.Net;
using TeltaTro.MelsaNex.micm;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// Fetches a tile server's tiles through the program's proxy with the user's credentials.
    /// </summary>
    public class TsUtilityController
    {
        /// <summary>
        /// Writes what the server answers for uri into file (its folder made when missing); a
        /// failed request throws its WebException and leaves no file.
        /// </summary>
        public void DownloadFile(Uri uri, string file, int requestTimeout, int readTimeout)
        {
            HttpWebRequest request = CredentialManager.DefaultCredentialManager.CreateRequest(uri, requestTimeout, readTimeout);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string part = file + ".part";
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(part))
            {
                input.CopyTo(output);
            }
            File.Delete(file);
            File.Move(part, file);
        }
    }
}

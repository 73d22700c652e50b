using System;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace Host.Internal
{
    /// <summary>Receives the progress messages of a long task (custom tests).</summary>
    internal interface IProgressReporter
    {
        void ReportProgress(string message);
    }

    /// <summary>Posts a request (JSON text) to the vendor's server and reads the number it answers with.</summary>
    internal class HttpPoster
    {
        /// <summary>The server of the setting VendorServer when none is set: this machine.</summary>
        private const string DefaultServer = "http://127.0.0.1:8088/";

        /// <summary>
        /// The URL on the server of the setting VendorServer (appSettings "VELTELIX.Base.VendorServer" or
        /// VELTELIX_BASE_VENDORSERVER; by default this machine): the vendor's own servers are never called.
        /// </summary>
        public static string Resolve(string url)
        {
            Uri server = new Uri(AppSetting.Get(ConfigKey.VendorServer) ?? DefaultServer);
            return new Uri(server, new Uri(url).PathAndQuery).ToString();
        }

        public static int Post(string url, string request)
        {
            string reply;
            return Post(url, request, out reply);
        }

        /// <summary>Posts the request; returns the number the server answers with (0 when it answers none).</summary>
        public static int Post(string url, string request, out string reply)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                reply = client.UploadString(Resolve(url), request);
            }
            int result;
            return int.TryParse(reply.Trim(), out result) ? result : 0;
        }
    }

    /// <summary>Extracts a zip file (System.IO.Compression).</summary>
    internal class ZipExtractor
    {
        public void Extract(string zipPath, string folder, IProgressReporter reporter)
        {
            ZipFile.ExtractToDirectory(zipPath, folder);
        }
    }
}

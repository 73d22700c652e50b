using System;
using System.Web;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>
    /// The Downloader's renderer: a file's download URL is a ticket ("physical path|save-as name", signed, see
    /// WebControlAdapter.EncryptTicket) for the download handler ("dl", DynamicDownloadHandler.SendFile).
    /// </summary>
    internal class DownloaderRenderer : WebControlAdapter, IStyledRenderer
    {
        private Downloader Downloader
        {
            get { return (Downloader)HostControl; }
        }

        /// <summary>The download URL of a file (the Downloader's FilePath and SaveAsFileName).</summary>
        public override string BuildScript(System.Web.UI.Control control, string filePath, string saveAsFileName)
        {
            if (filePath.StartsWith("~"))
                filePath = HttpContext.Current.Server.MapPath(filePath);
            return DownloadHandler.GetDownloadUrl(control, EncryptTicket(filePath + "|" + saveAsFileName));
        }

        /// <summary>The source of the download frame: the file's download URL (or the Downloader's Url).</summary>
        public override string GetTagName()
        {
            Downloader downloader = Downloader;
            if (StringHelpers.IsNonEmpty(downloader.Url))
                return downloader.Url;
            if (StringHelpers.IsNonEmpty(downloader.FilePath))
                return BuildScript(downloader, downloader.FilePath, downloader.SaveAsFileName);
            return "about:blank";
        }
    }
}

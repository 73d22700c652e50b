/*
 * Serves one request from the embedded preview browser by parsing its URL, rejecting unsafe paths,
 * and dispatching on the path to one of four responders. These return rendered control content
 * looked up by id, a fixed loading page, the preview HTML page, or a file under
 * PreviewService.HostDirectory. Each responder ends in SendBytes, which sets the status, content
 * type and byte length on the response before writing the body. An exception during dispatch is
 * logged and turned into a 400 error page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Borders.Internal;
using VELTELIX.Web;
using VELTELIX.WebBrowser;


namespace Borders.Internal
{
    class PreviewRequestHandler
    {
        public PreviewRequestHandler(Request request, Response response)
        {
            this._response = response;
            _url = request.Url;
            int i = _url.IndexOf("://");
            if (i > 0)
            {
                _scheme = _url.Substring(0, i);
                _url = _url.Substring(i + 2);
            }

            i = _url.IndexOf("?");
            if (i >= 0)
            {
                _path = _url.Substring(0, i);
                _queryString = _url.Substring(i + 1);
            }
            else
            {
                _path = _url;
            }
        }

        public void HandleRequest()
        {
            // Outer guard: an exception escaping DoGenerate, such as one thrown while sending its
            // own error page, still leads to another 400 attempt.
            try
            {
                DoGenerate();
            }
            catch
            {
                SendError(400);
            }
        }

        void DoGenerate()
        {
            if (!IsValidPath(_path))
            {
                SendError(400);
                return;
            }

            try
            {
                // BeginRequest receives the URL without its scheme, plus the current host
                // directory. EndRequest runs only when the chosen responder returns normally.
                DesignHost.Instance.BeginRequest(_url, PreviewService.HostDirectory);

                // The two substring checks run before the exact comparison, so a path containing
                // eo_web.ashx is treated as a content request even under /localhost/.
                if (_path.IndexOf("eo_web.ashx") >= 0)
                {
                    ProcessPreviewRequest(_url);
                }
                else if (_path.IndexOf("__eo_preview_loading.aspx") >= 0)
                {
                    ProcessLoadingPageRequest();
                }
                else if (_path.Trim() == LOCALHOST_PATH_MAIN)
                {
                    WriteTextStaticPage();
                }
                else
                {
                    GenerateStaticPage();
                }

                DesignHost.Instance.EndRequest();
            }
            catch (Exception error)
            {
                Logger.Log(error.Message);
                SendError(400);
            }
        }

        bool IsValidPath(string path)
        {
            if (_path == null) return false;
            // Rejects paths containing %, <, >, $, : or "..", such as "/localhost/../x", before
            // they can reach Path.Combine in GenerateStaticPage.
            if (_path.IndexOfAny(INVALID_PATH_CHARS) >= 0) return false;
            if (_path.IndexOf("..") >= 0) return false;
            return true;
        }

        void ProcessPreviewRequest(string url)
        {
            // The id is the text after "id=" up to the next & or the end of the URL. For
            // ".../eo_web.ashx?id=abc&t=1" the id is "abc".
            int aIdStart = url.IndexOf("id=");
            aIdStart += 3;
            int aIdEnd = url.IndexOf("&", aIdStart);
            if (aIdEnd < 0)
            {
                aIdEnd = url.Length;
            }

            string aID = url.Substring(aIdStart, aIdEnd - aIdStart);

            string aContentType = null;
            MemoryStream content = null;

            DesignHost.Instance.SelectContent(aID);
            PreviewRenderContext xPreviewContent = DesignHost.Instance.CurrentContext;

            if (xPreviewContent != null)
            {
                aContentType = xPreviewContent.ContentType;
                content = xPreviewContent.Content;
            }

            // Without a context or a type, the type defaults to text/HTML. Without content,
            // nothing is written to the response.
            if (aContentType == null)
            {
                aContentType = "text/HTML";
            }

            if (content != null)
            {
                byte[] aContent = content.ToArray();
                SendBytes(200, aContent, aContentType);

            }

        }

        void ProcessLoadingPageRequest()
        {
            string aHtml =
            @"
<HTML>
	<BODY>
	Loading preview...
	</BODY>
</HTML>
";
            SendText(200, "text/html", aHtml);
        }

        void WriteTextStaticPage()
        {
            string aHTML = PreviewService.GetInstance().GetPreviewHtml();

            SendText(200, "text/html", aHTML);
        }

        void GenerateStaticPage()
        {
            string aPath = _path;

            if (aPath != null && aPath.Length > 0)
            {
                // Removes every "/localhost/" occurrence and then any leading slashes, so
                // "/localhost/img/a.png" becomes "img/a.png". Without the trim, Path.Combine would
                // treat a rooted path as absolute and ignore HostDirectory.
                aPath = aPath.Replace(LOCALHOST_BASE_STRING, string.Empty);
                if (aPath.Length > 0 && (aPath[0] == '\\' || aPath[0] == '/'))
                {
                    aPath = aPath.TrimStart('\\', '/');
                }
            }

            if (PreviewService.HostDirectory != null)
            {
                aPath = Path.Combine(PreviewService.HostDirectory, aPath);
            }

            ServeFile(aPath, false);
        }

        static string GetContentTypeByExtension(string path)
        {
            string aResult = "text/html";
            int i = path.LastIndexOf('.');

            if (i >= 0)
            {
                string anExtension = path.Substring(i);

                // The match is exact and case-sensitive on the extension, dot included. ".PNG" and
                // unlisted types such as ".css" are therefore sent as text/html.
                switch (anExtension)
                {
                    case ".js":
                        aResult = "application/x-javascript";
                        break;
                    case ".gif":
                        aResult = "image/gif";
                        break;
                    case ".jpg":
                        aResult = "image/jpeg";
                        break;
                    case ".png":
                        aResult = "image/png";
                        break;
                    default:
                        aResult = "text/html";
                        break;
                }
            }
            return aResult;
        }

        public void ServeFile(string filePath, bool nonCacheable)
        {
            // A missing file produces the 404 error page instead of an exception from
            // ReadAllBytes.
            if (!File.Exists(filePath))
            {
                SendError(404);
                return;
            }

            byte[] aFileContent = File.ReadAllBytes(filePath);
            string aContentType = GetContentTypeByExtension(filePath);
            SendBytes(200, aFileContent, aContentType);
        }

        public void SendError(int statusCode, string errorMessage)
        {
            // Doubled braces escape the CSS braces for string.Format. A null message is formatted
            // as empty text.
            string aHTML = string.Format(
    @"
<HTML>
	<HEAD>
		<STYLE>
        	body {{font-family:'Verdana';font-weight:normal;font-size: 8pt;color:black;}} 
		</STYLE>
	</HEAD>
	<BODY>
		An error occured while previewing. <BR>
		Error Code: {0}<BR>
		Error Message: {1}<BR>
	</BODY>
</HTML>", statusCode, errorMessage
    );
            SendText(statusCode, "text/html", aHTML);
        }

        public void SendError(int statusCode)
        {
            SendError(statusCode, null);
        }

        public void SendText(int statusCode, string contentType, string content)
        {
            if (content == null)
            {
                content = string.Empty;
            }

            // The body is encoded as UTF-8 and the response encoding is labelled to match, so
            // ContentLength counts bytes rather than characters.
            byte[] aContentBytes = System.Text.Encoding.UTF8.GetBytes(content);
            _response.ContentEncoding = "UTF-8";
            SendBytes(statusCode, aContentBytes, contentType);
        }

        public void SendBytes(int statusCode, byte[] content, string contentType)
        {
            // Headers are set before the body is written, and the length comes from the byte array
            // actually sent.
            WriteHeader(statusCode, contentType, content.Length);
            _response.Write(content);

            return;
        }

        void WriteHeader(int statusCode, string contentType, int contentLength)
        {
            _response.StatusCode = statusCode;
            _response.ContentType = contentType;
            _response.ContentLength = contentLength;
        }

        private VELTELIX.WebBrowser.Response _response;
        private string _url;
        private string _scheme;
        private string _path;
        private string _queryString;

        const string LOCALHOST_PATH_MAIN = "/localhost/main.html";
        const string LOCALHOST_BASE_STRING = "/localhost/";

        static char[] INVALID_PATH_CHARS = new char[] { '%', '>', '<', '$', ':' };
    }
}

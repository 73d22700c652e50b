using System;
using VELTELIX.Web;
using System.Web;
using System.Drawing.Imaging;
using System.Resources;
using System.Web.UI;

namespace App.Internal {
    /// <summary>
    /// Class StyleRequest describes a request made to the resident HttpHandler.
    /// </summary>
    internal class StyleRequest {
        private HttpRequest request;
        private BrowserProfile browser;
        private Guid id;
        private string handlerPath;
        private DateTime ifModifiedSince;
        private string eTag;

        // Construct a web resource
        private StyleRequest(HttpRequest request, Guid id, string type) {
            this.request = request;
            this.browser = new BrowserProfile(request);
            this.id = id;
            this.handlerPath = type;
        }

        public static StyleRequest FromGuidString(string webResourceId) {
            Guid id;
            try {
                id = new Guid(webResourceId);
            } catch {
                return null;
            }
            StyleRequest r = new StyleRequest(null, id, null);
            r.ifModifiedSince = DateTime.MinValue;
            return r;
        }

        public static bool IsHandlerUrl(string url) {
            url = url.ToLower();
            return url.IndexOf("eo_web.ashx?id=") >= 0;
        }

        public static StyleRequest Parse(HttpRequest request, bool forNonAshx) {
            string resType = null;
            string url = request.RawUrl;

            // Parse out the resource type
            string url2 = url.ToLower();
            string WR_ASHX_PATH = "eo_web.ashx?id=";
            if (forNonAshx)
                WR_ASHX_PATH = ".ashx?id=";

            int pos = url2.IndexOf(WR_ASHX_PATH);
            if (pos < 0)
                return null;

            resType = url.Substring(pos + WR_ASHX_PATH.Length - 4);

            // Create web resource ID
            string possibleId = request.QueryString["id"];
            Guid id;
            try {
                if (possibleId == "emoticon")
                    possibleId = "85A074AF-9170-4714-B85A-6FD57ACD8707";
                else if (possibleId == "tn")
                    possibleId = "D8EBC38A-4237-4395-8227-8B234EC3EF12";
                if (possibleId.Length > 36)
                    possibleId = possibleId.Substring(0, 36);
                id = new Guid(possibleId);
            } catch {
                return null;
            }

            // Construct one
            StyleRequest webResource = new StyleRequest(request, id, resType);

            // Get If-Modified-Since
            string ims = request.Headers["If-Modified-Since"];
            if (ims != null && ims != string.Empty) {
                DateTime imsDate;
                if (HttpDateHelper.TryParse(ims, out imsDate)) {
                    webResource.ifModifiedSince = imsDate;
                } else {
                    webResource.ifModifiedSince = DateTime.MinValue;
                }
            }

            // Get the If-None-Match
            string ifNonMatch = request.Headers["If-None-Match"];
            if (ifNonMatch == string.Empty)
                ifNonMatch = null;

            webResource.eTag = ifNonMatch;
            return webResource;
        }

#region Properties

        // HTTP request that triggered this web resource
        public HttpRequest Request {
            get {
                return this.request;
            }
        }

        public BrowserProfile Context {
            get {
                return this.browser;
            }
        }

        /// <summary>
        /// Gets the ID of the web resource.
        /// </summary>
        public Guid Id {
            get {
                return this.id;
            }
        }

        /// <summary>
        /// Gets the part of the request URL that follows the handler name.
        /// </summary>
        public string HandlerPath {
            get {
                return this.handlerPath;
            }
        }

        /// <summary>
        /// Gets the If-Modified-Since date (if any) that client presented in this request.
        /// </summary>
        public DateTime IfModifiedSince {
            get {
                return this.ifModifiedSince;
            }
        }

        /// <summary>
        /// Gets the If-None-Match header (if any) that client presented in this request.
        /// </summary>
        public string ETag {
            get {
                return this.eTag;
            }
        }
#endregion
    }
}

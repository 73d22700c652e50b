using System;
using System.Web;
using System.Drawing.Imaging;
using VELTELIX.Web;

namespace App.Internal {
    /// <summary>
    /// Abstract class CachedResource is a persistent web resource
    /// that is served for a StyleRequest.
    /// </summary>
    abstract internal class CachedResource {
        private string key;
        public CachedResource(string type) {
            this.key = type;
        }

        /// <summary>
        /// Gets the key this web resource was created with.
        /// </summary>
        public string Key {
            get {
                return this.key;
            }
        }

        /// <summary>
        /// This is the core function of web resource. Implementor
        /// must implement this function to fill the response
        /// with content it wants to emit.
        /// </summary>
        /// <param name="request">The current request.</param>
        /// <param name="response">The HttpResponse that will
        /// be modified.</param>
        /// <param name="validationData">
        /// Optional validation data passed to Render.
        /// </param>
        protected abstract void WriteContent(StyleRequest request, HttpResponse response, object validationData);

        public static DateTime TruncateToSeconds(DateTime time) {
            // HTTP does not support milliseconds. Clear it.
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        }

        public abstract bool IsEnabled();

        protected virtual DateTime GetLastModified(HttpServerUtility svrUtil, StyleRequest request) {
            return new DateTime(2000, 1, 1);
        }

        protected virtual string GetETag(HttpServerUtility svrUtil, StyleRequest request) {
            DateTime lastChanged = TruncateToSeconds(this.GetLastModified(svrUtil, request));
            string resType = request.HandlerPath.ToLower();
            return HttpDateHelper.Format(lastChanged) + "-" + resType;
        }

        /// <summary>
        /// Utility to check if client-cached version is still valid. This is important to avoid useless
        /// download during web resource access.
        /// </summary>
        /// <param name="request">Current web resource request.</param>
        public virtual bool IsNotModified(StyleRequest request) {
            HttpServerUtility svrUtil = null;
            if (HttpContext.Current != null)
                svrUtil = HttpContext.Current.Server;

            if (svrUtil == null)
                return false;

            // These are invalidations there is no need to go on
            if (request.IfModifiedSince == DateTime.MinValue ||
                request.ETag == null)
                return false;

            // Check the last modified time
            DateTime lastChanged = TruncateToSeconds(this.GetLastModified(svrUtil, request));
            if (lastChanged > request.IfModifiedSince)
                return false;

            return true;
        }

        /// <summary>
        /// Caculate ETAG and last modified header for the given web resource sending out.
        /// </summary>
        /// <param name="svrUtil">The HttpServerUtility object that can help retriving the
        /// optional native time stamp.</param>
        /// <param name="request">The current web resource request object.</param>
        /// <param name="response">The web resource response object. <br/>
        /// The last modified and ETag will be added to it that can help client cache
        /// the response for next access. </param>
        public virtual void SetCacheHeaders(HttpServerUtility svrUtil, StyleRequest request, HttpResponse response) {
            if (svrUtil != null) {
                try {
                    response.Cache.SetLastModified(this.GetLastModified(svrUtil, request));
                    response.Cache.SetETag(this.GetETag(svrUtil, request));
                } catch {
                }
            }
        }

        /// <summary>
        /// Whether this resource requires refresh.
        /// </summary>
        public virtual bool RequiresRefresh {
            get {
                return false;
            }
        }

        /// <summary>
        /// The main interface to invoke a persistent web resource.
        /// </summary>
        public void Render(StyleRequest request, HttpResponse response, object validationData) {
            this.WriteContent(request, response, validationData);
        }
    }
}

namespace VELTELIX.WebBrowser
{
    using System.Collections.Specialized;
    using App.Internal;

    /// <summary>
    /// A request the view loads: passed to BeforeRequestLoad handlers and ResourceHandlers, or built by the
    /// caller and loaded with WebView.LoadRequest.
    /// </summary>
    public class Request
    {
        private NetworkRequest request;

        /// <summary>
        /// Creates a GET request for the URL.
        /// </summary>
        public Request(string url)
        {
            request = new NetworkRequest();
            request.Url = url;
        }

        internal Request(NetworkRequest request)
        {
            this.request = request;
        }

        internal NetworkRequest NetworkRequest { get { return request; } }

        public string Url { get { return request.Url; } set { request.Url = value; } }

        public string BaseUrl { get { return request.BaseUrl; } }

        public string Method { get { return request.Method; } set { request.Method = value; } }

        public ResourceType ResourceType { get { return request.ResourceType; } }

        public NameValueCollection Headers { get { return request.Headers; } }

        public PostDataCollection PostData { get { return request.PostData; } }

        public VELTELIX.WebEngine.CookieCollection Cookies { get { return request.Cookies; } }
    }
}

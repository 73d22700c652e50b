namespace VELTELIX.WebBrowser
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using App.Internal;

    /// <summary>
    /// The response a ResourceHandler writes for a request. The body is buffered and handed to the engine when
    /// the handler returns or calls End.
    /// </summary>
    public class Response
    {
        private HeaderCollection headers;
        private VELTELIX.WebEngine.CookieCollection cookies;
        private MemoryStream body = new MemoryStream();
        private int statusCode = 200;
        private string statusText = "OK";
        private string redirectLocation;
        private bool ended;

        /// <summary>
        /// True once the first bytes are written: the header section is then sent and can not change.
        /// </summary>
        internal bool headersSent;

        internal Response() { }

        internal Response(bool headersSent) { this.headersSent = headersSent; }

        public int StatusCode { get { return statusCode; } set { CheckHeaders(); statusCode = value; } }

        public string StatusText { get { return statusText; } set { CheckHeaders(); statusText = value; } }

        public string ContentType { get { return HeaderSet.ContentType; } set { HeaderSet.ContentType = value; } }

        public string ContentEncoding { get { return HeaderSet.ContentEncoding; } set { HeaderSet.ContentEncoding = value; } }

        public int ContentLength { get { return HeaderSet.ContentLength; } set { HeaderSet.ContentLength = value; } }

        public NameValueCollection Headers { get { return HeaderSet; } }

        public VELTELIX.WebEngine.CookieCollection Cookies
        {
            get
            {
                if (cookies == null) cookies = new VELTELIX.WebEngine.CookieCollection(false);
                return cookies;
            }
        }

        public string RedirectLocation { get { return redirectLocation; } set { CheckHeaders(); redirectLocation = value; } }

        public bool HeadersSent { get { return headersSent; } }

        private HeaderCollection HeaderSet
        {
            get
            {
                if (headers == null) headers = new HeaderCollection(this);
                return headers;
            }
        }

        private void CheckHeaders()
        {
            if (headersSent) throw new NotSupportedException("The header section of the Response object has already been sent.");
        }

        internal void OnHeadersChanged() { }

        /// <summary>
        /// Writes bytes of the body.
        /// </summary>
        public void Write(byte[] data)
        {
            if (data == null) return;
            Write(data, 0, data.Length);
        }

        /// <summary>
        /// Writes part of a buffer to the body.
        /// </summary>
        public void Write(byte[] data, int offset, int count)
        {
            if (ended) throw new InvalidOperationException("This Response has already ended.");
            headersSent = true;
            body.Write(data, offset, count);
        }

        /// <summary>
        /// Ends the response.
        /// </summary>
        public void End()
        {
            headersSent = true;
            ended = true;
        }

        internal byte[] GetBody() { return body.ToArray(); }
    }
}

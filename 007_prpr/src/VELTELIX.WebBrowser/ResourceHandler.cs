namespace VELTELIX.WebBrowser
{
    /// <summary>
    /// Serves requests of a view itself (custom schemes, or any URL it matches): register it with
    /// WebView.RegisterResourceHandler.
    /// </summary>
    public abstract class ResourceHandler
    {
        private int timeOutInSeconds;
        private int writeBufferSize;

        protected ResourceHandler() : this(90, 10240) { }

        /// <param name="timeOutInSeconds">How long a request may take before it is canceled.</param>
        /// <param name="writeBufferSize">How many bytes the response buffers before Write waits for the engine.</param>
        protected ResourceHandler(int timeOutInSeconds, int writeBufferSize)
        {
            this.timeOutInSeconds = timeOutInSeconds;
            this.writeBufferSize = writeBufferSize;
        }

        public int TimeOutInSeconds { get { return timeOutInSeconds; } }

        public int WriteBufferSize { get { return writeBufferSize; } }

        /// <summary>
        /// Returns true when this handler serves the request.
        /// </summary>
        public virtual bool Match(Request request) { return true; }

        /// <summary>
        /// Serves the request.
        /// </summary>
        public abstract void ProcessRequest(Request request, Response response);

        /// <summary>
        /// Serves the request of the context (calls ProcessRequest(Request, Response)).
        /// </summary>
        public virtual void ProcessRequest(ResourceHandlerContext context)
        {
            ProcessRequest(context.Request, context.Response);
        }
    }

    /// <summary>
    /// The request and response a ResourceHandler serves, with the view they belong to.
    /// </summary>
    public class ResourceHandlerContext
    {
        internal ResourceHandlerContext() { }

        public Request Request { get; internal set; }

        public Response Response { get; internal set; }
    }
}

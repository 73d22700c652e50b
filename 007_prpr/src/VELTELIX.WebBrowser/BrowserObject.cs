namespace VELTELIX.WebBrowser
{
    using App.Internal;

    /// <summary>
    /// A managed object standing for an object that lives in the engine (identified by a RequestKey through its
    /// BrowserObjectProxy); releasing the proxy tells the engine the ID is free.
    /// </summary>
    public class BrowserObject
    {
        private BrowserObjectProxy proxy;
        private object context;

        internal BrowserObjectProxy Proxy { get { return proxy; } }

        internal object Context { get { return context; } }

        /// <summary>
        /// Attaches the proxy.
        /// </summary>
        internal void AttachProxy(BrowserObjectProxy proxy) { this.proxy = proxy; }

        /// <summary>
        /// Sets the context object the engine's message came with.
        /// </summary>
        internal void SetContext(object context) { this.context = context; }

        /// <summary>
        /// Detaches the proxy when it is released.
        /// </summary>
        internal void DetachProxy() { proxy = null; }
    }
}

/*
 * Wraps one headless web view with its own single-thread runner, creating the view lazily on the
 * first checkout and destroying it once on close. Checkout only marks the slot in use and queues
 * creation. GetWebView blocks until creation has run, then throws if creation failed, an error was
 * set or the view closed. Close can come from the owning host, an app shutdown callback or the
 * view's own Closed event, and the first call wins.
 */
using System;
using VELTELIX.Base;
using VELTELIX.WebBrowser;
using VELTELIX.WebEngine;
using System.Threading;
namespace Pdf.Internal
{
    internal class WebViewSlot
    {
        private VELTELIX.WebEngine.Engine engine;
        private VELTELIX.WebBrowser.WebView webView;
        private bool inUse;
        public bool InUse
        {
            get
            {
                return inUse;
            }
        }
        private bool releasing = false;
        public bool IsReleasing
        {
            get
            {
                return releasing;
            }
        }
        private int closed = 0;
        public bool IsClosed
        {
            get
            {
                return closed != 0;
            }
        }
        private System.Threading.ManualResetEvent createdEvent = new System.Threading.ManualResetEvent(false);
        private System.Nullable<VELTELIX.WebBrowser.WebViewCloseReason> closeReason;
        private string errorMessage;
        private VELTELIX.Base.ThreadRunnerBase threadRunner;
        public WebViewSlot()
        {
            threadRunner = new VELTELIX.Base.ThreadRunnerBase(VELTELIX.Base.ThreadRunnerBase.ThreadRunnerMode.SingleThread, null);
            // Registered on construction so that app shutdown closes the view; Close removes the
            // callback again.
            AppHost.ShutdownCallbacks.Add(OnAppShutdown, AppHost.StopOrder.Shutdown);
        }
        
        private void OnAppShutdown()
        {
            Close(VELTELIX.WebBrowser.WebViewCloseReason.Unknown);
        }
        
        /// <summary>
        /// Returns false when the slot is in use. Otherwise it marks the slot in use and returns
        /// true before the view exists. disableJavaScript and offscreen only take effect when the
        /// view is first created, and later checkouts reuse the existing view as it is.
        /// </summary>
        public bool Checkout(VELTELIX.WebEngine.Engine engine, bool disableJavaScript, bool offscreen = false)
        {
            if (InUse || IsReleasing)
            {
                return false;
            }

            if (webView == null)
            {
                this.engine = engine;
                closeReason = null;
                Log.Write("Checkout WebView on engine " + engine.GetDescription());
                threadRunner.Post(delegate
                {
                    try
                    {
                        webView = new VELTELIX.WebBrowser.WebView(WebViewMode.Headless, offscreen);
                        webView.Engine = engine;
                        WebViewOptions options = engine.Options.GetDefaultWebViewOptions();
                        if (options == null)
                            options = new WebViewOptions();
                        if (disableJavaScript)
                            options.AllowJavaScript = false;
                        webView.SetOptions(options);
                        webView.RegisterResourceHandler(notFoundHandler);
                        webView.Closed += new VELTELIX.WebBrowser.WebViewClosedEventHandler(OnWebViewClosed);
                        webView.Create(IntPtr.Zero);
                    }
                    catch (Exception ex)
                    {
                        // A creation failure is kept and the event is still set, so GetWebView
                        // reports the failure instead of waiting forever.
                        createError = ex;
                    }

                    createdEvent.Set();
                });
            }

            inUse = true;
            return true;
        }
        
        /// <summary>
        /// A close raised by the view routes to Close, so the slot is marked closed and its host
        /// replaces it on a later Acquire.
        /// </summary>
        private void OnWebViewClosed(object sender, VELTELIX.WebBrowser.WebViewClosedEventArgs e)
        {
            Close(e.Reason);
        }
        
        public VELTELIX.WebBrowser.WebView GetWebView()
        {
            createdEvent.WaitOne();
            ThrowIfFailed();
            return webView;
        }
        
        public void Release()
        {
            inUse = false;
        }
        
        public void Close(VELTELIX.WebBrowser.WebViewCloseReason reason)
        {
            // Interlocked.Exchange lets only the first caller through; later calls, with any
            // reason, change nothing.
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            closeReason = reason;
            AppHost.ShutdownCallbacks.Remove(OnAppShutdown);
            threadRunner.Post(DestroyView);
        }

        internal class NotFoundResourceHandler : ResourceHandler
        {
            public override bool Match(VELTELIX.WebBrowser.Request request)
            {
                // Both the URL and the prefix are lowercased, so the match ignores case.
                if (request.Url.ToLower().StartsWith(notSetUrl))
                    return true;
                return false;
            }
            
            public override void ProcessRequest(VELTELIX.WebBrowser.Request request, VELTELIX.WebBrowser.Response response)
            {
                // Answers with an empty 404 response.
                response.StatusCode = 404;
                response.End();
            }

            private string notSetUrl = "file:///HtmlToPdf.Options.BaseUrl/NotSet".ToLower();
            public NotFoundResourceHandler() : base(90, 10240)
            {
            }
        }
        
        private void DestroyView()
        {
            // Errors from Destroy are swallowed, so the runner is still stopped.
            if (webView != null)
            {
                try
                {
                    webView.Destroy();
                }
                catch
                {
                }
            }

            threadRunner.Stop(false);
        }
        
        /// <summary>
        /// Stores the message and throws at once; a creation error, if present, is reported first.
        /// </summary>
        public void SetError(string message)
        {
            errorMessage = message;
            ThrowIfFailed();
        }
        private static NotFoundResourceHandler notFoundHandler = new NotFoundResourceHandler();

        /// <summary>
        /// True for exactly the conditions that make ThrowIfFailed throw.
        /// </summary>
        public bool HasFault
        {
            get
            {
                if (createError != null)
                    return true;
                if (errorMessage != null)
                    return true;
                return closeReason.HasValue;
            }
        }
        private Exception createError;
        public void ThrowIfFailed()
        {
            if (createError != null)
                Fail("Failed to create WebView", createError);
            if (errorMessage != null)
                Fail(errorMessage);
            if (closeReason.HasValue)
                Fail(string.Format("WebView is closed. Reason: {0}", closeReason.Value.ToString()));
        }
        
        /// <summary>
        /// engine is null if the slot was never checked out.
        /// </summary>
        private void Fail(string message, Exception inner = null)
        {
            throw new EngineException(engine, message, inner);
        }
    }
}

namespace VELTELIX.WebBrowser
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using VELTELIX.Base;

    /// <summary>
    /// A navigation of a WebView (LoadUrl, LoadHtml, Reload). Done when the page has loaded or failed:
    /// ErrorCode tells which, HttpStatusCode gives the server's status.
    /// </summary>
    public class NavigationTask : WaitableTask, INavigationResult
    {
        private static int lastId;
        private static Dictionary<int, NavigationTask> pending = new Dictionary<int, NavigationTask>();

        private int id;
        private WebView webView;
        private string url;
        private ErrorCode errorCode;
        private int httpStatusCode;

        internal NavigationTask(WebView webView, string url)
        {
            this.webView = webView;
            this.url = url;
            id = Interlocked.Increment(ref lastId);
            lock (pending) pending[id] = this;
        }

        /// <summary>
        /// Finds a task that has not finished yet.
        /// </summary>
        internal static NavigationTask FromId(int id)
        {
            NavigationTask task;
            lock (pending) pending.TryGetValue(id, out task);
            return task;
        }

        public int ID { get { return id; } }

        public WebView WebView { get { return webView; } }

        /// <summary>
        /// The URL loaded (the final one once done).
        /// </summary>
        public string Url { get { return url; } internal set { url = value; } }

        public ErrorCode ErrorCode { get { return errorCode; } }

        public int HttpStatusCode { get { return httpStatusCode; } }

        internal void Complete(string finalUrl, int statusCode)
        {
            url = finalUrl;
            httpStatusCode = statusCode;
            Finish();
        }

        internal void Fail(ErrorCode code)
        {
            errorCode = code;
            Finish();
        }

        private void Finish()
        {
            lock (pending) pending.Remove(id);
            SetResult(this);
        }
    }

    /// <summary>
    /// A script queued with WebView.QueueScriptTask; Result holds the script's value once done.
    /// </summary>
    public class ScriptTask : WaitableTask
    {
        private string script;

        internal ScriptTask(string script) { this.script = script; }

        public string Script { get { return script; } }
    }
}

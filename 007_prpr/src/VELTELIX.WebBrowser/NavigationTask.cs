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
        private static Dictionary<int, NavigationTask> pending = new Dictionary<int, NavigationTask>();

        private WebView webView;
        private string url;
        private ErrorCode errorCode;
        private int httpStatusCode;

        internal NavigationTask(WebView webView, string url)
        {
            this.webView = webView;
            this.url = url;
            lock (pending) pending[ID] = this;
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

        /// <summary>
        /// The task failed with an exception (the view or its engine went away), not with a network error.
        /// </summary>
        internal bool HasException()
        {
            return Exception != null;
        }

        /// <summary>
        /// Throws the exception the task failed with.
        /// </summary>
        internal void RethrowException()
        {
            throw new Exception(Exception.Message, Exception);
        }

        internal void Abort(Exception error)
        {
            lock (pending) pending.Remove(ID);
            SetException(error);
        }

        private void Finish()
        {
            lock (pending) pending.Remove(ID);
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

namespace VELTELIX.WebBrowser
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Threading;
    using App.Internal;
    using Host.Internal;
    using VELTELIX.Base;
    using VELTELIX.WebEngine;

    /// <summary>
    /// A browser view running on an Engine. It sends its requests (create, load, run script, resize, measure,
    /// renderer commands) to the engine with Engine.SendRequest and gets the engine's messages (requests to
    /// serve, load completed or failed) through Engine.messageHandler.
    /// </summary>
    public class WebView
    {
        private const int CallTimeoutMs = 300 * 1000;

        private static int lastId;
        private static Dictionary<int, WebView> views = new Dictionary<int, WebView>();

        private int id;
        private WebViewMode mode;
        private WebViewFlags flags;
        private bool offscreen;
        private VELTELIX.WebEngine.Engine engine;
        private WebViewOptions options;
        private List<ResourceHandler> resourceHandlers = new List<ResourceHandler>();
        private Shortcut[] shortcuts;
        private string jsInitCode;
        private string url = "about:blank";
        private string title = string.Empty;
        private Size size = new Size(800, 600);
        private bool created;
        private NavigationTask lastTask;
        private Request lastRequest;
        private string lastHtml;

        /// <summary>
        /// True once the view is destroyed.
        /// </summary>
        internal bool destroyed;

        static WebView()
        {
            VELTELIX.WebEngine.Engine.messageHandler += OnEngineMessage;
        }

        public WebView(WebViewMode mode, bool offscreen)
        {
            this.mode = mode;
            this.offscreen = offscreen;
            id = Interlocked.Increment(ref lastId);
        }

        public WebView(WebViewFlags flags, bool offscreen) : this(WebViewMode.Normal, offscreen)
        {
            this.flags = flags;
        }

        public event LoadCompletedEventHandler LoadCompleted;
        public event LoadFailedEventHandler LoadFailed;
        public event BeforeRequestLoadHandler BeforeRequestLoad;
        public event WebViewClosedEventHandler Closed;
        public event JSExtInvokeHandler JSExtInvoke;
        public event ConsoleMessageHandler ConsoleMessage;
        public event CertificateErrorHandler CertificateError;
        public event NeedCredentialsHandler NeedCredentials;
        public event GetClientCertificateHandler NeedClientCertificate;
        public event LaunchUrlHandler LaunchUrl;
        public event FileDialogHandler FileDialog;

        /// <summary>
        /// The engine the view runs on (the default engine unless set before Create).
        /// </summary>
        public VELTELIX.WebEngine.Engine Engine
        {
            get { return engine ?? VELTELIX.WebEngine.Engine.Default; }
            set
            {
                if (created) throw new InvalidOperationException("The engine can not be changed after the WebView is created.");
                engine = value;
            }
        }

        /// <summary>
        /// The URL of the page loaded.
        /// </summary>
        public string Url { get { return url; } }

        /// <summary>
        /// The title of the page loaded.
        /// </summary>
        public string Title { get { return title; } }

        /// <summary>
        /// JavaScript run before the scripts of each page.
        /// </summary>
        public string JSInitCode { get { return jsInitCode; } set { jsInitCode = value; } }

        public Shortcut[] Shortcuts { get { return shortcuts; } set { shortcuts = value; } }

        public void SetOptions(WebViewOptions options)
        {
            this.options = options == null ? null : options.Clone();
        }

        public void RegisterResourceHandler(ResourceHandler handler)
        {
            lock (resourceHandlers)
            {
                if (!resourceHandlers.Contains(handler)) resourceHandlers.Add(handler);
            }
        }

        public void UnregisterResourceHandler(ResourceHandler handler)
        {
            lock (resourceHandlers) resourceHandlers.Remove(handler);
        }

        /// <summary>
        /// Creates the view in the engine (starting the engine if needed); the engine shows the page in the window of
        /// parentHandle (none for IntPtr.Zero).
        /// </summary>
        public void Create(IntPtr parentHandle)
        {
            if (created) return;
            VELTELIX.WebEngine.Engine e = Engine;
            engine = e;
            e.Start();
            if (options == null) options = e.Options.GetDefaultWebViewOptions();
            lock (views) views[id] = this;
            TypedRecordHandle m = NewMessage(ObjectKind.CreateView);
            m.WriteInt(size.Width);
            m.WriteInt(size.Height);
            m.WriteBool(options == null || options.AllowJavaScript != false);
            m.WriteLong(parentHandle.ToInt64());
            RecordEnvelope answer = SendMessage(m, true);
            if (answer == null || !answer.ReadBool())
            {
                lock (views) views.Remove(id);
                throw new Exception(string.Format("Failed to create WebView on engine '{0}'.", e.Name));
            }
            created = true;
        }

        /// <summary>
        /// Loads the URL.
        /// </summary>
        public NavigationTask LoadUrl(string url)
        {
            return LoadRequest(new Request(url), false);
        }

        /// <summary>
        /// Loads the HTML.
        /// </summary>
        public NavigationTask LoadHtml(string html)
        {
            return LoadHtml(html, null);
        }

        /// <summary>
        /// Loads the HTML as if it came from baseUrl (relative links resolve against it).
        /// </summary>
        public NavigationTask LoadHtml(string html, string baseUrl)
        {
            if (string.IsNullOrEmpty(baseUrl)) baseUrl = "about:blank";
            NavigationTask task = new NavigationTask(this, baseUrl);
            lastTask = task;
            lastRequest = null;
            lastHtml = html;
            TypedRecordHandle m = NewMessage(ObjectKind.LoadContent);
            m.WriteInt(task.ID);
            m.WriteString(html ?? string.Empty, false);
            m.WriteString(baseUrl, false);
            Post(m, task);
            return task;
        }

        /// <summary>
        /// Loads the request: its URL with its method, headers, cookies and post data.
        /// </summary>
        public NavigationTask LoadRequest(Request request)
        {
            return LoadRequest(request, false);
        }

        /// <summary>
        /// Loads a request (method, headers, cookies and post data as given); noCache bypasses the cache.
        /// </summary>
        internal NavigationTask LoadRequest(Request request, bool noCache)
        {
            NavigationTask task = new NavigationTask(this, request.Url);
            lastTask = task;
            lastRequest = request;
            lastHtml = null;
            TypedRecordHandle m = NewMessage(ObjectKind.LoadUrl);
            m.WriteInt(task.ID);
            m.WriteBool(noCache);
            request.NetworkRequest.WriteTo(m);
            Post(m, task);
            return task;
        }

        /// <summary>
        /// Loads the current page again.
        /// </summary>
        public NavigationTask Reload()
        {
            if (lastRequest != null) return LoadRequest(lastRequest, true);
            if (lastHtml != null) return LoadHtml(lastHtml, lastTask.Url);
            return LoadUrl(url);
        }

        private void Post(TypedRecordHandle m, NavigationTask task)
        {
            if (SendMessage(m, true) == null) task.Abort(new Exception("The WebView is closed or its engine is not running."));
        }

        /// <summary>
        /// Evaluates a script in the page and returns its value (null if it has none).
        /// </summary>
        public object EvalScript(string script, bool throwOnError)
        {
            TypedRecordHandle m = NewMessage(ObjectKind.EvalScript);
            m.WriteString(script ?? string.Empty, false);
            RecordEnvelope answer = SendMessage(m, true);
            if (answer == null)
            {
                if (throwOnError) throw new Exception("The WebView failed to run the script.");
                return null;
            }
            return ReadValue(answer);
        }

        /// <summary>
        /// Queues a script; the task's Result is its value.
        /// </summary>
        public ScriptTask QueueScriptTask(string script)
        {
            ScriptTask task = new ScriptTask(script);
            ThreadPool.QueueUserWorkItem(delegate
            {
                try { task.SetResult(EvalScript(script, true)); }
                catch (Exception ex) { task.SetException(ex); }
            });
            return task;
        }

        internal static object ReadValue(RecordEnvelope answer)
        {
            switch (answer.ReadInt())
            {
                case 1: return answer.ReadString();
                case 2: return answer.ReadDouble();
                case 3: return answer.ReadBool();
                case 4:
                    object[] items = new object[answer.ReadInt()];
                    for (int i = 0; i < items.Length; i++) items[i] = ReadValue(answer);
                    return items;
                default: return null;
            }
        }

        public void Resize(int width, int height)
        {
            size = new Size(width, height);
            if (!created) return;
            TypedRecordHandle m = NewMessage(ObjectKind.Resize);
            m.WriteInt(width);
            m.WriteInt(height);
            SendMessage(m, true);
        }

        public void Resize(Size size)
        {
            Resize(size.Width, size.Height);
        }

        /// <summary>
        /// Returns the size of the page's content (Empty if the view is gone).
        /// </summary>
        public Size GetContentAreaSize()
        {
            RecordEnvelope answer = SendMessage(NewMessage(ObjectKind.GetContentSize), true);
            if (answer == null) return Size.Empty;
            int width = answer.ReadInt();
            return new Size(width, answer.ReadInt());
        }

        /// <summary>
        /// Lets queued work run for the given time.
        /// </summary>
        public static void DoEvents(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Writes the engines and their views to the trace output.
        /// </summary>
        public static void ShowDebugUI()
        {
            foreach (VELTELIX.WebEngine.Engine e in VELTELIX.WebEngine.Engine.GetAll())
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Engine {0} '{1}': {2}, {3}", e.ID, e.Name, e.State, e.GetHostVersion()));
                lock (views)
                {
                    foreach (WebView v in views.Values)
                    {
                        if (v.engine == e) System.Diagnostics.Trace.WriteLine(string.Format("  WebView {0}: {1} '{2}'", v.id, v.url, v.title));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the producer for the view: queued on a worker thread, or at once when queued is false.
        /// </summary>
        internal void RunTask(TaskProducer<WaitableTask> producer, bool queued)
        {
            if (queued) ThreadPool.QueueUserWorkItem(delegate { producer(); });
            else producer();
        }

        /// <summary>
        /// Sends a command to the view's renderer and returns its answer (null if the view or engine is gone).
        /// </summary>
        internal RecordEnvelope SendRendererCommand(TypedRecordHandle command, bool waitForReply)
        {
            TypedRecordHandle m = NewMessage(ObjectKind.RendererCommand);
            byte[] bytes = command.Serialize();
            m.WriteInt(bytes.Length);
            m.WriteBytes(bytes);
            return SendMessage(m, waitForReply);
        }

        /// <summary>
        /// Copies a page image the renderer left in memory (32 bits per pixel, top-down rows).
        /// </summary>
        internal static Image CopyPageImage(IntPtr handle, int width, int height)
        {
            using (Bitmap shared = new Bitmap(width, height, width * 4, PixelFormat.Format32bppArgb, handle))
            {
                return new Bitmap(shared);
            }
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        public void Destroy()
        {
            Close(WebViewCloseReason.Normal);
        }

        internal void Close(WebViewCloseReason reason)
        {
            lock (this)
            {
                if (destroyed) return;
                destroyed = true;
            }
            if (created) SendMessage(NewMessage(ObjectKind.DestroyView), true);
            lock (views) views.Remove(id);
            WebViewClosedEventHandler handler = Closed;
            if (handler != null) handler(this, new WebViewClosedEventArgs(reason));
        }

        private TypedRecordHandle NewMessage(ObjectKind kind)
        {
            TypedRecordHandle m = new TypedRecordHandle(kind);
            m.WriteInt(id);
            return m;
        }

        /// <summary>
        /// Sends a message to the engine; returns its answer, or null when the engine is not running.
        /// </summary>
        internal RecordEnvelope SendMessage(TypedRecordHandle message, bool waitForReply)
        {
            VELTELIX.WebEngine.Engine e = Engine;
            if (!waitForReply)
            {
                e.SendRequest(message, null);
                return null;
            }
            RecordEnvelope result = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            e.SendRequest(message, delegate(IResponse response)
            {
                result = response as RecordEnvelope;
                answered.Set();
            });
            if (!answered.WaitOne(CallTimeoutMs)) return null;
            return result;
        }

        /// <summary>
        /// Posts a message to the engine without waiting.
        /// </summary>
        internal void PostMessage(TypedRecordHandle message)
        {
            if (!destroyed) SendMessage(message, false);
        }

        private static void OnEngineMessage(VELTELIX.WebEngine.Engine engine, ChannelBase channel, RecordEnvelope message)
        {
            int viewId = message.ReadInt();
            WebView view;
            lock (views) views.TryGetValue(viewId, out view);
            if (view == null || view.engine != engine) return;
            switch (message.Kind)
            {
                case ObjectKind.Request_Navigate:
                    view.OnRequest(message);
                    break;
                case ObjectKind.LoadCompleted:
                    view.OnLoadCompleted(message);
                    break;
                case ObjectKind.LoadFailed:
                    view.OnLoadFailed(message);
                    break;
                case ObjectKind.NeedCredentials:
                    view.OnNeedCredentials(message);
                    break;
            }
        }

        /// <summary>
        /// The engine is about to load a request: raise BeforeRequestLoad (main frame), then let a matching
        /// ResourceHandler serve it; answer the engine with the response or with the changed request.
        /// </summary>
        private void OnRequest(RecordEnvelope message)
        {
            NetworkRequest networkRequest = new NetworkRequest(this, message);
            Request request = new Request(networkRequest);
            TypedRecordHandle reply = NewMessage(ObjectKind.ResourceReply);
            reply.WriteLong(networkRequest.RequestId);
            try
            {
                if (request.ResourceType == ResourceType.MainFrame)
                {
                    BeforeRequestLoadHandler before = BeforeRequestLoad;
                    if (before != null) before(this, new BeforeRequestLoadEventArgs(request));
                }
                ResourceHandler handler = null;
                lock (resourceHandlers)
                {
                    foreach (ResourceHandler h in resourceHandlers)
                    {
                        if (h.Match(request)) { handler = h; break; }
                    }
                }
                if (handler == null)
                {
                    reply.WriteBool(false);
                    networkRequest.WriteTo(reply);
                }
                else
                {
                    reply.WriteBool(true);
                    WriteResponse(reply, Serve(handler, request));
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Request failed: " + ex);
                reply = NewMessage(ObjectKind.ResourceReply);
                reply.WriteLong(networkRequest.RequestId);
                reply.WriteBool(true);
                Response failed = new Response();
                failed.StatusCode = 500;
                failed.StatusText = "Internal Server Error";
                WriteResponse(reply, failed);
            }
            SendMessage(reply, false);
        }

        /// <summary>
        /// The server asks for a user name and password (a Basic challenge): raise NeedCredentials and answer the
        /// engine with what the handler gave (the request is then repeated with them), or with nothing (the
        /// server's answer stays).
        /// </summary>
        private void OnNeedCredentials(RecordEnvelope message)
        {
            long requestId = message.ReadLong();
            string requestUrl = message.ReadString();
            NeedCredentialsEventArgs e = new NeedCredentialsEventArgs(requestUrl, message.ReadString());
            TypedRecordHandle reply = NewMessage(ObjectKind.ResourceReply);
            reply.WriteLong(requestId);
            NeedCredentialsHandler handler = NeedCredentials;
            if (handler != null) handler(this, e);
            reply.WriteBool(e.UserName != null);
            if (e.UserName != null)
            {
                reply.WriteString(e.UserName, false);
                reply.WriteString(e.Password, false);
            }
            SendMessage(reply, false);
        }

        private Response Serve(ResourceHandler handler, Request request)
        {
            ResourceHandlerContext context = new ResourceHandlerContext();
            context.Request = request;
            context.Response = new Response();
            Exception error = null;
            Thread worker = new Thread(delegate()
            {
                try { handler.ProcessRequest(context); }
                catch (Exception ex) { error = ex; }
            });
            worker.IsBackground = true;
            worker.Start();
            if (!worker.Join(handler.TimeOutInSeconds * 1000))
                throw new TimeoutException(string.Format("The ResourceHandler did not answer {0} within {1} seconds.", request.Url, handler.TimeOutInSeconds));
            if (error != null) throw error;
            context.Response.End();
            return context.Response;
        }

        private static void WriteResponse(TypedRecordHandle reply, Response response)
        {
            reply.WriteInt(response.StatusCode);
            reply.WriteString(response.StatusText, false);
            reply.WriteString(response.ContentType, false);
            reply.WriteString(response.ContentEncoding, false);
            reply.WriteString(response.RedirectLocation, false);
            string[] names = response.Headers.AllKeys;
            foreach (string name in names)
            {
                reply.WriteBool(true);
                reply.WriteString(name, false);
                reply.WriteString(response.Headers[name], false);
            }
            foreach (string cookieName in response.Cookies)
            {
                reply.WriteBool(true);
                reply.WriteString("Set-Cookie", false);
                reply.WriteString(response.Cookies[cookieName].Serialize(true), false);
            }
            reply.WriteBool(false);
            byte[] body = response.GetBody();
            reply.WriteInt(body.Length);
            reply.WriteBytes(body);
        }

        private void OnLoadCompleted(RecordEnvelope message)
        {
            NavigationTask task = NavigationTask.FromId(message.ReadInt());
            string loadedUrl = message.ReadString();
            title = message.ReadString();
            int status = message.ReadInt();
            url = loadedUrl;
            if (task == null) return;
            LoadCompletedEventHandler handler = LoadCompleted;
            if (handler != null) handler(this, new LoadCompletedEventArgs(task, loadedUrl));
            task.Complete(loadedUrl, status);
        }

        private void OnLoadFailed(RecordEnvelope message)
        {
            NavigationTask task = NavigationTask.FromId(message.ReadInt());
            string failedUrl = message.ReadString();
            ErrorCode code = (ErrorCode)message.ReadInt();
            string errorMessage = message.ReadString();
            if (task == null) return;
            LoadFailedEventHandler handler = LoadFailed;
            if (handler != null) handler(this, new LoadFailedEventArgs(task, failedUrl, code, errorMessage));
            task.Fail(code);
        }
    }
}

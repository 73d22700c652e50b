// Part of the stand-in for the native Chromium engine of VELTELIX.WebEngine (see StandInEngine.cs).
namespace StandIn
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Host.Internal;
    using VELTELIX.WebEngine;

    /// <summary>
    /// One WebView's renderer: loads pages on its own thread, one navigation after another, and answers the
    /// view's requests from the page loaded.
    /// </summary>
    internal class StandInView
    {
        // Net error numbers reported with LoadFailed (the values of VELTELIX.WebBrowser.ErrorCode).
        private const int Canceled = -3, FileNotFound = -6, TimedOut = -7, AccessDenied = -10, ConnectionRefused = -102,
            ConnectionFailed = -104, NameNotResolved = -105, ProxyConnectionFailed = -130, InvalidUrl = -300, UnknownUrlScheme = -302, InvalidResponse = -320;

        private readonly StandInEngine engine;
        private readonly int id;
        private readonly bool allowJavaScript;
        private Size viewport;
        private Page page;
        private readonly ViewWindow window;
        private readonly Queue<ThreadStart> loads = new Queue<ThreadStart>();
        private readonly Thread thread;
        private bool closed;
        private int loading;

        // Commands of VELTELIX.Pdf's HTML to PDF renderer (its RendererCommand kinds): convert, convert in integrated mode,
        // eat memory (a test hook of the native renderer; nothing to do here).
        private const int ConvertCommand = 4001, ConvertIntegratedCommand = 4002, EatMemoryCommand = 4003;

        public StandInView(StandInEngine engine, int id, int width, int height, bool allowJavaScript, IntPtr parentHandle)
        {
            this.engine = engine;
            this.id = id;
            this.allowJavaScript = allowJavaScript;
            viewport = new Size(width, height);
            page = new Page("about:blank", string.Empty, 200);
            window = ViewWindow.Attach(parentHandle, delegate { return page; });
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "Stand-in renderer " + id;
            thread.Start();
        }

        public void Close()
        {
            lock (loads)
            {
                closed = true;
                Monitor.PulseAll(loads);
            }
            if (window != null) window.Detach();
        }

        private void Run()
        {
            while (true)
            {
                ThreadStart load;
                lock (loads)
                {
                    while (loads.Count == 0 && !closed) Monitor.Wait(loads);
                    if (closed) return;
                    load = loads.Dequeue();
                }
                load();
            }
        }

        private void Queue(ThreadStart load)
        {
            Interlocked.Increment(ref loading);
            lock (loads)
            {
                loads.Enqueue(load);
                Monitor.PulseAll(loads);
            }
        }

        public RecordEnvelope Handle(RecordEnvelope message)
        {
            switch (message.Kind)
            {
                case ObjectKind.DestroyView:
                    Close();
                    return Protocol.Answer(message.Kind, true);
                case ObjectKind.LoadContent:
                    {
                        int taskId = message.ReadInt();
                        string html = message.ReadString();
                        string baseUrl = message.ReadString();
                        Queue(delegate { Show(taskId, new Page(baseUrl, html, 200)); });
                        return Protocol.Answer(message.Kind, true);
                    }
                case ObjectKind.LoadUrl:
                    {
                        int taskId = message.ReadInt();
                        bool noCache = message.ReadBool();
                        PageRequest request = new PageRequest();
                        Queue(delegate { Load(taskId, request, message, noCache); });
                        return Protocol.Answer(message.Kind, true);
                    }
                case ObjectKind.Stop:
                    lock (loads)
                    {
                        Interlocked.Add(ref loading, -loads.Count);
                        loads.Clear();
                    }
                    return Protocol.Answer(message.Kind, true);
                case ObjectKind.Resize:
                    viewport = new Size(message.ReadInt(), message.ReadInt());
                    return Protocol.Answer(message.Kind, true);
                case ObjectKind.GetContentSize:
                    {
                        Size size = page.GetContentSize(viewport.Width);
                        TypedRecordHandle answer = new TypedRecordHandle(message.Kind);
                        answer.WriteInt(size.Width);
                        answer.WriteInt(size.Height);
                        return Protocol.ToEnvelope(answer);
                    }
                case ObjectKind.EvalScript:
                    {
                        bool found;
                        object value = page.Evaluate(message.ReadString(), viewport, out found);
                        TypedRecordHandle answer = new TypedRecordHandle(message.Kind);
                        WriteValue(answer, value);
                        return Protocol.ToEnvelope(answer);
                    }
                case ObjectKind.RendererCommand:
                    {
                        byte[] bytes = message.ReadBytes(message.ReadInt());
                        return RunCommand(Protocol.FromBytes(bytes));
                    }
            }
            return null;
        }

        private static void WriteValue(TypedRecordHandle answer, object value)
        {
            if (value is string) { answer.WriteInt(1); answer.WriteString((string)value, false); }
            else if (value is double) { answer.WriteInt(2); answer.WriteDouble((double)value); }
            else if (value is bool) { answer.WriteInt(3); answer.WriteBool((bool)value); }
            else if (value is object[])
            {
                object[] items = (object[])value;
                answer.WriteInt(4);
                answer.WriteInt(items.Length);
                foreach (object item in items) WriteValue(answer, item);
            }
            else answer.WriteInt(0);
        }

        /// <summary>
        /// A command for the renderer itself. GeneratePdf (page width, height, left, top, right, bottom margins in
        /// points) answers error 0, the PDF's length and bytes; other commands answer error 1 (not supported).
        /// </summary>
        private RecordEnvelope RunCommand(RecordEnvelope command)
        {
            TypedRecordHandle answer = new TypedRecordHandle(command.Kind);
            if (command.Kind == ObjectKind.GeneratePdf)
            {
                float width = command.ReadFloat(), height = command.ReadFloat();
                float left = command.ReadFloat(), top = command.ReadFloat(), right = command.ReadFloat(), bottom = command.ReadFloat();
                byte[] pdf = PdfWriter.Print(page, width, height, left, top, right, bottom);
                answer.WriteInt(0);
                answer.WriteInt(pdf.Length);
                answer.WriteBytes(pdf);
            }
            else if ((int)command.Kind == ConvertCommand || (int)command.Kind == ConvertIntegratedCommand)
            {
                string channelName = command.ReadString();
                command.ReadInt();
                string sessionName = command.ReadString();
                Page current = page;
                current.Layout(viewport.Width);
                int error;
                try
                {
                    error = new RendererSession(current, viewport.Width, loading == 0).Run(channelName, sessionName);
                }
                catch (Exception ex)
                {
                    Logger.Log("Stand-in renderer command failed: " + ex);
                    error = -1;
                }
                answer.WriteInt(error);
            }
            else if ((int)command.Kind == EatMemoryCommand)
            {
                answer.WriteInt(0);
            }
            else
            {
                answer.WriteInt(1);
            }
            return Protocol.ToEnvelope(answer);
        }

        /// <summary>
        /// Loads a URL: reads the request (its post data files too), then the view sees it (BeforeRequestLoad,
        /// ResourceHandlers); if no handler served it, the stand-in fetches it itself (about:, file:, http:, https:).
        /// </summary>
        private void Load(int taskId, PageRequest request, RecordEnvelope message, bool noCache)
        {
            try
            {
                request.Read(message, engine);
                if (noCache) request.Headers["Cache-Control"] = "no-cache";
                long requestId = engine.NewRequestId();
                RecordEnvelope reply = engine.Ask(request.ToMessage(engine, id, requestId), requestId);
                if (reply != null)
                {
                    if (reply.ReadBool())
                    {
                        int status = reply.ReadInt();
                        reply.ReadString();
                        string contentType = reply.ReadString();
                        string encoding = reply.ReadString();
                        reply.ReadString();
                        while (reply.ReadBool())
                        {
                            string name = reply.ReadString(), value = reply.ReadString();
                            if (string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase)) StoreCookie(request.Url, value);
                        }
                        byte[] body = reply.ReadBytes(reply.ReadInt());
                        Show(taskId, MakePage(request.Url, contentType, encoding, body, status));
                        return;
                    }
                    request.ApplyChanges(reply, engine);
                }
                Show(taskId, Fetch(request));
            }
            catch (LoadException ex)
            {
                Fail(taskId, request.Url, ex.Code, ex.Message);
            }
            catch (IOException ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                Fail(taskId, request.Url, FileNotFound, ex.Message);
            }
            catch (Exception ex)
            {
                Fail(taskId, request.Url, InvalidResponse, ex.Message);
            }
        }

        private Page Fetch(PageRequest request)
        {
            Uri uri;
            if (!Uri.TryCreate(request.Url, UriKind.Absolute, out uri)) throw new LoadException(InvalidUrl, "The URL is invalid: " + request.Url);
            switch (uri.Scheme)
            {
                case "about":
                    return new Page(request.Url, string.Empty, 200);
                case "file":
                    {
                        string path = uri.LocalPath;
                        if (!File.Exists(path)) throw new LoadException(FileNotFound, "The file or directory cannot be found: " + path);
                        try
                        {
                            return MakePage(uri.AbsoluteUri, MimeOf(path), null, File.ReadAllBytes(path), 200);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            throw new LoadException(AccessDenied, ex.Message);
                        }
                    }
                case "http":
                case "https":
                    return FetchHttp(uri, request);
            }
            throw new LoadException(UnknownUrlScheme, "The scheme of the URL is unknown: " + uri.Scheme);
        }

        private Page FetchHttp(Uri uri, PageRequest request)
        {
            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(uri);
            web.Method = request.Method;
            web.Timeout = 60000;
            web.AllowAutoRedirect = true;
            web.CookieContainer = null;
            EngineOptions options = engine.Options;
            if (options.CustomUserAgent != null) web.UserAgent = options.CustomUserAgent;
            if (options.Proxy != null) web.Proxy = ProxyOf(options.Proxy);
            foreach (string name in request.Headers.AllKeys)
            {
                string value = request.Headers[name];
                switch (name.ToLowerInvariant())
                {
                    case "content-type": web.ContentType = value; break;
                    case "user-agent": web.UserAgent = value; break;
                    case "referer": web.Referer = value; break;
                    case "accept": web.Accept = value; break;
                    case "content-length": case "host": case "connection": break;
                    default: web.Headers[name] = value; break;
                }
            }
            string cookieHeader = engine.Cookies.GetHeader(uri, request.CookieHeader);
            if (cookieHeader != null) web.Headers[HttpRequestHeader.Cookie] = cookieHeader;
            HttpWebResponse response;
            try
            {
                if (request.Body != null && request.Body.Length > 0)
                {
                    if (web.ContentType == null) web.ContentType = "application/x-www-form-urlencoded";
                    using (Stream s = web.GetRequestStream()) s.Write(request.Body, 0, request.Body.Length);
                }
                response = (HttpWebResponse)web.GetResponse();
            }
            catch (WebException ex)
            {
                response = ex.Response as HttpWebResponse;
                if (response == null && web.Proxy != null && options.Proxy != null && (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.ProxyNameResolutionFailure))
                    throw new LoadException(ProxyConnectionFailed, ex.Message);
                if (response == null) throw new LoadException(CodeOf(ex), ex.Message);
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A Basic challenge: the view asks its NeedCredentials handler; given a user name, ask again with it.
                string[] credentials = AskCredentials(response.ResponseUri.AbsoluteUri, response.Headers["WWW-Authenticate"]);
                if (credentials != null)
                {
                    response.Close();
                    request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials[0] + ":" + credentials[1]));
                    return FetchHttp(response.ResponseUri, request);
                }
            }
            using (response)
            {
                string[] setCookies = response.Headers.GetValues("Set-Cookie");
                if (setCookies != null)
                {
                    foreach (string header in setCookies) StoreCookie(response.ResponseUri.AbsoluteUri, header);
                }
                MemoryStream body = new MemoryStream();
                using (Stream s = response.GetResponseStream()) s.CopyTo(body);
                return MakePage(response.ResponseUri.AbsoluteUri, response.ContentType, response.CharacterSet, body.ToArray(), (int)response.StatusCode);
            }
        }

        /// <summary>
        /// Sends the view a Basic challenge's URL and realm (NeedCredentials: view ID, request ID, URL, realm); the
        /// view answers with a ResourceReply: whether it has credentials, then user name and password. Null when the
        /// challenge is not Basic or the view has none.
        /// </summary>
        private string[] AskCredentials(string url, string challenge)
        {
            Match basic = Regex.Match(challenge ?? string.Empty, @"^\s*Basic\s+realm=""?([^"",]*)", RegexOptions.IgnoreCase);
            if (!basic.Success) return null;
            long requestId = engine.NewRequestId();
            TypedRecordHandle m = new TypedRecordHandle(ObjectKind.NeedCredentials);
            m.WriteInt(id);
            m.WriteLong(requestId);
            m.WriteString(url, false);
            m.WriteString(basic.Groups[1].Value, false);
            RecordEnvelope reply = engine.Ask(m, requestId);
            if (reply == null || !reply.ReadBool()) return null;
            return new string[] { reply.ReadString(), reply.ReadString() };
        }

        /// <summary>
        /// The proxy of the engine's options (EngineOptions.Proxy): none for a direct connection, else the HTTP proxy
        /// server, bypassed for the hosts its Bypass list names (* as a wildcard).
        /// </summary>
        private static IWebProxy ProxyOf(VELTELIX.Base.ProxyInfo proxy)
        {
            if (proxy.UseDirect) return null;
            if (proxy.Type != VELTELIX.Base.ProxyType.HTTP)
                throw new LoadException(ProxyConnectionFailed, "The stand-in engine connects through HTTP proxy servers only, not " + proxy.Type + ".");
            List<string> bypass = new List<string>();
            foreach (string host in (proxy.Bypass ?? string.Empty).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                bypass.Add(Regex.Escape(host).Replace(@"\*", ".*"));
            return new WebProxy(new Uri("http://" + proxy.HostName + ":" + proxy.Port + "/"), false, bypass.ToArray());
        }

        private void StoreCookie(string url, string setCookie)
        {
            VELTELIX.WebEngine.Cookie cookie = VELTELIX.WebEngine.Cookie.Parse(setCookie);
            if (cookie == null) return;
            // Without a Path attribute the cookie gets its URL's default path (CookieJar.Set), not Cookie's "/".
            if (!Regex.IsMatch(setCookie, @";\s*path\s*=", RegexOptions.IgnoreCase)) cookie.Path = null;
            engine.Cookies.Set(url, cookie);
        }

        private static int CodeOf(WebException ex)
        {
            switch (ex.Status)
            {
                case WebExceptionStatus.NameResolutionFailure: return NameNotResolved;
                case WebExceptionStatus.Timeout: return TimedOut;
                case WebExceptionStatus.RequestCanceled: return Canceled;
                case WebExceptionStatus.ConnectFailure:
                    System.Net.Sockets.SocketException socket = ex.InnerException as System.Net.Sockets.SocketException;
                    return socket != null && socket.SocketErrorCode == System.Net.Sockets.SocketError.ConnectionRefused ? ConnectionRefused : ConnectionFailed;
                default: return ConnectionFailed;
            }
        }

        private static string MimeOf(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return ext == ".txt" ? "text/plain" : "text/html";
        }

        private static Page MakePage(string url, string contentType, string charset, byte[] body, int status)
        {
            Encoding encoding = Encoding.UTF8;
            string type = contentType ?? string.Empty;
            int pos = type.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (pos >= 0) charset = type.Substring(pos + 8).Trim().Trim('"');
            if (!string.IsNullOrEmpty(charset))
            {
                try { encoding = Encoding.GetEncoding(charset); } catch (ArgumentException) { }
            }
            string text = encoding.GetString(body);
            if (type.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase)) return Page.FromText(url, text, status);
            return new Page(url, text, status);
        }

        private void Show(int taskId, Page loaded)
        {
            page = loaded;
            if (window != null) window.Redraw();
            Interlocked.Decrement(ref loading);
            TypedRecordHandle m = new TypedRecordHandle(ObjectKind.LoadCompleted);
            m.WriteInt(id);
            m.WriteInt(taskId);
            m.WriteString(loaded.Url, false);
            m.WriteString(loaded.Title, false);
            m.WriteInt(loaded.HttpStatusCode);
            engine.Notify(m);
        }

        private void Fail(int taskId, string url, int code, string message)
        {
            Interlocked.Decrement(ref loading);
            TypedRecordHandle m = new TypedRecordHandle(ObjectKind.LoadFailed);
            m.WriteInt(id);
            m.WriteInt(taskId);
            m.WriteString(url, false);
            m.WriteInt(code);
            m.WriteString(message, false);
            engine.Notify(m);
        }

        private class LoadException : Exception
        {
            public readonly int Code;

            public LoadException(int code, string message) : base(message) { Code = code; }
        }
    }

    /// <summary>
    /// A main-frame request as the view sent it: URL, method, headers, cookies and post data.
    /// </summary>
    internal class PageRequest
    {
        public string Url = "about:blank";
        public string Method = "GET";
        public NameValueCollection Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        public string CookieHeader;
        public byte[] Body;

        /// <summary>
        /// Reads the changed parts a Request writes (NetworkRequest.WriteTo): 1 URL and method, 2 headers,
        /// 3 post data, 0 the end.
        /// </summary>
        public void Read(RecordEnvelope message, StandInEngine engine)
        {
            while (true)
            {
                switch (message.ReadInt())
                {
                    case 0:
                        return;
                    case 1:
                        Url = message.ReadString();
                        Method = message.ReadString();
                        break;
                    case 2:
                        Headers.Clear();
                        CookieHeader = null;
                        int count = message.ReadInt();
                        for (int i = 0; i < count; i++)
                        {
                            string name = message.ReadString();
                            string value = message.ReadString();
                            if (string.Equals(name, "Cookie", StringComparison.OrdinalIgnoreCase)) CookieHeader = value;
                            else Headers[name] = value;
                        }
                        message.ReadInt();
                        break;
                    case 3:
                        MemoryStream body = new MemoryStream();
                        int items = message.ReadInt();
                        for (int i = 0; i < items; i++)
                        {
                            byte[] data = ReadItem(message, engine);
                            if (data != null) body.Write(data, 0, data.Length);
                        }
                        Body = body.ToArray();
                        break;
                    default:
                        throw new InvalidDataException("Unknown request part.");
                }
            }
        }

        private static byte[] ReadItem(RecordEnvelope message, StandInEngine engine)
        {
            int type = message.ReadInt();
            if (type == 0) return null;
            if (type == 2) return File.ReadAllBytes(message.ReadString());
            if (type == 1)
            {
                int length = message.ReadInt();
                if (length >= 0) return message.ReadBytes(length);
            }
            return engine.TakePostData(Protocol.ReadKey(message));
        }

        public void ApplyChanges(RecordEnvelope reply, StandInEngine engine)
        {
            Read(reply, engine);
        }

        /// <summary>
        /// The request as the view reads it (NetworkRequest(WebView, RecordEnvelope)); the body goes as one
        /// post data item the view can fetch with GetPostData.
        /// </summary>
        public TypedRecordHandle ToMessage(StandInEngine engine, int viewId, long requestId)
        {
            TypedRecordHandle m = new TypedRecordHandle(ObjectKind.Request_Navigate);
            m.WriteInt(viewId);
            m.WriteLong(requestId);
            m.WriteBool(false);
            m.WriteString(Url, false);
            m.WriteString(Url, false);
            m.WriteString(Method, false);
            m.WriteInt(0);
            m.WriteString(Headers["Referer"], false);
            m.WriteInt(0);
            foreach (string name in Headers.AllKeys)
            {
                if (string.Equals(name, "Referer", StringComparison.OrdinalIgnoreCase)) continue;
                m.WriteBool(true);
                m.WriteString(name, false);
                m.WriteString(Headers[name], false);
            }
            // The Cookie header the request goes with: the engine's cookies for the URL and the request's own.
            Uri uri;
            string cookies = Uri.TryCreate(Url, UriKind.Absolute, out uri) ? engine.Cookies.GetHeader(uri, CookieHeader) : CookieHeader;
            if (cookies != null)
            {
                m.WriteBool(true);
                m.WriteString("Cookie", false);
                m.WriteString(cookies, false);
            }
            m.WriteBool(false);
            if (Body == null)
            {
                m.WriteInt(0);
            }
            else
            {
                long key = engine.NewRequestId();
                engine.KeepPostData(key, Body);
                m.WriteInt(1);
                m.WriteInt(1);
                m.WriteInt(Body.Length);
                Protocol.WriteKey(m, key);
            }
            return m;
        }
    }
}

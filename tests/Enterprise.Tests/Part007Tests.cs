using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Host.Internal;
using VELTELIX.Base;
using VELTELIX.WebBrowser;
using VELTELIX.WebEngine;
using Xunit;
using static Enterprise.Tests.TestSupport;
using Cookie = VELTELIX.WebEngine.Cookie;
using CookieManager = VELTELIX.WebEngine.CookieManager;

namespace Enterprise.Tests
{
    /// <summary>
    /// VELTELIX.WebEngine / VELTELIX.WebBrowser on the in-process stand-in engine (stubs/StandInEngine), chosen by
    /// the setting VELTELIX.WebEngine.Engine (here its environment variable).
    /// </summary>
    public class Part007Tests : IDisposable
    {
        private readonly Engine engine;

        public Part007Tests()
        {
            Environment.SetEnvironmentVariable("VELTELIX_WEBENGINE_ENGINE", "StandIn.StandInEngine, StandInEngine");
            engine = Engine.Create("Part007 " + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            engine.Stop(false);
        }

        private WebView CreateView()
        {
            WebView view = new WebView(WebViewMode.Headless, false);
            view.Engine = engine;
            view.Create(IntPtr.Zero);
            return view;
        }

        [Fact]
        public void Engine_StartsAndStops_RaisingItsEvents()
        {
            int started = 0, stopped = 0;
            engine.Started += delegate { started++; };
            engine.Stopped += delegate { stopped++; };

            engine.Start();
            Assert.Equal(EngineState.Running, engine.State);
            Assert.Same(engine, Engine.FromName(engine.Name));
            engine.Stop(false);

            Assert.Equal(EngineState.Stopped, engine.State);
            Assert.Equal(1, started);
            Assert.Equal(1, stopped);
            Assert.Null(Engine.FromName(engine.Name));
            Assert.Throws<Exception>(() => engine.Start());
        }

        [Fact]
        public void HeadlessWebView_LoadsHtmlAndAUrl_ReportingUrlAndTitle()
        {
            WebView view = CreateView();
            NavigationTask html = view.LoadHtml("<html><head><title>Local page</title></head><body><h1>Heading</h1><p>Some text</p></body></html>", "http://localhost/base/");
            Assert.True(html.WaitOne(10000));
            Assert.Equal("Local page", view.Title);
            Assert.Equal("http://localhost/base/", view.Url);
            Assert.Equal("Heading\nSome text", view.EvalScript("document.body.innerText", false));

            using (HttpListener server = Serve("<html><head><title>Served page</title></head><body><p>From the server</p></body></html>", out string url))
            {
                NavigationTask load = view.LoadUrl(url);
                Assert.True(load.WaitOne(10000));
                Assert.Equal(ErrorCode.OK, load.ErrorCode);
                Assert.Equal(200, load.HttpStatusCode);
                Assert.Equal(url, view.Url);
                Assert.Equal("Served page", view.Title);
            }
            view.Destroy();
        }

        [Fact]
        public void BeforeRequestLoad_HeadersAndCookiesReachTheServer()
        {
            WebView view = CreateView();
            view.BeforeRequestLoad += (s, e) =>
            {
                e.Request.Headers.Add("X-Report", "q3");
                e.Request.Cookies.Add(new Cookie("user", "ann"));
            };
            using (HttpListener server = Serve(request => "<title>" + request.Headers["X-Report"] + " " + request.Headers["Cookie"] + "</title>", out string url))
            {
                Assert.True(view.LoadUrl(url).WaitOne(10000));
                Assert.Equal("q3 user=ann", view.Title);
            }
        }

        [Fact]
        public void LoadRequest_PostsItsDataToTheServer()
        {
            WebView view = CreateView();
            using (HttpListener server = Serve(request => "<title>" + request.HttpMethod + " " + new StreamReader(request.InputStream).ReadToEnd() + "</title>", out string url))
            {
                Request request = new Request(url);
                request.Method = "POST";
                request.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes("report=q3&year=2024")));

                Assert.True(view.LoadRequest(request).WaitOne(10000));
                Assert.Equal("POST report=q3&year=2024", view.Title);

                // post data read from a file: its length is the file's
                Request fromFile = new Request(url);
                fromFile.Method = "POST";
                string file = TempFile("post.txt");
                File.WriteAllText(file, "report=q4");
                fromFile.PostData.Add(new PostDataItem(file));
                Assert.Equal(9, fromFile.PostData[0].DataLength);
                Assert.True(view.LoadRequest(fromFile).WaitOne(10000));
                Assert.Equal("POST report=q4", view.Title);
            }
        }

        [Fact]
        public void ResourceHandler_ServesACustomSchemeRequest_AndItsCookiesAreStored()
        {
            WebView view = CreateView();
            view.RegisterResourceHandler(new PreviewHandler());
            Request seen = null;
            view.BeforeRequestLoad += (s, e) => seen = e.Request;

            NavigationTask task = view.LoadUrl("eoprv://localhost/main.html");

            Assert.True(task.WaitOne(10000));
            Assert.Equal(ErrorCode.OK, task.ErrorCode);
            Assert.Equal("Preview of /main.html", view.Title);
            Assert.Equal(ResourceType.MainFrame, seen.ResourceType);
            Assert.Equal("eoprv://localhost/main.html", seen.Url);
            Cookie[] cookies = engine.CookieManager.GetCookies("eoprv://localhost/main.html", true);
            Assert.Equal("on", Array.Find(cookies, c => c.Name == "preview").Value);
            Assert.Equal("1", Array.Find(cookies, c => c.Name == "seen").Value);
        }

        private class PreviewHandler : ResourceHandler
        {
            public PreviewHandler() : base(90, 10240) { }

            public override bool Match(Request request)
            {
                return request.Url.StartsWith("eoprv://");
            }

            public override void ProcessRequest(Request request, Response response)
            {
                byte[] html = Encoding.UTF8.GetBytes("<html><head><title>Preview of " + new Uri(request.Url).AbsolutePath + "</title></head><body>x</body></html>");
                response.ContentType = "text/html";
                response.Cookies.Add(new Cookie("preview", "on"));
                response.Headers.Add("Set-Cookie", "seen=1; path=/");
                response.ContentLength = html.Length;
                response.Write(html);
            }
        }

        // A secure cookie a handler sets is stored as secure: kept for https, not given to http.
        [Fact]
        public void ResourceHandler_SecureCookie_IsStoredAsSecure()
        {
            WebView view = CreateView();
            view.RegisterResourceHandler(new SecureCookieHandler());
            string host = "127.0.0.1:" + FreePort();
            Assert.True(view.LoadUrl("https://" + host + "/login").WaitOne(10000));
            Assert.True(Array.Find(engine.CookieManager.GetCookies("https://" + host + "/", true), c => c.Name == "token").Secure);
            Assert.DoesNotContain(engine.CookieManager.GetCookies("http://" + host + "/", true), c => c.Name == "token");
        }

        private class SecureCookieHandler : ResourceHandler
        {
            public override bool Match(Request request)
            {
                return request.Url.EndsWith("/login");
            }

            public override void ProcessRequest(Request request, Response response)
            {
                response.ContentType = "text/html";
                response.Cookies.Add(new Cookie("token", "abc") { Secure = true });
                response.Write(Encoding.UTF8.GetBytes("<title>Signed in</title>"));
            }
        }

        [Fact]
        public void ResourceHandler_GetsTheCookiesStoredForItsUrl()
        {
            WebView view = CreateView();
            view.RegisterResourceHandler(new CookieReportHandler());
            string handled = "http://127.0.0.1:" + FreePort() + "/handled";

            Assert.True(view.LoadUrl(handled).WaitOne(10000));
            Assert.Equal("0 cookies", view.Title);
            Assert.True(view.LoadUrl(handled).WaitOne(10000));
            Assert.Equal("1 cookies: visit=1", view.Title);
        }

        // Titles the page with the cookies of the request (their count and the Cookie header), and sets one.
        private class CookieReportHandler : ResourceHandler
        {
            public override bool Match(Request request)
            {
                return request.Url.EndsWith("/handled");
            }

            public override void ProcessRequest(Request request, Response response)
            {
                string header = request.Headers["Cookie"];
                byte[] html = Encoding.UTF8.GetBytes("<title>" + request.Cookies.Count + " cookies" + (header == null ? "" : ": " + header) + "</title>");
                response.ContentType = "text/html";
                response.Cookies.Add(new Cookie("visit", "1"));
                response.Write(html);
            }
        }

        [Fact]
        public void EngineOptions_UserAgentAndProxy_AreUsedToLoad()
        {
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            ThreadPool.QueueUserWorkItem(delegate { AnswerAsProxy(proxy); });
            engine.Options.CustomUserAgent = "ReportBot/1.0";
            engine.Options.Proxy = new ProxyInfo(ProxyType.HTTP, "127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);
            WebView view = CreateView();

            // The host name resolves nowhere: only the proxy can answer.
            NavigationTask viaProxy = view.LoadUrl("http://proxied.test/page.html");
            Assert.True(viaProxy.WaitOne(10000));
            Assert.Equal(ErrorCode.OK, viaProxy.ErrorCode);
            Assert.Equal("GET http://proxied.test/page.html HTTP/1.1 ReportBot/1.0", view.Title);

            proxy.Stop();
            NavigationTask deadProxy = view.LoadUrl("http://proxied.test/page.html");
            Assert.True(deadProxy.WaitOne(10000));
            Assert.Equal(ErrorCode.ProxyConnectionFailed, deadProxy.ErrorCode);
        }

        // An HTTP proxy's answer to one request: a page titled with the request line and the User-Agent header.
        private static void AnswerAsProxy(TcpListener proxy)
        {
            using (TcpClient client = proxy.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                string requestLine = reader.ReadLine(), userAgent = null;
                for (string header = reader.ReadLine(); !string.IsNullOrEmpty(header); header = reader.ReadLine())
                    if (header.StartsWith("User-Agent:")) userAgent = header.Substring(11).Trim();
                byte[] body = Encoding.UTF8.GetBytes("<title>" + requestLine + " " + userAgent + "</title>");
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        [Fact]
        public void LoadRequest_ThatCanNotBeSent_FailsTheLoad()
        {
            WebView view = CreateView();
            LoadFailedEventArgs failure = null;
            view.LoadFailed += (s, e) => failure = e;

            // A POST to a port where nothing listens fails as a GET there does.
            Request post = new Request("http://127.0.0.1:" + FreePort() + "/form");
            post.Method = "POST";
            post.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes("report=q3")));
            NavigationTask refused = view.LoadRequest(post);
            Assert.True(refused.WaitOne(10000));
            Assert.Equal(ErrorCode.ConnectionRefused, refused.ErrorCode);

            using (HttpListener server = Serve("<title>Served page</title>", out string url))
            {
                // Post data naming a file that does not exist: a failed load, and the view goes on loading.
                Request upload = new Request(url);
                upload.Method = "POST";
                upload.PostData.Add(new PostDataItem(TempFile("missing.txt")));
                NavigationTask missing = view.LoadRequest(upload);
                Assert.True(missing.WaitOne(10000));
                Assert.Same(missing, failure.Task);
                Assert.Equal(ErrorCode.FileNotFound, missing.ErrorCode);

                Assert.True(view.LoadUrl(url).WaitOne(10000));
                Assert.Equal("Served page", view.Title);
            }
        }

        [Fact]
        public void NeedCredentials_OnABasicChallenge_RepeatsTheRequestWithThemOrKeepsThe401()
        {
            WebView view = CreateView();
            bool answer = false;
            NeedCredentialsEventArgs asked = null;
            view.NeedCredentials += (s, e) =>
            {
                asked = e;
                if (answer) e.Continue("ann", "secret");
            };
            using (HttpListener server = Serve(request => "<title>Welcome " + Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers["Authorization"].Substring(6))) + "</title>", out string url))
            {
                server.AuthenticationSchemes = AuthenticationSchemes.Basic;
                server.Realm = "Reports";

                NavigationTask cancelled = view.LoadUrl(url);
                Assert.True(cancelled.WaitOne(10000));
                Assert.Equal("Reports", asked.Realm);
                Assert.Equal(url, asked.Url);
                Assert.Equal(401, cancelled.HttpStatusCode);

                answer = true;
                NavigationTask answered = view.LoadUrl(url);
                Assert.True(answered.WaitOne(10000));
                Assert.Equal(200, answered.HttpStatusCode);
                Assert.Equal("Welcome ann:secret", view.Title);
            }
        }

        [Fact]
        public void CookieManager_SetsGetsAndDeletesCookies()
        {
            engine.Start();
            CookieManager cookies = engine.CookieManager;

            Cookie session = new Cookie("session", "42");
            session.Path = "/app/";
            Assert.True(cookies.SetCookie("http://localhost/app/", session));
            Cookie other = new Cookie("theme", "dark");
            other.Domain = "localhost";
            Assert.True(cookies.SetCookie(other));
            Assert.Throws<ArgumentException>(() => cookies.SetCookie(new Cookie("nodomain", "1")));

            Cookie[] found = cookies.GetCookies("http://localhost/app/page", true);
            Assert.Equal(2, found.Length);
            Assert.Equal("42", Array.Find(found, c => c.Name == "session").Value);
            Assert.Empty(cookies.GetCookies("http://localhost/elsewhere", true).Where(c => c.Name == "session"));

            cookies.DeleteCookies("http://localhost/app/", "session");
            found = cookies.GetCookies("http://localhost/app/page", true);
            Assert.Single(found);
            Assert.Equal("theme", found[0].Name);
        }

        [Fact]
        public void Page_PrintsToPdfBytes_OfTheRequestedPageSize()
        {
            WebView view = CreateView();
            Assert.True(view.LoadHtml("<html><body><h1>Quarterly report</h1><p>First paragraph.</p><p>Second paragraph.</p></body></html>").WaitOne(10000));

            TypedRecordHandle command = new TypedRecordHandle(ObjectKind.GeneratePdf);
            foreach (float value in new float[] { 612, 792, 36, 36, 36, 36 }) command.WriteFloat(value);
            RecordEnvelope answer = view.SendRendererCommand(command, true);

            Assert.Equal(0, answer.ReadInt());
            byte[] pdf = answer.ReadBytes(answer.ReadInt());
            string text = PdfText(pdf);
            Assert.Contains("Quarterly report", text);
            Assert.Contains("First paragraph.", text);
            Assert.Contains("Second paragraph.", text);
            string file = TempFile("part007.pdf");
            File.WriteAllBytes(file, pdf);
            Assert.Matches(@"Page size:\s+612 x 792 pts", PdfInfo(file));
        }

        [Fact]
        public void WebView_CreatedOnAWindow_ShowsItsPageThere()
        {
            using (System.Windows.Forms.Panel window = new System.Windows.Forms.Panel { Width = 400, Height = 200 })
            {
                WebView view = new WebView(WebViewMode.Normal, false) { Engine = engine };
                view.Create(window.Handle);
                Assert.Equal(0, DarkPixels(window));

                Assert.True(view.LoadHtml("<h1>Quarterly report</h1><p>Sales rose.</p>").WaitOne(10000));
                Assert.True(DarkPixels(window) > 100, "the page's text should be drawn in the window");

                view.Destroy();
                Assert.Equal(0, DarkPixels(window));
            }
        }

        [Fact]
        public void LoadFailed_FiresForAUrlThatCanNotLoad()
        {
            WebView view = CreateView();
            LoadFailedEventArgs failure = null;
            view.LoadFailed += (s, e) => failure = e;
            string missing = new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html")).AbsoluteUri;

            NavigationTask task = view.LoadUrl(missing);

            Assert.True(task.WaitOne(10000));
            Assert.NotNull(failure);
            Assert.Same(task, failure.Task);
            Assert.Equal(ErrorCode.FileNotFound, failure.ErrorCode);
            Assert.Equal(ErrorCode.FileNotFound, task.ErrorCode);
        }
    }
}

using System;
using System.Text;
using VELTELIX.WebBrowser;
using VELTELIX.WebEngine;

namespace WebBrowserExample
{
    // A headless WebView on the default engine (the stand-in, chosen in App.config): loads HTML, a URL
    // (the first argument, if given) and a page served by a ResourceHandler, and sets and reads cookies.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            WebView view = new WebView(WebViewMode.Headless, false);
            view.RegisterResourceHandler(new HelloHandler());
            view.LoadFailed += (s, e) => Console.WriteLine("Load failed: {0} ({1}) {2}", e.Url, e.ErrorCode, e.ErrorMessage);
            view.Create(IntPtr.Zero);
            Console.WriteLine("Engine '{0}' {1}, version {2}", view.Engine.Name, view.Engine.State, view.Engine.Version);

            Show(view, view.LoadHtml("<html><head><title>Inline page</title></head><body><h1>Hello</h1><p>From a string.</p></body></html>", "http://localhost/"));
            Console.WriteLine("Text: " + view.EvalScript("document.body.innerText", false));
            Console.WriteLine("Content size: " + view.GetContentAreaSize());
            Show(view, view.LoadUrl("hello://localhost/greeting"));
            if (args.Length > 0) Show(view, view.LoadUrl(args[0]));

            CookieManager cookies = view.Engine.CookieManager;
            cookies.SetCookie("http://localhost/", new Cookie("visits", "1"));
            foreach (Cookie c in cookies.GetCookies("http://localhost/", true)) Console.WriteLine("Cookie: " + c);
            cookies.DeleteCookies("http://localhost/", "visits");
            Console.WriteLine("Cookies left: " + cookies.GetCookies("http://localhost/", true).Length);

            view.Destroy();
            view.Engine.Stop(false);
            return 0;
        }

        private static void Show(WebView view, NavigationTask task)
        {
            task.WaitOne(30000);
            if (task.ErrorCode == ErrorCode.OK) Console.WriteLine("Loaded {0} (HTTP {1}): '{2}'", view.Url, task.HttpStatusCode, view.Title);
        }

        private class HelloHandler : ResourceHandler
        {
            public override bool Match(Request request)
            {
                return request.Url.StartsWith("hello://");
            }

            public override void ProcessRequest(Request request, Response response)
            {
                response.ContentType = "text/html";
                response.Write(Encoding.UTF8.GetBytes("<html><head><title>Served by a ResourceHandler</title></head><body>" + request.Url + "</body></html>"));
            }
        }
    }
}

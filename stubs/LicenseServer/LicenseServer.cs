// Stand-in for the vendor's licence / blacklist server that VELTELIX.Web's licence checker
// (App.Internal.LicenseChecker, 009 src/App.Internal/InstallManager.cs) downloads its blacklist from and sends its
// reports to. The checker's URL comes from the appSetting "VELTELIX.Web.LicenseServer" (default
// http://127.0.0.1:8089/). This stand-in always refuses: every request gets 403 and no data, so the checker
// keeps its built-in blacklist and the controls stay in trial mode.
// Build and run:  mcs LicenseServer.cs -out:/tmp/LicenseServer.exe && mono /tmp/LicenseServer.exe [port]
using System;
using System.Net;
using System.Text;

class LicenseServer
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Licence server stand-in refusing every request on http://127.0.0.1:{0}/", port);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Console.WriteLine("Refused: {0} {1}", context.Request.HttpMethod, context.Request.RawUrl);
            byte[] body = Encoding.ASCII.GetBytes("Refused.");
            context.Response.StatusCode = 403;
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}

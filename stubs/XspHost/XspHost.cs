// Stand-in for the `xsp4` command (Debian's mono-xsp4). On Mono 6.8 xsp4 no longer starts: its classes
// (Mono.WebServer.XSP.Server, XSPWebSource) name Mono.Security.Protocol.Tls types that Mono.Security 4.0
// lacks. This host does xsp4's job with Mono's own System.Web hosting: an ASP.NET application domain for
// the site (System.Web.Hosting.ApplicationHost) and an HttpListener feeding its requests to HttpRuntime.
// Usage (xsp4's options):   mono XspHost.exe --root <site> --port <N> [--address 127.0.0.1]
// The host copies XspHost.exe into <site>/bin so the application domain can load its request type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

public class XspHost : MarshalByRefObject
{
    static int Main(string[] args)
    {
        string root = ".";
        int port = 8080;
        string address = "127.0.0.1";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--root": root = args[i + 1]; break;
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--address": address = args[i + 1]; break;
                default: Console.Error.WriteLine("Unknown option " + args[i]); return 1;
            }
        }
        root = Path.GetFullPath(root);
        string bin = Path.Combine(root, "bin");
        Directory.CreateDirectory(bin);
        string self = typeof(XspHost).Assembly.Location;
        File.Copy(self, Path.Combine(bin, Path.GetFileName(self)), true);

        XspHost host = (XspHost)ApplicationHost.CreateApplicationHost(typeof(XspHost), "/", root);
        Console.WriteLine("Listening on http://{0}:{1}/ root {2}", address, port, root);
        host.Listen(address, port);
        return 0;
    }

    public override object InitializeLifetimeService()
    {
        return null;
    }

    /// <summary>Runs in the site's application domain: serves every request through HttpRuntime.</summary>
    public void Listen(string address, int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try { context.Response.Abort(); } catch { }
                }
            });
        }
    }
}

/// <summary>An ASP.NET worker request over one HttpListener request.</summary>
class ListenerWorkerRequest : SimpleWorkerRequest
{
    private readonly HttpListenerContext context;
    private readonly MemoryStream output = new MemoryStream();
    private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
    private int status = 200;
    private string statusText = "OK";
    private bool headersSent;

    public ListenerWorkerRequest(HttpListenerContext context)
        : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
    {
        this.context = context;
    }

    public override string GetHttpVerbName() { return context.Request.HttpMethod; }
    // HTTP/1.0 to System.Web: the host itself sends the response (FlushResponse), whole with its length, or - after a
    // handler's intermediate Flush (e.g. a ProgressBar task streaming its progress) - chunked by HttpListener, so
    // System.Web must not chunk-encode the body itself.
    public override string GetHttpVersion() { return "HTTP/1.0"; }
    public override string GetRawUrl() { return context.Request.RawUrl; }
    public override string GetUriPath() { return context.Request.Url.AbsolutePath; }
    public override string GetQueryString() { return context.Request.Url.Query.TrimStart('?'); }
    public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
    public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
    public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
    public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
    public override string GetServerName() { return context.Request.Url.Host; }

    public override string GetKnownRequestHeader(int index)
    {
        return context.Request.Headers[GetKnownRequestHeaderName(index)];
    }

    public override string GetUnknownRequestHeader(string name)
    {
        return context.Request.Headers[name];
    }

    public override string[][] GetUnknownRequestHeaders()
    {
        List<string[]> list = new List<string[]>();
        foreach (string name in context.Request.Headers.AllKeys)
        {
            if (GetKnownRequestHeaderIndex(name) < 0)
                list.Add(new string[] { name, context.Request.Headers[name] });
        }
        return list.ToArray();
    }

    public override byte[] GetPreloadedEntityBody()
    {
        if (!context.Request.HasEntityBody)
            return null;
        MemoryStream body = new MemoryStream();
        context.Request.InputStream.CopyTo(body);
        return body.ToArray();
    }

    public override bool IsEntireEntityBodyIsPreloaded() { return true; }

    public override void SendStatus(int statusCode, string statusDescription)
    {
        status = statusCode;
        statusText = statusDescription;
    }

    public override void SendKnownResponseHeader(int index, string value)
    {
        headers.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value));
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
        headers.Add(new KeyValuePair<string, string>(name, value));
    }

    public override void SendResponseFromMemory(byte[] data, int length)
    {
        output.Write(data, 0, length);
    }

    public override void SendResponseFromFile(string filename, long offset, long length)
    {
        using (FileStream file = File.OpenRead(filename))
        {
            file.Seek(offset, SeekOrigin.Begin);
            byte[] buffer = new byte[length < 0 ? file.Length - offset : length];
            int read = file.Read(buffer, 0, buffer.Length);
            output.Write(buffer, 0, read);
        }
    }

    public override void SendResponseFromFile(IntPtr handle, long offset, long length)
    {
        throw new NotSupportedException("Responses from file handles.");
    }

    public override void FlushResponse(bool finalFlush)
    {
        if (!finalFlush && output.Length == 0)
            return;
        HttpListenerResponse response = context.Response;
        if (!headersSent)
        {
            headersSent = true;
            response.SendChunked = !finalFlush;
            response.StatusCode = status;
            response.StatusDescription = statusText;
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    response.ContentType = header.Value;
                else
                    response.AddHeader(header.Key, header.Value);
            }
        }
        if (!response.SendChunked)
            response.ContentLength64 = output.Length;
        output.WriteTo(response.OutputStream);
        output.SetLength(0);
        if (!finalFlush)
            response.OutputStream.Flush();
    }

    public override void EndOfRequest()
    {
        context.Response.Close();
    }
}

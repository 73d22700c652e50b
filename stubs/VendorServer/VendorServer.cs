// Stand-in for the vendor's servers that VELTELIX.Base (011) talks to: the custom test server (CustomTestRunner:
// CustomTest/Verify, Test/<test number>.zip, CustomTest/SaveResult; DiagnosticTools.RunCustomTest and
// StopAndSaveDiagnosticLog) and the crash-report server (CrashReport: Crash/Report). VELTELIX.Base sends the
// vendor's URLs to the server of the setting "VELTELIX.Base.VendorServer" (or VELTELIX_BASE_VENDORSERVER; by
// default http://127.0.0.1:8088/), which this program serves on 127.0.0.1.
// Its data folder holds the tests, Test/<test number>/ (each served zipped; a test number is valid when its
// folder exists), and receives what is posted: Results/<n>.txt, Crashes/<n>.txt; each post is answered with its
// number n (the result or report id), Verify with 1 or 0.
// Build and run:  mcs VendorServer.cs -r:System.IO.Compression -r:System.IO.Compression.FileSystem -out:/tmp/VendorServer.exe
//                 mono /tmp/VendorServer.exe <port> <data folder>
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

class VendorServer
{
    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string data = Path.GetFullPath(args[1]);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Vendor server stand-in on http://127.0.0.1:{0}/, data in {1}", port, data);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            Console.WriteLine("{0} {1}", context.Request.HttpMethod, path);
            byte[] answer = null;
            if (path == "/CustomTest/Verify")
            {
                Match test = Regex.Match(body, "TestNo:\"([^\"/\\\\]+)\"");
                answer = Text(test.Success && Directory.Exists(Path.Combine(data, "Test", test.Groups[1].Value)) ? "1" : "0");
            }
            else if (path.StartsWith("/Test/") && path.EndsWith(".zip") && Directory.Exists(Path.Combine(data, "Test", Path.GetFileNameWithoutExtension(path))))
            {
                string zip = Path.GetTempFileName();
                File.Delete(zip);
                ZipFile.CreateFromDirectory(Path.Combine(data, "Test", Path.GetFileNameWithoutExtension(path)), zip);
                answer = File.ReadAllBytes(zip);
                File.Delete(zip);
            }
            else if (path == "/CustomTest/SaveResult" || path == "/Crash/Report")
            {
                string folder = Directory.CreateDirectory(Path.Combine(data, path == "/Crash/Report" ? "Crashes" : "Results")).FullName;
                int id = Directory.GetFiles(folder).Length + 1;
                File.WriteAllText(Path.Combine(folder, id + ".txt"), body);
                answer = Text(id.ToString());
            }
            context.Response.StatusCode = answer == null ? 404 : 200;
            answer = answer ?? Text("Not found.");
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    static byte[] Text(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }
}

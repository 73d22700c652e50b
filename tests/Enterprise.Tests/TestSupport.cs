using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// What the tests of several parts share: running a tool (poppler's pdftotext/pdfinfo, mcs, chromium) and reading
    /// its output, temporary files, a small PDF written by hand, a page served on 127.0.0.1, and the example web sites
    /// (examples/) on the xsp4 stand-in (stubs/XspHost), asked over HTTP or driven in headless chromium.
    /// </summary>
    internal static class TestSupport
    {
        /// <summary>The folder of this test run's build: the test assembly and every project it references.</summary>
        internal static readonly string Build = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The repository's top folder (the one holding Enterprise.slnx).</summary>
        internal static readonly string Repository = FindRepository();

        private static string FindRepository()
        {
            string folder = Build;
            while (!File.Exists(Path.Combine(folder, "Enterprise.slnx")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }

        /// <summary>
        /// Runs a program to its end and returns its standard output (then its error output, where withErrorOutput is
        /// set); the program must exit with exitCode.
        /// </summary>
        internal static string Run(string program, string arguments, int exitCode = 0, bool withErrorOutput = false)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(info))
            {
                Task<string> errors = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(exitCode == process.ExitCode,
                    program + " " + arguments + " exited with " + process.ExitCode + ", not " + exitCode + ": " + errors.Result);
                return withErrorOutput ? output + errors.Result : output;
            }
        }

        internal static string Quote(string path)
        {
            return "\"" + path + "\"";
        }

        /// <summary>A new file name (the file is not made) in the temporary folder's Enterprise.Tests folder.</summary>
        internal static string TempFile(string name)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Enterprise.Tests")).FullName;
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + "-" + name);
        }

        /// <summary>The text of a PDF file (poppler's pdftotext): of one page (1-based) or of all (page 0).</summary>
        internal static string PdfText(string file, int page = 0, bool layout = false)
        {
            string range = page > 0 ? string.Format("-f {0} -l {0} ", page) : string.Empty;
            return Run("pdftotext", range + (layout ? "-layout " : string.Empty) + Quote(file) + " -");
        }

        /// <summary>The text of a PDF (poppler's pdftotext).</summary>
        internal static string PdfText(byte[] pdf)
        {
            string file = TempFile("text.pdf");
            File.WriteAllBytes(file, pdf);
            return PdfText(file);
        }

        /// <summary>What poppler's pdfinfo tells of a PDF file.</summary>
        internal static string PdfInfo(string file)
        {
            return Run("pdfinfo", Quote(file));
        }

        /// <summary>A PDF written by hand from its objects (object 1 the catalog), with its cross-reference table.</summary>
        internal static byte[] HandWrittenPdf(params string[] objects)
        {
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            int[] offsets = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            int xref = pdf.Length;
            pdf.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Length + 1);
            foreach (int offset in offsets) pdf.AppendFormat("{0:D10} 00000 n \n", offset);
            pdf.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Length + 1, xref);
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>How many pixels of what a WinForms control paints (DrawToBitmap) are dark, such as drawn text.</summary>
        internal static int DarkPixels(System.Windows.Forms.Control control)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, control.Width, control.Height));
                int dark = 0;
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
                return dark;
            }
        }

        /// <summary>A TCP port on 127.0.0.1 that nothing listens on now.</summary>
        internal static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Serves the page that page(request) gives on 127.0.0.1 at url until the listener is closed.</summary>
        internal static HttpListener Serve(Func<HttpListenerRequest, string> page, out string url)
        {
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            url = prefix + "page.html";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(page(context.Request));
                        context.Response.ContentType = "text/html; charset=utf-8";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            });
            return listener;
        }

        internal static HttpListener Serve(string html, out string url)
        {
            return Serve(request => html, out url);
        }

        /// <summary>The named hidden and text fields of a page's form with their values, as a browser posts them back.</summary>
        internal static Dictionary<string, string> FormFields(string page)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(page, "<input[^>]*type=\"(?:hidden|text)\"[^>]*>"))
            {
                string name = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                string value = Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value;
                if (name.Length > 0)
                    form[name] = WebUtility.HtmlDecode(value);
            }
            return form;
        }

        /// <summary>One answer of an example site.</summary>
        internal sealed class SiteResponse
        {
            public string ContentType;
            public string Disposition;
            public byte[] Body;

            public string Text
            {
                get { return Encoding.UTF8.GetString(Body); }
            }
        }

        /// <summary>
        /// An example site (a folder under examples/, with files of this run's build in its bin folder) served on
        /// 127.0.0.1 by the xsp4 stand-in (stubs/XspHost), compiled once a test run.
        /// </summary>
        internal sealed class ExampleSite : IDisposable
        {
            private static readonly Lazy<string> Host = new Lazy<string>(delegate
            {
                string host = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "veltelix-xsphost-" + Guid.NewGuid().ToString("N"))).FullName, "XspHost.exe");
                Run("mcs", "-r:System.Web -out:" + Quote(host) + " " + Quote(Path.Combine(Repository, "stubs", "XspHost", "XspHost.cs")));
                return host;
            });

            public readonly string Root = Path.Combine(Path.GetTempPath(), "veltelix-site-" + Guid.NewGuid().ToString("N"));
            private readonly Process process;
            private readonly int port = FreePort();
            private readonly CookieContainer cookies = new CookieContainer();

            public ExampleSite(string example, params string[] buildFiles)
            {
                string source = Path.Combine(Repository, "examples", example);
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    string relative = file.Substring(source.Length + 1);
                    if (relative.StartsWith("bin" + Path.DirectorySeparatorChar))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, relative)));
                    File.Copy(file, Path.Combine(Root, relative));
                }
                string bin = Directory.CreateDirectory(Path.Combine(Root, "bin")).FullName;
                foreach (string name in buildFiles)
                    File.Copy(Path.Combine(Build, name), Path.Combine(bin, name));

                ProcessStartInfo start = new ProcessStartInfo("mono", Quote(Host.Value) + " --root " + Quote(Root) + " --port " + port + " --address 127.0.0.1")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                // ASP.NET may shadow-copy bin/ away from libgdifontdata.so (VELTELIX.Pdf's font calls): found by name.
                start.EnvironmentVariables["LD_LIBRARY_PATH"] = bin;
                process = Process.Start(start);
                process.OutputDataReceived += delegate { };
                process.ErrorDataReceived += delegate { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public string Url(string path)
            {
                return "http://127.0.0.1:" + port + "/" + path;
            }

            /// <summary>
            /// Gets the path, or posts the form to it (url-encoded), with the site's cookies; waits for the host to
            /// answer first (90 s at most). An error answer fails with its text.
            /// </summary>
            public SiteResponse Request(string path, IDictionary<string, string> form = null)
            {
                DateTime until = DateTime.Now.AddSeconds(90);
                while (true)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url(path));
                    request.Timeout = 90000;
                    request.CookieContainer = cookies;
                    try
                    {
                        if (form != null)
                        {
                            StringBuilder encoded = new StringBuilder();
                            foreach (KeyValuePair<string, string> field in form)
                                encoded.Append(encoded.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value));
                            byte[] data = Encoding.ASCII.GetBytes(encoded.ToString());
                            request.Method = "POST";
                            request.ContentType = "application/x-www-form-urlencoded";
                            using (Stream stream = request.GetRequestStream())
                                stream.Write(data, 0, data.Length);
                        }
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        using (MemoryStream body = new MemoryStream())
                        {
                            response.GetResponseStream().CopyTo(body);
                            return new SiteResponse
                            {
                                ContentType = response.ContentType,
                                Disposition = response.Headers["Content-Disposition"],
                                Body = body.ToArray(),
                            };
                        }
                    }
                    catch (WebException ex) when (ex.Response != null)
                    {
                        using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                            throw new Exception(path + ": " + ex.Message + "\n" + reader.ReadToEnd());
                    }
                    catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure && DateTime.Now < until && !process.HasExited)
                    {
                        Thread.Sleep(300);
                    }
                }
            }

            /// <summary>
            /// Loads the page in an iframe of a harness page in headless chromium and runs the script on each load of
            /// the frame (variables: d = its document, w = its window, step = 0, 1, ... per load, result = a value
            /// kept across loads); the script calls done(text), which the harness writes into the DOM chromium dumps.
            /// </summary>
            public string RunInBrowser(string page, string script)
            {
                Request(page); // the host is up and the page compiled
                File.WriteAllText(Path.Combine(Root, "harness.html"),
                    "<html><body><iframe id=\"f\" src=\"" + page + "\" width=\"800\" height=\"900\"></iframe><script>\n" +
                    "var f = document.getElementById('f'), step = 0, result = null;\n" +
                    "function done(r) { var p = document.createElement('pre'); p.id = 'result'; p.textContent = r; document.body.appendChild(p); }\n" +
                    "f.onload = function () { var d = f.contentDocument, w = f.contentWindow; setTimeout(function () { try {\n" +
                    script + "\n} catch (e) { done('ERROR ' + e); } step++; }, 200); };\n" +
                    "</script></body></html>");
                string dom = Run("chromium", "--headless --no-sandbox --disable-gpu --disable-background-networking --no-first-run" +
                    " --user-data-dir=" + Quote(Path.Combine(Root, "chromium-profile")) + " --virtual-time-budget=20000 --dump-dom " + Url("harness.html"));
                Match match = Regex.Match(dom, "<pre id=\"result\">([^<]*)</pre>");
                Assert.True(match.Success, "the harness did not finish: " + dom);
                return WebUtility.HtmlDecode(match.Groups[1].Value).Trim();
            }

            public void Dispose()
            {
                try { process.Kill(); } catch (InvalidOperationException) { }
                process.WaitForExit(5000);
                process.Dispose();
                try { Directory.Delete(Root, true); } catch (IOException) { }
            }
        }
    }
}

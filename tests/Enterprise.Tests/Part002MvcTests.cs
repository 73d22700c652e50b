using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Tests of 002/004/005/010, the RenderAsPDF MVC filters (VELTELIX.Pdf.Mvc3/Mvc5/Mvc4/Mvc2) and their
    /// VELTELIX.Pdf.Mvc.RenderAsPDFActionFilter: the example MVC 3 site (examples/MvcSite) on the xsp4 stand-in.
    /// </summary>
    public class Part002MvcTests : IClassFixture<Part002MvcTests.MvcSite>
    {
        private readonly MvcSite site;

        public Part002MvcTests(MvcSite site)
        {
            this.site = site;
        }

        [Fact]
        public void EachAttributeVersion_SendsTheViewAsPdf()
        {
            foreach (string version in new string[] { "Mvc2", "Mvc3", "Mvc4", "Mvc5" })
            {
                Response response = site.Get(version);
                Assert.Equal("application/pdf", response.ContentType);
                string text = site.PdfText(response.Body);
                Assert.Contains("Quarterly report\nSales rose in every region.\nRendered by the " + version + " filter.", text);
                // No licence: the trial mark of VELTELIX.Pdf.
                Assert.Contains("trial version", text);
            }
        }

        [Fact]
        public void ResultAsDownload_NamesTheAttachment()
        {
            // ResultFileName given; else the action's name; inline when ResultAsDownload is false.
            Assert.Equal("attachment; filename=Quarterly.pdf", site.Get("Named").Disposition);
            Assert.Equal("attachment; filename=Mvc4.pdf", site.Get("Mvc4").Disposition);
            Response inline = site.Get("Inline");
            Assert.Equal("application/pdf", inline.ContentType);
            Assert.Null(inline.Disposition);
        }

        [Fact]
        public void AutoConvertOff_SendsTheHtmlUnchanged()
        {
            Response response = site.Get("Html");
            Assert.StartsWith("text/html", response.ContentType);
            Assert.Null(response.Disposition);
            string view = File.ReadAllText(Path.Combine(site.Root, "Views", "Home", "Report.aspx"));
            string expected = view.Substring(view.IndexOf("<!DOCTYPE")).Replace("<%: ViewData[\"Version\"] %>", "Mvc5");
            Assert.Equal(expected, Encoding.UTF8.GetString(response.Body));
        }

        public class Response
        {
            public string ContentType;
            public string Disposition;
            public byte[] Body;
        }

        /// <summary>
        /// The example MVC site, with this test run's build in its bin folder, served on 127.0.0.1 by the xsp4
        /// stand-in (stubs/XspHost); HtmlToPdf's engine is the stand-in engine its Web.config names.
        /// </summary>
        public sealed class MvcSite : IDisposable
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "veltelix-mvcsite-" + Guid.NewGuid().ToString("N"));
            private readonly Process process;
            private readonly int port;

            public MvcSite()
            {
                string repo = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(repo, "Enterprise.slnx")))
                    repo = Path.GetDirectoryName(repo);
                string example = Path.Combine(repo, "examples", "MvcSite");
                foreach (string file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
                {
                    string relative = file.Substring(example.Length + 1);
                    if (relative.StartsWith("bin" + Path.DirectorySeparatorChar))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, relative)));
                    File.Copy(file, Path.Combine(Root, relative));
                }
                string bin = Directory.CreateDirectory(Path.Combine(Root, "bin")).FullName;
                foreach (string name in new string[] { "VELTELIX.Pdf.Mvc2.dll", "VELTELIX.Pdf.Mvc3.dll", "VELTELIX.Pdf.Mvc4.dll",
                    "VELTELIX.Pdf.Mvc5.dll", "VELTELIX.Pdf.dll", "VELTELIX.Pdf.dll.config", "libgdifontdata.so", "VELTELIX.Base.dll",
                    "VELTELIX.Base.dll.config", "VELTELIX.WebBrowser.dll", "VELTELIX.WebEngine.dll", "StandInEngine.dll", "HtmlAgilityPack.dll" })
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(bin, name));

                string host = Path.Combine(Root, "XspHost.exe");
                Run("mcs", "-r:System.Web -out:\"" + host + "\" \"" + Path.Combine(repo, "stubs", "XspHost", "XspHost.cs") + "\"");
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + host + "\" --root \"" + Root + "\" --port " + port + " --address 127.0.0.1")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                // ASP.NET shadow-copies bin/ away from libgdifontdata.so (VELTELIX.Pdf's font calls): found by name.
                start.EnvironmentVariables["LD_LIBRARY_PATH"] = bin;
                process = Process.Start(start);
                process.OutputDataReceived += delegate { };
                process.ErrorDataReceived += delegate { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            private static string Run(string file, string arguments)
            {
                using (Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    Assert.Equal(0, p.ExitCode);
                    return output;
                }
            }

            public string PdfText(byte[] pdf)
            {
                string file = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".pdf");
                File.WriteAllBytes(file, pdf);
                return Run("pdftotext", "\"" + file + "\" -");
            }

            public Response Get(string path)
            {
                DateTime until = DateTime.Now.AddSeconds(90);
                while (true)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/" + path);
                    request.Timeout = 90000;
                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException ex) when (ex.Response != null)
                    {
                        using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                            throw new Exception(path + ": " + ex.Message + "\n" + reader.ReadToEnd());
                    }
                    catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure && DateTime.Now < until && !process.HasExited)
                    {
                        Thread.Sleep(300);
                        continue;
                    }
                    using (response)
                    using (MemoryStream body = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(body);
                        return new Response
                        {
                            ContentType = response.ContentType,
                            Disposition = response.Headers["Content-Disposition"],
                            Body = body.ToArray(),
                        };
                    }
                }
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

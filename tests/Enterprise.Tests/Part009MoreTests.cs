using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Tests of 009, VELTELIX.Web: the containers, AJAX and editor controls (issue 14) on the example site's page
    /// More.aspx, served by the xsp4 stand-in; the client-side jobs run in headless chromium (the page in an iframe
    /// of a small harness page that drives it and writes what it saw into the DOM chromium dumps).
    /// </summary>
    public class Part009MoreTests
    {
        [Fact]
        public void ToolBar_ItemClickPostsBack()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) d.getElementById('ToolBar1_i2').click();
                    else done(d.getElementById('lblToolBar').textContent);");
                Assert.Equal("ItemClick: Save", result);
            }
        }

        [Fact]
        public void ToolTip_ShowsOverItsTrigger()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    var content = d.getElementById('ToolTip1').firstElementChild;
                    var before = w.getComputedStyle(content).display;
                    d.getElementById('tipTarget').dispatchEvent(new w.MouseEvent('mouseover', {bubbles: true}));
                    done(before + ' ' + w.getComputedStyle(content).display + ' ' + content.innerText.replace(/\s+/g, ','));");
                Assert.Equal("none block Tip,This,is,the,tool,tip.", result);
            }
        }

        /// <summary>The example site on 127.0.0.1 (xsp4 stand-in, stubs/XspHost) with this test run's VELTELIX.Web build.</summary>
        private sealed class MoreSite : IDisposable
        {
            private readonly string root = Path.Combine(Path.GetTempPath(), "veltelix-more-" + Guid.NewGuid().ToString("N"));
            private readonly Process process;
            private readonly int port;

            public MoreSite()
            {
                string repo = Path.GetDirectoryName(typeof(Part009MoreTests).Assembly.Location);
                while (!File.Exists(Path.Combine(repo, "Enterprise.slnx")))
                    repo = Path.GetDirectoryName(repo);
                string bin = Path.Combine(root, "bin");
                Directory.CreateDirectory(bin);
                foreach (string file in Directory.GetFiles(Path.Combine(repo, "examples", "WebSite")))
                    File.Copy(file, Path.Combine(root, Path.GetFileName(file)));
                string build = Path.GetDirectoryName(typeof(VELTELIX.Web.Runtime).Assembly.Location);
                foreach (string name in new string[] { "VELTELIX.Web.dll", "VELTELIX.Base.dll" })
                    File.Copy(Path.Combine(build, name), Path.Combine(bin, name));
                string host = Path.Combine(root, "XspHost.exe");
                Run("mcs", "-r:System.Web -out:\"" + host + "\" \"" + Path.Combine(repo, "stubs", "XspHost", "XspHost.cs") + "\"");

                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                process = Process.Start(new ProcessStartInfo("mono", "\"" + host + "\" --root \"" + root + "\" --port " + port + " --address 127.0.0.1")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                });
                process.OutputDataReceived += delegate { };
                process.ErrorDataReceived += delegate { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            private static string Run(string file, string arguments)
            {
                using (Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    p.ErrorDataReceived += delegate { };
                    p.BeginErrorReadLine();
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    Assert.Equal(0, p.ExitCode);
                    return output;
                }
            }

            /// <summary>Gets More.aspx (once the host answers).</summary>
            public string GetPage()
            {
                DateTime until = DateTime.Now.AddSeconds(60);
                while (true)
                {
                    try
                    {
                        using (WebClient client = new WebClient())
                            return Encoding.UTF8.GetString(client.DownloadData("http://127.0.0.1:" + port + "/More.aspx"));
                    }
                    catch (WebException ex)
                    {
                        if (ex.Status != WebExceptionStatus.ConnectFailure || DateTime.Now > until || process.HasExited)
                            throw;
                        Thread.Sleep(300);
                    }
                }
            }

            /// <summary>The markup of a navigation control (its element up to the script its renderer writes after it).</summary>
            public string Element(string page, string id)
            {
                int start = page.IndexOf("<div id=\"" + id + "\"", StringComparison.Ordinal);
                Assert.True(start >= 0, "no element " + id);
                return page.Substring(start, page.IndexOf("<script", start, StringComparison.Ordinal) - start);
            }

            /// <summary>
            /// Loads More.aspx in an iframe of a harness page in headless chromium and runs the script on each
            /// load of the frame (variables: d = its document, w = its window, step = 0, 1, ... per load, result = a
            /// value kept across loads); the script calls done(text), which the harness writes into its DOM.
            /// </summary>
            public string RunInBrowser(string script)
            {
                GetPage(); // the host is up and the page compiled
                File.WriteAllText(Path.Combine(root, "harness.html"),
                    "<html><body><iframe id=\"f\" src=\"More.aspx\" width=\"800\" height=\"900\"></iframe><script>\n" +
                    "var f = document.getElementById('f'), step = 0, result = null;\n" +
                    "function done(r) { var p = document.createElement('pre'); p.id = 'result'; p.textContent = r; document.body.appendChild(p); }\n" +
                    "f.onload = function () { var d = f.contentDocument, w = f.contentWindow; setTimeout(function () { try {\n" +
                    script + "\n} catch (e) { done('ERROR ' + e); } step++; }, 200); };\n" +
                    "</script></body></html>");
                string profile = Path.Combine(root, "chromium-profile");
                string dom = Run("chromium", "--headless --no-sandbox --disable-gpu --disable-background-networking --no-first-run" +
                    " --user-data-dir=\"" + profile + "\" --virtual-time-budget=20000 --dump-dom http://127.0.0.1:" + port + "/harness.html");
                Match match = Regex.Match(dom, "<pre id=\"result\">([^<]*)</pre>");
                Assert.True(match.Success, "the harness did not finish: " + dom);
                return WebUtility.HtmlDecode(match.Groups[1].Value).Trim();
            }

            public void Dispose()
            {
                try { process.Kill(); } catch (InvalidOperationException) { }
                process.WaitForExit(5000);
                process.Dispose();
                try { Directory.Delete(root, true); } catch (IOException) { }
            }
        }
    }
}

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
    /// Tests of 009, VELTELIX.Web: the navigation controls (issue 12) on the example site's page Navigation.aspx,
    /// served by the xsp4 stand-in; the client-side jobs run in headless chromium (the page in an iframe of a
    /// small harness page that drives it and writes what it saw into the DOM chromium dumps).
    /// </summary>
    public class Part009NavigationTests
    {
        [Fact]
        public void Menu_ShowsTopItemsAndOpensSubmenu()
        {
            using (NavigationSite site = new NavigationSite())
            {
                string result = site.RunInBrowser(@"
                    var menu = d.getElementById('Menu1');
                    var file = menu.querySelector(""[data-eo-path='_i0']"");
                    var sub = file.querySelector('.eo_grp');
                    var before = w.getComputedStyle(sub).display;
                    file.dispatchEvent(new w.MouseEvent('mouseover', {bubbles: true}));
                    done(menu.querySelector('.eo_grp').children.length + ' ' + before + ' ' + w.getComputedStyle(sub).display + ' ' + sub.innerText.replace(/\s+/g, ','));");
                Assert.Equal("2 none block Open,Save", result);
            }
        }

        [Fact]
        public void Menu_ClickPostsBackWithItemClickOrNavigates()
        {
            using (NavigationSite site = new NavigationSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) d.querySelector(""#Menu1 [data-eo-path='_i0/save']"").click();
                    else if (step == 1) { result = d.getElementById('lblClicked').textContent; d.querySelector(""#Menu1 [data-eo-path='_i1']"").click(); }
                    else done(result + ' ' + w.location.pathname);");
                Assert.Equal("ItemClick: Save /Default.aspx", result);
            }
        }

        [Fact]
        public void TabStrip_SelectsMultiPagePage()
        {
            using (NavigationSite site = new NavigationSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        d.querySelector(""#TabStrip1 [data-eo-path='tab2']"").click();
                        result = d.getElementById('PageView1').style.display + '/' + d.getElementById('PageView2').style.display;
                        d.getElementById('btnSubmit').click();
                    } else done(result + ' ' + d.getElementById('lblPage').textContent);");
                Assert.Equal("none/ MultiPage shows: PageView2", result);
            }
        }

        [Fact]
        public void TreeView_ExpandsNodeAndPostsCheckBoxState()
        {
            using (NavigationSite site = new NavigationSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        var fruits = d.querySelector(""#TreeView1 [data-eo-path='fruits']"");
                        fruits.querySelector('.eo_toggle').click();
                        result = w.getComputedStyle(fruits.querySelector('.eo_grp')).display;
                        fruits.querySelector(""[data-eo-path='fruits/apple'] > .eo_check"").click();
                        d.getElementById('btnSubmit').click();
                    } else done(result + ' ' + d.getElementById('lblChecked').textContent + d.getElementById('lblCheckedNodes').textContent);");
                Assert.Equal("block CheckStateChanged: Apple=Checked; Checked: Apple", result);
            }
        }

        [Fact]
        public void ContextMenu_OpensOnItsTarget()
        {
            using (NavigationSite site = new NavigationSite())
            {
                string result = site.RunInBrowser(@"
                    var menu = d.getElementById('ContextMenu1');
                    var before = w.getComputedStyle(menu).display;
                    d.getElementById('contextTarget').dispatchEvent(new w.MouseEvent('contextmenu', {bubbles: true, cancelable: true, clientX: 30, clientY: 40}));
                    done(before + ' ' + w.getComputedStyle(menu).display + ' ' + menu.style.left + ' ' + menu.innerText.replace(/\s+/g, ','));");
                Assert.Equal("none block 30px Copy,Paste", result);
            }
        }

        [Fact]
        public void Menu_ItemsBoundFromXmlDataSourceRender()
        {
            using (NavigationSite site = new NavigationSite())
            {
                string menu = site.Element(site.GetPage(), "XmlMenu");
                Assert.Matches("data-eo-url=\"[^\"]*Navigation.aspx\\?s=products\"[^>]*>\\s*<span class=\"eo_text\">Products</span>", menu);
                Assert.Contains(">TreeView</span>", menu);
                Assert.Contains(">Support</span>", menu);
            }
        }

        [Fact]
        public void Menu_BuiltInSkinApplies()
        {
            using (NavigationSite site = new NavigationSite())
            {
                string page = site.GetPage();
                string menu = site.Element(page, "SkinnedMenu");
                // The MSDN skin's default look: its generated classes on the items, their rules in the page.
                Match item = Regex.Match(menu, "class=\"eo_item (eo_css_skin_Menu_MSDN\\d+)\"[^>]*data-eo-hover=\"(eo_css_skin_Menu_MSDN\\d+)\"");
                Assert.True(item.Success, menu);
                Assert.Contains("." + item.Groups[2].Value + " {background-color:#cccccc;", page);
                Assert.Contains("." + item.Groups[1].Value + " {background-color:transparent;", page);
            }
        }

        /// <summary>The example site on 127.0.0.1 (xsp4 stand-in, stubs/XspHost) with this test run's VELTELIX.Web build.</summary>
        private sealed class NavigationSite : IDisposable
        {
            private readonly string root = Path.Combine(Path.GetTempPath(), "veltelix-nav-" + Guid.NewGuid().ToString("N"));
            private readonly Process process;
            private readonly int port;

            public NavigationSite()
            {
                string repo = Path.GetDirectoryName(typeof(Part009NavigationTests).Assembly.Location);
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

            /// <summary>Gets Navigation.aspx (once the host answers).</summary>
            public string GetPage()
            {
                DateTime until = DateTime.Now.AddSeconds(60);
                while (true)
                {
                    try
                    {
                        using (WebClient client = new WebClient())
                            return Encoding.UTF8.GetString(client.DownloadData("http://127.0.0.1:" + port + "/Navigation.aspx"));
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
            /// Loads Navigation.aspx in an iframe of a harness page in headless chromium and runs the script on each
            /// load of the frame (variables: d = its document, w = its window, step = 0, 1, ... per load, result = a
            /// value kept across loads); the script calls done(text), which the harness writes into its DOM.
            /// </summary>
            public string RunInBrowser(string script)
            {
                GetPage(); // the host is up and the page compiled
                File.WriteAllText(Path.Combine(root, "harness.html"),
                    "<html><body><iframe id=\"f\" src=\"Navigation.aspx\" width=\"800\" height=\"900\"></iframe><script>\n" +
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

using System;
using System.Collections.Specialized;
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
        public void CallbackPanel_RefreshesItsContentWithoutPostBack()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        var before = d.getElementById('lblPanel').textContent;
                        d.getElementById('btnCallback').click();
                        var n = 0, t = setInterval(function () {
                            var panel = d.getElementById('CallbackPanel1');
                            if (panel.getAttribute('data-eo-updated') || ++n > 100) {
                                clearInterval(t);
                                done(before + ' -> ' + d.getElementById('lblPanel').textContent + ' (page loads: ' + step + ')');
                            }
                        }, 100);
                    }");
                Assert.Equal("Initial content -> Refreshed by callback: hello (page loads: 1)", result);
            }
        }

        [Fact]
        public void DialogAndMsgBox_OpenAndClose()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        var dialog = d.getElementById('Dialog1');
                        result = w.getComputedStyle(dialog).display;
                        d.getElementById('btnDialog').click();
                        result += '/' + w.getComputedStyle(dialog).display;
                        d.getElementById('Dialog1_close').click();
                        result += '/' + w.getComputedStyle(dialog).display;
                        d.getElementById('btnMsgBox').click();
                    } else if (step == 1) {
                        var box = d.getElementById('MsgBox1');
                        result += ' ' + w.getComputedStyle(box).display + ' ' + d.getElementById('MsgBox1_headerHtml').textContent;
                        box.querySelector('input[type=button]').click();
                    } else done(result + ' ' + w.getComputedStyle(d.getElementById('MsgBox1')).display + ' ' + d.getElementById('lblMsgBox').textContent);");
                Assert.Equal("none/table/none table Notice none MsgBox closed", result);
            }
        }

        [Fact]
        public void Splitter_DragResizesPanesAndPostsTheirSize()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        var bar = d.getElementById('Splitter1_b'), left = d.getElementById('LeftPane'), right = d.getElementById('RightPane');
                        result = left.offsetWidth + '+' + right.offsetWidth;
                        bar.dispatchEvent(new w.MouseEvent('mousedown', {bubbles: true, clientX: 100, clientY: 10}));
                        d.dispatchEvent(new w.MouseEvent('mousemove', {bubbles: true, clientX: 150, clientY: 10}));
                        d.dispatchEvent(new w.MouseEvent('mouseup', {bubbles: true, clientX: 150, clientY: 10}));
                        result += ' -> ' + left.offsetWidth + '+' + right.offsetWidth;
                        d.getElementById('btnSplitter').click();
                    } else done(result + ' ' + d.getElementById('lblSplitter').textContent);");
                Assert.Equal("200+194 -> 250+144 Left pane: 250px", result);
            }
        }

        [Fact]
        public void AJAXUploader_UploadReachesServerWhileProgressBarReports()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        var input = d.getElementById('Uploader1_f_0');
                        var dt = new w.DataTransfer();
                        dt.items.add(new w.File(['hello uploader world'], 'hello.txt', {type: 'text/plain'}));
                        input.files = dt.files;
                        input.dispatchEvent(new w.Event('change'));
                        var bar = d.getElementById('Uploader1_ProgressBar_ind');
                        w.addEventListener('beforeunload', function () {
                            result = bar.getAttribute('data-eo-value') + '% ' + d.getElementById('Uploader1_pt').textContent;
                        });
                        d.getElementById('Uploader1_UploadButton').click();
                    } else done(result + ' | ' + d.getElementById('lblUploaded').textContent);");
                Assert.Equal("100% 20 / 20 bytes | Uploaded: hello.txt (20 bytes)", result);
            }
        }

        [Fact]
        public void Captcha_ImageServedAndWrongAnswerRejected()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        var img = d.getElementById('Captcha1_img');
                        result = img.naturalWidth + 'x' + img.naturalHeight;
                        d.getElementById('Captcha1_i').value = 'wrong';
                        d.getElementById('btnCaptcha').click();
                    } else done(result + ' ' + d.getElementById('lblCaptcha').textContent + ' ' + (d.body.innerText.indexOf('The text does not match the image.') >= 0));");
                Assert.Equal("150x50 Captcha: rejected true", result);
            }
        }

        [Fact]
        public void Downloader_SendsTheFileAndRefusesAForgedTicket()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    var src = d.getElementById('Downloader1_df').getAttribute('src');
                    var x = new w.XMLHttpRequest();
                    x.open('GET', src, false); x.send();
                    var forged = new w.XMLHttpRequest();
                    forged.open('GET', src.replace(/dlp=../, 'dlp=AA'), false); forged.send();
                    done(x.status + ' ' + x.getResponseHeader('Content-Disposition').split(';')[1].trim() + ' ' + x.responseText.trim() + ' | forged: ' + forged.responseText.length + ' bytes');");
                Assert.Equal("200 filename=\"sample.txt\" VELTELIX.Web Downloader sample file. | forged: 0 bytes", result);
            }
        }

        [Fact]
        public void ASPXToPDF_SendsThePageAsPdfForwardingTheSessionCookie()
        {
            using (MoreSite site = new MoreSite())
            {
                site.GetPage();
                string page, cookie;
                using (WebClient first = new WebClient())
                {
                    page = first.DownloadString(site.Url);
                    cookie = first.ResponseHeaders["Set-Cookie"].Split(';')[0];   // the session cookie ASPXToPDF forwards
                }
                NameValueCollection form = new NameValueCollection();
                foreach (string name in new string[] { "__VIEWSTATE", "__EVENTVALIDATION" })
                    form[name] = WebUtility.HtmlDecode(Regex.Match(page, "name=\"" + name + "\" id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value);
                form["btnPdf"] = "Save this page as PDF";
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Cookie] = cookie;
                    byte[] pdf = client.UploadValues(site.Url, form);
                    Assert.Contains("attachment; filename=\"More.pdf\"", client.ResponseHeaders["Content-Disposition"]);
                    string text = site.PdfText(pdf);
                    Assert.Contains("CallbackPanel", text);
                    Assert.Contains("Initial content", text);
                    Assert.Contains("VELTELIX.Web Controls - Trial Version", text);
                }
            }
        }

        [Fact]
        public void Editor_SpellChecksAMisspeltWordAndPostsItsHtml()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    if (step == 0) {
                        var doc = d.getElementById('Editor1_iframe').contentDocument;
                        doc.body.innerHTML = 'I <b>recieve</b> the text';
                        w.eo_EditorCommand('Editor1', 'SpellCheck');
                        var n = 0, t = setInterval(function () {
                            var marker = d.getElementById('SpellChecker1');
                            if (marker.getAttribute('data-eo-checked') || ++n > 100) {
                                clearInterval(t);
                                var error = doc.querySelector('.eo_spell_error');
                                result = error ? error.textContent + ' -> ' + error.getAttribute('data-eo-suggestions') : 'no error marked';
                                doc.body.innerHTML = 'Hello <i>world</i>';
                                d.getElementById('btnEditor').click();
                            }
                        }, 100);
                    } else done(result + ' | ' + d.getElementById('lblEditor').textContent);");
                Assert.Equal("recieve -> receive,received | Posted HTML: Hello <i>world</i>", result);
            }
        }

        [Fact]
        public void FileExplorer_ListsItsFolderAndUploadsIntoIt()
        {
            using (MoreSite site = new MoreSite())
            {
                string result = site.RunInBrowser(@"
                    var grid = d.getElementById('FileExplorer1_FileGrid');
                    if (step == 0) {
                        result = grid.innerText.replace(/\s+/g, ' ').trim();
                        var input = d.getElementById('FileExplorer1_FileUploader_f_0');
                        var dt = new w.DataTransfer();
                        dt.items.add(new w.File(['uploaded into the explorer'], 'new.txt', {type: 'text/plain'}));
                        input.files = dt.files;
                        input.dispatchEvent(new w.Event('change'));
                        d.getElementById('FileExplorer1_FileUploader_UploadButton').click();
                    } else done(result + ' | ' + grid.innerText.replace(/\s+/g, ' ').trim());");
                Assert.Equal("Name Size readme.txt 1K | Name Size new.txt 1K readme.txt 1K", result);
            }
        }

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
                string site = Path.Combine(repo, "examples", "WebSite");
                foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
                {
                    string relative = file.Substring(site.Length + 1);
                    if (relative.StartsWith("bin" + Path.DirectorySeparatorChar))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, relative)));
                    File.Copy(file, Path.Combine(root, relative));
                }
                string build = Path.GetDirectoryName(typeof(VELTELIX.Web.Runtime).Assembly.Location);
                foreach (string name in new string[] { "VELTELIX.Web.dll", "VELTELIX.Base.dll", "NLayer.dll", "VELTELIX.Pdf.dll", "VELTELIX.Pdf.dll.config",
                    "libgdifontdata.so", "VELTELIX.WebBrowser.dll", "VELTELIX.WebEngine.dll", "StandInEngine.dll", "HtmlAgilityPack.dll" })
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

            /// <summary>The page's URL.</summary>
            public string Url
            {
                get { return "http://127.0.0.1:" + port + "/More.aspx"; }
            }

            /// <summary>The text of a PDF (poppler's pdftotext).</summary>
            public string PdfText(byte[] pdf)
            {
                string file = Path.Combine(root, "out.pdf");
                File.WriteAllBytes(file, pdf);
                return Run("pdftotext", "\"" + file + "\" -");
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

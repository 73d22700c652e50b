using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static Enterprise.Tests.TestSupport;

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
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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

        // waits until the callback panel has been updated n times, then runs then(); "page loads" counts the harness steps
        private const string WhenPanelUpdated = @"
            function when(n, then) {
                var k = 0, t = setInterval(function () {
                    if (+(d.getElementById('CallbackPanel1').getAttribute('data-eo-updated') || 0) >= n || ++k > 100) {
                        clearInterval(t);
                        then();
                    }
                }, 100);
            }";

        [Fact]
        public void CallbackPanel_TriggersRunTheCallbackWithTheirParameter()
        {
            // Callback.aspx: a submit button named in the panel's Triggers attribute, a link button added in code
            using (ExampleSite site = new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll"))
            {
                string result = site.RunInBrowser("Callback.aspx", WhenPanelUpdated + @"
                    if (step == 0) {
                        d.getElementById('lnkReset').click();
                        when(1, function () {
                            result = d.getElementById('lblPanel').textContent;
                            d.getElementById('PhoneEdit').value = '555-1234';
                            d.getElementById('btnCheck').click();
                            when(2, function () {
                                done(result + ' / ' + d.getElementById('lblPanel').textContent + ' / ' +
                                    d.getElementById('lblLoaded').textContent + ' (page loads: ' + step + ')');
                            });
                        });
                    }");
                Assert.Equal("Execute: reset / Execute: check, accepted 555-1234 / Page loaded first (page loads: 1)", result);
            }
        }

        [Fact]
        public void CallbackPanel_ValidatesTheMaskedEditItRendersAgain()
        {
            using (ExampleSite site = new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll"))
            {
                string result = site.RunInBrowser("Callback.aspx", WhenPanelUpdated + @"
                    function state() {
                        return d.getElementById('lblPanel').textContent + ' (message ' +
                            w.getComputedStyle(d.getElementById('PhoneValidator')).visibility + ')';
                    }
                    if (step == 0) {
                        d.getElementById('PhoneEdit').value = '12';
                        d.getElementById('btnCheck').click();
                        when(1, function () {
                            result = state();
                            d.getElementById('PhoneEdit').value = '555-1234';
                            d.getElementById('btnCheck').click();
                            when(2, function () { done(result + ' / ' + state() + ' (page loads: ' + step + ')'); });
                        });
                    }");
                Assert.Equal("Execute: check, rejected (message visible) / Execute: check, accepted 555-1234 (message hidden) (page loads: 1)", result);
            }
        }

        [Fact]
        public void DialogAndMsgBox_OpenAndClose()
        {
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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
            using (ExampleSite site = MoreSite())
            {
                string page = site.Request("More.aspx").Text;   // sets the session cookie ASPXToPDF forwards
                Dictionary<string, string> form = new Dictionary<string, string>();
                foreach (string name in new string[] { "__VIEWSTATE", "__EVENTVALIDATION" })
                    form[name] = WebUtility.HtmlDecode(Regex.Match(page, "name=\"" + name + "\" id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value);
                form["btnPdf"] = "Save this page as PDF";
                SiteResponse pdf = site.Request("More.aspx", form);
                Assert.Contains("attachment; filename=\"More.pdf\"", pdf.Disposition);
                string text = PdfText(pdf.Body);
                Assert.Contains("CallbackPanel", text);
                Assert.Contains("Initial content", text);
                Assert.Contains("VELTELIX.Web Controls - Trial Version", text);
            }
        }

        [Fact]
        public void Editor_SpellChecksAMisspeltWordAndPostsItsHtml()
        {
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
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
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
                    if (step == 0) d.getElementById('ToolBar1_i2').click();
                    else done(d.getElementById('lblToolBar').textContent);");
                Assert.Equal("ItemClick: Save", result);
            }
        }

        [Fact]
        public void ToolTip_ShowsOverItsTrigger()
        {
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
                    var content = d.getElementById('ToolTip1').firstElementChild;
                    var before = w.getComputedStyle(content).display;
                    d.getElementById('tipTarget').dispatchEvent(new w.MouseEvent('mouseover', {bubbles: true}));
                    done(before + ' ' + w.getComputedStyle(content).display + ' ' + content.innerText.replace(/\s+/g, ','));");
                Assert.Equal("none block Tip,This,is,the,tool,tip.", result);
            }
        }

        /// <summary>The example site on 127.0.0.1 (xsp4 stand-in, stubs/XspHost) with this test run's VELTELIX.Web build.</summary>
        private static ExampleSite MoreSite()
        {
            return new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll", "NLayer.dll", "VELTELIX.Pdf.dll", "VELTELIX.Pdf.dll.config",
                "libgdifontdata.so", "VELTELIX.WebBrowser.dll", "VELTELIX.WebEngine.dll", "StandInEngine.dll", "HtmlAgilityPack.dll");
        }
    }
}

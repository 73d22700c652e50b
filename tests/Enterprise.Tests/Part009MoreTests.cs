using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// Tests of 009, VELTELIX.Web: the containers, AJAX and editor controls on the example site's page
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
        public void Dialog_SkinGivesItsLookButKeepsWhatThePageSet()
        {
            using (ExampleSite site = ContainersSite())
            {
                File.WriteAllText(Path.Combine(site.Root, "DialogSkin.aspx"), @"<%@ Page Language=""C#"" %>
<html><body><form runat=""server""><eo:ScriptManager ID=""ScriptManager1"" runat=""server"" />
<eo:Dialog runat=""server"" ID=""Dialog1"" ControlSkinID=""Style1"" HeaderHtml=""Mine"" Width=""300px""><ContentTemplate>Hello</ContentTemplate></eo:Dialog>
</form></body></html>");
                string page = site.Request("DialogSkin.aspx").Text;
                Assert.Contains("style=\"background-color:White;width:300px;", page);   // Style1's colour, the page's width
                Assert.Contains("<div id=\"Dialog1_headerHtml\">Mine</div>", page);
                Assert.Matches("<img id=\"Dialog1_close\" alt=\"\" src=\"eo_web.ashx", page);   // Style1's close button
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
        public void Captcha_KeepsItsAnswerOutOfTheViewState_AndTakesTheRightOne()
        {
            using (ExampleSite site = ContainersSite())
            {
                // the page shows the answer the server keeps (Captcha.Text), so that the browser can type it
                File.WriteAllText(Path.Combine(site.Root, "CaptchaAnswer.aspx"), @"<%@ Page Language=""C#"" %>
<script runat=""server"">
    void Page_PreRenderComplete(object sender, EventArgs e)
    {
        answer.Text = IsPostBack ? (Captcha1.IsValid ? ""accepted"" : ""rejected"") : Captcha1.Text;
    }
</script>
<html><body><form runat=""server""><eo:ScriptManager ID=""ScriptManager1"" runat=""server"" />
<eo:Captcha runat=""server"" ID=""Captcha1"" /><asp:Button runat=""server"" ID=""btnCheck"" Text=""Check"" /><asp:Label runat=""server"" ID=""answer"" />
</form></body></html>");
                string result = site.RunInBrowser("CaptchaAnswer.aspx", @"
                    if (step == 0) {
                        result = d.getElementById('answer').textContent + ' ' + d.getElementById('__VIEWSTATE').value;
                        d.getElementById('Captcha1_i').value = d.getElementById('answer').textContent;
                        d.getElementById('btnCheck').click();
                    } else done(result + ' ' + d.getElementById('answer').textContent);");
                string[] parts = result.Split(' ');
                Assert.Equal(6, parts[0].Length);
                Assert.DoesNotContain(parts[0], ViewStateText(parts[1]));
                Assert.Equal("accepted", parts[2]);
            }
        }

        // the strings a view state holds, the controls' own states in it (LosFormatter text again) opened too
        private static string ViewStateText(object state)
        {
            if (state is string text)
                return text.StartsWith("/wE") ? ViewStateText(new System.Web.UI.LosFormatter().Deserialize(text)) : text;
            if (state is System.Web.UI.Pair pair)
                return ViewStateText(pair.First) + " " + ViewStateText(pair.Second);
            if (state is System.Web.UI.Triplet triplet)
                return ViewStateText(triplet.First) + " " + ViewStateText(triplet.Second) + " " + ViewStateText(triplet.Third);
            if (state is System.Collections.IEnumerable list)
                return string.Join(" ", list.Cast<object>().Select(ViewStateText));
            return System.Convert.ToString(state);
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
        public void FileExplorer_ListsAMappedFolderThatHasNoUrl()
        {
            using (ExampleSite site = MoreSite())
            {
                string folder = Directory.CreateDirectory(Path.Combine(site.Root, "App_Data", "Mapped")).FullName;
                File.WriteAllText(Path.Combine(folder, "mapped.txt"), "a file of a mapped folder");
                // More.aspx with its explorer rooted in that folder, mapped with no URL
                File.WriteAllText(Path.Combine(site.Root, "Mapped.aspx"), File.ReadAllText(Path.Combine(site.Root, "More.aspx"))
                    .Replace("RootFolder=\"~/App_Data/Files\"", "RootFolder=\"" + folder + "\"")
                    .Replace("OnFileUploaded=\"FileExplorer1_Changed\">", "OnFileUploaded=\"FileExplorer1_Changed\"><PathMappings><eo:PathMapping Path=\"" + folder + "\" /></PathMappings>"));
                string result = site.RunInBrowser("Mapped.aspx", @"
                    done(d.getElementById('FileExplorer1_FileGrid').innerText.replace(/\s+/g, ' ').trim());");
                Assert.Equal("Name Size mapped.txt 1K", result);
            }
        }

        // FileExplorer1 of More.aspx: when(cond, then) polls; text(id) is an element's text; folders() lists the tree's folders;
        // folder(name) clicks one; command(n) clicks item n of its tool bar (New folder, Rename folder, Delete folder, Refresh);
        // commands() shows which of them are enabled and whether the uploader is;
        // name(value) types a folder name into the tree's text box and presses Enter
        private const string ExplorerHelpers = @"
            var tree = d.getElementById('FileExplorer1_FolderTree'), grid = d.getElementById('FileExplorer1_FileGrid');
            function when(cond, then) {
                var k = 0, t = setInterval(function () { if (cond() || ++k > 100) { clearInterval(t); then(); } }, 100);
            }
            function text(id) { return d.getElementById(id).innerText.replace(/\s+/g, ' ').trim(); }
            function folders() { return [].map.call(tree.querySelectorAll('.eo_text'), function (e) { return e.textContent; }).join(', '); }
            function folder(name) {
                [].filter.call(tree.querySelectorAll('.eo_text'), function (e) { return e.textContent == name; })[0].click();
            }
            function command(n) { d.getElementById('FileExplorer1_ExplorerToolBar_i' + n).click(); }
            function commands() {
                return [0, 1, 2, 3].map(function (n) { return d.getElementById('FileExplorer1_ExplorerToolBar_i' + n).getAttribute('data-eo-disabled') ? '-' : '+'; }).join('') +
                    (d.getElementById('FileExplorer1_FileUploader_f_0').disabled ? ' no upload' : ' upload');
            }
            function name(value) {
                var box = tree.querySelector('.eo_text input');
                box.value = value;
                box.dispatchEvent(new w.KeyboardEvent('keydown', {key: 'Enter'}));
            }";

        [Fact]
        public void FileExplorer_ShowsItsFilesAndSubFoldersAndListsTheFolderClicked()
        {
            using (ExampleSite site = MoreSite())
            {
                string files = Path.Combine(site.Root, "App_Data", "Files");
                Directory.CreateDirectory(Path.Combine(files, "Images"));
                Directory.CreateDirectory(Path.Combine(files, "Docs", "Old"));
                File.WriteAllText(Path.Combine(files, "Docs", "a.txt"), "a");
                // the file row is on the page where it shows; the root folder's sub folders; a sub folder (all commands), a
                // browse-only root folder (no commands but Refresh, no upload)
                string result = site.RunInBrowser("More.aspx", ExplorerHelpers + @"
                    var cell = d.getElementById('FileExplorer1_FileGrid_i0_c0');
                    cell.scrollIntoView();
                    var r = cell.getBoundingClientRect();
                    result = cell.contains(d.elementFromPoint(r.left + 5, r.top + 5)) + ' ' + cell.textContent + ', ' + commands();
                    tree.querySelector('.eo_toggle').click();
                    when(function () { return folders().indexOf('Docs') > 0; }, function () {
                        result += ' | ' + folders();
                        folder('Docs');
                        when(function () { return text('FileExplorer1_FileGrid').indexOf('a.txt') > 0; }, function () {
                            result += ' | ' + text('FileExplorer1_PathLabel') + ': ' + text('FileExplorer1_FileGrid') + ', ' + commands();
                            folder('/App_Data/Shared');
                            when(function () { return text('FileExplorer1_FileGrid').indexOf('notice.txt') > 0; }, function () {
                                done(result + ' | ' + text('FileExplorer1_PathLabel') + ': ' + text('FileExplorer1_FileGrid') + ', ' + commands());
                            });
                        });
                    });");
                Assert.Equal("true readme.txt, +--+ upload | /App_Data/Files, Docs, Images, /App_Data/Shared" +
                    " | /App_Data/Files/Docs: Name Size a.txt 1K, ++++ upload | /App_Data/Shared: Name Size notice.txt 1K, ---+ no upload", result);
            }
        }

        [Fact]
        public void FileExplorer_CreatesRenamesAndDeletesAFolder()
        {
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", ExplorerHelpers + @"
                    if (step == 0) {
                        w.confirm = function (message) { result += ' | ' + message; return true; };
                        command(0);
                        name('Reports');
                        when(function () { return folders().indexOf('Reports') > 0; }, function () {
                            result = folders() + ' (' + text('FileExplorer1_PathLabel') + ')' + (result || '');
                            command(1);
                            name('Reports 2024');
                            when(function () { return folders().indexOf('Reports 2024') > 0; }, function () {
                                result += ' | ' + folders() + ' (' + text('FileExplorer1_PathLabel') + ')';
                                command(2);
                                when(function () { return folders().indexOf('Reports') < 0; }, function () {
                                    result += ' | ' + folders() + ' (' + text('FileExplorer1_PathLabel') + ')';
                                    w.location.reload();
                                });
                            });
                        });
                    } else done(result + ' | ' + text('lblExplorer'));");
                Assert.Equal("/App_Data/Files, Reports, /App_Data/Shared (/App_Data/Files/Reports)" +
                    " | /App_Data/Files, Reports 2024, /App_Data/Shared (/App_Data/Files/Reports 2024)" +
                    " | Delete the folder \"Reports 2024\" and all it holds? | /App_Data/Files, /App_Data/Shared (/App_Data/Files)" +
                    " | Explorer events: App_Data/Files/Reports; App_Data/Files/Reports -> App_Data/Files/Reports 2024; App_Data/Files/Reports 2024;", result);
                Assert.Empty(Directory.GetDirectories(Path.Combine(site.Root, "App_Data", "Files")));
            }
        }

        [Fact]
        public void FileExplorer_CreatesAFolderAfterTheTreeWasExpanded()
        {
            using (ExampleSite site = MoreSite())
            {
                string files = Path.Combine(site.Root, "App_Data", "Files");
                Directory.CreateDirectory(Path.Combine(files, "Docs"));
                // the root's + lists its sub folders through the tree's callback (the tree posts the root as populated from
                // then on); the node New folder adds for the name goes into that group
                string result = site.RunInBrowser("More.aspx", ExplorerHelpers + @"
                    tree.querySelector('.eo_toggle').click();
                    when(function () { return folders().indexOf('Docs') > 0; }, function () {
                        command(0);
                        name('Reports');
                        when(function () { return folders().indexOf('Reports') > 0; }, function () {
                            done(folders() + ' (' + text('FileExplorer1_PathLabel') + ')');
                        });
                    });");
                Assert.Equal("/App_Data/Files, Docs, Reports, /App_Data/Shared (/App_Data/Files/Reports)", result);
                Assert.True(Directory.Exists(Path.Combine(files, "Reports")));
            }
        }

        [Fact]
        public void FileExplorer_SelectsAFileForItsTargetControlPreviewHandlerAndServer()
        {
            using (ExampleSite site = MoreSite())
            {
                File.WriteAllText(Path.Combine(site.Root, "App_Data", "Files", "logo.svg"), "<svg xmlns=\"http://www.w3.org/2000/svg\"/>");
                string result = site.RunInBrowser("More.aspx", ExplorerHelpers + @"
                    function selected() {
                        return d.getElementById('txtExplorerFile').value + ', ' + text('fileSelected') + ', preview ' +
                            d.getElementById('FileExplorer1_t').querySelector('td').innerHTML;
                    }
                    if (step == 0) {
                        d.getElementById('FileExplorer1_FileGrid_i0_c1').click();
                        result = selected();
                        d.getElementById('FileExplorer1_FileGrid_i1_c1').click();
                        result += ' | ' + selected() + ', row ' + w.getComputedStyle(d.getElementById('FileExplorer1_FileGrid_i1')).backgroundColor;
                        d.getElementById('btnEditor').click();
                    } else done(result + ' | ' + text('lblExplorerSelection'));");
                Assert.Equal("/App_Data/Files/logo.svg, ClientSideOnFileSelected: ~/App_Data/Files/logo.svg, preview <img style=\"max-width:100%\" src=\"/App_Data/Files/logo.svg\">" +
                    " | /App_Data/Files/readme.txt, ClientSideOnFileSelected: ~/App_Data/Files/readme.txt, preview <i>No preview</i>, row rgb(49, 106, 197)" +
                    " | SelectedFolder: ~/App_Data/Files, SelectedFile: ~/App_Data/Files/readme.txt", result);
            }
        }

        [Fact]
        public void FileExplorer_RenamesAndDeletesFilesThroughItsGridColumns()
        {
            using (ExampleSite site = MoreSite())
            {
                string files = Path.Combine(site.Root, "App_Data", "Files");
                File.WriteAllText(Path.Combine(files, "b.txt"), "b");
                File.WriteAllText(Path.Combine(files, "c.txt"), "c");
                // rows: b.txt, c.txt, readme.txt; columns: Name, Size, Rename (edit / update image), Delete (check box, its
                // header image deletes the checked files)
                string result = site.RunInBrowser("More.aspx", ExplorerHelpers + @"
                    if (step == 0) {
                        w.confirm = function (message) { result += ' | ' + message; return true; };
                        d.querySelector('#FileExplorer1_FileGrid_i0_c2 a').click();
                        d.getElementById('FileExplorer1_FileGrid_edit_0').value = 'b2.txt';
                        d.querySelector('#FileExplorer1_FileGrid_i0_c2 a').click();
                        when(function () { return text('FileExplorer1_FileGrid').indexOf('b2.txt') > 0; }, function () {
                            result = text('FileExplorer1_FileGrid') + (result || '');
                            d.querySelector('#FileExplorer1_FileGrid_i1_c3 input').click();
                            d.querySelector('#FileExplorer1_FileGrid_c3 img').click();
                            when(function () { return text('FileExplorer1_FileGrid').indexOf('c.txt') < 0; }, function () {
                                result += ' | ' + text('FileExplorer1_FileGrid');
                                w.location.reload();
                            });
                        });
                    } else done(result + ' | ' + text('lblExplorer'));");
                Assert.Equal("Name Size b2.txt 1K c.txt 1K readme.txt 1K | Delete the 1 checked file(s)? | Name Size b2.txt 1K readme.txt 1K" +
                    " | Explorer events: App_Data/Files/b.txt -> App_Data/Files/b2.txt; App_Data/Files/c.txt;", result);
                Assert.Equal(new[] { "b2.txt", "readme.txt" }, Directory.GetFiles(files).Select(Path.GetFileName).OrderBy(n => n));
            }
        }

        [Fact]
        public void FileExplorer_ListsAndUploadsIntoNoFolderOutsideItsRootFolders()
        {
            using (ExampleSite site = MoreSite())
            {
                // the site's folder ("~/") named as the explorer's folder: by the grid's "update" command, by the tree's
                // populate callback and as the folder the uploader uploads into
                string result = site.RunInBrowser("More.aspx", ExplorerHelpers + @"
                    var x = w.eo_explorers.FileExplorer1, root = tree.querySelector('.eo_item'), toggle = root.querySelector('.eo_toggle');
                    if (step == 0) {
                        x.folder = '~/';
                        x.list();
                        when(function () { return text('FileExplorer1_FileGrid').indexOf('readme.txt') < 0; }, function () {
                            result = text('FileExplorer1_FileGrid');
                            root.setAttribute('data-eo-path', '~/');
                            x.refresh(root);
                            when(function () { return toggle.textContent != '\u2026'; }, function () {
                                result += ' | ' + folders();
                                var input = d.getElementById('FileExplorer1_FileUploader_f_0');
                                var dt = new w.DataTransfer();
                                dt.items.add(new w.File(['not for the site folder'], 'new.txt', {type: 'text/plain'}));
                                input.files = dt.files;
                                input.dispatchEvent(new w.Event('change'));
                                d.getElementById('FileExplorer1_FileUploader_UploadButton').click();
                            });
                        });
                    } else done(result + ' | ' + text('FileExplorer1_FileGrid'));");
                Assert.Equal("Name Size | /App_Data/Files, /App_Data/Shared | Name Size", result);
                Assert.False(File.Exists(Path.Combine(site.Root, "new.txt")));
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
        public void ToolBar_BuiltInImagesItsItemsNameAreServedByTheRuntime()
        {
            // ToolBar1 (preset Style3) and the explorer's tool bar name their items' images by built-in names ("00101001")
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", @"
                    var images = [].slice.call(d.querySelectorAll('#ToolBar1 img, #FileExplorer1_ExplorerToolBar img'));
                    var served = images.filter(function (img) {
                        return img.getAttribute('src').indexOf('eo_web.ashx?id=') == 0 && img.complete && img.naturalWidth > 0;
                    });
                    done(served.length + '/' + images.length);");
                Assert.Equal("6/6", result);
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

        [Fact]
        public void Flyout_OpensOverItsTriggerAndClosesWhenThePointerLeaves()
        {
            using (ExampleSite site = ContainersSite())
            {
                // Containers.aspx: ExpandDirection BottomRight, OffsetX 5, OffsetY 3
                string result = site.RunInBrowser("Containers.aspx", @"
                    var trigger = d.getElementById('flyTrigger'), content = d.getElementById('Flyout1').firstElementChild;
                    result = w.getComputedStyle(content).display;
                    trigger.dispatchEvent(new w.MouseEvent('mouseover', {bubbles: true}));
                    var t = trigger.getBoundingClientRect(), c = content.getBoundingClientRect();
                    result += ' ' + w.getComputedStyle(content).display + ' at ' + Math.round(c.left - t.left) + ',' + Math.round(c.top - t.bottom) + ' ' + content.innerText;
                    trigger.dispatchEvent(new w.MouseEvent('mouseout', {bubbles: true, relatedTarget: d.body}));
                    setTimeout(function () { done(result + ' / ' + w.getComputedStyle(content).display); }, 600);");
                Assert.Equal("none block at 5,3 The flyout's content. / none", result);
            }
        }

        [Fact]
        public void Floater_StandsAgainstItsAnchorAndFollowsTheScrolling()
        {
            using (ExampleSite site = ContainersSite())
            {
                // LeftAnchorOffset 320 and TopAnchorOffset 10 from the anchor box; ScrollMode Y (glides there, GlideMode Auto)
                string result = site.RunInBrowser("Containers.aspx", @"
                    var f = d.getElementById('Floater1'), a = d.getElementById('floatAnchor');
                    function at() { var r = f.getBoundingClientRect(), s = a.getBoundingClientRect(); return Math.round(r.left - s.left) + ',' + Math.round(r.top - s.top); }
                    var top = Math.round(f.getBoundingClientRect().top);
                    result = w.getComputedStyle(f).display + ' ' + at();
                    w.scrollTo(0, 300);
                    w.dispatchEvent(new w.Event('scroll'));   // headless chromium's virtual time runs no frame that would send it
                    setTimeout(function () {
                        done(result + ' / scrolled: ' + at() + ', same place in the window: ' + (Math.round(f.getBoundingClientRect().top) == top));
                    }, 1000);");
                Assert.Equal("block 320,10 / scrolled: 320,310, same place in the window: true", result);
            }
        }

        [Fact]
        public void Slide_ShowsItsThumbnailsAutoplaysAndPostsBackScroll()
        {
            using (ExampleSite site = ContainersSite())
            {
                // Slide1: 5 items, 3 thumbnails visible, AutoPostBack; Slide2: AutoStart, AutoLoop, Interval 1000
                string result = site.RunInBrowser("Containers.aspx", @"
                    if (step == 0) {
                        result = d.getElementById('Slide1_text').textContent + ', thumbnails ' + d.getElementById('Slide1_si1').innerText.trim() +
                            ' ' + d.getElementById('Slide1_divS').offsetWidth + 'px';
                        var first = d.getElementById('Slide2_text').textContent;
                        setTimeout(function () {
                            result += ' | autoplay: ' + first + ' -> ' + d.getElementById('Slide2_text').textContent;
                            d.getElementById('Slide1_right').click();
                        }, 2500);
                    } else done(result + ' | ' + d.getElementById('Slide1_text').textContent + ' at ' + d.getElementById('Slide1_itemTableB').style.left +
                        ' ' + d.getElementById('lblSlide').textContent);");
                Assert.Equal("1 - 3 of 5, thumbnails Green 240px | autoplay: 1 of 5 -> 3 of 5 | 2 - 4 of 5 at -240px Scroll: first item 1", result);
            }
        }

        [Fact]
        public void ScriptEvent_RaisesTheServerCommandWithItsArgument()
        {
            using (ExampleSite site = ContainersSite())
            {
                // the button calls eo_TriggerServerEvent('ScriptEvent1', 'Save', ['last draft', 3])
                string result = site.RunInBrowser("Containers.aspx", @"
                    if (step == 0) d.getElementById('btnScriptEvent').click();
                    else done(d.getElementById('lblScriptEvent').textContent);");
                Assert.Equal("Command: Save last draft,3", result);
            }
        }

        [Fact]
        public void ControlFrame_RendersItsFrameElementAroundTheContent()
        {
            using (ExampleSite site = ContainersSite())
            {
                string page = site.Request("Containers.aspx").Text;
                Match frame = Regex.Match(page, "<table id=\"MyFrame\" style=\"width:300px;\">\\s*<tr><td><table id=\"MyFrame_bdt\"(.*?)</table></td></tr>\\s*</table>", RegexOptions.Singleline);
                Assert.True(frame.Success, page);
                Assert.Contains("Content inside the frame.", frame.Value);
                Assert.Equal(4, Regex.Matches(frame.Groups[1].Value, "<img src=\"eo_web.ashx\\?id=").Count);   // the corners
                Assert.Equal(4, Regex.Matches(frame.Groups[1].Value, "background-image:url\\('eo_web.ashx").Count);   // the borders
            }
        }

        [Fact]
        public void ProgressBar_StartButtonRunsTheTaskWhoseProgressReachesTheBarAndStopEndsIt()
        {
            using (ExampleSite site = ContainersSite())
            {
                // Progress.aspx: RunTask reports ten steps 300 ms apart; the page's ClientSideOnValueChanged / OnTaskDone handlers
                string result = site.RunInBrowser("Progress.aspx", @"
                    var field = d.getElementById('txtBelow'), r = field.getBoundingClientRect(), values = [], run = 0;
                    result = 'field below reachable: ' + (d.elementFromPoint(r.left + 5, r.top + 5) == field);
                    w.onProgress = function (bar, text) {
                        values.push(d.getElementById('ProgressBar1_ind').getAttribute('data-eo-value'));
                        if (run == 1 && values.length == 1) d.getElementById('btnStop').click();
                    };
                    w.onTaskDone = function (bar, text) {
                        if (run++ == 0) {
                            result += ' | ' + values.join(',') + ' (' + text + ', ' + d.getElementById('ProgressBar1_pertl').textContent + ')';
                            values = [];
                            d.getElementById('btnStart').click();
                        } else done(result + ' | stopped after ' + values.join(','));
                    };
                    d.getElementById('btnStart').click();");
                Assert.Equal("field below reachable: true | 10,20,30,40,50,60,70,80,90,100 (Step 10 of 10, 100%) | stopped after 10,20", result);
            }
        }

        [Fact]
        public void AJAXUploader_OverMaxDataSizeShowsItsErrorTellsThePageAndStoresNothing()
        {
            using (ExampleSite site = MoreSite())
            {
                // SmallUploader: MaxDataSize 1 (KB), ClientSideOnCancel = the page's onUploadFailed
                string result = site.RunInBrowser("More.aspx", @"
                    var input = d.getElementById('SmallUploader_f_0'), dt = new w.DataTransfer();
                    dt.items.add(new w.File([new Array(3001).join('x')], 'big.txt', {type: 'text/plain'}));
                    input.files = dt.files;
                    input.dispatchEvent(new w.Event('change'));
                    d.getElementById('SmallUploader_UploadButton').click();
                    var n = 0, t = setInterval(function () {
                        var told = d.getElementById('uploadFailed').textContent;
                        if (told || ++n > 100) {
                            clearInterval(t);
                            done(d.getElementById('SmallUploader_pt').textContent + ' | ' + told + ' | uploaded: [' + d.getElementById('lblUploaded').textContent + ']');
                        }
                    }, 100);");
                string message = "Upload failed: big.txt (3000 bytes) is larger than the maximum upload size of 1 KB.";
                Assert.Equal(message + " | The page was told: " + message + " | uploaded: []", result);
                Assert.All(Directory.GetFiles(Path.Combine(site.Root, "App_Data", "uploads")), file => Assert.EndsWith(".status", file));
            }
        }

        // places the caret at the end of the editor's text and runs a tool bar item of Editor1 (More.aspx: Bold, Italic,
        // Underline, -, InsertOrEditLink 4, InsertOrEditImage 5, InsertOrEditTable 6, -, Find 8, InsertEmoticon 9, -, SpellCheck 11)
        private const string EditorHelpers = @"
            var doc = d.getElementById('Editor1_iframe').contentDocument;
            function command(item) {
                doc.getSelection().collapse(doc.body, doc.body.childNodes.length);
                d.getElementById('Editor1_hc_ctl00_i' + item).click();
            }
            function fill(dialog, values) {
                for (var name in values) d.querySelector('#' + dialog + ' [name=' + name + ']').value = values[name];
            }
            function press(dialog, value) { d.querySelector('#' + dialog + ' input[value=""' + value + '""]').click(); }";

        [Fact]
        public void Editor_LinkImageAndTableDialogsPutTheirResultIntoTheHtml()
        {
            using (ExampleSite site = MoreSite())
            {
                // the dialogs of Editor1: link Editor1_dc_ctl00_Template, image ..ctl01.., table ..ctl02..
                string result = site.RunInBrowser("More.aspx", EditorHelpers + @"
                    if (step == 0) {
                        var link = 'Editor1_dc_ctl00_Template', image = 'Editor1_dc_ctl01_Template', table = 'Editor1_dc_ctl02_Template';
                        command(4);
                        result = d.getElementById(link + '_headerHtml').textContent + ' ' + w.getComputedStyle(d.getElementById(link)).display;
                        fill(link, {eo_editor_insertlink_url: 'http://example.com/', eo_editor_insertlink_text: 'Example'});
                        press(link, 'OK');
                        result += ' ' + w.getComputedStyle(d.getElementById(link)).display;
                        doc.getSelection().collapse(doc.querySelector('a').firstChild, 2);
                        d.getElementById('Editor1_hc_ctl00_i4').click();
                        result += ', then ' + d.getElementById(link + '_headerHtml').textContent + ' ' + d.querySelector('#' + link + ' [name=eo_editor_insertlink_url]').value;
                        fill(link, {eo_editor_insertlink_url: 'http://example.org/', eo_editor_insertlink_target: '_blank'});
                        press(link, 'OK');
                        command(5);
                        fill(image, {eo_editor_insertimage_url: 'ZoomSmall.svg', eo_editor_insertimage_desc: 'zoom', eo_editor_insertimage_width: '20'});
                        press(image, 'OK');
                        command(6);
                        fill(table, {eo_editor_table_cols: '2', eo_editor_table_rows: '1', eo_editor_table_bordersize: '1'});
                        press(table, 'Insert');
                        d.getElementById('btnEditor').click();
                    } else done(result + ' | ' + d.getElementById('lblEditor').textContent);");
                Assert.Equal("Insert Link table none, then Edit Link http://example.com/ | Posted HTML: The quick brown fox" +
                    "<a href=\"http://example.org/\" target=\"_blank\">Example</a><img src=\"ZoomSmall.svg\" alt=\"zoom\" width=\"20\">" +
                    "<table border=\"1\"><tbody><tr><td>&nbsp;</td><td>&nbsp;</td></tr></tbody></table>", result);
            }
        }

        [Fact]
        public void Editor_FindReplacesTextAndTheEmoticonListInsertsAnEmoticon()
        {
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", EditorHelpers + @"
                    var find = 'Editor1_dc_ctl03_Template';
                    doc.body.innerHTML = 'one two One two one';
                    command(8);
                    fill(find, {eo_editor_find_text: 'one', eo_editor_replace_with: 'three'});
                    d.querySelector('#' + find + ' [name=eo_editor_find_match_case]').checked = true;
                    doc.getSelection().collapse(doc.body, 0);
                    press(find, 'Find Next');
                    result = 'found ' + doc.getSelection().toString();
                    press(find, 'Replace');
                    result += ', replaced: ' + doc.body.innerHTML + ', next: ' + doc.getSelection().toString();
                    d.querySelector('#' + find + ' [name=eo_editor_find_match_case]').checked = false;
                    press(find, 'Replace All');
                    press(find, 'Close');
                    result += ', all: ' + doc.body.innerHTML + ' ' + w.getComputedStyle(d.getElementById(find)).display;
                    command(9);
                    var list = d.getElementById('Editor1_emoticons');
                    result += ' | ' + list.children.length + ' emoticons ' + w.getComputedStyle(list).display;
                    list.children[2].click();
                    var x = new w.XMLHttpRequest();
                    x.open('GET', doc.querySelector('img').getAttribute('src'), false); x.send();
                    done(result + ' ' + w.getComputedStyle(list).display + ': ' + doc.body.innerHTML + ' (' + x.status + ' ' + x.getResponseHeader('Content-Type') + ')');");
                Assert.Equal("found one, replaced: three two One two one, next: one, all: three two three two three none" +
                    " | 60 emoticons block none: three two three two three<img src=\"eo_web.ashx?id=emoticon&amp;i=2\" alt=\"Wink\" title=\"Wink\"> (200 image/gif)", result);
            }
        }

        [Fact]
        public void SpellCheckerDialog_WalksThroughTheMisspeltWordsAndChangesThem()
        {
            using (ExampleSite site = MoreSite())
            {
                string result = site.RunInBrowser("More.aspx", EditorHelpers + @"
                    var dialog = d.getElementById('SpellCheckerDialog1');
                    function part(name) { return dialog.querySelector('[id$=_' + name + ']'); }
                    function shown() {
                        return w.getComputedStyle(dialog).display + ' ' + part('TextPanel').innerText + ' [' + part('SuggestionPanel').innerText.replace(/\n/g, ',') + '] ' + part('ChangeToText').value;
                    }
                    doc.body.innerHTML = 'I <b>recieve</b> the txt';
                    command(11);
                    var n = 0, t = setInterval(function () {
                        if (d.getElementById('SpellChecker1').getAttribute('data-eo-checked') || ++n > 100) {
                            clearInterval(t);
                            result = shown();
                            part('ChangeButton').click();
                            result += ' | ' + shown();
                            part('SuggestionPanel').children[0].click();
                            part('ChangeButton').click();
                            done(result + ' | ' + w.getComputedStyle(dialog).display + ': ' + doc.body.innerHTML);
                        }
                    }, 100);");
                Assert.Equal("table I recieve the txt [receive,received] receive | table I receive the txt [text,at,but,cut,eat,get,got,it,let,next] text" +
                    " | none: I <b>receive</b> the text", result);
            }
        }

        /// <summary>The example site with this test run's VELTELIX.Web build, for its pages of VELTELIX.Web controls alone (Containers.aspx, Progress.aspx).</summary>
        private static ExampleSite ContainersSite()
        {
            return new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll");
        }

        /// <summary>The example site on 127.0.0.1 (xsp4 stand-in, stubs/XspHost) with this test run's VELTELIX.Web build.</summary>
        private static ExampleSite MoreSite()
        {
            return new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll", "NLayer.dll", "VELTELIX.Pdf.dll", "VELTELIX.Pdf.dll.config",
                "libgdifontdata.so", "VELTELIX.WebBrowser.dll", "VELTELIX.WebEngine.dll", "StandInEngine.dll", "HtmlAgilityPack.dll");
        }
    }
}

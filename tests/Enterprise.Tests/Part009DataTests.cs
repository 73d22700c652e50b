using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// 009 data and input controls on the example site's data page (examples/WebSite/Data.aspx),
    /// served by the xsp4 stand-in. A postback is sent as the page's client scripts send it: the form's fields plus the
    /// controls' client states in the hidden field __eo_obj_states (see Init.js g_States, Grid.js, Calendar.js). The
    /// client-side jobs run in headless chromium (TestSupport.ExampleSite.RunInBrowser: "page loads" counts the page's
    /// loads, so a callback shows as none).
    /// </summary>
    public class Part009DataTests
    {
        [Fact]
        public void Grid_BoundToDataTable_ShowsRowsPagesSortsAndRaisesItsEditAndDeleteEvents()
        {
            using (DataSite site = new DataSite())
            {
                string page = site.Get();
                Assert.Contains("'Apple'", GridData(page));
                Assert.DoesNotContain("'Fig'", GridData(page));

                // the pager goes to the second page and back (the grid's state child "p")
                page = site.Post("Grid1", "", Grid(State.Entry("p", "1")));
                Assert.StartsWith("[[6,,,6,'Fig'", GridData(page));
                page = site.Post("Grid1", "", Grid(State.Entry("p", "0")));
                Assert.StartsWith("[[1,,,1,'Apple'", GridData(page));

                // a click on the Name header sorts it (here: descending): "changes" 1|col|order
                page = site.Post("Grid1", "", Grid(Changes("1|1|2")));
                Assert.StartsWith("[[8,,,8,'Honeydew'", GridData(page));

                // the edit command column's Update posts the edited cell: 0|col|row|value -> ItemChanged
                page = site.Post("Grid1", "", Grid(Changes("0|1|0|Ugli fruit")));
                Assert.Contains("ItemChanged: 8=Ugli fruit;", page);
                Assert.Contains("'Ugli fruit'", GridData(page));

                // the delete command column posts 2|row|1 -> ItemDeleted
                page = site.Post("Grid1", "", Grid(Changes("2|0|1")));
                Assert.Contains("ItemDeleted: 8;", page);
                Assert.DoesNotContain("'Ugli fruit'", GridData(page));
            }
        }

        [Fact]
        public void Grid_ExactFillPolicyAddsBlankRows_AndARemovedColumnTakesItsValuesAlong()
        {
            using (ExampleSite site = new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll"))
            {
                // two items in a 200px grid of 20px rows: ItemCountPolicy Option2 fills it up with blank rows (10 rows)
                System.IO.File.WriteAllText(System.IO.Path.Combine(site.Root, "GridFill.aspx"), @"<%@ Page Language=""C#"" %>
<script runat=""server"">
    protected void Page_Load(object sender, EventArgs e) { Grid1.DataSource = new[] { ""Apple"", ""Banana"" }; Grid1.DataBind(); }
</script>
<html><body><form runat=""server""><eo:ScriptManager ID=""ScriptManager1"" runat=""server"" />
<eo:Grid ID=""Grid1"" runat=""server"" Width=""300px"" Height=""200px"" ItemHeight=""20"" ScrollBars=""Vertical"" ItemCountPolicy=""Option2"">
<Columns><eo:StaticColumn DataField=""Length"" /></Columns></eo:Grid></form></body></html>");
                string page = site.Request("GridFill.aspx").Text;
                Assert.Equal(10, Regex.Matches(page, "<div id=\"Grid1_i\\d+\"").Count);
            }

            // a column removed from a bound grid takes its values along: the columns after it keep theirs
            VELTELIX.Web.Grid grid = new VELTELIX.Web.Grid();
            foreach (string field in new[] { "A", "B", "C" })
                grid.Columns.Add(new VELTELIX.Web.StaticColumn { DataField = field });
            grid.DataSource = new[] { new { A = "a", B = "b", C = "c" } };
            grid.DataBind();
            grid.Columns.RemoveAt(1);
            Assert.Equal("a,c", grid.Items[0].Cells[0].Value + "," + grid.Items[0].Cells[1].Value);
        }

        [Fact]
        public void Grid_ServerPagerShowsNextAndLastOnlyForPagesBeyondItsButtons()
        {
            using (DataSite site = new DataSite())
            {
                // Grid1: 8 rows, 5 a page; its pager's 10 buttons hold both pages, so no Next (&gt;) or Last (&gt;|) link
                string pager = Regex.Match(site.Get(), "id=\"Grid1_pb\".*?</table>", RegexOptions.Singleline).Value;
                Assert.Contains("'_Go', 1)", pager);
                Assert.DoesNotContain("&gt;", pager);
            }
        }

        [Fact]
        public void Calendar_PostedSelection_RaisesSelectionChanged()
        {
            using (DataSite site = new DataSite())
            {
                string page = site.Get();
                Assert.Contains("id=\"_eo_Calendar1_month_0\"", page);
                Assert.Contains("data-eo-visible=\"2026/12/1\"", page);

                page = site.Post("submitButton", null, State.Entry("Calendar1", "2026/12/1|2026/12/17"));
                Assert.Contains("Calendar selected: 2026-12-17", page);
                Assert.Contains("data-eo-selected=\"2026/12/17\"", page);
            }
        }

        [Fact]
        public void DatePicker_RendersItsPopupCalendar_AndTakesThePickedDate()
        {
            using (DataSite site = new DataSite())
            {
                string page = site.Get();
                // picker text box, popup image and the calendar that pops up (hidden until the image is clicked)
                Assert.Contains("id=\"_eo_DatePicker1_picker\"", page);
                Assert.Contains("id=\"_eo_DatePicker1_popupimg\"", page);
                Assert.Matches("<div id=\"_eo_DatePicker1_div\"[^>]*display:none", page);

                page = site.Post("submitButton", null, State.Entry("DatePicker1", "2026/12/1|2026/12/24"));
                Assert.Contains("DatePicker: 2026-12-24", page);
                Assert.Contains("value=\"2026-12-24\"", page);
            }
        }

        [Fact]
        public void MaskedEdit_TakesATextFittingItsMask_AndItsValidatorRejectsOneThatDoesNot()
        {
            using (DataSite site = new DataSite())
            {
                site.Get();
                string page = site.Post("submitButton", null, State.Entry("MaskedEdit1", "55X-12"));
                Assert.Contains("MaskedEdit:    -     (invalid)", page);
                Assert.Contains("<span id=\"MaskedEditValidator1\" style=\"color:Red;\">Invalid phone number</span>", page);

                page = site.Post("submitButton", null, State.Entry("MaskedEdit1", "555-1234"));
                Assert.Contains("MaskedEdit: 555-1234 (valid)", page);
                Assert.DoesNotContain("style=\"color:Red;\">Invalid phone number", page);
            }
        }

        [Fact]
        public void InputControls_PostBackTheChosenValues()
        {
            using (DataSite site = new DataSite())
            {
                string page = site.Get();
                Assert.Contains("id=\"ListBox1_bs_i1\"", page);
                Assert.Contains("id=\"Rating1_s3_0\"", page);
                Assert.Contains("id=\"ColorPicker1_WebColorTextBox\"", page);
                Assert.Contains("id=\"ComboBox1_d\"", page);
                Assert.Contains("data-eo-slider=\"single\"", page);
                Assert.Contains("data-eo-slider=\"range\"", page);

                page = site.Post("submitButton", null,
                    State.Entry("ListBox1", "+1"),
                    State.Entry("Rating1", "40"),
                    State.Entry("ColorPicker1", "#ff8800"),
                    State.Entry("ComboBox1", "|Medium"),
                    State.Entry("Slider1", "60"),
                    State.Entry("RangeSlider1", "20|80"));
                Assert.Contains("ListBox: g (ListBox2: 4 items); Rating: 4; ColorPicker: #FF8800;", page);
                Assert.Contains("ComboBox: Medium; Slider: 60; RangeSlider: 20-80", page);
            }
        }

        [Fact]
        public void EditableLabel_TakesTheEditedText()
        {
            using (DataSite site = new DataSite())
            {
                string page = site.Get();
                Assert.Contains("data-eo-value=\"Click to edit\"", page);
                page = site.Post("submitButton", null, State.Entry("EditableLabel1", "", new string[] { State.Entry("v", "Edited text") }));
                Assert.Contains("EditableLabel: Edited text", page);
                Assert.Contains("data-eo-value=\"Edited text\"", page);
            }
        }

        [Fact]
        public void ImageZoom_RendersTheSmallImage_AndItsZoomPanelForTheBigImage()
        {
            using (DataSite site = new DataSite())
            {
                string page = site.Get();
                string image = Regex.Match(page, "<img id=\"ImageZoom1\"[^>]*>").Value;
                Assert.Contains("src=\"/ZoomSmall.svg\"", image);
                Assert.Contains("data-eo-big=\"/ZoomBig.svg\"", image);
                // the zoom panel (hidden until the image is clicked) from the default template
                Assert.Matches("<table id=\"ImageZoom1_zp\" style=\"display:none;\"[^>]*><tr><td><div>\\{var:big_image\\}</div>", page);
            }
        }

        // when(test, then): runs then() once test() holds (10 s at most)
        private const string When = @"
            function when(test, then) {
                var k = 0, t = setInterval(function () { if (test() || ++k > 100) { clearInterval(t); then(); } }, 100);
            }
            function text(id) { return d.getElementById(id).textContent; }
            function submit() { d.getElementById('submitButton').click(); }
            function click(element, keys) { element.dispatchEvent(new w.MouseEvent('click', keys || { bubbles: true })); }
            function names(grid, rows) {
                var list = [];
                for (var i = 0; i < rows; i++) list.push(text(grid + '_i' + i + '_c1'));
                return list.join(',');
            }";

        [Fact]
        public void ListBox_ItemsSelectAfterAPostBack_AndTheModifierKeySelectsSeveral()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    function item(n) { return d.getElementById('ListBox1_bs_i' + n); }
                    if (step == 0) {
                        item(1).click();
                        click(item(2), { bubbles: true, shiftKey: true });
                        submit();
                    } else if (step == 1) {
                        result = text('inputValues').split(';')[0];
                        item(0).click();
                        submit();
                    } else done(result + ' / ' + text('inputValues').split(';')[0]);");
                Assert.Equal("ListBox: g,b (ListBox2: 4 items) / ListBox: r (ListBox2: 4 items)", result);
            }
        }

        [Fact]
        public void ListBox_LoadsMoreItemsOnDemandThroughItsCallback()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    function count() { return d.getElementById('ListBox2_bs').children.length; }
                    if (step == 0) {
                        result = text('ListBox2_mi');
                        d.getElementById('ListBox2_mi').click();
                        when(function () { return count() == 8; }, function () {
                            result += ' / ' + text('ListBox2_mi');
                            d.getElementById('ListBox2_mi').click();
                            when(function () { return count() == 12; }, function () {
                                result += ' / ' + text('ListBox2_mi') + ' (page loads: ' + step + ')';
                                submit();
                            });
                        });
                    } else done(result + ' / ' + text('inputValues').split(';')[0]);");
                Assert.Equal("8 more item(s) available. / 4 more item(s) available. / No more items. (page loads: 1) / " +
                    "ListBox:  (ListBox2: 12 items)", result);
            }
        }

        [Fact]
        public void ListBox_BindsADataSourceSetAfterItsDataSourceIDWasCleared()
        {
            VELTELIX.Web.ListBox box = new VELTELIX.Web.ListBox();
            box.DataSourceID = "Source1";
            box.DataSourceID = "";
            box.DataSource = new[] { "a", "b" };
            box.DataBind();
            Assert.Equal(2, box.Items.Count);
        }

        [Fact]
        public void MaskedEditAndComboBox_KeepTheirValuesAcrossPostBacks()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    if (step == 0) {
                        d.getElementById('MaskedEdit1').value = '555-1234';
                        d.getElementById('ComboBox1_text').value = 'Large';
                        submit();
                    } else if (step == 1) {
                        result = d.getElementById('MaskedEdit1').value + ',' + d.getElementById('ComboBox1_text').value;
                        submit();
                    } else done(result + ' / ' + text('maskedEditEvents') + ' / ' + text('inputValues').split('; ')[4]);");
                Assert.Equal("555-1234,Large / MaskedEdit: 555-1234 (valid) / ComboBox: Large", result);
            }
        }

        [Fact]
        public void MaskedEditWithLiterals_LeftEmpty_IsRejectedByItsValidatorAndRendersAgain()
        {
            // PhoneEdit: Literal "(", Mask "000", Literal ") ", Mask "000-0000" (both masks required); the untouched box
            // posts "": the segments' texts are emptied but for the literals, the validator rejects it
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    if (step == 0) submit();
                    else done(text('phoneEvents') + ' / box \'' + d.getElementById('PhoneEdit').value + '\'');");
                Assert.Equal("PhoneEdit: (   )    -     (invalid) / box ''", result);
            }
        }

        [Fact]
        public void Calendar_SkinKeepsTheSettingsThePageMade()
        {
            using (DataSite site = new DataSite())
            {
                // ControlSkinID="Windows" FirstDayOfWeek="Monday": the week starts on Monday (after the week selector's
                // cell), the skin's day header style and cell height stay
                string page = site.Get();
                Assert.Contains("data-eo-firstday=\"1\"", Regex.Match(page, "<table [^>]*id=\"Calendar1\"[^>]*>").Value);
                string month = Regex.Match(page, "id=\"_eo_Calendar1_month_0\".*?</table>", RegexOptions.Singleline).Value;
                Assert.Matches("^[^>]*><tr><td align=\"center\"></td><td align=\"center\" style=\"[^\"]*COLOR: #0054e3[^\"]*\">Mon</td>", month);
                Assert.Contains("style=\"height:16px\"><div >30</div>", month);
            }
        }

        [Fact]
        public void Grid_CallbackModePagesEditsAndSortsThroughItsCallback()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    function rows() { return names('Grid2', 3); }
                    function next(then) { var before = rows(); when(function () { return rows() != before; }, then); }
                    if (step == 0) {
                        result = rows();
                        d.querySelector('#Grid2_pb a').click();
                        next(function () {
                            result += ' / ' + rows() + ' ' + text('Grid2_pb');
                            d.querySelector('#Grid2_i0_c3 a').click();
                            d.getElementById('Grid2_edit_1').value = 'Apricot';
                            d.querySelector('#Grid2_i0_c3 a').click();
                            next(function () {
                                result += ' / ' + rows();
                                d.getElementById('Grid2_c1').click();
                                next(function () { done(result + ' / ' + rows() + ' (page loads: ' + step + ')'); });
                            });
                        });
                    }");
                Assert.Equal("Apple,Banana,Cherry / Date,Elderberry,Fig 1[2]3 / Apricot,Elderberry,Fig / Cherry,Elderberry,Fig (page loads: 1)", result);
            }
        }

        [Fact]
        public void Grid_ClientModePagesAndSortsInTheBrowser()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    function rows() { return names('Grid3', 3); }
                    if (step == 0) {
                        result = rows();
                        d.querySelector('#Grid3_pb a').click();
                        result += ' / ' + rows();
                        d.getElementById('Grid3_c1').click();
                        d.getElementById('Grid3_c1').click();
                        result += ' / ' + rows() + ' ' + text('Grid3_pb');
                        submit();
                    } else done(result + ' / after the postback: ' + rows());");
                Assert.Equal("Apple,Banana,Cherry / Date,Elderberry,Fig / Elderberry,Date,Cherry 1[2]3 / after the postback: Elderberry,Date,Cherry", result);
            }
        }

        [Fact]
        public void Grid_ButtonColumnNewItemAndGoToBoxPostBack()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    if (step == 0) d.querySelector('#Grid1_i2_c5 a').click();
                    else if (step == 1) {
                        result = text('gridEvents');
                        d.querySelector('#Grid1_i5_c3 a').click();
                        d.getElementById('Grid1_edit_1').value = 'Kiwi';
                        d.querySelector('#Grid1_i5_c3 a').click();
                    } else if (step == 2) {
                        result += ' / ' + text('gridEvents');
                        d.getElementById('Grid1_gototb').value = '2';
                        d.getElementById('Grid1_pager_GoToButton').click();
                    } else done(result + ' / ' + names('Grid1', 4));");
                Assert.Equal("ItemCommand: Details 3;  / ItemAdded: 9=Kiwi;  / Fig,Grape,Honeydew,Kiwi", result);
            }
        }

        [Fact]
        public void Calendar_ScrollsByItsCallback_AndShowsWhatDayRenderWrote()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    function state() {
                        var body = d.getElementById('_eo_Calendar1_bodyDiv');
                        return text('_eo_Calendar1_title_text') + ' from ' + body.querySelector('td > div').textContent +
                            ', bold: ' + body.querySelectorAll('b.first').length;
                    }
                    if (step == 0) {
                        result = state();
                        d.getElementById('_eo_Calendar1_right_arrow').click();
                        when(function () { return text('_eo_Calendar1_title_text') != 'December 2026'; }, function () {
                            done(result + ' / ' + state() + ' (page loads: ' + step + ')');
                        });
                    }");
                Assert.Equal("December 2026 from 30, bold: 2 / January 2027 from 28, bold: 2 (page loads: 1)", result);
            }
        }

        [Fact]
        public void Calendar_SelectsSeveralDatesWithTheModifierKey_ButNoDisabledOne()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    function day(n) {
                        var list = d.querySelectorAll('#_eo_Calendar1_month_0 td > div');
                        for (var i = 0; i < list.length; i++) if (list[i].textContent == n) return list[i];
                    }
                    if (step == 0) {
                        click(day('17'));
                        click(day('18'), { bubbles: true, ctrlKey: true });
                        click(day('24'), { bubbles: true, ctrlKey: true });
                        submit();
                    } else done(text('calendarEvents'));");
                Assert.Equal("Calendar selected: 2026-12-17 2026-12-18", result);
            }
        }

        [Fact]
        public void DatePicker_ArrowsShowTheNextMonth_AndAPickedDayPostsBack()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    if (step == 0) {
                        d.getElementById('_eo_DatePicker1_popupimg').click();
                        d.getElementById('_eo_DatePicker1_right_arrow').click();
                        when(function () { return text('_eo_DatePicker1_title_text') == 'January 2027'; }, function () {
                            var list = d.querySelectorAll('#_eo_DatePicker1_bodyDiv td > div');
                            for (var i = 0; i < list.length; i++) if (list[i].textContent == '15') { list[i].click(); break; }
                            result = text('_eo_DatePicker1_title_text') + ' ' + d.getElementById('_eo_DatePicker1_picker').value;
                            submit();
                        });
                    } else done(result + ' / ' + text('datePickerEvents'));");
                Assert.Equal("January 2027 2027-01-15 / DatePicker: 2027-01-15", result);
            }
        }

        [Fact]
        public void SliderRangeSliderAndRating_CallTheirClientHandlers_AndRatingPostsBack()
        {
            using (DataSite site = new DataSite())
            {
                string result = site.RunInBrowser(When + @"
                    function middle(id) {
                        var track = d.getElementById(id + '_track'), r = track.getBoundingClientRect();
                        click(track, { bubbles: true, clientX: r.left + r.width / 2, clientY: r.top + 2 });
                    }
                    function stars() {
                        var n = 0;
                        for (var i = 0; i < 5; i++) if (d.getElementById('Rating1_s' + i + '_0').style.backgroundColor) n++;
                        return n;
                    }
                    if (step == 0) {
                        middle('Slider1');
                        middle('RangeSlider1');
                        d.getElementById('Rating1_s2_0').dispatchEvent(new w.MouseEvent('mouseover', { bubbles: true }));
                        d.getElementById('Rating1_s3_0').click();
                        result = text('clientEvents') + text('ratingHover');
                    } else done(result + ' / ' + text('ratingEvents') + ', ' + stars() + ' stars');");
                Assert.Equal("Slider1=50; RangeSlider1=50|100; Rating1=4; hover 3 / Rating changed: 4, 4 stars", result);
            }
        }

        private static string GridData(string page)
        {
            return Regex.Match(page, "id=\"Grid1_data\" name=\"Grid1_data\" value=\"([^\"]*)\"").Groups[1].Value.Replace("&#39;", "'");
        }

        private static string Grid(string child)
        {
            return State.Entry("Grid1", "", new string[] { child });
        }

        private static string Changes(string change)
        {
            return State.Entry("changes", "", new string[] { State.Entry("a", change) });
        }

        /// <summary>The client state format (App.Internal.StateEntry) as Init.js writes it.</summary>
        private static class State
        {
            public static string Entry(string name, string value, string[] children = null)
            {
                string v = Encoding.GetEncoding(28591).GetString(Encoding.UTF8.GetBytes(value ?? string.Empty)).Replace(":", "\\col").Replace("!", "\\exc");
                string header = name + (children != null ? "!" : ":") + v;
                StringBuilder s = new StringBuilder(Length(header.Length) + header);
                if (children != null)
                {
                    s.Append(Length(children.Length));
                    foreach (string child in children)
                        s.Append(Length(child.Length)).Append(child);
                }
                return s.ToString();
            }

            private static string Length(int n)
            {
                if (n < 128)
                    return ((char)n).ToString();
                return new string(new char[] { (char)128, (char)((n >> 24) & 255), (char)((n >> 16) & 255), (char)((n >> 8) & 255), (char)(n & 255) });
            }
        }

        /// <summary>The example site on the xsp4 stand-in (as Part009Tests starts it), with a session cookie.</summary>
        [Fact]
        public void SkinnedSlider_ShowsItsImagesOnTrackThumbAndButtons_AndTheButtonsStepTheValue()
        {
            // Skins.aspx: a Slider with a skin's images (ImageButtonInfo: _fx_ImageButton in its define call)
            using (ExampleSite site = new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll"))
            {
                string result = site.RunInBrowser("Skins.aspx", @"
                    var track = d.getElementById('SkinSlider_track'), thumb = d.getElementById('SkinSlider_thumb0');
                    var buttons = [].slice.call(track.children, 2);
                    var look = [track, thumb].concat(buttons).map(function (e) {
                        return /eo_web\.ashx\?id=/.test(e.style.backgroundImage) ? e.offsetWidth + 'x' + e.offsetHeight : '-';
                    });
                    var normal = thumb.style.backgroundImage;
                    thumb.dispatchEvent(new w.MouseEvent('mouseover', {bubbles: true}));
                    var hover = /eo_web/.test(thumb.style.backgroundImage) && thumb.style.backgroundImage != normal;
                    buttons[1].click(); buttons[1].click(); buttons[1].click(); buttons[0].click();
                    done('[' + w.eo_errors.join(';') + '] ' + look.slice(1).join(' ') + ' ' + track.offsetHeight + ' | ' + hover + ' | ' +
                        d.getElementById('SkinSlider_value').textContent);");
                Assert.Equal("[] 9x13 20x20 20x20 5 | true | 4", result);
            }
        }

        [Fact]
        public void ColorPicker_TakesTheColorTypedInItsHsbModelBoxes()
        {
            // Skins.aspx: ColorModel="HSB" - the popup has hue, saturation and brightness boxes (no R/G/B ones)
            using (ExampleSite site = new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll"))
            {
                string result = site.RunInBrowser("Skins.aspx", @"
                    function box(name) { return d.getElementById('HsbPicker_' + name); }
                    d.getElementById('HsbPicker_b').click();
                    box('HueTextBox').value = '120'; box('SatTextBox').value = '100'; box('BrtTextBox').value = '50';
                    box('BrtTextBox').dispatchEvent(new w.Event('input'));
                    done('[' + w.eo_errors.join(';') + '] ' + box('WebColorTextBox').value + ' ' + d.getElementById('HsbPicker_b').style.backgroundColor);");
                Assert.Equal("[] 008000 rgb(0, 128, 0)", result);
            }
        }

        private sealed class DataSite : IDisposable
        {
            private readonly ExampleSite site = new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll");
            private string lastPage;

            public string RunInBrowser(string script)
            {
                return site.RunInBrowser("Data.aspx", script);
            }

            public string Get()
            {
                return lastPage = site.Request("Data.aspx").Text;
            }

            /// <summary>Posts the last page's form back: the event target/argument and the controls' client state entries.</summary>
            public string Post(string target, string argument, params string[] entries)
            {
                Dictionary<string, string> form = FormFields(lastPage);
                if (argument != null)
                {
                    form["__EVENTTARGET"] = target;
                    form["__EVENTARGUMENT"] = argument;
                }
                else
                    form[target] = "Submit";
                string root = State.Entry("s", "", entries);
                form["__eo_obj_states"] = Convert.ToBase64String(Encoding.GetEncoding(28591).GetBytes(root));
                return lastPage = site.Request("Data.aspx", form).Text;
            }

            public void Dispose()
            {
                site.Dispose();
            }
        }
    }
}

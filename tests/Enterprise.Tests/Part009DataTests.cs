using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// 009 data and input controls (issue 13) on the example site's data page (examples/WebSite/Data.aspx), served by
    /// the xsp4 stand-in. A postback is sent as the page's client scripts send it: the form's fields plus the
    /// controls' client states in the hidden field __eo_obj_states (see Init.js g_States, Grid.js, Calendar.js).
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
                Assert.Contains("ListBox: g; Rating: 4; ColorPicker: #FF8800;", page);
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
        private sealed class DataSite : IDisposable
        {
            private readonly ExampleSite site = new ExampleSite("WebSite", "VELTELIX.Web.dll", "VELTELIX.Base.dll");
            private string lastPage;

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

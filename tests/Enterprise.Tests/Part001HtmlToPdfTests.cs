using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using VELTELIX.Pdf;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>
    /// HtmlToPdf (001) through its own pipeline: HtmlToPdfConverter, PdfRenderer, the engine pool and a
    /// WebView of the in-process stand-in engine (stubs/StandInEngine, chosen by VELTELIX_WEBENGINE_ENGINE),
    /// whose printed pages are read back and placed on the output pages. Checked with poppler's pdftotext/pdfinfo.
    /// </summary>
    public class Part001HtmlToPdfTests
    {
        private const string Page = "<html><head><title>Quarterly report</title></head><body>"
            + "<h1>Quarterly Report</h1><p id='intro'>Sales rose in every region.</p><p>Costs stayed flat.</p></body></html>";

        static Part001HtmlToPdfTests()
        {
            Environment.SetEnvironmentVariable("VELTELIX_WEBENGINE_ENGINE", "StandIn.StandInEngine, StandInEngine");
        }

        private static HtmlToPdfOptions NewOptions()
        {
            HtmlToPdfOptions options = new HtmlToPdfOptions();
            options.PageSize = PdfPageSizes.A4;
            options.OutputArea = new RectangleF(1f, 1f, 6.27f, 9.69f);
            options.MaxLoadWaitTime = 20000;
            return options;
        }

        private static string TempPdf()
        {
            return TempFile("part001h2p.pdf");
        }

        private static string Text(string pdf, int page = 0)
        {
            return PdfText(pdf, page, layout: true);
        }

        [Fact]
        public void ConvertHtml_ToFile_PrintsTheTextOnThePageSizeAskedFor_WithTheTrialMark()
        {
            string pdf = TempPdf();
            HtmlToPdfResult result = HtmlToPdf.ConvertHtml(Page, pdf, NewOptions());

            string text = Text(pdf);
            Assert.Contains("Quarterly Report", text);
            Assert.Contains("Sales rose in every region.", text);
            Assert.Contains("Costs stayed flat.", text);
            Assert.Contains("trial version", text);
            Assert.Contains("Page size:       596 x 842 pts (A4)", PdfInfo(pdf));
            Assert.Equal(0, result.StartPageIndex);
            Assert.Equal(0, result.EndPageIndex);
        }

        [Fact]
        public void ConvertUrl_OfAPageServedOnThisMachine_AndOfAFileUrl()
        {
            string fromHttp = TempPdf();
            using (Serve("<html><body><p>Served over HTTP</p></body></html>", out string url))
                HtmlToPdf.ConvertUrl(url, fromHttp, NewOptions());
            Assert.Contains("Served over HTTP", Text(fromHttp));

            string file = Path.Combine(Path.GetTempPath(), "part001h2p_" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(file, "<html><body><p>Read from a file</p></body></html>");
            string fromFile = TempPdf();
            HtmlToPdf.ConvertUrl(new Uri(file).AbsoluteUri, fromFile, NewOptions());
            Assert.Contains("Read from a file", Text(fromFile));
        }

        [Fact]
        public void ConvertHtml_IntoAnExistingDocumentTwice_AppendsThePages()
        {
            PdfDocument doc = new PdfDocument();
            HtmlToPdfResult first = HtmlToPdf.ConvertHtml("<p>First conversion</p>", doc, NewOptions());
            HtmlToPdfResult second = HtmlToPdf.ConvertHtml("<p>Second conversion</p>", doc, NewOptions());

            Assert.Same(doc, first.PdfDocument);
            Assert.Same(doc, second.PdfDocument);
            Assert.Equal(first.EndPageIndex + 1, second.StartPageIndex);
            Assert.Equal(second.EndPageIndex + 1, doc.Pages.Count);
            string pdf = TempPdf();
            doc.Save(pdf);
            Assert.Contains("First conversion", Text(pdf, 1));
            Assert.Contains("Second conversion", Text(pdf, second.StartPageIndex + 1));
        }

        [Fact]
        public void HeaderAndFooter_AreOnEachPage()
        {
            StringBuilder html = new StringBuilder("<html><body>");
            for (int i = 0; i < 80; i++) html.AppendFormat("<p>Line {0} of a long page</p>", i);
            html.Append("</body></html>");
            HtmlToPdfOptions options = NewOptions();
            // A header of block HTML (its own element inside the converter's page-break block) and a plain-text footer.
            options.HeaderHtmlFormat = "<div>Report header page {page_number} of {total_pages}</div>";
            options.FooterHtmlFormat = "Confidential footer";

            string pdf = TempPdf();
            HtmlToPdfResult result = HtmlToPdf.ConvertHtml(html.ToString(), pdf, options);

            int pages = result.EndPageIndex + 1;
            Assert.True(pages >= 2, "the page should need more than one PDF page");
            for (int page = 1; page <= pages; page++)
            {
                string text = Text(pdf, page);
                Assert.Contains("Report header page " + page + " of " + pages, text);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, "Report header page"));
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, "Confidential footer"));
            }
        }

        [Fact]
        public void Follow_ContinuesTheNextConversionBelowTheLastOne()
        {
            PdfDocument doc = new PdfDocument();
            HtmlToPdfOptions options = NewOptions();
            HtmlToPdfResult first = HtmlToPdf.ConvertHtml("<p>First part</p><p>More of the first part</p>", doc, options);
            options.Follow(first);
            // on a machine whose numbers have a decimal comma as well
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            HtmlToPdfResult second;
            try { second = HtmlToPdf.ConvertHtml("<p id='second'>Second part</p>", doc, options); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }

            Assert.Equal(first.EndPageIndex, second.StartPageIndex);
            HtmlElement element = second.HtmlDocument.GetElementById("second");
            Assert.True(element.Location.Y > options.OutputArea.Top + first.EndPosition - 0.01f);
            string pdf = TempPdf();
            doc.Save(pdf);
            string[] lines = Text(pdf, 1).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            Assert.Equal(new[] { "First part", "More of the first part", "Second part" }, lines.Take(3));
        }

        [Fact]
        public void Follow_OfPartsOverSeveralPages_StartsEachWhereTheLastEnded_WithNoEmptyPage()
        {
            PdfDocument doc = new PdfDocument();
            HtmlToPdfOptions options = NewOptions();
            options.PageSize = PdfPageSizes.Letter;
            options.OutputArea = new RectangleF(1f, 1f, 6.5f, 9f);
            HtmlToPdfResult result = HtmlToPdf.ConvertHtml("<h1>Alpha</h1><p>alpha</p>", doc, options);
            string[] paragraphs = Enumerable.Range(1, 34).Select(i => "bravo " + i).ToArray();
            for (int part = 1; part <= 4; part++)
            {
                options.Follow(result);
                result = HtmlToPdf.ConvertHtml("<h1>Bravo" + part + "</h1><p>" + string.Join("</p><p>", paragraphs)
                    + "</p><p id='end'>end " + part + "</p>", doc, options);
                Assert.Equal(result.HtmlDocument.GetElementById("end").Location.PageIndex, result.EndPageIndex);
            }
            options.Follow(result);
            result = HtmlToPdf.ConvertHtml("<h1>Charlie</h1><p>charlie</p>", doc, options);

            Assert.Equal(result.EndPageIndex + 1, doc.Pages.Count);
            string pdf = TempPdf();
            doc.Save(pdf);
            string[] expected = new[] { "Alpha", "alpha" }.Concat(Enumerable.Range(1, 4).SelectMany(
                part => new[] { "Bravo" + part }.Concat(paragraphs).Concat(new[] { "end " + part }))).Concat(new[] { "Charlie", "charlie" }).ToArray();
            Assert.Equal(expected, PdfText(pdf).Split('\n', '\f').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.Contains("trial")));
            for (int page = 1; page <= doc.Pages.Count; page++)
                Assert.Contains(Text(pdf, page).Split('\n'), l => l.Trim().Length > 0 && !l.Contains("trial"));
            // Bravo4 ends in its last margin past the output area: Charlie starts at the top of the next page.
            Assert.Contains("Charlie", Run("pdftotext", string.Format("-f {0} -l {0} -x 0 -y 0 -W 612 -H 144 {1} -", doc.Pages.Count, Quote(pdf))));
        }

        [Fact]
        public void Result_HtmlDocument_FindsAnElementById()
        {
            HtmlToPdfResult result = HtmlToPdf.ConvertHtml(Page, new PdfDocument(), NewOptions());

            HtmlElement intro = result.HtmlDocument.GetElementById("intro");
            Assert.NotNull(intro);
            Assert.Equal("P", intro.TagName);
            Assert.Contains("Sales rose", intro.InnerText);
            Assert.Equal(0, intro.Location.PageIndex);
            Assert.Null(result.HtmlDocument.GetElementById("missing"));
        }

        [Fact]
        public void ConvertUrl_ThatCannotLoad_RaisesLoadFailed()
        {
            HtmlToPdfException e = Assert.Throws<HtmlToPdfException>(
                () => HtmlToPdf.ConvertUrl("http://127.0.0.1:9/nothing-listens-here", new PdfDocument(), NewOptions()));
            Assert.Equal(HtmlToPdfErrorCode.LoadFailed, e.ErrorCode);
        }

        [Fact]
        public void Options_SerializedAndRestored_GiveTheSameConversion()
        {
            HtmlToPdfOptions options = NewOptions();
            options.PageSize = PdfPageSizes.Letter;
            options.OutputArea = new RectangleF(0.5f, 0.5f, 7.5f, 10f);
            options.FooterHtmlFormat = "Footer of page {page_number}";
            HtmlToPdfOptions restored = new HtmlToPdfOptions();
            HtmlToPdfOptions.Deserialize(options.Serialize(), restored);

            string a = TempPdf(), b = TempPdf();
            HtmlToPdf.ConvertHtml(Page, a, options);
            HtmlToPdf.ConvertHtml(Page, b, restored);

            Assert.Equal(Text(a), Text(b));
            Assert.Contains("Page size:       612 x 792 pts (letter)", PdfInfo(b));
            Assert.Contains("Footer of page 1", Text(b));
        }

        [Fact]
        public void SubmittingTheFormPostsEachCheckedBoxOfAGroup()
        {
            const string form = "<form method='post' action='/send'><input type='text' name='who' value='Alice'>"
                + "<input type='checkbox' name='day' value='Mon' checked><input type='checkbox' name='day' value='Tue' checked>"
                + "<input type='submit' name='go' value='Send'></form>";
            string posted = null;
            using (Serve(request => request.HttpMethod != "POST" ? form : "<p>" + (posted = new StreamReader(request.InputStream).ReadToEnd()) + "</p>", out string url))
            {
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                Type alignMode = typeof(HtmlToPdfSession).Assembly.GetType("Pdf.Internal.AlignMode");
                var setHtml = typeof(HtmlToPdfSession).GetMethod("SetHtml", flags);
                using (var session = (HtmlToPdfSession)Activator.CreateInstance(typeof(HtmlToPdfSession), flags, null, new object[] { NewOptions() }, null))
                {
                    setHtml.Invoke(session, new object[] { Enum.Parse(alignMode, "Start"), url, null, false });
                    setHtml.Invoke(session, new object[] { Enum.Parse(alignMode, "End"), null, null, false });
                }
            }
            Assert.Equal("who=Alice&day=Mon&day=Tue&go=Send", posted);
        }
    }
}

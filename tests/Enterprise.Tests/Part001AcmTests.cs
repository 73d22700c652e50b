using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Pdf.Internal;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Acm;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    // VELTELIX.Pdf ACM layout: AcmRender lays out styled contents into pages; results are checked
    // with poppler's pdftotext / pdffonts and the page content streams.
    public class Part001AcmTests
    {
        private const string TrialMark = "Created with VELTELIX.Pdf for .NET trial version. https://www.pdfvendor.example.";

        // The text of one page (1-based), words joined by single spaces.
        private static string PageText(string file, int page)
        {
            return Regex.Replace(PdfText(file, page), @"\s+", " ").Trim();
        }

        private static int PageCount(string file)
        {
            return int.Parse(Regex.Match(PdfInfo(file), @"Pages:\s+(\d+)").Groups[1].Value);
        }

        // The decoded (Flate) streams of the file.
        private static string Streams(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            string raw = Encoding.GetEncoding("ISO-8859-1").GetString(data);
            StringBuilder result = new StringBuilder();
            foreach (Match m in Regex.Matches(raw, "stream\r?\n"))
            {
                int start = m.Index + m.Length;
                int end = raw.IndexOf("endstream", start, StringComparison.Ordinal);
                try
                {
                    using (MemoryStream input = new MemoryStream(data, start + 2, end - start - 2))
                    using (DeflateStream inflate = new DeflateStream(input, CompressionMode.Decompress))
                    using (StreamReader reader = new StreamReader(inflate, Encoding.GetEncoding("ISO-8859-1")))
                    {
                        result.Append(reader.ReadToEnd()).Append('\n');
                    }
                }
                catch (Exception)
                {
                }
            }
            return result.ToString();
        }

        private static string Sentences(int count)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < count; i++) text.Append("Sentence " + i + " of a paragraph long enough to fill a page. ");
            return text.ToString();
        }

        [Fact]
        public void StyledParagraphsWrapAndFlowOntoTheNextPage()
        {
            PdfDocument doc = new PdfDocument();
            AcmText red = new AcmText("Red twenty point text.");
            red.Style.ForegroundColor = Color.Red;
            red.Style.FontSize = 20;
            AcmParagraph styled = new AcmParagraph(new AcmText("Plain, "), new AcmBold(new AcmText("bold")), new AcmText(", "),
                new AcmItalic(new AcmText("italic")), new AcmText(" and "), new AcmBold(new AcmItalic(new AcmText("both"))), new AcmText(". "), red);
            new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(styled, new AcmParagraph(new AcmText(Sentences(100))));
            string file = TempFile("styled.pdf");
            doc.Save(file);

            Assert.Equal(2, PageCount(file));
            string page1 = PageText(file, 1);
            string page2 = PageText(file, 2);
            Assert.StartsWith("Plain, bold, italic and both. Red twenty point text. Sentence 0 of a paragraph", page1);
            // The paragraph is wrapped into lines 6.5 inches wide and goes on on the second page, in order.
            Assert.Contains("Sentence 50 of a paragraph", page1);
            Assert.DoesNotContain("Sentence 99 ", page1);
            Assert.Contains("Sentence 99 of a paragraph long enough to fill a page.", page2);
            string lines = PdfText(file, layout: true);
            Assert.Contains("\n", lines.Substring(lines.IndexOf("Sentence 0", StringComparison.Ordinal), 120));

            string fonts = Run("pdffonts", Quote(file));
            Assert.Contains("Bold ", fonts);
            Assert.Contains("Italic ", fonts);
            Assert.Contains("BoldItalic", fonts.Replace(" ", ""));
            // Red in 20 points, the rest black in 12 points.
            string streams = Streams(file);
            Assert.Matches(@"1 0 0 rg /F\d+ 20 Tf", streams);
            Assert.Matches(@"0 0 0 rg /F\d+ 12 Tf", streams);
        }

        [Fact]
        public void TableCellsStandInColumnsAndRows()
        {
            AcmTable table = new AcmTable(1.5f, 0f);
            for (int r = 0; r < 2; r++)
            {
                AcmTableCell first = new AcmTableCell(new AcmText("R" + r + "C0"));
                AcmTableCell second = new AcmTableCell(new AcmText("R" + r + "C1 " + (r == 0 ? Sentences(2) : "short")));
                first.Style.Border = new AcmBorder(0.01f, AcmLineStyle.Solid, Color.Black);
                table.Children.Add(new AcmTableRow(first, second));
            }
            PdfDocument doc = new PdfDocument();
            new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(table, new AcmParagraph(new AcmText("After the table.")));
            string file = TempFile("table.pdf");
            doc.Save(file);

            Assert.StartsWith("R0C0 R0C1 Sentence 0", Regex.Replace(PdfText(file, layout: true), @"\s+", " ").Trim());
            string text = Regex.Replace(PdfText(file, layout: true), @"\s+", " ");
            Assert.Contains("R1C0 R1C1 short After the table.", text);
            // The second column (width 0: the rest of the 6.5 inches) starts 1.5 inches after the first.
            Assert.Equal(72f + 1.5f * 72f, WordBox(file, "R0C1")[0], 1);
            Assert.Equal(WordBox(file, "R0C1")[0], WordBox(file, "R1C1")[0], 1);
            // The first row is as tall as its wrapped second cell: the second row starts a line below its last line.
            string boxes = Run("pdftotext", "-bbox " + Quote(file) + " -");
            float lastLineTop = float.Parse(Regex.Matches(boxes, "yMin=\"([0-9.]+)\"[^>]*>page.<")[1].Groups[1].Value, CultureInfo.InvariantCulture);
            float row2Top = float.Parse(Regex.Match(boxes, "yMin=\"([0-9.]+)\"[^>]*>R1C0<").Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.True(row2Top > lastLineTop + 10f);
        }

        [Fact]
        public void PaddingAndBorderInsetTheText()
        {
            AcmParagraph boxed = new AcmParagraph(new AcmText("Boxed"));
            boxed.Style.Padding = new AcmPadding(0.25f);
            boxed.Style.Border = new AcmBorder(0.05f, AcmLineStyle.Solid, Color.Blue);
            PdfDocument doc = new PdfDocument();
            new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(new AcmParagraph(new AcmText("Plain")), boxed);
            string file = TempFile("boxed.pdf");
            doc.Save(file);

            // Padding and border width move the text 0.3 inches to the right.
            Assert.Equal(WordBox(file, "Plain")[0] + 0.3f * 72f, WordBox(file, "Boxed")[0], 1);
            // The border is stroked in blue, 0.05 inches (3.6 points) wide.
            string streams = Streams(file);
            Assert.Contains("0 0 1 RG", streams);
            Assert.Contains("3.6 w", streams);
        }

        [Fact]
        public void PageBreakAfterAParagraphThatFillsThePageAddsNoEmptyPage()
        {
            // The fewest sentences that flow onto page 2 before a page break (3 pages): one less ends on page 1's last line.
            Func<int, PdfDocument> render = count =>
            {
                PdfDocument doc = new PdfDocument();
                new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(
                    new AcmParagraph(new AcmText(Sentences(count))), new AcmPageBreak(), new AcmParagraph(new AcmText("After the break.")));
                return doc;
            };
            int low = 1, high = 200;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (render(middle).Pages.Count >= 3) high = middle; else low = middle + 1;
            }
            string flowing = TempFile("break-flowing.pdf");
            render(low).Save(flowing);
            Assert.EndsWith("fill a page.", PageText(flowing, 2).Replace(TrialMark, "").Trim());
            string full = TempFile("break-full.pdf");
            PdfDocument fullDoc = render(low - 1);
            fullDoc.Save(full);
            Assert.Equal(2, fullDoc.Pages.Count);
            Assert.EndsWith("Sentence " + (low - 2) + " of a paragraph long enough to fill a page.", PageText(full, 1).Replace(TrialMark, "").Trim());
            Assert.StartsWith("After the break.", PageText(full, 2));
        }

        // The word's box from pdftotext -bbox (points from the top of the page): xMin, yMin, xMax, yMax.
        private static float[] WordBox(string file, string word)
        {
            string boxes = Run("pdftotext", "-bbox " + Quote(file) + " -");
            Match m = Regex.Match(boxes, "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"([0-9.]+)\">" + Regex.Escape(word) + "<");
            Assert.True(m.Success, word);
            float[] box = new float[4];
            for (int i = 0; i < 4; i++) box[i] = float.Parse(m.Groups[i + 1].Value, CultureInfo.InvariantCulture);
            return box;
        }

        [Fact]
        public void LinksCoverTheirTextAndPointToAUrlOrAContent()
        {
            AcmParagraph target = new AcmParagraph(new AcmText("Target heading"));
            AcmLink web = new AcmLink(new AcmText("web link"));
            web.TargetUri = "http://www.example.com/";
            AcmLink inner = new AcmLink(new AcmText("inner"));
            inner.TargetContent = target;
            PdfDocument doc = new PdfDocument();
            new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(
                new AcmParagraph(new AcmText("See the "), web, new AcmText(" and the "), inner, new AcmText(" one.")), new AcmPageBreak(), target);
            string file = TempFile("links.pdf");
            doc.Save(file);

            Assert.Equal("See the web link and the inner one.", PageText(file, 1).Replace(TrialMark, "").Trim());
            Assert.StartsWith("Target heading", PageText(file, 2));
            string raw = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file));
            Assert.Contains("/URI (http://www.example.com/)", raw);
            // The inner link goes to the top of the content area of page 2 (1 inch margin: 792 - 72).
            Assert.Matches(@"/Dest \[\d+ 0 R /XYZ 0 720 0\]", raw);

            PdfDocument loaded = new PdfDocument(file);
            Assert.Equal(2, loaded.Pages[0].Annotations.Count);
            PdfRectangle webBounds = loaded.Pages[0].Annotations[0].Bounds;
            PdfRectangle innerBounds = loaded.Pages[0].Annotations[1].Bounds;
            if (webBounds.Left > innerBounds.Left) { PdfRectangle t = webBounds; webBounds = innerBounds; innerBounds = t; }
            // Each link's rectangle spans its words (PDF y from the bottom of the 792 point page).
            float[] first = WordBox(file, "web"), last = WordBox(file, "link");
            Assert.Equal(first[0], webBounds.Left, 1);
            Assert.Equal(last[2], webBounds.Right, 1);
            Assert.InRange(792f - (first[1] + first[3]) / 2, webBounds.Bottom, webBounds.Top);
            Assert.Equal(WordBox(file, "inner")[0], innerBounds.Left, 1);
            Assert.Equal(WordBox(file, "inner")[2], innerBounds.Right, 1);
        }

        [Fact]
        public void TextBoxBecomesAFormFieldInTheLine()
        {
            AcmTextBox box = new AcmTextBox();
            box.Name = "name";
            box.Text = "John";
            PdfDocument doc = new PdfDocument();
            new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(new AcmParagraph(new AcmText("Name: "), box, new AcmText(" (as in the passport)")));
            string file = TempFile("field.pdf");
            doc.Save(file);

            Assert.Contains("Form:            AcroForm", PdfInfo(file));
            string raw = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file));
            Assert.Contains("/FT /Tx", raw);
            Assert.Contains("/T (name)", raw);
            Assert.Contains("/V (John)", raw);
            // The field stands in the line after "Name: ", 2 x 0.25 inches by default, and the text after it moves on.
            PdfRectangle bounds = new PdfDocument(file).Pages[0].Annotations[0].Bounds;
            float[] label = WordBox(file, "Name:");
            Assert.Equal(144f, bounds.Width, 1);
            Assert.Equal(18f, Math.Abs(bounds.Height), 1);
            Assert.InRange(bounds.Left - label[2], 2f, 5f);
            Assert.InRange(WordBox(file, "(as")[0] - bounds.Right, 2f, 5f);
        }

        [Fact]
        public void TextHoldsNoOtherContents()
        {
            Exception e = Assert.ThrowsAny<Exception>(() => new AcmText("leaf").Children.Add(new AcmText("child")));
            Assert.Contains("can not contain other content", e.Message);
        }

        [Fact]
        public void RadioButtonAsTallAsItsLineIsDrawnInItsField()
        {
            AcmRadioButton radio = new AcmRadioButton();
            radio.Name = "choice";
            radio.Style.Width = radio.Style.Height = 0.5f;
            PdfDocument doc = new PdfDocument();
            new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(new AcmParagraph(radio));
            string file = TempFile("radio.pdf");
            doc.Save(file);

            // The line is as tall as the half inch button: its circle is stroked inside the field's rectangle.
            PdfRectangle bounds = new PdfDocument(file).Pages[0].Annotations[0].Bounds;
            Assert.Equal(36f, bounds.Height, 1);
            Match circle = Regex.Match(Streams(file), @"([0-9.]+) ([0-9.]+) m( [0-9. ]+ c){4} S");
            Assert.True(circle.Success);
            Assert.InRange(float.Parse(circle.Groups[2].Value, CultureInfo.InvariantCulture), bounds.Bottom, bounds.Top);
        }

        [Fact]
        public void FontDescriptorsStateTheFontsAscentDescentAndItalicAngle()
        {
            PdfDocument doc = new PdfDocument();
            new AcmRender(doc, new AcmPageLayout(new AcmPadding(1f))).Render(new AcmParagraph(new AcmText("Upright "), new AcmItalic(new AcmText("italic"))));
            string file = TempFile("descriptors.pdf");
            doc.Save(file);

            string raw = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file));
            MatchCollection descriptors = Regex.Matches(raw, @"/Type /FontDescriptor.*?/FontName /\w+\+(\S+)", RegexOptions.Singleline);
            Assert.NotEmpty(descriptors);
            foreach (Match descriptor in descriptors)
            {
                Func<string, float> number = key => float.Parse(Regex.Match(descriptor.Value, "/" + key + @" (-?[0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
                Assert.InRange(number("Ascent"), 500f, 1200f);
                Assert.InRange(number("Descent"), -500f, -100f);
                if (descriptor.Groups[1].Value.Contains("Italic")) Assert.InRange(number("ItalicAngle"), -30f, -1f);
                else Assert.Equal(0f, number("ItalicAngle"));
            }
            Assert.Matches(@"/FontName /\w+\+\S*Italic", raw);
        }

        // Contents drawn without the ACM layout.
        [Fact]
        public void TextLayerWritesItsLeadingAndRenderingMode()
        {
            PdfDocument doc = new PdfDocument();
            PdfTextLayer text = new PdfTextLayer();
            text.Font = new PdfFont("DejaVu Sans", 18);
            text.TextLeading = 20;
            text.TextRenderingMode = CursorShape.Arrow; // mode 1: the glyphs' outlines are stroked
            text.Contents.Add(new PdfTextContent("Outlined") { Offset = new PdfPoint(72, 720) });
            doc.Pages.Add().Contents.Add(text);
            string file = TempFile("text-state.pdf");
            doc.Save(file);

            Assert.StartsWith("Outlined", PageText(file, 1));
            string streams = Streams(file);
            Assert.Contains("20 TL", streams);
            Assert.Contains("1 Tr", streams);
        }
    }
}

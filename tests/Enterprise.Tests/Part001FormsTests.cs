using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Pdf.Internal;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    // VELTELIX.Pdf forms, annotations, bookmarks, viewer preferences, security and PDF/A clean-up:
    // results are checked with poppler (pdfinfo, pdftotext, pdftohtml) and by loading the saved file back.
    public class Part001FormsTests
    {
        private static PdfDocument CreateDocument(int pages)
        {
            PdfDocument doc = new PdfDocument();
            for (int i = 1; i <= pages; i++)
            {
                PdfPage page = doc.Pages.Add();
                PdfTextLayer text = new PdfTextLayer();
                text.Font = new PdfFont("DejaVu Sans", 18);
                text.Contents.Add(new PdfTextContent("Page " + i) { Offset = new PdfPoint(72, 720) });
                page.Contents.Add(text);
            }
            return doc;
        }

        private static void Place(PdfPage page, PdfField field, RectangleF bounds)
        {
            page.Annotations.Add(new PdfWidgetAnnotation(field) { Bounds = bounds });
        }

        [Fact]
        public void FormFieldsSaveAndLoadBackWithTheirValues()
        {
            PdfDocument doc = CreateDocument(1);
            PdfPage page = doc.Pages[0];

            PdfTextField name = new PdfTextField { Name = "name", Value = "Alice" };
            PdfCheckBoxField agree = new PdfCheckBoxField { Name = "agree", Checked = true };
            PdfRadioButtonGroup color = new PdfRadioButtonGroup { Name = "color" };
            PdfRadioButtonField red = new PdfRadioButtonField { Value = "Red" };
            PdfRadioButtonField blue = new PdfRadioButtonField { Value = "Blue" };
            color.Children.Add(red);
            color.Children.Add(blue);
            color.Value = "Blue";
            PdfListBoxField size = new PdfListBoxField { Name = "size" };
            size.Items.Add(new PdfListItem("Small"));
            size.Items.Add(new PdfListItem("Large"));
            size.SelectedIndex = 1;
            PdfComboBoxField country = new PdfComboBoxField { Name = "country" };
            country.Items.Add(new PdfListItem("Germany"));
            country.Items.Add(new PdfListItem("France"));
            country.Value = "France";
            foreach (PdfField field in new PdfField[] { name, agree, color, size, country }) doc.Fields.Add(field);
            Place(page, name, new RectangleF(72, 650, 200, 20));
            Place(page, agree, new RectangleF(72, 620, 12, 12));
            Place(page, red, new RectangleF(72, 590, 12, 12));
            Place(page, blue, new RectangleF(100, 590, 12, 12));
            Place(page, size, new RectangleF(72, 520, 120, 40));
            Place(page, country, new RectangleF(72, 490, 120, 20));

            string file = TempFile("form.pdf");
            doc.Save(file);
            Assert.Contains("AcroForm", PdfInfo(file));
            // The checked box shows ZapfDingbats' check mark: dark pixels in its 12 point square.
            string box = TempFile("box");
            Run("pdftoppm", "-r 72 -gray -x 72 -y 160 -W 12 -H 12 -singlefile " + Quote(file) + " " + Quote(box));
            byte[] pixels = File.ReadAllBytes(box + ".pgm");
            Assert.Contains(pixels.Skip(pixels.Length - 144), b => b < 128);

            PdfDocument loaded = new PdfDocument(file);
            Assert.Equal("Alice", loaded.Fields["name"].Value);
            Assert.True(((PdfCheckBoxField)loaded.Fields["agree"]).Checked);
            Assert.Equal("Blue", loaded.Fields["color"].Value);
            Assert.Equal(2, loaded.Fields["color"].Children.Count);
            Assert.Equal("Large", loaded.Fields["size"].Value);
            Assert.Equal("France", loaded.Fields["country"].Value);
            Assert.Equal(2, ((PdfComboBoxField)loaded.Fields["country"]).Items.Count);

            // A loaded form is changed and saved again (its appearances are rebuilt).
            loaded.Fields["name"].Value = "Bob";
            ((PdfCheckBoxField)loaded.Fields["agree"]).Checked = false;
            string changed = TempFile("form-changed.pdf");
            loaded.Save(changed);
            PdfDocument again = new PdfDocument(changed);
            Assert.Equal("Bob", again.Fields["name"].Value);
            Assert.False(((PdfCheckBoxField)again.Fields["agree"]).Checked);
            Assert.Equal("Blue", again.Fields["color"].Value);
        }

        [Fact]
        public void FormFontToUnicodeMapsGlyphsToCharacters()
        {
            // The field's font goes whole into the AcroForm's /DR; its ToUnicode CMap maps glyph ids to characters.
            PdfDocument doc = CreateDocument(1);
            PdfTextField name = new PdfTextField { Name = "name", Value = "Zoë Ångström", Font = new PdfFont("DejaVu Sans", 12) };
            doc.Fields.Add(name);
            Place(doc.Pages[0], name, new RectangleF(72, 650, 200, 20));
            string file = TempFile("form-font.pdf");
            doc.Save(file);

            string text = Run("pdftotext", "-enc UTF-8 " + Quote(file) + " -", withErrorOutput: true);
            Assert.Contains("Zoë Ångström", text);
            Assert.DoesNotContain("Invalid entry", text);
        }

        [Fact]
        public void LoadedFieldsInTheDefaultFontShowTheirNewValues()
        {
            // Helvetica, the fields' default font (NimbusSans-Regular.otf's CFF outlines with fonts-urw-base35, else
            // Liberation Sans), loads back as "ABCDEF+Helvetica": the new appearances are laid out in Helvetica itself,
            // whose glyph codes their font resource has.
            PdfDocument doc = CreateDocument(1);
            PdfTextField name = new PdfTextField { Name = "name", Value = "Alice" };
            PdfComboBoxField country = new PdfComboBoxField { Name = "country" };
            country.Items.Add(new PdfListItem("Germany"));
            country.Items.Add(new PdfListItem("Österreich"));
            country.SelectedIndex = 0;
            doc.Fields.Add(name);
            doc.Fields.Add(country);
            Place(doc.Pages[0], name, new RectangleF(72, 650, 200, 20));
            Place(doc.Pages[0], country, new RectangleF(72, 600, 200, 20));
            string file = TempFile("form-helvetica.pdf");
            doc.Save(file);

            PdfDocument loaded = new PdfDocument(file);
            loaded.Fields["name"].Value = "Changed value xyz";
            loaded.Fields["country"].Value = "Österreich";
            string changed = TempFile("form-helvetica-changed.pdf");
            loaded.Save(changed);
            string text = Run("pdftotext", "-enc UTF-8 " + Quote(changed) + " -");
            Assert.Contains("Changed value xyz", text);
            Assert.Contains("Österreich", text);
        }

        [Fact]
        public void ListItemsWithValuesLoadBack()
        {
            PdfDocument doc = CreateDocument(1);
            PdfComboBoxField country = new PdfComboBoxField { Name = "country" };
            country.Items.Add(new PdfListItem("Germany", "DE"));
            country.Items.Add(new PdfListItem("France", "FR"));
            country.SelectedIndex = 1;
            doc.Fields.Add(country);
            Place(doc.Pages[0], country, new RectangleF(72, 490, 120, 20));
            string file = TempFile("form-list.pdf");
            doc.Save(file);

            // Saved as /Opt [[(DE) (Germany)] [(FR) (France)]]: each pair loads back as an item with its value.
            PdfComboBoxField loaded = (PdfComboBoxField)new PdfDocument(file).Fields["country"];
            Assert.Equal(2, loaded.Items.Count);
            Assert.Equal("Germany", loaded.Items[0].Text);
            Assert.Equal("FR", loaded.Items[1].Value);
            Assert.Equal(1, loaded.SelectedIndex);
            Assert.Equal("FR", loaded.Value);
        }

        [Fact]
        public void ComboBoxWithoutItemsIsSaved()
        {
            PdfDocument doc = CreateDocument(1);
            PdfComboBoxField city = new PdfComboBoxField { Name = "city" };
            doc.Fields.Add(city);
            Place(doc.Pages[0], city, new RectangleF(72, 490, 120, 20));
            string file = TempFile("form-combo-empty.pdf");
            doc.Save(file);
            Assert.IsType<PdfComboBoxField>(new PdfDocument(file).Fields["city"]);
        }

        [Fact]
        public void LoadedRadioButtonGroupListsItsButtonsAndTheSavedIndex()
        {
            PdfDocument doc = CreateDocument(1);
            PdfRadioButtonGroup size = new PdfRadioButtonGroup { Name = "size" };
            foreach (string value in new[] { "S", "M", "L" }) size.Children.Add(new PdfRadioButtonField { Value = value });
            size.Value = "M";
            doc.Fields.Add(size);
            for (int i = 0; i < 3; i++) Place(doc.Pages[0], size.Children[i], new RectangleF(72 + 30 * i, 600, 12, 12));
            string file = TempFile("form-radio.pdf");
            doc.Save(file);

            PdfRadioButtonGroup loaded = (PdfRadioButtonGroup)new PdfDocument(file).Fields["size"];
            Assert.Equal(new[] { "S", "M", "L" }, loaded.Items.Select(item => item.Value));
            Assert.Equal(1, loaded.SelectedIndex);
            loaded.SelectedIndex = 2;
            Assert.Equal("L", loaded.Value);
        }

        [Fact]
        public void ReadOnlyOnALoadedRadioButtonKeepsItARadioButton()
        {
            PdfDocument doc = CreateDocument(1);
            PdfRadioButtonGroup size = new PdfRadioButtonGroup { Name = "size" };
            foreach (string value in new[] { "S", "M" }) size.Children.Add(new PdfRadioButtonField { Value = value });
            doc.Fields.Add(size);
            for (int i = 0; i < 2; i++) Place(doc.Pages[0], size.Children[i], new RectangleF(72 + 30 * i, 600, 12, 12));
            string file = TempFile("form-radio-readonly.pdf");
            doc.Save(file);

            // The buttons inherit the radio flag from the group: setting ReadOnly adds to it.
            PdfDocument loaded = new PdfDocument(file);
            loaded.Fields["size"].Children[0].ReadOnly = true;
            string changed = TempFile("form-radio-readonly-changed.pdf");
            loaded.Save(changed);
            PdfField button = new PdfDocument(changed).Fields["size"].Children[0];
            Assert.IsType<PdfRadioButtonField>(button);
            Assert.True(button.ReadOnly);
        }

        [Fact]
        public void LinkWithUriActionAndTextAnnotation()
        {
            PdfDocument doc = CreateDocument(1);
            PdfPage page = doc.Pages[0];
            page.Annotations.Add(new PdfLinkAnnotation(new RectangleF(72, 700, 150, 30), new PdfUriAction("http://127.0.0.1:8080/home"), null, "Home page"));
            page.Annotations.Add(new PdfTextAnnotation(new RectangleF(300, 700, 20, 20), "A note"));
            string file = TempFile("annotations.pdf");
            doc.Save(file);

            Assert.Contains("http://127.0.0.1:8080/home", Run("pdfinfo", "-url \"" + file + "\""));
            AnnotationCollection annotations = new PdfDocument(file).Pages[0].Annotations;
            Assert.Equal(2, annotations.Count);
            PdfLinkAnnotation link = Assert.IsType<PdfLinkAnnotation>(annotations[0]);
            Assert.Equal("http://127.0.0.1:8080/home", Assert.IsType<PdfUriAction>(link.Action).Uri);
            Assert.Equal(150, link.Bounds.Width, 1);
            Assert.Equal("A note", Assert.IsType<PdfTextAnnotation>(annotations[1]).Contents);
        }

        [Fact]
        public void BookmarksPointAtPages()
        {
            PdfDocument doc = CreateDocument(3);
            PdfBookmark first = new PdfBookmark("Chapter One", new PdfDestination(doc.Pages[0]));
            first.ChildNodes.Add(new PdfBookmark("Section Two", new PdfDestination(doc.Pages[1])));
            doc.Bookmarks.Add(first);
            doc.Bookmarks.Add(new PdfBookmark("Chapter Three", new PdfDestination(doc.Pages[2])));
            string file = TempFile("bookmarks.pdf");
            doc.Save(file);

            string xml = Run("pdftohtml", "-xml -stdout -i -q \"" + file + "\"");
            Assert.Contains("<item page=\"1\">Chapter One</item>", xml);
            Assert.Contains("<item page=\"2\">Section Two</item>", xml);
            Assert.Contains("<item page=\"3\">Chapter Three</item>", xml);
        }

        [Fact]
        public void BookmarkAddedToALoadedDocumentIsSavedWithItsOutline()
        {
            foreach (bool withOutline in new[] { false, true })
            {
                PdfDocument doc = CreateDocument(2);
                PdfBookmark chapter = new PdfBookmark("Chapter One", new PdfDestination(doc.Pages[0]));
                chapter.ChildNodes.Add(new PdfBookmark("Section Two", new PdfDestination(doc.Pages[1])));
                if (withOutline) doc.Bookmarks.Add(chapter);
                string file = TempFile("outline.pdf");
                doc.Save(file);

                PdfDocument loaded = new PdfDocument(file);
                loaded.Bookmarks.Add(new PdfBookmark("Added", new PdfDestination(loaded.Pages[1])));
                string saved = TempFile("outline-added.pdf");
                loaded.Save(saved);

                string xml = Run("pdftohtml", "-xml -stdout -i -q " + Quote(saved));
                Assert.Contains("<item page=\"2\">Added</item>", xml);
                Assert.Equal(withOutline, xml.Contains("<item page=\"1\">Chapter One</item>") && xml.Contains("<item page=\"2\">Section Two</item>"));
            }
        }

        [Fact]
        public void ViewerPreferencesAndPageModeAreSaved()
        {
            PdfDocument doc = CreateDocument(2);
            doc.PageMode = PdfPageMode.UseOutlines;
            doc.ViewerPreferences.HideToolbar = true;
            doc.ViewerPreferences.CenterWindow = true;
            doc.ViewerPreferences.PageLayout = PdfPageLayout.TwoColumnLeft;
            doc.ViewerPreferences.InitialDestination = new PdfDestination(doc.Pages[1]);
            string file = TempFile("viewer.pdf");
            doc.Save(file);

            PdfDocument loaded = new PdfDocument(file);
            Assert.Equal(PdfPageMode.UseOutlines, loaded.PageMode);
            Assert.True(loaded.ViewerPreferences.HideToolbar);
            Assert.True(loaded.ViewerPreferences.CenterWindow);
            Assert.False(loaded.ViewerPreferences.HideMenubar);
            Assert.Equal(PdfPageLayout.TwoColumnLeft, loaded.ViewerPreferences.PageLayout);
            Assert.Equal(1, loaded.ViewerPreferences.InitialDestination.Page.Index);
            Assert.Throws<ArgumentException>(() => loaded.ViewerPreferences.NonFullScreenPageMode = PdfPageMode.FullScreen);
        }

        [Fact]
        public void PasswordProtectedDocumentIsEncryptedAndOpensWithThePassword()
        {
            PdfDocument doc = CreateDocument(1);
            doc.Security.UserPassword = "user-secret";
            doc.Security.OwnerPassword = "owner-secret";
            string file = TempFile("protected.pdf");
            doc.Save(file);

            Assert.Contains("Incorrect password", Run("pdfinfo", Quote(file), 1, withErrorOutput: true));
            Assert.Contains("Encrypted:       yes", Run("pdfinfo", "-upw user-secret \"" + file + "\""));
            Assert.Contains("Encrypted:       yes", Run("pdfinfo", "-opw owner-secret \"" + file + "\""));
            Assert.Contains("Page 1", Run("pdftotext", "-upw user-secret \"" + file + "\" -"));

            Assert.Single(new PdfDocument(file, "user-secret").Pages);
            Assert.Single(new PdfDocument(file, "owner-secret").Pages);
            Assert.Throws<UnauthorizedAccessException>(() => new PdfDocument(file, "wrong"));
        }

        // A page with a transparency group and an ExtGState with constant alpha, which PDF/A-1 forbids.
        private static byte[] TransparentPdf()
        {
            return HandWrittenPdf(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Group << /S /Transparency /CS /DeviceRGB >> /Resources << /ExtGState << /GS1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /ExtGState /CA 0.5 /ca 0.5 >>",
                "<< /Length 34 >>\nstream\n/GS1 gs 0 0 1 rg 72 72 100 100 re f\nendstream");
        }

        [Fact]
        public void PdfACleanUpRemovesTransparency()
        {
            string plain = TempFile("transparent.pdf");
            new PdfDocument(new MemoryStream(TransparentPdf())).Save(plain);
            string saved = Encoding.ASCII.GetString(File.ReadAllBytes(plain));
            Assert.Contains("/Transparency", saved);
            Assert.Contains("/CA", saved);

            PdfDocument doc = new PdfDocument(new MemoryStream(TransparentPdf()));
            doc.Standard = PdfStandard.PDF_A;
            string file = TempFile("pdfa.pdf");
            doc.Save(file);
            string cleaned = Encoding.ASCII.GetString(File.ReadAllBytes(file));
            Assert.DoesNotContain("/Transparency", cleaned);
            Assert.DoesNotContain("/CA", cleaned);
            Assert.DoesNotContain("/ca", cleaned);
            Assert.Contains("Pages:           1", PdfInfo(file));
        }
    }
}

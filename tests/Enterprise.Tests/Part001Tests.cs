using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;
using Xunit;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    // VELTELIX.Pdf document model: results are checked with poppler's pdfinfo / pdftotext / pdffonts.
    public class Part001Tests
    {
        private const string TrialMark = "Created with VELTELIX.Pdf for .NET trial version.";

        private static PdfDocument CreateDocument()
        {
            PdfDocument doc = new PdfDocument();
            PdfPage page = doc.Pages.Add();
            page.Size = new PdfSize(PdfPageSizes.A4.Width, PdfPageSizes.A4.Height);
            PdfTextLayer text = new PdfTextLayer();
            text.Font = new PdfFont("DejaVu Sans", 18);
            text.Contents.Add(new PdfTextContent("Hello VELTELIX") { Offset = new PdfPoint(72, 720) });
            page.Contents.Add(text);
            page.Contents.Add(PdfPathContent.Line(new PointF(72, 700), new PointF(520, 700)));
            page.Contents.Add(PdfPathContent.Rectangle(new RectangleF(72, 500, 200, 150), PdfPathPaintMode.Stroke));
            using (Bitmap bitmap = new Bitmap(8, 8))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
                page.Contents.Add(new PdfImageContent(new PdfImage(bitmap), new RectangleF(300, 500, 120, 120)));
            }
            doc.Pages.Add(new PdfPage(PdfPageSizes.Letter));
            return doc;
        }

        [Fact]
        public void CreateDrawAndSaveToFileAndStream()
        {
            string file = TempFile("created.pdf");
            PdfDocument doc = CreateDocument();
            doc.Save(file);
            string info = PdfInfo(file);
            Assert.Contains("Pages:           2", info);
            Assert.Contains("595.44 x 841.68 pts (A4)", info);
            string text = PdfText(file, layout: true);
            Assert.Contains("Hello VELTELIX", text);
            // The TrueType font is embedded from its font file, as a subset.
            Assert.Matches(@"[A-Z]{6}\+DejaVu Sans\s+CID TrueType\s+Identity-H\s+yes\s+yes\s+yes", Run("pdffonts", Quote(file)));
            // Without a licence every page carries the trial mark.
            Assert.Equal(2, text.Split(new[] { TrialMark }, StringSplitOptions.None).Length - 1);
            Assert.Contains("/Subtype /Image", Encoding.ASCII.GetString(File.ReadAllBytes(file)));

            using (MemoryStream stream = new MemoryStream())
            {
                doc.Save(stream);
                Assert.StartsWith("%PDF-1.", Encoding.ASCII.GetString(stream.ToArray(), 0, 8));
            }
        }

        [Fact]
        public void FontWithCffOutlinesIsEmbeddedAndShowsItsText()
        {
            // Where fonts-urw-base35 is installed, fontconfig serves Helvetica from NimbusSans-Regular.otf (CFF outlines,
            // a version 0.5 maxp table): it is embedded as a CIDFontType0 with its CFF program (FontFile3).
            bool cff = Run("fc-match", "-f %{file} Helvetica").EndsWith(".otf", StringComparison.OrdinalIgnoreCase);
            PdfDocument doc = new PdfDocument();
            PdfTextLayer text = new PdfTextLayer();
            text.Font = new PdfFont("Helvetica", 24);
            text.Contents.Add(new PdfTextContent("Quick brown fox 0123") { Offset = new PdfPoint(72, 720) });
            doc.Pages.Add().Contents.Add(text);
            string file = TempFile("cff.pdf");
            doc.Save(file);

            Assert.Matches(@"[A-Z]{6}\+Helvetica\s+" + (cff ? "CID Type 0C" : "CID TrueType") + @"\s+Identity-H\s+yes\s+yes\s+yes", Run("pdffonts", Quote(file)));
            Assert.Contains("Quick brown fox 0123", PdfText(file));
            // poppler renders the glyphs from the embedded program without a complaint.
            Assert.Equal("", Run("pdftoppm", "-r 36 -f 1 -l 1 -png " + Quote(file) + " " + Quote(TempFile("cff")), withErrorOutput: true));
        }

        [Fact]
        public void SavingAgainWritesEachFontOnce()
        {
            PdfDocument doc = CreateDocument();
            // a form field in the page text's font too: its appearance and the form's /DR name that font
            PdfTextField field = new PdfTextField { Name = "name", Value = "Alice", Font = new PdfFont("DejaVu Sans", 12) };
            doc.Fields.Add(field);
            doc.Pages[0].Annotations.Add(new Pdf.Internal.PdfWidgetAnnotation(field) { Bounds = new RectangleF(72, 650, 200, 20) });
            doc.Save(TempFile("saved-once.pdf"));
            string again = TempFile("saved-again.pdf");
            doc.Save(again);
            // DejaVu Sans for the text and Arial for the trial line, not another copy of each per save.
            Assert.Equal(2, Regex.Matches(Run("pdffonts", Quote(again)), "Identity-H").Count);
            Assert.Equal(2, Regex.Matches(Encoding.ASCII.GetString(File.ReadAllBytes(again)), "/FontFile").Count);
            Assert.Contains("Alice", PdfText(again));
            Assert.Equal(2, PdfText(again).Split(new[] { TrialMark }, StringSplitOptions.None).Length - 1);
        }

        // A hand-made PDF: the content stream is ASCII85 + Flate encoded, the page size is inherited from the page tree.
        private static byte[] HandMadePdf()
        {
            byte[] content = Encoding.ASCII.GetBytes("BT /F1 24 Tf 72 100 Td (Hand made) Tj ET");
            string body;
            using (MemoryStream zipped = new MemoryStream())
            {
                zipped.WriteByte(0x78); zipped.WriteByte(0x9C);
                using (var deflate = new System.IO.Compression.DeflateStream(zipped, System.IO.Compression.CompressionMode.Compress, true))
                    deflate.Write(content, 0, content.Length);
                zipped.Write(new byte[4], 0, 4); // Adler-32 left zero: readers need not check it
                body = Ascii85(zipped.ToArray());
            }
            return HandWrittenPdf(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 /MediaBox [0 0 300 200] >>",
                "<< /Type /Page /Parent 2 0 R /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Filter [/ASCII85Decode /FlateDecode] /Length " + body.Length + " >>\nstream\n" + body + "\nendstream");
        }

        private static string Ascii85(byte[] data)
        {
            StringBuilder text = new StringBuilder();
            for (int offset = 0; offset < data.Length; offset += 4)
            {
                int count = Math.Min(4, data.Length - offset);
                uint tuple = 0;
                for (int i = 0; i < 4; i++) tuple = (tuple << 8) | (uint)(i < count ? data[offset + i] : 0);
                char[] chars = new char[5];
                for (int i = 4; i >= 0; i--) { chars[i] = (char)(tuple % 85 + '!'); tuple /= 85; }
                text.Append(chars, 0, count + 1);
            }
            return text.Append("~>").ToString();
        }

        [Fact]
        public void LoadReadSizesAddPageAndSaveAgain()
        {
            string created = TempFile("load-created.pdf");
            CreateDocument().Save(created);
            PdfDocument loaded = new PdfDocument(created);
            Assert.Equal(2, loaded.Pages.Count);
            Assert.Equal(8.27f, loaded.Pages[0].Size.Width, 2);
            Assert.Equal(11f, loaded.Pages[1].Size.Height, 2);
            loaded.Pages.Add(new PdfPage(PdfPageSizes.A5));
            string edited = TempFile("load-edited.pdf");
            loaded.Save(edited);
            Assert.Contains("Pages:           3", PdfInfo(edited));
            Assert.Contains("Hello VELTELIX", PdfText(edited, layout: true));

            PdfDocument handMade = new PdfDocument(new MemoryStream(HandMadePdf()));
            Assert.Single(handMade.Pages);
            Assert.Equal(300f / 72f, handMade.Pages[0].Size.Width, 3);
            handMade.Pages.Add();
            string savedHandMade = TempFile("handmade.pdf");
            handMade.Save(savedHandMade);
            string info = PdfInfo(savedHandMade);
            Assert.Contains("Pages:           2", info);
            Assert.Contains("300 x 200 pts", info);
            Assert.Contains("Hand made", PdfText(savedHandMade, layout: true));
        }

        [Fact]
        public void LoadUndoesTheTiffPredictorOfAFlateStream()
        {
            // The content stream is Flate with the TIFF predictor (2): each byte is stored as its difference to the one before.
            byte[] content = Encoding.ASCII.GetBytes("BT /F1 24 Tf 72 100 Td (Predicted) Tj ET");
            byte[] differences = (byte[])content.Clone();
            for (int i = content.Length - 1; i > 0; i--) differences[i] = (byte)(content[i] - content[i - 1]);
            string encoded;
            using (MemoryStream zipped = new MemoryStream())
            {
                zipped.WriteByte(0x78); zipped.WriteByte(0x9C);
                using (var deflate = new System.IO.Compression.DeflateStream(zipped, System.IO.Compression.CompressionMode.Compress, true))
                    deflate.Write(differences, 0, differences.Length);
                zipped.Write(new byte[4], 0, 4);
                encoded = Encoding.GetEncoding(28591).GetString(zipped.ToArray());
            }
            string pdf = Encoding.ASCII.GetString(HandWrittenPdf(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 /MediaBox [0 0 300 200] >>",
                "<< /Type /Page /Parent 2 0 R /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Filter /FlateDecode /DecodeParms << /Predictor 2 /Columns " + content.Length + " >> /Length " + encoded.Length + " >>\nstream\nDATA\nendstream"));
            PdfDocument loaded = new PdfDocument(new MemoryStream(Encoding.GetEncoding(28591).GetBytes(pdf.Replace("DATA", encoded))));
            string saved = TempFile("predicted.pdf");
            loaded.Save(saved);
            Assert.Contains("Predicted", PdfText(saved, layout: true));
        }

        [Fact]
        public void LoadLzwEncodedContentAndSaveAgain()
        {
            // "BT /F1 24 Tf 72 100 Td (LZW LZW LZW made) Tj ET", LZW encoded (early change), in hex
            string body = "80108A820179186220190D04054330806E32100C4603085990402826168AE208CC6E3A2036984C86514C2CD42022952020>";
            byte[] pdf = HandWrittenPdf(
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 /MediaBox [0 0 300 200] >>",
                "<< /Type /Page /Parent 2 0 R /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Filter [/ASCIIHexDecode /LZWDecode] /Length " + body.Length + " >>\nstream\n" + body + "\nendstream");
            Assert.Contains("LZW LZW LZW made", PdfText(pdf));
            string saved = TempFile("lzw-saved.pdf");
            new PdfDocument(new MemoryStream(pdf)).Save(saved);
            Assert.Contains("LZW LZW LZW made", PdfText(saved, layout: true));
        }

        [Fact]
        public void LoadingSomethingElseThanPdfFails()
        {
            Assert.ThrowsAny<Exception>(() => new PdfDocument(new MemoryStream(Encoding.ASCII.GetBytes("not a pdf file"))));
        }

        [Fact]
        public void LoadingAnEncryptedDocumentIsRefused()
        {
            string pdf = Encoding.ASCII.GetString(HandMadePdf()).Replace("/Size 6 /Root 1 0 R", "/Size 6 /Root 1 0 R /Encrypt << /Filter /Standard /V 1 /R 2 >>");
            Assert.Throws<NotSupportedException>(() => new PdfDocument(new MemoryStream(Encoding.ASCII.GetBytes(pdf))));
        }

        [Fact]
        public void MergeTwoDocuments()
        {
            string first = TempFile("merge-first.pdf");
            CreateDocument().Save(first);
            PdfDocument second = new PdfDocument(new MemoryStream(HandMadePdf()));
            PdfDocument merged = PdfDocument.Merge(new PdfDocument(first), second);
            Assert.Equal(3, merged.Pages.Count);
            string file = TempFile("merged.pdf");
            merged.Save(file);
            Assert.Contains("Pages:           3", PdfInfo(file));
            string text = PdfText(file, layout: true);
            Assert.Contains("Hello VELTELIX", text);
            Assert.Contains("Hand made", text);
        }

        [Fact]
        public void MergedDocumentsShareOneFontProgramWhoseCharacterMapReads()
        {
            string first = TempFile("merge-font-first.pdf"), second = TempFile("merge-font-second.pdf");
            CreateDocument().Save(first);
            PdfDocument other = new PdfDocument();
            PdfTextLayer layer = new PdfTextLayer { Font = new PdfFont("DejaVu Sans", 18) };
            layer.Contents.Add(new PdfTextContent("Zebra crossing") { Offset = new PdfPoint(72, 720) });
            other.Pages.Add().Contents.Add(layer);
            other.Save(second);
            string file = TempFile("merge-font.pdf");
            PdfDocument.Merge(new PdfDocument(first), new PdfDocument(second)).Save(file);

            // Both DejaVu Sans subsets now use one merged program (its character map in format 12).
            string raw = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file));
            MatchCollection programs = Regex.Matches(raw, @"/FontFile2 (\d+) 0 R\s*/FontName /[A-Z]{6}\+DejaVu#20Sans");
            Assert.Equal(2, programs.Count);
            Assert.Equal(programs[0].Groups[1].Value, programs[1].Groups[1].Value);
            Match stream = new Regex(@"\n" + programs[0].Groups[1].Value + @" 0 obj\s*<<[^>]*/Length (\d+)[^>]*>>\s*stream\r?\n").Match(raw);
            string font = TempFile("merged.ttf");
            using (var input = new MemoryStream(File.ReadAllBytes(file), stream.Index + stream.Length + 2, int.Parse(stream.Groups[1].Value) - 2))
            using (var inflate = new System.IO.Compression.DeflateStream(input, System.IO.Compression.CompressionMode.Decompress))
            using (FileStream output = File.Create(font))
                inflate.CopyTo(output);
            // fontconfig reads the merged program's character map: the text's characters are mapped.
            Assert.StartsWith("20-7e ", Run("fc-query", "--format %{charset} " + Quote(font)));
        }

        [Fact]
        public void SubStreamWritesInsideItsWindow()
        {
            MemoryStream inner = new MemoryStream(Encoding.ASCII.GetBytes("0123456789"));
            Stream window = new Pdf.Internal.StreamMuxer(inner, true).CreateSubStream(true, true, 4, 3);
            window.Write(Encoding.ASCII.GetBytes("ab"), 0, 2);
            Assert.Equal("0123ab6789", Encoding.ASCII.GetString(inner.ToArray()));
            // a write past the window's end is refused and changes nothing
            Assert.Throws<NotSupportedException>(() => window.Write(Encoding.ASCII.GetBytes("cd"), 0, 2));
            Assert.Equal("0123ab6789", Encoding.ASCII.GetString(inner.ToArray()));
            window.Position = 0;
            byte[] read = new byte[3];
            Assert.Equal(3, window.Read(read, 0, 3));
            Assert.Equal("ab6", Encoding.ASCII.GetString(read));
        }

        [Fact]
        public void StreamGuardsCheckTheCapabilityTheyName()
        {
            MemoryStream readOnly = new MemoryStream(new byte[4], false);
            using (FileStream writeOnly = new FileStream(TempFile("write-only.bin"), FileMode.Create, FileAccess.Write))
            {
                Pdf.Internal.StreamMuxer.Guard.RequireReadable(readOnly, "stream");
                Pdf.Internal.StreamMuxer.Guard.RequireWritable(writeOnly, "stream", true);
                Assert.Throws<ArgumentException>(() => Pdf.Internal.StreamMuxer.Guard.RequireReadable(writeOnly, "stream"));
                Assert.Throws<ArgumentException>(() => Pdf.Internal.StreamMuxer.Guard.RequireWritable(readOnly, "stream"));
            }
        }

        [Fact]
        public void AFinalizedMuxerLeavesItsStreamAlone()
        {
            var finalize = typeof(Pdf.Internal.StreamMuxer).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // the stream was closed (and finalized) before the muxer built on it
            FileStream closed = new FileStream(TempFile("muxed.bin"), FileMode.Create);
            var muxer = new Pdf.Internal.StreamMuxer(closed, true);
            closed.Dispose();
            GC.SuppressFinalize(muxer);
            finalize.Invoke(muxer, null);
            // an undisposed muxer that owns a stream another object still uses
            MemoryStream open = new MemoryStream();
            muxer = new Pdf.Internal.StreamMuxer(open);
            GC.SuppressFinalize(muxer);
            finalize.Invoke(muxer, null);
            Assert.True(open.CanWrite);
        }
    }
}

using System;
using System.Drawing;
using System.IO;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;

namespace PdfExample
{
    // Creates, loads, edits, merges and saves PDF files with VELTELIX.Pdf (trial mode: every
    // page carries the trial mark).
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "PdfExample");
            Directory.CreateDirectory(dir);

            // 1. Create a document with an A4 page and a letter page; draw text, lines, a rectangle and an image.
            PdfDocument doc = new PdfDocument();
            PdfPage page = doc.Pages.Add();
            page.Size = new PdfSize(PdfPageSizes.A4.Width, PdfPageSizes.A4.Height);
            PdfTextLayer text = new PdfTextLayer();
            text.Font = new PdfFont("DejaVu Sans", 18);
            text.Contents.Add(new PdfTextContent("Hello from VELTELIX.Pdf") { Offset = new PdfPoint(72, 720) });
            page.Contents.Add(text);
            PdfPathContent line = PdfPathContent.Line(new PointF(72, 700), new PointF(520, 700));
            line.LineWidth = 2;
            page.Contents.Add(line);
            PdfPathContent box = PdfPathContent.Rectangle(new RectangleF(72, 500, 200, 150), PdfPathPaintMode.Stroke);
            box.StrokingColor = Color.Red;
            page.Contents.Add(box);
            using (Bitmap bitmap = new Bitmap(40, 40))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
                page.Contents.Add(new PdfImageContent(new PdfImage(bitmap), new RectangleF(300, 500, 120, 120)));
            }
            doc.Pages.Add(new PdfPage(PdfPageSizes.Letter));
            string created = Path.Combine(dir, "created.pdf");
            doc.Save(created);
            using (MemoryStream stream = new MemoryStream())
            {
                doc.Save(stream);
                Console.WriteLine("Saved {0} and a stream of {1} bytes", created, stream.Length);
            }

            // 2. Load it back, read the pages, add a page and save again.
            PdfDocument loaded = new PdfDocument(created);
            foreach (PdfPage p in loaded.Pages)
                Console.WriteLine("Page {0}: {1} x {2} inches", p.Index + 1, p.Size.Width, p.Size.Height);
            loaded.Pages.Add(new PdfPage(PdfPageSizes.A5));
            string edited = Path.Combine(dir, "edited.pdf");
            loaded.Save(edited);
            Console.WriteLine("Saved {0} with {1} pages", edited, loaded.Pages.Count);

            // 3. Merge the two files.
            PdfDocument merged = PdfDocument.Merge(new PdfDocument(created), new PdfDocument(edited));
            string mergedFile = Path.Combine(dir, "merged.pdf");
            merged.Save(mergedFile);
            Console.WriteLine("Saved {0} with {1} pages", mergedFile, merged.Pages.Count);

            // 4. Lay out styled contents with the ACM layout (AcmExample.cs).
            AcmExample.Run(dir);
            return 0;
        }
    }
}

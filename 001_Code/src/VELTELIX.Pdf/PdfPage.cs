using System.Drawing;
using Pdf.Internal;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// A page of a document. Its size is given in inches; its contents (text, paths, images)
    /// are drawn in PDF points (1/72 inch) from the lower-left corner of the page.
    /// </summary>
    public partial class PdfPage : PdfContentContainer
    {
        internal PdfPage(PdfDictionary dictionary, ResourceManager parentResources)
            : base(dictionary, parentResources, "Page")
        {
        }

        /// <summary>
        /// Creates a page of letter size (8.5 x 11 inches).
        /// </summary>
        public PdfPage()
            : this(CreatePageDictionary(PdfPageSizes.Letter), null)
        {
        }

        /// <summary>
        /// Creates a page of the given size in inches.
        /// </summary>
        public PdfPage(SizeF size)
            : this(CreatePageDictionary(size), null)
        {
        }

        private static PdfDictionary CreatePageDictionary(SizeF size)
        {
            PdfDictionary dictionary = PdfDictionary.Create("Page", null);
            dictionary["MediaBox"] = new PdfArray(new float[] { 0, 0, size.Width * 72f, size.Height * 72f });
            return dictionary;
        }

        // Reads a rectangle entry of the page or of the page tree nodes it inherits from.
        private PdfRectangle GetInheritedBox(string key)
        {
            for (PdfDictionary node = this.GetDictionary(); node != null; node = node.GetDictionary<PdfDictionary>("Parent", false))
            {
                PdfArray box = node.GetDictionary<PdfArray>(key, false);
                if (box != null && box.Count >= 4)
                {
                    float[] v = box.ToFloatArray();
                    return new PdfRectangle(System.Math.Min(v[0], v[2]), System.Math.Min(v[1], v[3]), System.Math.Max(v[0], v[2]), System.Math.Max(v[1], v[3]));
                }
            }
            return null;
        }

        /// <summary>
        /// Gets or sets the media box of the page in points.
        /// </summary>
        public PdfRectangle MediaBox
        {
            get { return this.GetInheritedBox("MediaBox") ?? new PdfRectangle(0, 0, PdfPageSizes.Letter.Width * 72f, PdfPageSizes.Letter.Height * 72f); }
            set { this.GetDictionary()["MediaBox"] = value.ToPdfArray(); }
        }

        /// <summary>
        /// Gets or sets the crop box of the page in points (the media box when not set).
        /// </summary>
        public PdfRectangle CropBox
        {
            get { return this.GetInheritedBox("CropBox") ?? this.MediaBox; }
            set { this.GetDictionary()["CropBox"] = value.ToPdfArray(); }
        }

        /// <summary>
        /// Gets or sets the size of the page in inches.
        /// </summary>
        public PdfSize Size
        {
            get
            {
                PdfRectangle box = this.MediaBox;
                return new PdfSize(box.Width / 72f, box.Height / 72f);
            }
            set
            {
                PdfRectangle box = this.MediaBox;
                this.MediaBox = new PdfRectangle(box.Left, box.Bottom, box.Left + value.Width * 72f, box.Bottom + value.Height * 72f);
                if (this.GetDictionary().HasKey("CropBox")) this.GetDictionary()["CropBox"] = null;
            }
        }

        // Scale of the page's raster output (device pixels per point, see RenderContext).
        internal int RasterScale
        {
            get { return 1; }
        }

        // Maps a box given relative to the page's media box origin to default user space
        // (toPage false), or back (toPage true).
        internal RectangleF TransformBox(RectangleF box, bool toPage)
        {
            PdfRectangle media = this.MediaBox;
            float sign = toPage ? -1f : 1f;
            return new RectangleF(box.X + sign * media.Left, box.Y + sign * media.Bottom, box.Width, box.Height);
        }

        // Starts content that is placed relative to the page's media box: on pages whose media
        // box does not start at the origin the contents are moved to it.
        internal void BeginPageContent(PdfContentCollection contents)
        {
            PdfRectangle media = this.MediaBox;
            this.pageContentStart = contents.Count;
            this.pageContentOffset = new PointF(media.Left, media.Bottom);
        }

        // Ends the content started with BeginPageContent.
        internal void EndPageContent(PdfContentCollection contents)
        {
            if (this.pageContentOffset.X == 0 && this.pageContentOffset.Y == 0) return;
            PdfContent moved = new PdfContent();
            moved.GfxMatrix = new PdfMatrix(1, 0, 0, 1, this.pageContentOffset.X, this.pageContentOffset.Y);
            while (contents.Count > this.pageContentStart)
            {
                PdfContent item = contents[this.pageContentStart];
                contents.RemoveAt(this.pageContentStart);
                moved.Contents.Add(item);
            }
            contents.Add(moved);
        }

        // Records the glyphs the page's text uses (as rendering does, without the trial mark):
        // used before the page is copied into another document.
        internal void RecordFonts()
        {
            using (RenderContext context = new RenderContext(this.Document.GetDocumentImpl().Surface))
            {
                this.GetRootContent().Draw(context);
            }
        }

        // The resources of the page or of the page tree node it inherits them from.
        private PdfDictionary GetInheritedResources()
        {
            for (PdfDictionary node = this.GetDictionary(); node != null; node = node.GetDictionary<PdfDictionary>("Parent", false))
            {
                PdfDictionary resources = node.GetDictionary<PdfDictionary>("Resources", false);
                if (resources != null) return resources;
            }
            return null;
        }

        // The page's content streams as stored in its dictionary.
        private byte[] GetStoredContent()
        {
            System.IO.MemoryStream output = new System.IO.MemoryStream();
            PdfObject2 contents = this.GetDictionary()["Contents"].Resolved;
            PdfArray list = contents as PdfArray ?? new PdfArray(contents == null ? new PdfObject2[0] : new PdfObject2[] { contents });
            foreach (PdfObject2 item in list)
            {
                PdfStream stream = item.Resolved as PdfStream;
                if (stream == null) continue;
                byte[] data = stream.DecodedData;
                output.Write(data, 0, data.Length);
                output.WriteByte((byte)'\n');
            }
            return output.ToArray();
        }

        /// <summary>
        /// Draws another page (of this or another document) onto this page, moved by (dx, dy) points:
        /// the source page's stored content becomes a form XObject of this document (its resources
        /// are copied along). The page must be in a document.
        /// </summary>
        internal void DrawPage(PdfPage source, float dx, float dy)
        {
            PdfDocument document = this.Document;
            if (document == null) throw new System.InvalidOperationException("The page must be added to a document first.");
            PdfDocumentCore core = document.GetDocumentImpl().Core;
            PdfStream form = PdfDictionary.Create<PdfStream>("XObject", "Form");
            form["BBox"] = source.MediaBox.ToPdfArray();
            PdfDictionary resources = source.GetInheritedResources();
            if (resources != null) form["Resources"] = ObjectGraphCopier.Copy(resources, core);
            form["Filter"] = new PdfName("FlateDecode");
            form.DecodedData = source.GetStoredContent();
            core.AddObject(form);
            this.Contents.Add(new PdfFormContent(form, dx, dy));
        }

        private int pageContentStart;
        private PointF pageContentOffset;
    }

    /// <summary>
    /// Common page sizes in inches.
    /// </summary>
    public static class PdfPageSizes
    {
        public static readonly SizeF A3 = new SizeF(11.69f, 16.54f);
        public static readonly SizeF A4 = new SizeF(8.27f, 11.69f);
        public static readonly SizeF A5 = new SizeF(5.83f, 8.27f);
        public static readonly SizeF Letter = new SizeF(8.5f, 11f);
        public static readonly SizeF Legal = new SizeF(8.5f, 14f);

        /// <summary>
        /// Gets a page size by its name (A3, A4, A5, Letter, Legal; any case).
        /// </summary>
        public static SizeF FromName(string name)
        {
            switch ((name ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "A3": return A3;
                case "A4": return A4;
                case "A5": return A5;
                case "LETTER": return Letter;
                case "LEGAL": return Legal;
                default: throw new System.ArgumentException(string.Format("Unknown page size '{0}'.", name), "name");
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using Pdf.Internal;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// The document information entries.
    /// </summary>
    public class PdfDocumentInfo
    {
        private readonly PdfDocument document;

        internal PdfDocumentInfo(PdfDocument document)
        {
            this.document = document;
        }

        public string Title
        {
            get { return Get("Title"); }
            set { Set("Title", value); }
        }

        private string Get(string key)
        {
            PdfDictionary info = document.GetCore().InfoDictionary;
            return info == null ? null : info.GetString(key);
        }

        private void Set(string key, string value)
        {
            PdfDictionary info = document.GetCore().InfoDictionary;
            if (info != null) info[key] = value == null ? null : new PdfString(value);
        }
    }

    // What HTML to PDF conversion adds to the document: placing the engine's pages on the output pages.
    public partial class PdfDocument
    {
        /// <summary>
        /// The natural language of the document (the catalog's Lang), e.g. "en-US".
        /// </summary>
        public string Language
        {
            get { return GetCore().Catalog == null ? null : GetCore().Catalog.GetString("Lang"); }
            set { if (GetCore().Catalog != null) GetCore().Catalog["Lang"] = value == null ? null : new PdfString(value); }
        }

        public PdfDocumentInfo Info
        {
            get { return new PdfDocumentInfo(this); }
        }

        // Set on a converted document while its pages are being placed elsewhere: it is only read.
        internal bool Locked { get; set; }

        /// <summary>
        /// Ends the conversion into this document: its structure tree gets the tagged content (PDF/UA).
        /// </summary>
        internal void UnlockDocument(StructTreeRebuilder.StructContentMap cache)
        {
            Locked = false;
            if (cache != null) StructTreeRebuilder.AppendParentTreeEntries(GetCore(), cache);
        }

        /// <summary>
        /// Keeps the XMP metadata the renderer made for the page (none when null).
        /// </summary>
        internal void SetMetadata(string metadata)
        {
            if (string.IsNullOrEmpty(metadata) || GetCore().Catalog == null) return;
            PdfStream stream = new PdfStream(Encoding.UTF8.GetBytes(metadata));
            stream["Type"] = new PdfName("Metadata");
            stream["Subtype"] = new PdfName("XML");
            GetCore().AddObject(stream);
            GetCore().Catalog["Metadata"] = stream;
        }

        /// <summary>
        /// Puts the pages of a converted document into the output document from page start on: a page of the
        /// output that already has content gets the converted page drawn on it; the other converted pages
        /// take the place of the blank pages there or are appended.
        /// </summary>
        internal class PageMerger
        {
            private readonly PdfDocument target;
            private readonly PdfDocument source;
            private readonly int start;
            private readonly StructTreeRebuilder.StructContentMap cache;

            public PageMerger(PdfDocument target, PdfDocument source, int start, StructTreeRebuilder.StructContentMap cache)
            {
                this.target = target;
                this.source = source;
                this.start = start;
                this.cache = cache;
            }

            public void Draw()
            {
                int count = source.Pages.Count;
                int drawn = 0;
                // Pages of the output with content: draw on them.
                while (drawn < count && start + drawn < target.Pages.Count && target.Pages[start + drawn].HasRenderableContent)
                {
                    target.Pages[start + drawn].DrawPage(source.Pages[drawn], 0, 0);
                    drawn++;
                }
                if (drawn == count) return;
                // Blank pages from there on make room for the rest.
                int first = start + drawn;
                List<int> blank = new List<int>();
                for (int i = target.Pages.Count - 1; i >= first; i--)
                {
                    if (!target.Pages[i].HasRenderableContent) { target.Pages.RemoveAt(i); blank.Insert(0, i); }
                }
                int rest = count - drawn;
                // The drawn pages are left out of the copy, then given back: the caller counts the source's pages.
                PdfPage[] drawnPages = new PdfPage[drawn];
                for (int i = 0; i < drawn; i++) { drawnPages[i] = source.Pages[0]; source.Pages.RemoveAt(0); }
                int before = target.Pages.Count;
                target.GetDocumentImpl().AppendDocument(source.GetDocumentImpl());
                for (int i = drawn - 1; i >= 0; i--) source.Pages.Insert(0, drawnPages[i]);
                // Appended pages go where the blank pages were.
                for (int i = 0; i < rest && i < blank.Count; i++)
                {
                    PdfPage page = target.Pages[before + i];
                    target.Pages.RemoveAt(before + i);
                    target.Pages.Insert(blank[i], page);
                }
                if (cache != null)
                {
                    foreach (PdfPage page in target.Pages) cache.MapPage(page);
                }
            }
        }

        /// <summary>
        /// Draws the header and footer pages (converted one after the other: header, footer, for each page)
        /// onto the output pages from page start on, at the header and footer positions of the options.
        /// </summary>
        internal class HeaderFooterMerger
        {
            private readonly PdfDocument target;
            private readonly PdfDocument headerFooter;
            private readonly HtmlToPdfOptions options;
            private readonly int start;

            public HeaderFooterMerger(PdfDocument target, PdfDocument headerFooter, HtmlToPdfOptions options, int start)
            {
                this.target = target;
                this.headerFooter = headerFooter;
                this.options = options;
                this.start = start;
            }

            public void Draw()
            {
                bool header = options.HasHeader();
                bool footer = options.HasFooter();
                int perPage = (header ? 1 : 0) + (footer ? 1 : 0);
                if (perPage == 0) return;
                float areaTop = options.OutputArea.Top;
                int hf = 0;
                for (int index = start; index < target.Pages.Count && hf < headerFooter.Pages.Count; index++)
                {
                    PdfPage page = target.Pages[index];
                    if (header)
                    {
                        // The header page has its content at the top of the output area.
                        page.DrawPage(headerFooter.Pages[hf++], 0, (areaTop - options.HeaderHtmlPosition) * 72f);
                    }
                    if (footer && hf < headerFooter.Pages.Count)
                    {
                        page.DrawPage(headerFooter.Pages[hf++], 0, (areaTop - options.FooterHtmlPosition) * 72f);
                    }
                }
            }
        }
    }

    public partial class PdfPage
    {
        /// <summary>
        /// A rectangle in inches from the top left corner (drawing space) as the same rectangle on the page
        /// (toPage; the media box's origin and orientation taken into account) or back.
        /// </summary>
        internal RectangleF _GetRectangleFromDrawingSpace(RectangleF rect, bool toPage)
        {
            RectangleF points = new RectangleF(rect.X * 72f, rect.Y * 72f, rect.Width * 72f, rect.Height * 72f);
            RectangleF moved = TransformBox(points, toPage);
            return new RectangleF(moved.X / 72f, moved.Y / 72f, moved.Width / 72f, moved.Height / 72f);
        }

        /// <summary>
        /// Makes the page's boxes take effect (the crop box follows a changed media box).
        /// </summary>
        internal void _Commit()
        {
            PdfRectangle media = MediaBox;
            PdfRectangle crop = CropBox;
            if (crop.Width > media.Width || crop.Height > media.Height) CropBox = media;
        }
    }
}

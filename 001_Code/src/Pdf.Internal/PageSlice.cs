/*
 * Holds one vertical slice of an EMF image along with an optional PDF page, the image, and offset,
 * length, marker and source bounds along the EMF. Shift moves the slice, and Append lengthens it
 * by another slice's length. RemovePage deletes the linked page from its document's page list.
 */
using System;
using System.Drawing;

namespace Pdf.Internal
{
    /// <summary>
    /// Represents a EMF region corresponding to a PDF page.
    /// </summary>
    internal class PageSlice
    {
        public PageSlice(int offset, int length, int marker, int sourceStart, int sourceEnd, VELTELIX.Pdf.PdfPage page, Image image)
        {
            this.offset = offset;
            this.length = length;
            this.marker = marker;
            this.sourceStart = sourceStart;
            this.sourceEnd = sourceEnd;
            this.page = page;
            this.image = image;
        }

        public void Shift(int delta)
        {
            offset += delta;
        }

        public void Append(PageSlice other)
        {
            // Only the length grows, and the other slice's offset, marker, source bounds and page
            // are ignored, so the result is contiguous only when other starts where this slice
            // ends; for example, offset 100 and length 50, appended with length 30, gives offset
            // 100 and length 80.
            length += other.length;
        }

        public void RemovePage()
        {
            if (page != null)
            {
                VELTELIX.Pdf.PdfDocument document = page.Document;
                int pageIndex = page.Index;
                // The page is removed by its current index, so later pages in the document move
                // down one place.
                document.Pages.RemoveAt(pageIndex);
            }
        }

        private VELTELIX.Pdf.PdfPage page;
        private System.Drawing.Image image;

        public bool HasContent
        {
            get
            {
                // With no page, content is judged only by the source bounds; either bound set to
                // zero or more counts as content.
                if (page == null) return sourceStart >= 0 || sourceEnd >= 0;
                return page.HasRenderableContent;
            }
        }

        /// <summary>
        /// Vertical position on EMF.
        /// </summary>
        public int Offset { get { return offset; } }
        /// <summary>
        /// Height on EMF.
        /// </summary>
        public int Length { get { return length; } }
        /// <summary>
        /// Marker position from top on EMF, may be int.MinValue;
        /// </summary>
        public int Marker { get { return marker; } }
        /// <summary>
        /// A value of -1 means unset, which is what HasContent tests against.
        /// </summary>
        private int sourceStart = -1;
        public int SourceStart { get { return sourceStart; } }
        private int sourceEnd = -1;
        public int SourceEnd { get { return sourceEnd; } }

        public System.Drawing.Image Image { get { return image; } }

        private int offset;
        private int length;
        private int marker;
    }
}

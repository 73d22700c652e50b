/*
 * Places a laid-out HTML box onto PDF pages split into columns, turning its layout-unit bounds
 * into a page location, a size and one rectangle per line interval. ArrangeBlock drives the work:
 * it stores the document, uses FindColumn to pick the slice that holds a y coordinate,
 * ComputePageIndex to fold a global column index into a page index and a column on that page, and
 * AddSpanOffset to push content down by a span's height. ToPageX and ToPageY convert layout units
 * through the document's DPI and the scale, so they depend on the document set at the start of
 * ArrangeBlock. When a fixed page is given, column and page lookup is skipped and the block lands
 * on that page.
 */
using System.Collections.Generic;
using System.Drawing;
using Pdf.Internal;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
	/// <summary>
	/// Computes the location.
	/// </summary>
	internal class PageLayouter
	{
        /// <summary>
        /// Assigned at the start of each ArrangeBlock call, not in the constructor; ToPageX and
        /// ToPageY read its DPI.
        /// </summary>
        private HtmlDocument document;
        /// <summary>
        /// Vertical slices of the flowed content in column order, each with an Offset and Length in
        /// layout units and a SourceStart index into spans.
        /// </summary>
        private PageSlice[] slices;
        private LayoutSpan[] spans;
        /// <summary>
        /// When non-null, the main location uses this page and the block's column and page lookup
        /// is skipped.
        /// </summary>
        private PdfPage fixedPage;
        private PointF origin;
        private int firstPageIndex;
        private float headerOffset;
        /// <summary>
        /// Columns per page; ComputePageIndex treats values below 1 as 1.
        /// </summary>
        private int pageColumns;
        /// <summary>
        /// Added to a global column index before it is split into page and column, so content can
        /// start partway through a page.
        /// </summary>
        private int columnOffset;
        private float columnWidth;
        private float columnGap;
        private float scale;

        public PageLayouter(
            PageSlice[] slices,
            LayoutSpan[] spans,
            PdfPage page,
            PointF origin,
            int firstPageIndex,
            float headerOffset,
            int pageColumns,
            int columnOffset,
            float columnWidth,
            float columnGap,
            float scale)
        {
            this.slices = slices;
            this.spans = spans;
            this.fixedPage = page;
            this.origin = origin;
            this.firstPageIndex = firstPageIndex;
            this.headerOffset = headerOffset;
            this.pageColumns = pageColumns;
            this.columnOffset = columnOffset;
            this.columnWidth = columnWidth;
            this.columnGap = columnGap;
            this.scale = scale;
        }

        /// <summary>
        /// cp forces a column when it is zero or more; otherwise the column is found from y. scy is
        /// added to every y taken from the node.
        /// </summary>
        public void ArrangeBlock(
			HtmlDocument document,
			HtmlBox node,
            int cp,
            int scy,
            out PdfPageLocation location,
            out SizeF size,
			out PdfPageRectangle[] extraRects)
		{
            this.document = document;
            
            Rectangle rect = node.Bounds;

            int y = rect.Y;
            y += scy;

            // Compute the output location for the entire rect.
            float py = origin.Y;
            int px = 0;
            PdfPage page = this.fixedPage;

            int pageNum = 0;
            int colNum = 0;
			int firstCol = 0;
			PdfPageCollection pages = null;
			PdfDocument outDoc = this.document.GetPdfDocument();
            if (this.fixedPage == null)
            {
                // When cp is negative, FindColumn also rewrites y as an offset into the found
                // slice, so ToPageY below measures from the column top.
                if (cp >= 0) colNum = cp;
                else colNum = FindColumn(slices, 0, ref y);
                firstCol = colNum;

				// colNum becomes the column on the page and pageNum the pages past firstPageIndex;
				// for example, columnOffset 1, column 2 and two columns per page give 3, so page
				// 1, column 1.
				pageNum = ComputePageIndex(columnOffset, ref colNum, pageColumns);
				if (outDoc != null)
				{
					pages = this.document.GetPdfDocument().Pages;					
					page = pages[firstPageIndex + pageNum];
				}

                // The header offset applies only to content starting in global column 0.
                if (firstCol == 0) py += headerOffset;
				if (cp < 0) AddSpanOffset(ref py, slices, firstCol, spans, scale);
			}

            // Location refers to the top left corner.
            location = new PdfPageLocation(
                page,
                firstPageIndex + pageNum,
                ToPageX(rect.X, scale) + origin.X,
                ToPageY(y, scale) + py);
			// Shift right by whole column strides for the column on the page.
			if (colNum > 0) location.X += (columnWidth + columnGap) * colNum;

			// Size
			size = new SizeF(ToPageX(rect.Width, scale), ToPageY(rect.Height, scale));

            // Computing the location for extra rects (the rest of lines).
            List<PdfPageRectangle> extras = new List<PdfPageRectangle>();           
            // Without band data, a single zero-size rectangle at the block location marks the
            // lines.
            if (node.ClipRegion == null)
            {
                // Still use the main rect if there is no line info.
                extras.Add(new PdfPageRectangle(location, 0, 0));
            }
            else
            {
                List<HtmlBox.Region.RegionBand> lines = node.ClipRegion.Bands;
                if (lines.Count == 0)
                {
                    extras.Add(new PdfPageRectangle(location, 0, 0));
                }
                else
                {
                    foreach (HtmlBox.Region.RegionBand line in lines)
                    {
                        int lineysp = line.Start;
                        lineysp += scy;

                        int lineyep = line.End;
                        lineyep += scy;

                        int firstColP = 0;
                        int lastColP = 0;
						if (this.fixedPage == null)
						{
							if (cp >= 0)
							{
								firstColP = cp;
								lastColP = cp;
							}
							else
							{
								// A band's start and end may fall in different columns; the search
								// starts at the block's first column and uses the value overload,
								// so lineysp and lineyep stay unchanged.
								firstColP = FindColumn(this.slices, firstCol, lineysp);
								lastColP = FindColumn(this.slices, firstCol, lineyep);
							}
						}

						foreach (Interval span in line.Intervals)
                        {
                            float h = ToPageY(line.End - line.Start, scale);
                            float xloc = ToPageX(span.Start, scale);
                            float lenP = ToPageX(span.End - span.Start, scale);

                            // in case of cross-column line
                            for (int iCol = firstColP; iCol <= lastColP; iCol++)
                            {
                                colNum = iCol;
                                // Band top measured from the top of slice iCol, using the band
                                // start plus scy.
                                float ylocIt = ToPageY(line.Start + scy - slices[iCol].Offset, scale);

                                pageNum = ComputePageIndex(columnOffset, ref colNum, pageColumns);
                                if (this.fixedPage == null && pages != null)
                                {
                                    page = pages[firstPageIndex + pageNum];
                                }

                                py = origin.Y;
                                if (iCol == 0) py += headerOffset;
                                if (cp < 0) AddSpanOffset(ref py, slices, firstColP, spans, scale);

                                // With a forced column, only that column gets a rectangle.
                                if (cp >= 0 && iCol != cp) continue;
                                extras.Add(new PdfPageRectangle(
                                    page, firstPageIndex + pageNum,
                                    xloc + origin.X + colNum * (columnWidth + columnGap),
                                    ylocIt + py,
                                    lenP, h));
                            }
                        }
                    }
                }
            }
			extraRects = extras.ToArray();            
		}

        /// <summary>
        /// Returns the first slice from scol whose half-open range from Offset to Offset plus
        /// Length holds y, or the last slice if none does, and rebases y onto it; for example,
        /// slices at 0 and 1000, both 1000 long, with y 1500 give index 1 and y 500.
        /// </summary>
        private int FindColumn(
			PageSlice[] cols,
			int scol,
			ref int y)
        {
            // Assumes that the columns are in order.

            // Find the column.
            int colIndex = -1;
            for (int i = scol; i < cols.Length; i++)
            {
                PageSlice ci = cols[i];
                if (y >= ci.Offset
                    && y < ci.Offset + ci.Length)
                {
                    colIndex = i;
                    break;
                }
            }
            if (colIndex < 0) colIndex = cols.Length - 1;

            // Renew Y as offset into the column.
            y -= cols[colIndex].Offset;
            return colIndex;
        }

        /// <summary>
        /// Value overload for callers that need the index but not the rebased y.
        /// </summary>
        private int FindColumn(
            PageSlice[] cols,
            int scol,
            int y)
        {
            return this.FindColumn(cols, scol, ref y);
        }

        private int ComputePageIndex(
            int pso, ref int iit, int nop)
        {
            if (nop < 1)
            {
                // At least one column per page.
                nop = 1;
            }

            // Combines offset and column; integer division gives the page count and the remainder
            // the column on the page.
            iit = iit + pso;

            // possible negative pso.
            int pageNumInc = iit / nop;
            iit = iit % nop;
            return pageNumInc;
        }

        /// <summary>
        /// Layout units are scaled down by UnitScale, multiplied by the scale and divided by the
        /// horizontal DPI.
        /// </summary>
        private float ToPageX(
            int x,
            float s)
        {
            return
                (float)(UnitScale.ScaleDown(x) * s / this.document.DpiX);
        }

        private float ToPageY(
            int y,
            float s)
        {
            return
                (float)(UnitScale.ScaleDown(y) * s / this.document.DpiY);
        }

        /// <summary>
        /// Adds to py the height of the span named by the column's SourceStart, converted with
        /// ToPageY; nothing is added when spans are null or SourceStart is negative.
        /// </summary>
        private void AddSpanOffset(
            ref float py,
            PageSlice[] scis,
            int fcol,
            LayoutSpan[] addity,
            float unit)
        {            
            if (addity == null) return;

            PageSlice fci = scis[fcol];
            if (fci.SourceStart >= 0)
            {
                // If in column considering, add addity info.
                LayoutSpan ifmi = addity[fci.SourceStart];
                py += this.ToPageY(ifmi.Height, unit);
            }
        }
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// Splits a laid-out page into PDF pages: a break goes at the output height of a page, moved up to the
    /// top of a box it would cut, or at a forced page break; tables repeat their header and footer rows.
    /// All positions are in the page's pixels.
    /// </summary>
    public class Paginator
    {
        private readonly SpanView[] spans;
        private readonly LayoutSpan[] rows;

        internal Paginator(PaginationContext pagination, HtmlToPdfOptions options, double dpiX, double dpiY, HtmlBox root,
            float zoom, int columns, int startOffset, int contentHeight, int outputHeight, bool singlePage, bool repeatTableHeaders)
        {
            Session = pagination == null ? null : pagination.Session;
            Zoom = zoom;
            List<LayoutSpan> tables = new List<LayoutSpan>();
            if (repeatTableHeaders) CollectTables(root, tables);
            rows = tables.ToArray();

            SpanList list = new SpanList(0);
            List<int> breaks = new List<int>();
            // Spacing below the last content (margins) gets no page of its own: it ends the last page.
            int contentEnd = Collect(list, root, breaks);
            if (contentEnd <= 0 || contentEnd > contentHeight) contentEnd = contentHeight;
            breaks.Sort();

            if (outputHeight < 5) outputHeight = 5;
            if (singlePage)
            {
                list.SetEnd(Math.Max(1, Math.Min(contentHeight, outputHeight - startOffset)));
            }
            else
            {
                SegmentCursor cursor = new SegmentCursor(rows);
                for (int index = 0; ; index++)
                {
                    SpanView view = list[index];
                    int height = outputHeight - (index == 0 ? Math.Max(0, Math.Min(startOffset, outputHeight - 5)) : 0);
                    foreach (int b in breaks)
                    {
                        if (b > view.Start && b < view.Start + height)
                        {
                            height = b - view.Start;
                            break;
                        }
                    }
                    if (view.Start + height >= contentEnd) break;
                    list.ResizeSpan(index, height, false, cursor);
                    if (index + 1 >= list.Count) break;
                }
                list.SetEnd(Math.Max(contentHeight, list[list.Count - 1].Start + 1));
            }
            List<SpanView> result = new List<SpanView>();
            list.CopyTo(result);
            spans = result.ToArray();
        }

        internal HtmlToPdfSession Session { get; private set; }

        internal float Zoom { get; private set; }

        /// <summary>
        /// The page ranges, one per output page.
        /// </summary>
        internal SpanView[] PageSpans
        {
            get { return spans; }
        }

        /// <summary>
        /// The tables whose header and footer repeat.
        /// </summary>
        internal LayoutSpan[] GetRepeatingTables()
        {
            return rows;
        }

        // Returns the bottom of the content of box: of its boxes that hold no element boxes.
        private static int Collect(SpanList list, HtmlBox box, List<int> breaks)
        {
            if (!box.HasTagName) return 0;
            Rectangle b = box.Bounds;
            if (b.Height > 0) list.Apply(box, b.Top, b.Bottom);
            if (box.PageBreak == PageBreakMode.After && b.Bottom > 0) breaks.Add(b.Bottom);
            if (box.PageBreak == PageBreakMode.Before && b.Top > 0) breaks.Add(b.Top);
            int bottom = 0;
            bool leaf = true;
            foreach (HtmlBox kid in box.Children)
            {
                if (kid.HasTagName) leaf = false;
                bottom = Math.Max(bottom, Collect(list, kid, breaks));
            }
            return leaf && b.Height > 0 ? b.Bottom : bottom;
        }

        private static void CollectTables(HtmlBox box, List<LayoutSpan> tables)
        {
            if (!box.HasTagName) return;
            if (box.TagName == "TABLE")
            {
                int head = 0, foot = 0;
                foreach (HtmlBox kid in box.Children)
                {
                    if (kid.TagName == "THEAD") head = kid.Bounds.Height;
                    if (kid.TagName == "TFOOT") foot = kid.Bounds.Height;
                }
                if (head > 0 || foot > 0)
                    tables.Add(new LayoutSpan(box, box.Bounds.Top, box.Bounds.Bottom, head, foot));
            }
            foreach (HtmlBox kid in box.Children) CollectTables(kid, tables);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
    /// <summary>
    /// The CSS display of a box, as the renderer reports it.
    /// </summary>
    internal enum DisplayMode
    {
        Inline = 0,
        Block = 1,
        InlineBlock = 2,
        ListItem = 3,
        Table = 4,
        TableRowGroup = 5,
        TableHeaderGroup = 6,
        TableFooterGroup = 7,
        TableRow = 8,
        TableCell = 9,
        None = 10
    }

    /// <summary>
    /// The CSS overflow of a box.
    /// </summary>
    internal enum OverflowMode
    {
        Visible = 0,
        Hidden = 1,
        Scroll = 2,
        Auto = 3
    }

    /// <summary>
    /// The clip area while the boxes of a page are arranged: a box is clipped by every ancestor whose
    /// overflow is not visible.
    /// </summary>
    internal class ClipContext
    {
        private readonly Rectangle? clip;

        public ClipContext()
        {
        }

        private ClipContext(Rectangle clip)
        {
            this.clip = clip;
        }

        /// <summary>
        /// The part of bounds inside the clip area.
        /// </summary>
        public Rectangle Clip(Rectangle bounds)
        {
            if (!clip.HasValue) return bounds;
            Rectangle r = Rectangle.Intersect(bounds, clip.Value);
            return r.Width <= 0 || r.Height <= 0 ? new Rectangle(bounds.Location, Size.Empty) : r;
        }

        /// <summary>
        /// The context for the children of a box with these bounds and overflow.
        /// </summary>
        public ClipContext ForChildren(Rectangle bounds, OverflowMode overflowX, OverflowMode overflowY)
        {
            if (overflowX == OverflowMode.Visible && overflowY == OverflowMode.Visible) return this;
            Rectangle area = clip.HasValue ? clip.Value : new Rectangle(int.MinValue / 2, int.MinValue / 2, int.MaxValue, int.MaxValue);
            if (overflowX != OverflowMode.Visible) area = Rectangle.FromLTRB(Math.Max(area.Left, bounds.Left), area.Top, Math.Min(area.Right, bounds.Right), area.Bottom);
            if (overflowY != OverflowMode.Visible) area = Rectangle.FromLTRB(area.Left, Math.Max(area.Top, bounds.Top), area.Right, Math.Min(area.Bottom, bounds.Bottom));
            return new ClipContext(area);
        }
    }

    internal static class ArrayCache<T>
    {
        /// <summary>
        /// The empty array of T.
        /// </summary>
        public static readonly T[] Empty = new T[0];
    }

    internal static class KeyNormalizer
    {
        /// <summary>
        /// An anchor name as a key: URL-decoded, trimmed, lower case.
        /// </summary>
        public static string Normalize(string name)
        {
            if (name == null) return null;
            return Uri.UnescapeDataString(name).Trim().ToLowerInvariant();
        }
    }

    /// <summary>
    /// Measures elapsed milliseconds; Start restarts the measure.
    /// </summary>
    internal class ElapsedTimer
    {
        private readonly System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

        public void Start()
        {
            watch.Reset();
            watch.Start();
        }

        public int Elapsed
        {
            get { return (int)watch.ElapsedMilliseconds; }
        }
    }

    /// <summary>
    /// The resolution of the screen (96 when there is none).
    /// </summary>
    internal class DisplayMetrics
    {
        public DisplayMetrics()
        {
            DpiX = 96f;
            DpiY = 96f;
            try
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    if (g.DpiX > 0) DpiX = g.DpiX;
                    if (g.DpiY > 0) DpiY = g.DpiY;
                }
            }
            catch (Exception)
            {
            }
        }

        public float DpiX { get; private set; }

        public float DpiY { get; private set; }
    }

    /// <summary>
    /// A table whose header and footer rows repeat on every page it spans (in CSS pixels of the page):
    /// Top..Bottom the table, BodyTop the start of its body, HeaderHeight the header height, FooterHeight the footer height.
    /// Table is the table's box (marked while a page break runs through it).
    /// </summary>
    internal class LayoutSpan
    {
        public HtmlBox Table;
        public int Top;
        public int Bottom;
        public int BodyTop;
        public int HeaderHeight;
        public int FooterHeight;

        public LayoutSpan(HtmlBox table, int top, int bottom, int headerHeight, int footerHeight)
        {
            Table = table;
            Top = top;
            Bottom = bottom;
            HeaderHeight = headerHeight;
            FooterHeight = footerHeight;
            BodyTop = top + headerHeight;
        }

        // The end of the table body (where the footer starts).
        public int BodyBottom { get { return Bottom - FooterHeight; } }

        /// <summary>Height added at the top of a continuation page (the repeated header).</summary>
        public int Height { get { return HeaderHeight; } }

        public int HeadOffset { get { return HeaderHeight; } }

        public int HeadExtent { get { return HeaderHeight; } }

        public int TailOffset { get { return FooterHeight; } }

        public int TailExtent { get { return FooterHeight; } }

        private readonly List<HtmlElement> links = new List<HtmlElement>();

        /// <summary>
        /// Keeps the links inside the repeated header and footer rows.
        /// </summary>
        internal void _LinkEnhance(HtmlElement[] elements)
        {
            foreach (HtmlElement e in elements)
            {
                Rectangle b = e.Box.Bounds;
                if ((b.Top >= Top && b.Bottom <= BodyTop) || (b.Top >= BodyBottom && b.Bottom <= Bottom)) links.Add(e);
            }
        }

        /// <summary>
        /// Repeats the header (head) or footer links on a continuation page at the given offset.
        /// </summary>
        internal void _FeedLink(HtmlDocument document, StructTreeRebuilder.StructContentMap cache, PageLayouter layouter, bool head, int pageSlice, int offset)
        {
            foreach (HtmlElement e in links)
            {
                Rectangle b = e.Box.Bounds;
                bool inHead = b.Top >= Top && b.Bottom <= BodyTop;
                if (inHead != head) continue;
                int shift = head ? offset - (b.Top - Top) : offset - (b.Top - BodyBottom);
                e.CreateRepeatedLink(layouter, pageSlice, shift).Render(cache);
            }
        }
    }
}

using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// A node of a converted HTML page (an element or a text node), with where it landed in the PDF.
    /// </summary>
    public class HtmlNode
    {
        internal readonly HtmlBox box;
        internal readonly HtmlElement parentNode;
        private readonly HtmlDocument document;
        private PdfPageLocation location;
        private SizeF size;
        private PdfPageRectangle[] visibleRects = new PdfPageRectangle[0];

        internal HtmlNode(HtmlDocument document, HtmlElement parent, HtmlBox box)
        {
            this.document = document;
            this.parentNode = parent;
            this.box = box;
        }

        internal HtmlBox Box { get { return box; } }

        public HtmlDocument Document { get { return document; } }

        public HtmlElement ParentNode { get { return parentNode; } }

        /// <summary>Whether the node was visible on the page.</summary>
        public bool IsVisible { get { return box.IsVisible; } }

        /// <summary>Where the top left corner of the node is in the PDF.</summary>
        public PdfPageLocation Location { get { return location; } }

        /// <summary>Size of the node's box, in inches.</summary>
        public SizeF Size { get { return size; } }

        /// <summary>The parts of the node that are visible, per page.</summary>
        public PdfPageRectangle[] VisibleRects { get { return visibleRects; } }

        /// <summary>The text of the node.</summary>
        public virtual string InnerText
        {
            get { return box.IsTextNode ? box.RawText : null; }
        }

        internal virtual void ApplyLayout(PageLayouter layouter, int offset)
        {
            PdfPageRectangle[] rects;
            layouter.ArrangeBlock(document, box, -1, offset, out location, out size, out rects);
            visibleRects = rects;
        }

        internal virtual void AttachDocument(PdfDocument target, int pageIndex)
        {
            if (location != null) location = location.Attach(target, pageIndex);
            for (int i = 0; i < visibleRects.Length; i++)
                visibleRects[i] = visibleRects[i].Attach(target, pageIndex);
        }
    }

    /// <summary>
    /// An element of a converted HTML page.
    /// </summary>
    public class HtmlElement : HtmlNode
    {
        private readonly HtmlNode[] childNodes;
        private readonly HtmlElement[] childElements;

        internal HtmlElement(HtmlDocument document, HtmlElement parent, HtmlBox box) : base(document, parent, box)
        {
            List<HtmlNode> nodes = new List<HtmlNode>();
            List<HtmlElement> elements = new List<HtmlElement>();
            foreach (HtmlBox kid in box.Children)
            {
                if (kid.HasTagName)
                {
                    HtmlElement e = new HtmlElement(document, this, kid);
                    nodes.Add(e);
                    elements.Add(e);
                }
                else
                {
                    nodes.Add(new HtmlNode(document, this, kid));
                }
            }
            childNodes = nodes.ToArray();
            childElements = elements.ToArray();
            document.RegisterElement(box, this);
        }

        public string ID { get { return Box.ElementId; } }

        public string Name { get { return Box.Name; } }

        /// <summary>The tag name, upper case.</summary>
        public string TagName { get { return Box.TagName; } }

        /// <summary>The class attribute (the renderer does not report it: null).</summary>
        public string ClassName { get { return null; } }

        public string Role { get { return Box.Role; } }

        public string Href { get { return Box.Href; } }

        public HtmlNode[] ChildNodes { get { return childNodes; } }

        public HtmlElement[] ChildElements { get { return childElements; } }

        /// <summary>
        /// A bookmark titled with the element's text that goes to the element (AutoBookmark).
        /// </summary>
        public PdfBookmark CreateBookmark()
        {
            PdfDestination destination = Location == null || Location.Page == null ? null : Location.CreateDestination();
            return new PdfBookmark((InnerText ?? string.Empty).Trim(), destination);
        }

        public override string InnerText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                AppendText(this, sb);
                return sb.ToString();
            }
        }

        private static void AppendText(HtmlNode node, StringBuilder sb)
        {
            HtmlElement e = node as HtmlElement;
            if (e == null)
            {
                string text = node.Box.RawText;
                if (!string.IsNullOrEmpty(text))
                {
                    if (sb.Length > 0 && !char.IsWhiteSpace(sb[sb.Length - 1])) sb.Append(' ');
                    sb.Append(text.Trim());
                }
                return;
            }
            foreach (HtmlNode child in e.childNodes) AppendText(child, sb);
        }

        /// <summary>
        /// The link of this element (an A element) over its visible parts.
        /// </summary>
        internal HtmlLink CreateLink()
        {
            return new HtmlLink(this, VisibleRects);
        }

        /// <summary>
        /// The link of this element where a repeated table header or footer puts it again: on page slice
        /// pageSlice, offset pixels down.
        /// </summary>
        internal HtmlLink CreateRepeatedLink(PageLayouter layouter, int pageSlice, int offset)
        {
            PdfPageLocation location;
            SizeF size;
            PdfPageRectangle[] rects;
            layouter.ArrangeBlock(Document, Box, pageSlice, offset, out location, out size, out rects);
            return new HtmlLink(this, rects);
        }

        internal override void ApplyLayout(PageLayouter layouter, int offset)
        {
            base.ApplyLayout(layouter, offset);
            foreach (HtmlNode child in childNodes) child.ApplyLayout(layouter, offset);
        }

        internal override void AttachDocument(PdfDocument target, int pageIndex)
        {
            base.AttachDocument(target, pageIndex);
            foreach (HtmlNode child in childNodes)
                if (!(child is HtmlElement)) child.AttachDocument(target, pageIndex);
        }
    }

    /// <summary>
    /// A position on a page of a PDF document, in inches from the page's top left corner.
    /// </summary>
    public class PdfPageLocation
    {
        internal PdfPageLocation(PdfPage page, int pageIndex, float x, float y)
        {
            Page = page;
            PageIndex = pageIndex;
            X = x;
            Y = y;
        }

        public PdfPage Page { get; private set; }

        public int PageIndex { get; private set; }

        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>
        /// A destination that goes to this location.
        /// </summary>
        public PdfDestination CreateDestination()
        {
            if (Page == null) throw new System.InvalidOperationException("The location is on no page of a document.");
            return new PdfDestination(Page, Page.MediaBox.Height - Y * 72f);
        }

        // The same location on the pages of target, pageIndex pages later.
        internal PdfPageLocation Attach(PdfDocument target, int pageIndex)
        {
            int index = PageIndex + pageIndex;
            PdfPage page = target != null && index >= 0 && index < target.Pages.Count ? target.Pages[index] : Page;
            return new PdfPageLocation(page, index, X, Y);
        }

        public override string ToString()
        {
            return string.Format("Page {0} ({1}, {2})", PageIndex, X, Y);
        }
    }

    /// <summary>
    /// A rectangle on a page of a PDF document, in inches.
    /// </summary>
    public class PdfPageRectangle
    {
        internal PdfPageRectangle(PdfPageLocation location, float width, float height)
            : this(location.Page, location.PageIndex, location.X, location.Y, width, height)
        {
        }

        internal PdfPageRectangle(PdfPage page, int pageIndex, float x, float y, float width, float height)
        {
            Page = page;
            PageIndex = pageIndex;
            Rectangle = new RectangleF(x, y, width, height);
        }

        public PdfPage Page { get; private set; }

        public int PageIndex { get; private set; }

        public RectangleF Rectangle { get; private set; }

        // The rectangle in the page's PDF space (points from the lower left corner).
        internal VELTELIX.Pdf.Drawing.PdfRectangle ToPdfRectangle()
        {
            float pageHeight = Page != null ? Page.MediaBox.Height : PdfPageSizes.Letter.Height * 72f;
            float left = Rectangle.X * 72f;
            float top = pageHeight - Rectangle.Y * 72f;
            return new VELTELIX.Pdf.Drawing.PdfRectangle(left, top - Rectangle.Height * 72f, left + Rectangle.Width * 72f, top);
        }

        internal PdfPageRectangle Attach(PdfDocument target, int pageIndex)
        {
            int index = PageIndex + pageIndex;
            PdfPage page = target != null && index >= 0 && index < target.Pages.Count ? target.Pages[index] : Page;
            return new PdfPageRectangle(page, index, Rectangle.X, Rectangle.Y, Rectangle.Width, Rectangle.Height);
        }
    }
}

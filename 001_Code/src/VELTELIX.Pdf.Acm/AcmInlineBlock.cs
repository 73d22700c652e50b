using System.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// An inline content of a fixed size (its style's Width and Height, inches) that stands in a line
    /// like a word, e.g. a form field.
    /// </summary>
    public class AcmInlineBlock : AcmContent
    {
        public AcmInlineBlock(params AcmContent[] children)
            : base(children)
        {
        }

        internal float LayoutWidth
        {
            get { return this.GetEffectiveStyle().Width ?? 0f; }
        }

        internal float LayoutHeight
        {
            get { return this.GetEffectiveStyle().Height ?? 0f; }
        }

        // The line the box stands in and the box's lower left corner in the line's coordinates (inches).
        internal bool TryGetLocation(ContentRenderNode node, out LayoutBox2 box, out PointF location)
        {
            box = null;
            location = PointF.Empty;
            CellBorderBuilder[] runs = node.GetPageRuns();
            if (runs == null || runs.Length == 0) return false;
            RectangleF[] rectangles = runs[0].GetRectangles();
            if (rectangles.Length == 0) return false;
            box = node.GetStartItem();
            location = new PointF(rectangles[0].Left + this.GetMarginBorderPadding().Left, box.Bounds.Top + box.LineWidth);
            return true;
        }

        // The box sits on the baseline of its line.
        internal override void AddOwnItems(ContentRenderNode node)
        {
            node.Flow.AddObject(this, this.LayoutWidth, this.LayoutHeight, 0f, this.LayoutHeight);
        }
    }
}

using System.Drawing;

namespace VELTELIX.Pdf
{
    // What the ACM layout (AcmRender, LayoutBlock) needs of a page.
    public partial class PdfPage
    {
        // Starts the contents AcmRender adds to the page (they are moved to the media box's origin
        // when it is not at 0,0).
        internal void BeginPageContent()
        {
            this.BeginPageContent(this.Contents);
        }

        // Ends the contents started with BeginPageContent.
        internal void EndPageContent()
        {
            this.EndPageContent(this.Contents);
        }

        // Converts a point in inches from the top left corner of the page to inches from the bottom left corner.
        internal PointF ToBottomUp(PointF point)
        {
            return new PointF(point.X, this.Size.Height - point.Y);
        }
    }
}

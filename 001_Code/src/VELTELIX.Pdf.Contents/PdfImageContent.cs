using System.Drawing;
using Pdf.Internal;
using VELTELIX.Pdf.Drawing;

namespace VELTELIX.Pdf.Contents
{
    /// <summary>
    /// A content that paints an image into a rectangle of the page (in points).
    /// </summary>
    public class PdfImageContent : PdfContent
    {
        private PdfImage image;
        private RectangleF bounds;

        public PdfImageContent(PdfImage image, RectangleF bounds)
        {
            this.image = image;
            this.bounds = bounds;
        }

        public PdfImage Image
        {
            get { return this.image; }
        }

        public RectangleF Bounds
        {
            get { return this.bounds; }
            set { this.bounds = value; }
        }

        protected override bool HasNoOwnState()
        {
            return false;
        }

        protected override bool ShouldWriteState()
        {
            return true;
        }

        private string resourceName;

        internal override void BuildContent()
        {
            base.BuildContent();
            ResourceManager scope = this.GetResourceScope();
            if (scope != null && this.image != null)
            {
                scope.AddProcSet(WidgetFlags.Disabled);
                this.resourceName = scope.GetOrAddResourceName(ProcessStatus.XObject, this.image.Stream);
            }
        }

        internal override void WriteChildren(ObjectWriter writer)
        {
            if (this.resourceName == null) return;
            writer.Write(new PdfOperator.ConcatMatrixOperator(this.bounds.Width, 0, 0, this.bounds.Height, this.bounds.X, this.bounds.Y));
            writer.Write(new PdfOperator.DrawXObjectOperator(this.resourceName));
        }
    }
}

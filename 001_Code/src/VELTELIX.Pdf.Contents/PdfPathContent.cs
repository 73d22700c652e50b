using System.Drawing;
using Pdf.Internal;
using VELTELIX.Pdf.Drawing;

namespace VELTELIX.Pdf.Contents
{
    /// <summary>
    /// How a path is painted.
    /// </summary>
    public enum PdfPathPaintMode
    {
        Stroke,
        Fill,
        FillAndStroke,
    }

    /// <summary>
    /// A content that paints a path: lines and rectangles are stroked with StrokingColor
    /// (and LineWidth), filled with NonStrokingColor.
    /// </summary>
    public class PdfPathContent : PdfContent
    {
        private PdfPath path = new PdfPath();
        private PdfPathPaintMode paintMode;

        public PdfPathContent()
        {
        }

        public PdfPathContent(PdfPath path, PdfPathPaintMode paintMode)
        {
            this.path = path ?? new PdfPath();
            this.paintMode = paintMode;
        }

        // A content that strokes a line from one point to another.
        public static PdfPathContent Line(PointF from, PointF to)
        {
            PdfPath path = new PdfPath();
            path.MoveTo(from);
            path.LineTo(to);
            return new PdfPathContent(path, PdfPathPaintMode.Stroke);
        }

        // A content that paints a rectangle.
        public static PdfPathContent Rectangle(RectangleF rect, PdfPathPaintMode paintMode)
        {
            PdfPath path = new PdfPath();
            path.AddRectangle(rect);
            return new PdfPathContent(path, paintMode);
        }

        public PdfPath Path
        {
            get { return this.path; }
            set { this.path = value ?? new PdfPath(); }
        }

        public PdfPathPaintMode PaintMode
        {
            get { return this.paintMode; }
            set { this.paintMode = value; }
        }

        protected override bool HasNoOwnState()
        {
            return false;
        }

        internal override void WriteChildren(ObjectWriter writer)
        {
            this.path.WriteOperators(writer);
            switch (this.paintMode)
            {
                case PdfPathPaintMode.Fill:
                    writer.Write(new PdfOperator.FillOperator());
                    break;
                case PdfPathPaintMode.FillAndStroke:
                    writer.Write(new PdfOperator.FillStrokeOperator());
                    break;
                default:
                    writer.Write(new PdfOperator.StrokeOperator());
                    break;
            }
        }
    }
}

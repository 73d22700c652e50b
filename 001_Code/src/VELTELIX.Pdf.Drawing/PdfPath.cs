using System.Drawing;
using System.Drawing.Drawing2D;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// A path: a list of sub paths, each a start point and line, curve or rectangle segments.
    /// </summary>
    public class PdfPath : PdfObject
    {
        private PdfSubPathCollection subPaths;

        public PdfPath()
        {
            this.subPaths = new PdfSubPathCollection(this);
        }

        public PdfSubPathCollection SubPaths
        {
            get { return this.subPaths; }
        }

        // Starts a new sub path at a point.
        public PdfSubPath MoveTo(PointF point)
        {
            PdfSubPath subPath = new PdfSubPath();
            subPath.MoveTo(point);
            this.subPaths.Add(subPath);
            return subPath;
        }

        // Adds a line from the end of the current sub path.
        public void LineTo(PointF point)
        {
            if (this.subPaths.Count == 0) this.MoveTo(PointF.Empty);
            this.subPaths[this.subPaths.Count - 1].LineTo(point);
        }

        // Adds a rectangle as a sub path of its own.
        public void AddRectangle(RectangleF rect)
        {
            PdfSubPath subPath = new PdfSubPath();
            subPath.Rectangle(rect);
            this.subPaths.Add(subPath);
        }

        internal void WriteOperators(ObjectWriter writer)
        {
            foreach (PdfSubPath subPath in this.subPaths) subPath.WriteOperators(writer);
        }
    }

    /// <summary>
    /// A segment of a sub path.
    /// </summary>
    public abstract class PdfPathSegment : VELTELIX.Base.BaseObject
    {
        // The end point of the segment.
        public abstract PdfPoint To { get; }

        // Adds the segment to a GDI+ path that is at the current point.
        internal abstract void AddToPath(RenderContext context, GraphicsPath path, PointF current);

        // The operator that writes the segment.
        internal abstract PdfOperator CreateOperator();

        protected override void WriteContent(object output)
        {
            ((ObjectWriter)output).Write(this.CreateOperator());
        }

        internal class Collection : PdfPathSegmentCollection
        {
            public Collection(PdfSubPath owner)
                : base(owner)
            {
            }
        }
    }

    /// <summary>
    /// The segments of a sub path.
    /// </summary>
    public class PdfPathSegmentCollection : VELTELIX.Base.BaseObjectCollection<PdfPathSegment>, IItemContainer
    {
        internal PdfPathSegmentCollection(PdfSubPath owner)
            : base(owner)
        {
        }
    }

    /// <summary>
    /// A straight line to a point.
    /// </summary>
    public class PdfPathLineSegment : PdfPathSegment
    {
        private PdfPoint to;

        public PdfPathLineSegment(PointF to)
        {
            this.to = to;
        }

        public override PdfPoint To
        {
            get { return this.to; }
        }

        internal override void AddToPath(RenderContext context, GraphicsPath path, PointF current)
        {
            path.AddLine(current, this.to);
        }

        internal override PdfOperator CreateOperator()
        {
            return new PdfOperator.LineToOperator(this.to.X, this.to.Y);
        }
    }

    /// <summary>
    /// A cubic Bezier curve with two control points (an empty control point takes the
    /// current point (v) or the end point (y)).
    /// </summary>
    public class PdfPathCurveSegment : PdfPathSegment
    {
        private PointF first;
        private PointF second;
        private PdfPoint to;

        public PdfPathCurveSegment(PointF first, PointF second, PointF to)
        {
            this.first = first;
            this.second = second;
            this.to = to;
        }

        public override PdfPoint To
        {
            get { return this.to; }
        }

        internal override void AddToPath(RenderContext context, GraphicsPath path, PointF current)
        {
            PointF c1 = this.first.IsEmpty ? current : this.first;
            PointF c2 = this.second.IsEmpty ? (PointF)this.to : this.second;
            path.AddBezier(current, c1, c2, this.to);
        }

        internal override PdfOperator CreateOperator()
        {
            if (this.first.IsEmpty) return new PdfOperator.CurveToVOperator(this.second.X, this.second.Y, this.to.X, this.to.Y);
            if (this.second.IsEmpty) return new PdfOperator.CurveToYOperator(this.first.X, this.first.Y, this.to.X, this.to.Y);
            return new PdfOperator.CurveToOperator(this.first.X, this.first.Y, this.second.X, this.second.Y, this.to.X, this.to.Y);
        }
    }

    /// <summary>
    /// A rectangle (x, y of the lower-left corner, width, height).
    /// </summary>
    public class PdfPathRectSegment : PdfPathSegment
    {
        private RectangleF bounds;

        public PdfPathRectSegment(RectangleF bounds)
        {
            this.bounds = bounds;
        }

        public RectangleF Bounds
        {
            get { return this.bounds; }
        }

        public override PdfPoint To
        {
            get { return new PdfPoint(this.bounds.X, this.bounds.Y); }
        }

        internal override void AddToPath(RenderContext context, GraphicsPath path, PointF current)
        {
            path.AddRectangle(this.bounds);
        }

        internal override PdfOperator CreateOperator()
        {
            return new PdfOperator.RectangleOperator(this.bounds.X, this.bounds.Y, this.bounds.Width, this.bounds.Height);
        }
    }
}

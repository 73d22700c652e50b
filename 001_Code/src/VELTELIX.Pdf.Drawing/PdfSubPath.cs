/*
 * Models one subpath of a PDF path: a start point plus an ordered list of line, curve or rectangle
 * segments held as child items. It is built either from a run of parsed path operators following a
 * move-to or from a single rectangle operator. It can be written back as content-stream operators
 * or appended to a GDI+ GraphicsPath for drawing. Each segment starts where the previous one ends,
 * the first one at From.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using Pdf.Internal;
using VELTELIX.Base;

namespace VELTELIX.Pdf.Drawing {
	public class PdfSubPath : PdfObject, ITreeNode {
		PdfPoint from;
		bool closed;

		public PdfSubPath()
			: base() {
			from = new PdfPoint();
		}

		/// <summary>
		/// Reads operators from start up to but excluding end; operator types not matched below are
		/// skipped, so only lines and the three curve forms become segments.
		/// </summary>
		internal PdfSubPath(PdfOperator.MoveToOperator moveTo, IPathOperator[] operators, int start, int end, bool isClosed)
			: base() {
			from = moveTo.Point;
			for ( int i = start; i < end; i++ ) {
				IPathOperator op = operators[i];
				if ( op is PdfOperator.LineToOperator ) {
					PdfOperator.LineToOperator lineOp = (PdfOperator.LineToOperator)op;
					this.Segments.Add( new PdfPathLineSegment( lineOp.Point ) );
				} else if ( op is PdfOperator.CurveToOperator ) {
					PdfOperator.CurveToOperator curveOp = (PdfOperator.CurveToOperator)op;
					this.Segments.Add( new PdfPathCurveSegment( curveOp.FirstPoint, curveOp.SecondPoint, curveOp.ThirdPoint ) );
				} else if ( op is PdfOperator.CurveToVOperator ) {
					PdfOperator.CurveToVOperator curveOp = (PdfOperator.CurveToVOperator)op;
					// PDF's v operator uses the current point as its first control point, so that
					// slot is left as PointF.Empty; the y form below does the same for the second
					// control point.
					this.Segments.Add( new PdfPathCurveSegment( PointF.Empty, curveOp.FirstPoint, curveOp.SecondPoint ) );
				} else if ( op is PdfOperator.CurveToYOperator ) {
					PdfOperator.CurveToYOperator curveOp = (PdfOperator.CurveToYOperator)op;
					this.Segments.Add( new PdfPathCurveSegment( curveOp.FirstPoint, PointF.Empty, curveOp.SecondPoint ) );
				}
			}
			closed = isClosed;
		}

		/// <summary>
		/// A rectangle operator carries its own bounds, so From stays at the origin.
		/// </summary>
		internal PdfSubPath( PdfOperator.RectangleOperator rectOp ) {
			from = new PdfPoint();
			this.Segments.Add( new PdfPathRectSegment( rectOp.Bounds ) );
		}
		internal override IItemContainer CreateSegmentCollection() {
			return new PdfPathSegment.Collection( this );
		}

		[Browsable( false )]
		public PdfPath Path {
			get { return this.GetOwner<PdfPath>(); }
		}

		public PdfPoint From {
			get { return from; }
			set { PdfFloatArray.SetCopy( ref from, value, this ); }
		}

		[DefaultValue( false )]
		public bool Closed {
			// A subpath made of exactly one rectangle segment always reports closed, since a PDF
			// rectangle is a closed figure; otherwise the stored flag is returned.
			get { return HasChildItems && ChildItems.Count == 1 && ChildItems[0] is PdfPathRectSegment ? true : closed; }
			set {
				if ( closed != value ) {
					closed = value;
				}
			}
		}

		[Browsable( false )]
		public PdfPathSegmentCollection Segments {
			get { return (PdfPathSegmentCollection)ChildItems; }
		}

		/// <summary>
		/// With no segments the subpath ends where it starts.
		/// </summary>
		public PdfPoint To {
			get {
				if ( HasChildItems ) {
					return this.Segments[this.Segments.Count - 1].To;
				} else {
					return from;
				}
			}
		}

		internal void AppendToGraphicsPath( GraphicsPath path, RenderContext context ) {
			path.StartFigure();
			// Each segment gets the previous segment's end as its start point, beginning with
			// From.
			PointF current = From;
			foreach ( PdfPathSegment obj in Segments ) {
				obj.AddToPath( context, path, current );
				current = obj.To;
			}
			if ( Closed ) path.CloseFigure();
		}

		internal void WriteOperators( ObjectWriter writer ) {
			bool st = false;
			foreach ( PdfPathSegment seg in this.Segments ) {
				if ( !st ) {
					st = true;
					// A move-to is written only before a first segment that is not a rectangle,
					// because a rectangle operator sets its own start; an empty subpath writes no
					// move-to.
					if ( !( seg is PdfPathRectSegment ) ) writer.Write( new PdfOperator.MoveToOperator( from.X, from.Y ) );
				}
				seg.WriteObject( writer );
			}
			// Uses the stored flag rather than Closed, so a lone rectangle gets no close-path
			// operator unless the flag was set.
			if ( closed ) writer.Write( new PdfOperator.ClosePathOperator() );
		}
		/// <summary>
		/// Only replaces the start point; existing segments are kept.
		/// </summary>
		public void MoveTo( PointF p ) { From = p; }
		public void LineTo( PointF p ) { this.Segments.Add( new PdfPathLineSegment( p ) ); }
		public void Rectangle( RectangleF rect ) { this.Segments.Add( new PdfPathRectSegment( rect ) ); }
	} // class
} // ns

/*
 * Represents a point as a two-element float array exposed as X and Y. Implicit conversions to and
 * from PointF and SizeF, and to PdfSize, let a point be passed wherever those types are expected.
 * Each coordinate setter writes into the underlying array and raises OnChanged. The nested
 * Converter and ToString share the same property names.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing {
	[TypeConverter( typeof( Converter ) )]
	public class PdfPoint : PdfFloatArray, ICloneable {
		static readonly string[] propertyNames = new string[] { "X", "Y" };

		public PdfPoint()
			: base( 2 ) {
		}
		public PdfPoint( float[] values ) : base( 2, values ) { }
		public PdfPoint( float x, float y )
			: this( new float[] { x, y } ) {
		}

		/// <summary>
		/// Takes Width as X and Height as Y.
		/// </summary>
		public PdfPoint( PdfSize size )
			: this( size.Width, size.Height ) {
		}

		[TypeConverter( typeof( FloatConverter ) )]
		public float X {
			get { return GetArray()[0]; }
			set { GetArray()[0] = value; OnChanged(); }
		}
		[TypeConverter( typeof( FloatConverter ) )]
		public float Y {
			get { return GetArray()[1]; }
			set { GetArray()[1] = value; OnChanged(); }
		}

		public static implicit operator PointF( PdfPoint p ) {
			return new PointF( p.X, p.Y );
		}

		public static implicit operator PdfPoint( PointF p ) {
			return new PdfPoint( p.X, p.Y );
		}

		public static implicit operator SizeF( PdfPoint p ) {
			return new SizeF( p.X, p.Y );
		}

		public static implicit operator PdfPoint( SizeF sz ) {
			return new PdfPoint( sz.Width, sz.Height );
		}

		public static implicit operator PdfSize( PdfPoint p ) {
			return new PdfSize( p.X, p.Y );
		}

		/// <summary>
		/// These operators return a new point and leave both operands unchanged, unlike Offset,
		/// which changes this point in place.
		/// </summary>
		public static PdfPoint operator +( PdfPoint pt, PdfSize sz ) {
			return new PdfPoint( pt.X + sz.Width, pt.Y + sz.Height );
		}

		public static PdfPoint operator -( PdfPoint pt, PdfSize sz ) {
			return new PdfPoint( pt.X - sz.Width, pt.Y - sz.Height );
		}

		public static PdfPoint Add( PdfPoint pt, PdfSize sz ) {
			return pt + sz;
		}

		public static PdfPoint Subtract( PdfPoint pt, PdfSize sz ) {
			return pt - sz;
		}

		/// <summary>
		/// Both assignments go through the setters, so one Offset call raises OnChanged twice, once
		/// per axis.
		/// </summary>
		public void Offset( float dx, float dy ) {
			X += dx;
			Y += dy;
		}

		/// <summary>
		/// Treats the point as a displacement, e.g. offsetting (1,2) by (3,4) gives (4,6).
		/// </summary>
		public void Offset( PdfPoint p ) {
			Offset( p.X, p.Y );
		}

		public void Offset( PdfSize sz ) {
			Offset( sz.Width, sz.Height );
		}

		public override string ToString() {
			return Format( propertyNames );
		}

		public PdfPoint Clone() {
			return CopyOf<PdfPoint>( this );
		}
		object ICloneable.Clone() { return this.Clone(); }

		internal class Converter : FloatArrayConverter<PdfPoint> {
			public Converter() : base( propertyNames ) { }
		} // class
	}
}

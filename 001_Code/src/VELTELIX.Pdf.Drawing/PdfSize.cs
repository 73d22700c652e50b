/*
 * Represents a width and height as a two-element float array, mirroring PdfPoint. Implicit
 * conversions to PointF, SizeF and PdfPoint reuse the same two values. Setting Width or Height
 * writes into the array and raises OnChanged. Operators combine two sizes into a new one, while
 * Offset changes this instance.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing {
	[TypeConverter( typeof( Converter ) )]
	public class PdfSize : PdfFloatArray, ICloneable {
		static readonly string[] propertyNames = new string[] { "Width", "Height" };

		public PdfSize()
			: base( 2 ) {
		}
		public PdfSize( float[] values ) : base( 2, values ) { }
		public PdfSize( float x, float y )
			: this( new float[] { x, y } ) {
		}

		/// <summary>
		/// Takes X as Width and Y as Height.
		/// </summary>
		public PdfSize( PdfPoint p )
			: this( p.X, p.Y ) {
		}

		public float Width {
			get { return GetArray()[0]; }
			set { GetArray()[0] = value; OnChanged(); }
		}
		public float Height {
			get { return GetArray()[1]; }
			set { GetArray()[1] = value; OnChanged(); }
		}

		public static implicit operator PointF( PdfSize sz ) {
			return new PointF( sz.Width, sz.Height );
		}

		public static implicit operator SizeF( PdfSize sz ) {
			return new SizeF( sz.Width, sz.Height );
		}

		public static implicit operator PdfPoint( PdfSize sz ) {
			return new PdfPoint( sz.Width, sz.Height );
		}

		/// <summary>
		/// Works component-wise, e.g. (3,4) + (1,2) gives (4,6); the operands are not changed.
		/// </summary>
		public static PdfSize operator +( PdfSize sz1, PdfSize sz2 ) {
			return new PdfSize( sz1.Width + sz2.Width, sz1.Height + sz2.Height );
		}

		public static PdfSize operator -( PdfSize sz1, PdfSize sz2 ) {
			return new PdfSize( sz1.Width - sz2.Width, sz1.Height - sz2.Height );
		}

		public static PdfSize Add( PdfSize sz1, PdfSize sz2 ) {
			return sz1 + sz2;
		}

		public static PdfSize Subtract( PdfSize sz1, PdfSize sz2 ) {
			return sz1 - sz2;
		}

		/// <summary>
		/// Each assignment goes through a setter, so OnChanged is raised twice.
		/// </summary>
		public void Offset( float dx, float dy ) {
			Width += dx;
			Height += dy;
		}

		/// <summary>
		/// Adds the point's X to Width and its Y to Height.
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

		public PdfSize Clone() {
			return CopyOf<PdfSize>( this );
		}
		object ICloneable.Clone() { return this.Clone(); }

		internal class Converter : FloatArrayConverter<PdfSize> {
			public Converter() : base( propertyNames ) { }
		} // class
	}
}

using System;
using System.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// A rectangle given by its lower-left and upper-right corners, as PDF rectangles are
    /// ([llx lly urx ury], e.g. MediaBox, FontBBox, BBox).
    /// </summary>
    public partial class PdfRectangle : PdfFloatArray, ICloneable
    {
        public PdfRectangle()
            : base(4)
        {
        }

        public PdfRectangle(float left, float bottom, float right, float top)
            : base(4, new float[] { left, bottom, right, top })
        {
        }

        public PdfRectangle(float[] values)
            : base(4, values)
        {
        }

        public float Left { get { return this.GetArray()[0]; } set { this.GetArray()[0] = value; this.OnChanged(); } }
        public float Bottom { get { return this.GetArray()[1]; } set { this.GetArray()[1] = value; this.OnChanged(); } }
        public float Right { get { return this.GetArray()[2]; } set { this.GetArray()[2] = value; this.OnChanged(); } }
        public float Top { get { return this.GetArray()[3]; } set { this.GetArray()[3] = value; this.OnChanged(); } }

        public float Width
        {
            get { return this.Right - this.Left; }
        }

        public float Height
        {
            get { return this.Top - this.Bottom; }
        }

        // The rectangle as a PDF array.
        internal PdfArray ToPdfArray()
        {
            return new PdfArray(this.GetArray());
        }

        public static implicit operator RectangleF(PdfRectangle rect)
        {
            return new RectangleF(rect.Left, rect.Bottom, rect.Width, rect.Height);
        }

        public PdfRectangle Clone()
        {
            return CopyOf<PdfRectangle>(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override string ToString()
        {
            return this.Format(new string[] { "Left", "Bottom", "Right", "Top" });
        }
    }
}

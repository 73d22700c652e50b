using System;
using System.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// A transformation matrix [a b c d e f] as PDF uses it (x' = a*x + c*y + e, y' = b*x + d*y + f).
    /// </summary>
    public class PdfMatrix : PdfFloatArray, ICloneable
    {
        public PdfMatrix()
            : this(1, 0, 0, 1, 0, 0)
        {
        }

        public PdfMatrix(float a, float b, float c, float d, float e, float f)
            : base(6, new float[] { a, b, c, d, e, f })
        {
        }

        public PdfMatrix(float[] values)
            : base(6, values)
        {
        }

        internal PdfMatrix(PdfOperator.MatrixOperator op)
            : this(op.ComponentA, op.ComponentB, op.ComponentC, op.ComponentD, op.ComponentE, op.ComponentF)
        {
        }

        internal float a { get { return this.GetArray()[0]; } }
        internal float b { get { return this.GetArray()[1]; } }
        internal float c { get { return this.GetArray()[2]; } }
        internal float d { get { return this.GetArray()[3]; } }
        internal float e { get { return this.GetArray()[4]; } }
        internal float f { get { return this.GetArray()[5]; } }

        public static PdfMatrix NewIdentity()
        {
            return new PdfMatrix();
        }

        public static bool IsNullOrIdentity(PdfMatrix matrix)
        {
            return matrix == null || matrix.IsIdentity;
        }

        public bool IsIdentity
        {
            get
            {
                float[] v = this.GetArray();
                return v[0] == 1 && v[1] == 0 && v[2] == 0 && v[3] == 1 && v[4] == 0 && v[5] == 0;
            }
        }

        public float[] GetValues()
        {
            return this.ToFloatArray();
        }

        // this = this * other (this transformation first, then other).
        public void Multiply(PdfMatrix other)
        {
            if (other == null) return;
            float[] m = this.GetArray();
            float[] n = other.GetArray();
            float a = m[0] * n[0] + m[1] * n[2];
            float b = m[0] * n[1] + m[1] * n[3];
            float c = m[2] * n[0] + m[3] * n[2];
            float d = m[2] * n[1] + m[3] * n[3];
            float e = m[4] * n[0] + m[5] * n[2] + n[4];
            float f = m[4] * n[1] + m[5] * n[3] + n[5];
            m[0] = a; m[1] = b; m[2] = c; m[3] = d; m[4] = e; m[5] = f;
            this.OnChanged();
        }

        // Applies a transformation before the current one.
        private void Prepend(PdfMatrix other)
        {
            PdfMatrix result = other.Clone();
            result.Multiply(this);
            Array.Copy(result.GetArray(), this.GetArray(), 6);
            this.OnChanged();
        }

        public void Translate(float dx, float dy)
        {
            this.Prepend(new PdfMatrix(1, 0, 0, 1, dx, dy));
        }

        // Rotates by the angle in degrees (counter-clockwise), before the transformation (as Translate).
        public void Rotate(float degrees)
        {
            double radians = degrees * Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            this.Prepend(new PdfMatrix(cos, sin, -sin, cos, 0, 0));
        }

        // The matrix as a PDF array.
        internal PdfArray ToPdfArray()
        {
            return new PdfArray(this.GetArray());
        }

        public void Scale(float sx, float sy)
        {
            this.Prepend(new PdfMatrix(sx, 0, 0, sy, 0, 0));
        }

        public void FlipY()
        {
            this.Scale(1, -1);
        }

        public PointF Transform(PointF point)
        {
            float[] m = this.GetArray();
            return new PointF(m[0] * point.X + m[2] * point.Y + m[4], m[1] * point.X + m[3] * point.Y + m[5]);
        }

        public static PdfMatrix operator *(PdfMatrix first, PdfMatrix second)
        {
            if (first == null) return second == null ? null : second.Clone();
            PdfMatrix result = first.Clone();
            result.Multiply(second);
            return result;
        }

        public static implicit operator System.Drawing.Drawing2D.Matrix(PdfMatrix matrix)
        {
            float[] m = matrix.GetArray();
            return new System.Drawing.Drawing2D.Matrix(m[0], m[1], m[2], m[3], m[4], m[5]);
        }

        public PdfMatrix Clone()
        {
            return CopyOf<PdfMatrix>(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override string ToString()
        {
            return this.Format(new string[] { "A", "B", "C", "D", "E", "F" });
        }
    }
}

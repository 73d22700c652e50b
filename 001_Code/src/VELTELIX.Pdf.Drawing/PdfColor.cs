using System;
using Pdf.Internal;
using VELTELIX.Base;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// A colour: a colour space and its component values. An empty colour (no colour space)
    /// leaves the colour of the graphics state as it is.
    /// </summary>
    public class PdfColor : BaseObject, ICloneable
    {
        private PdfColorSpace colorSpace;
        private float[] components;

        public PdfColor()
        {
        }

        public PdfColor(PdfColorSpace colorSpace)
        {
            this.colorSpace = colorSpace;
            if (colorSpace != null) this.components = new float[colorSpace.ComponentCount];
        }

        public PdfColor(PdfColorSpace colorSpace, float[] components)
        {
            this.colorSpace = colorSpace;
            this.components = components;
        }

        public PdfColor(System.Drawing.Color color)
            : this(new PdfColorSpace.DeviceRGB(), new float[] { color.R / 255f, color.G / 255f, color.B / 255f })
        {
        }

        public static implicit operator PdfColor(System.Drawing.Color color)
        {
            return new PdfColor(color);
        }

        // An RGB colour (components 0..1).
        public PdfColor(float red, float green, float blue)
            : this(new PdfColorSpace.DeviceRGB(), new float[] { red, green, blue })
        {
        }

        // A gray (0 black .. 1 white).
        public PdfColor(float gray)
            : this(new PdfColorSpace.DeviceGray(), new float[] { gray })
        {
        }

        // The colour of a PDF colour array (1 gray, 3 RGB or 4 CMYK components, e.g. the MK BG/BC entries
        // of a form field); null for no or an empty array.
        internal static PdfColor FromArray(PdfArray array)
        {
            if (array == null) return null;
            float[] values = array.ToFloatArray();
            switch (values.Length)
            {
                case 1: return new PdfColor(values[0]);
                case 3: return new PdfColor(values[0], values[1], values[2]);
                case 4: return new PdfColor(new PdfColorSpace.DeviceCMYK(), values);
                default: return null;
            }
        }

        // The colour as a System.Drawing colour (gray, RGB and CMYK; black for other colour spaces).
        public static explicit operator System.Drawing.Color(PdfColor color)
        {
            float[] v = color.components ?? new float[0];
            Func<float, int> b = x => Math.Max(0, Math.Min(255, (int)Math.Round(x * 255)));
            if (color.IsEmpty) return System.Drawing.Color.Empty;
            switch (color.colorSpace.Type)
            {
                case PdfColorSpaceType.DeviceGray: return System.Drawing.Color.FromArgb(b(v[0]), b(v[0]), b(v[0]));
                case PdfColorSpaceType.DeviceRGB: return System.Drawing.Color.FromArgb(b(v[0]), b(v[1]), b(v[2]));
                case PdfColorSpaceType.DeviceCMYK:
                    return System.Drawing.Color.FromArgb(b((1 - v[0]) * (1 - v[3])), b((1 - v[1]) * (1 - v[3])), b((1 - v[2]) * (1 - v[3])));
                default: return System.Drawing.Color.Black;
            }
        }

        public PdfColorSpace ColorSpace
        {
            get { return this.colorSpace; }
        }

        public float[] Components
        {
            get { return this.components; }
        }

        public bool IsEmpty
        {
            get { return this.colorSpace == null; }
        }

        public PdfColor WithComponents(float[] values)
        {
            return new PdfColor(this.colorSpace, values);
        }

        public PdfColor Clone()
        {
            return new PdfColor(this.colorSpace, this.components == null ? null : (float[])this.components.Clone());
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        // Writes the colour operators: RG/G/K (stroking) or rg/g/k (non-stroking); for other
        // colour spaces CS/cs followed by SC/sc.
        internal void WriteOperator(ObjectWriter writer, bool stroking)
        {
            if (this.IsEmpty) return;
            float[] values = this.components ?? new float[0];
            string op;
            switch (this.colorSpace.Type)
            {
                case PdfColorSpaceType.DeviceGray: op = stroking ? "G" : "g"; break;
                case PdfColorSpaceType.DeviceRGB: op = stroking ? "RG" : "rg"; break;
                case PdfColorSpaceType.DeviceCMYK: op = stroking ? "K" : "k"; break;
                default:
                    writer.Write(new PdfName(this.colorSpace.GetName()));
                    writer.Write(new PdfRawToken(stroking ? "CS" : "cs"));
                    op = stroking ? "SC" : "sc";
                    break;
            }
            foreach (float value in values) writer.Write(new PdfNumber(value));
            writer.Write(new PdfRawToken(op));
        }
    }
}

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

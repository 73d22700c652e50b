using System;
using System.Drawing;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// One side of a border: width (inches), line style and colour.
    /// </summary>
    public class AcmLineInfo : ICloneable
    {
        private float width;
        private AcmLineStyle style;
        private Color color;

        public AcmLineInfo()
        {
            this.color = Color.Black;
        }

        public AcmLineInfo(float width, AcmLineStyle style, Color color)
        {
            this.width = width;
            this.style = style;
            this.color = color;
        }

        /// <summary>
        /// The width of the line in inches; a side whose style is None takes no space.
        /// </summary>
        public float Width
        {
            get { return this.style == AcmLineStyle.None ? 0f : this.width; }
            set { this.width = value; }
        }

        public AcmLineStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        public object Clone()
        {
            return new AcmLineInfo(this.width, this.style, this.color);
        }

        internal bool SameAs(AcmLineInfo other)
        {
            return this.style == other.style && this.Width == other.Width && this.color.ToArgb() == other.color.ToArgb();
        }
    }

    /// <summary>
    /// The border drawn around an AcmBlock (between its margin and its padding).
    /// </summary>
    public class AcmBorder : ICloneable
    {
        private AcmLineInfo left = new AcmLineInfo();
        private AcmLineInfo top = new AcmLineInfo();
        private AcmLineInfo right = new AcmLineInfo();
        private AcmLineInfo bottom = new AcmLineInfo();

        public AcmBorder()
        {
        }

        /// <summary>
        /// Creates a border with the same line on all four sides.
        /// </summary>
        public AcmBorder(float width, AcmLineStyle style, Color color)
        {
            this.left = new AcmLineInfo(width, style, color);
            this.top = new AcmLineInfo(width, style, color);
            this.right = new AcmLineInfo(width, style, color);
            this.bottom = new AcmLineInfo(width, style, color);
        }

        /// <summary>
        /// Creates a solid border of the given colour and width on all four sides.
        /// </summary>
        public AcmBorder(Color color, float width)
            : this(width, AcmLineStyle.Solid, color)
        {
        }

        public AcmLineInfo Left
        {
            get { return this.left; }
            set { this.left = value ?? new AcmLineInfo(); }
        }

        public AcmLineInfo Top
        {
            get { return this.top; }
            set { this.top = value ?? new AcmLineInfo(); }
        }

        public AcmLineInfo Right
        {
            get { return this.right; }
            set { this.right = value ?? new AcmLineInfo(); }
        }

        public AcmLineInfo Bottom
        {
            get { return this.bottom; }
            set { this.bottom = value ?? new AcmLineInfo(); }
        }

        public object Clone()
        {
            AcmBorder clone = new AcmBorder();
            clone.left = (AcmLineInfo)this.left.Clone();
            clone.top = (AcmLineInfo)this.top.Clone();
            clone.right = (AcmLineInfo)this.right.Clone();
            clone.bottom = (AcmLineInfo)this.bottom.Clone();
            return clone;
        }

        // The space the four sides take, as a padding.
        internal AcmPadding GetWidths()
        {
            return new AcmPadding(this.left.Width, this.top.Width, this.right.Width, this.bottom.Width);
        }

        // The sides in the order left, top, right, bottom (the order of TextAlignment's side values).
        internal AcmLineInfo[] GetSides()
        {
            return new AcmLineInfo[] { this.left, this.top, this.right, this.bottom };
        }

        // True if all four sides are drawn with the same line (the border is then one closed path).
        internal bool IsUniform()
        {
            return this.left.Style != AcmLineStyle.None && this.left.SameAs(this.top) && this.left.SameAs(this.right) && this.left.SameAs(this.bottom);
        }

        // True if any side is drawn.
        internal bool IsVisible
        {
            get { return this.left.Width > 0 || this.top.Width > 0 || this.right.Width > 0 || this.bottom.Width > 0; }
        }
    }
}

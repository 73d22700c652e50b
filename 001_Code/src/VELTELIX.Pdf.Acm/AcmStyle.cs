using System.Drawing;
using VELTELIX.Base;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// The style of an AcmContent: font, colour, alignment, box (margin, border, padding) and size.
    /// Lengths are in inches, font sizes in points. Unset values come from the named style
    /// (AcmContent.StyleName) and, for the inherited values (font, colour, alignment, paragraph
    /// spacing, display), from the parent content.
    /// </summary>
    public class AcmStyle : BaseObject
    {
        internal AcmStyleSheet _m_styleSheet;

        private string name;
        private string fontName;
        private float? fontSize;
        private FontStyle? fontStyle;
        private Color foregroundColor;
        private Color backgroundColor;
        private float? lineHeight;
        private AcmHorizontalAlign? horizontalAlign;
        private AcmVerticalAlign? verticalAlign;
        private AcmDisplay? display;
        private float? paragraphSpacing;
        private float? width;
        private float? height;
        private float? top;
        private float? left;
        private AcmPadding margin;
        private AcmPadding padding;
        private AcmBorder border;

        public AcmStyle()
        {
        }

        /// <summary>
        /// The name under which the style is found in an AcmStyleSheet.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string FontName
        {
            get { return this.fontName; }
            set { this.fontName = value; }
        }

        /// <summary>
        /// The font size in points.
        /// </summary>
        public float? FontSize
        {
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }

        public FontStyle? FontStyle
        {
            get { return this.fontStyle; }
            set { this.fontStyle = value; }
        }

        /// <summary>
        /// The text colour (Color.Empty: not set; black when nothing sets it).
        /// </summary>
        public Color ForegroundColor
        {
            get { return this.foregroundColor; }
            set { this.foregroundColor = value; }
        }

        /// <summary>
        /// The colour the box of a block is filled with (inside its border; Color.Empty: none).
        /// </summary>
        public Color BackgroundColor
        {
            get { return this.backgroundColor; }
            set { this.backgroundColor = value; }
        }

        /// <summary>
        /// The height of a line of text in inches; unset or 0: the line height of the font.
        /// </summary>
        public float? LineHeight
        {
            get { return this.lineHeight; }
            set { this.lineHeight = value; }
        }

        public AcmHorizontalAlign? HorizontalAlign
        {
            get { return this.horizontalAlign; }
            set { this.horizontalAlign = value; }
        }

        public AcmVerticalAlign? VerticalAlign
        {
            get { return this.verticalAlign; }
            set { this.verticalAlign = value; }
        }

        public AcmDisplay? Display
        {
            get { return this.display; }
            set { this.display = value; }
        }

        /// <summary>
        /// The space below a paragraph that has no margin of its own, in inches (default 0.14).
        /// </summary>
        public float? ParagraphSpacing
        {
            get { return this.paragraphSpacing; }
            set { this.paragraphSpacing = value; }
        }

        public float? Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        public float? Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        /// <summary>
        /// The position of a block from the top of its container (the block then does not move the
        /// contents after it).
        /// </summary>
        public float? Top
        {
            get { return this.top; }
            set { this.top = value; }
        }

        public float? Left
        {
            get { return this.left; }
            set { this.left = value; }
        }

        public AcmPadding Margin
        {
            get
            {
                if (this.margin == null) this.margin = new AcmPadding();
                return this.margin;
            }
            set { this.margin = value; }
        }

        public AcmPadding Padding
        {
            get
            {
                if (this.padding == null) this.padding = new AcmPadding();
                return this.padding;
            }
            set { this.padding = value; }
        }

        public AcmBorder Border
        {
            get
            {
                if (this.border == null) this.border = new AcmBorder();
                return this.border;
            }
            set { this.border = value; }
        }

        // The whole space between the box's outer edge and its contents: margin, border and padding.
        internal AcmPadding GetMarginBorderPadding()
        {
            return this.Margin + this.Border.GetWidths() + this.Padding;
        }

        internal AcmPadding GetPadding()
        {
            return this.GetMarginBorderPadding();
        }

        internal AcmStyle Clone()
        {
            AcmStyle clone = (AcmStyle)this.MemberwiseClone();
            clone._m_styleSheet = null;
            clone.SetOwner(null);
            if (this.margin != null) clone.margin = (AcmPadding)this.margin.Clone();
            if (this.padding != null) clone.padding = (AcmPadding)this.padding.Clone();
            if (this.border != null) clone.border = (AcmBorder)this.border.Clone();
            return clone;
        }

        // Merges two styles: the values set in style win, the others come from baseStyle - all of them
        // (a named style), or only the inherited ones (font, colour, line height, alignment, spacing, display) when
        // inheritedOnly (the parent's style). Returns a new style.
        internal static AcmStyle Merge(AcmStyle baseStyle, AcmStyle style, bool inheritedOnly)
        {
            AcmStyle result = style != null ? style.Clone() : new AcmStyle();
            if (baseStyle == null) return result;
            if (result.fontName == null) result.fontName = baseStyle.fontName;
            if (result.fontSize == null) result.fontSize = baseStyle.fontSize;
            if (result.fontStyle == null) result.fontStyle = baseStyle.fontStyle;
            if (result.foregroundColor.IsEmpty) result.foregroundColor = baseStyle.foregroundColor;
            if (result.horizontalAlign == null) result.horizontalAlign = baseStyle.horizontalAlign;
            if (result.paragraphSpacing == null) result.paragraphSpacing = baseStyle.paragraphSpacing;
            if (result.display == null) result.display = baseStyle.display;
            if (result.lineHeight == null) result.lineHeight = baseStyle.lineHeight;
            if (inheritedOnly) return result;
            if (result.verticalAlign == null) result.verticalAlign = baseStyle.verticalAlign;
            if (result.backgroundColor.IsEmpty) result.backgroundColor = baseStyle.backgroundColor;
            if (result.width == null) result.width = baseStyle.width;
            if (result.height == null) result.height = baseStyle.height;
            if (result.top == null) result.top = baseStyle.top;
            if (result.left == null) result.left = baseStyle.left;
            if ((result.margin == null || result.margin.IsEmpty) && baseStyle.margin != null) result.margin = (AcmPadding)baseStyle.margin.Clone();
            if ((result.padding == null || result.padding.IsEmpty) && baseStyle.padding != null) result.padding = (AcmPadding)baseStyle.padding.Clone();
            if (result.border == null && baseStyle.border != null) result.border = (AcmBorder)baseStyle.border.Clone();
            return result;
        }
    }
}

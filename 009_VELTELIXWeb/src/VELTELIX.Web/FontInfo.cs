/*
 * Exposes font settings (bold, italic, underline, overline, strikeout, names, size) as
 * designer-friendly properties over an IFontSettings object. It keeps no state of its own: every
 * getter and setter reads or writes the wrapped settings object directly, so changes are visible
 * to anything else holding that object. CopyFrom moves one wrapper's values into another's
 * settings object, and ToString gives a short "name, size" summary for display in property grids.
 */
namespace VELTELIX.Web
{
    using App.Internal;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Web.UI.WebControls;

    [TypeConverter(typeof(BorderImagesConverter))]
    public class FontInfo
    {
        /// <summary>
        /// The only backing store for every property below. The constructor does not check it for
        /// null, so any property access needs a non-null settings object.
        /// </summary>
        private IFontSettings fontInfo;

        internal FontInfo(IFontSettings fi)
        {
            this.fontInfo = fi;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            string str = this.Size.ToString();
            string name = this.Name;
            if (str.Length == 0)
            {
                return name;
            }
            if (name.Length != 0)
            {
                return (name + ", " + str);
            }
            return str;
        }

        internal void CopyFrom(FontInfo font)
        {
            this.Bold = font.Bold;
            this.Italic = font.Italic;
            this.Names = font.Names;
            this.Overline = font.Overline;
            this.Strikeout = font.Strikeout;
            this.Underline = font.Underline;
            this.Size = font.Size;
        }

        [DefaultValue(false), Description("Gets or sets a value that indicates whether the font is bold."), NotifyParentProperty(true), RefreshProperties(RefreshProperties.Repaint)]
        public bool Bold
        {
            get
            {
                return this.fontInfo.IsBold;
            }
            set
            {
                this.fontInfo.IsBold = value;
            }
        }

        [NotifyParentProperty(true), Editor(typeof(FontNameEditor), typeof(UITypeEditor)), TypeConverter(typeof(System.Drawing.FontConverter.FontNameConverter)), Description("Gets or sets the primary font name."), RefreshProperties(RefreshProperties.Repaint)]
        public string Name
        {
            get
            {
                return this.fontInfo.FontName;
            }
            set
            {
                this.fontInfo.FontName = value;
            }
        }

        [DefaultValue(false), RefreshProperties(RefreshProperties.Repaint), NotifyParentProperty(true), Description("Gets or sets a value that indicates whether the font is italic.")]
        public bool Italic
        {
            get
            {
                return this.fontInfo.IsItalic;
            }
            set
            {
                this.fontInfo.IsItalic = value;
            }
        }


        /// <summary>
        /// Reads and writes the settings object's FontNames array directly, so whether the caller
        /// gets a shared array depends on that object.
        /// </summary>
        [TypeConverter(typeof(FontNamesConverter)), RefreshProperties(RefreshProperties.Repaint), NotifyParentProperty(true), Description("Gets or sets an ordered array of font names.")]
        public string[] Names
        {
            get
            {
                return this.fontInfo.FontNames;
            }
            set
            {
                this.fontInfo.FontNames = value;
            }
        }

        [NotifyParentProperty(true), Description("Gets or sets a value that indicates whether the text is overlined."), DefaultValue(false), RefreshProperties(RefreshProperties.Repaint)]
        public bool Overline
        {
            get
            {
                return this.fontInfo.IsOverline;
            }
            set
            {
                this.fontInfo.IsOverline = value;
            }
        }

        /// <summary>
        /// FontUnit is a struct, so the getter returns a value. The empty-string default marks an
        /// unset size, and ToString treats that case as empty.
        /// </summary>
        [Description("Gets or sets the font size."), DefaultValue(typeof(FontUnit), ""), RefreshProperties(RefreshProperties.Repaint), NotifyParentProperty(true)]
        public FontUnit Size
        {
            get
            {
                return this.fontInfo.FontSize;
            }
            set
            {
                this.fontInfo.FontSize = value;
            }
        }

        [NotifyParentProperty(true), Description("Gets or sets a value that indicates if text displays with a line through the middle. "), RefreshProperties(RefreshProperties.Repaint), DefaultValue(false)]
        public bool Strikeout
        {
            get
            {
                return this.fontInfo.IsStrikeout;
            }
            set
            {
                this.fontInfo.IsStrikeout = value;
            }
        }

        [RefreshProperties(RefreshProperties.Repaint), DefaultValue(false), NotifyParentProperty(true), Description("Gets or sets a value that indicates whether the text is underlined.")]
        public bool Underline
        {
            get
            {
                return this.fontInfo.IsUnderline;
            }
            set
            {
                this.fontInfo.IsUnderline = value;
            }
        }
    }
}

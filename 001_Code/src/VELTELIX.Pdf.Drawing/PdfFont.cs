using System;
using Pdf.Internal;
using System.ComponentModel;
using System.Drawing;

namespace VELTELIX.Pdf.Drawing
{
    using FontMetrics = global::Pdf.Internal.FontMetrics;
    /// <summary>
    /// Represents a font used to draw text.    
    /// </summary>
    public class PdfFont : PdfObject
    {
        FontSpecification fontSpec;
        PdfFontBase fontInfo;
        FontSpecification subsetFontSpec;
        internal const string DefaultFontName = "Arial" ;
        internal const float DefaultFontSize = 12 ;
        internal static PdfFont Create( string fontName, float? fontSize, FontStyle? fontStyle, bool flag )
        {
            if ( string.IsNullOrEmpty(fontName) ) fontName = DefaultFontName;
            if ( ! fontSize.HasValue )
            {
                fontSize = DefaultFontSize;
            }
            if ( ! fontStyle.HasValue )
            {
                fontStyle = FontStyle.Regular;
            }
            var spec = new FontSpecification( fontName, ( fontStyle.Value & FontStyle.Bold ) != 0 , ( fontStyle.Value & FontStyle.Italic ) != 0 , flag ) ;
            return new PdfFont( spec, fontSize.Value ) ;
        }
        float? size;
        private PdfFont( FontSpecification spec, PdfFontBase info, float? fontSize)
        {
            fontSpec = spec;
            size = fontSize;
            fontInfo = info;
        }

        internal PdfFont Copy()
        {
            return new PdfFont( fontSpec, fontInfo, size) ;
        }

        /// <summary>
        /// Creates a new PdfFont from the specified System.Drawing.Font object.
        /// </summary>
        /// <param name="font">The System.Drawing.Font object to convert from.</param>
        public PdfFont(Font font)
            : this(new FontSpecification(font), font.Size)
        {
        }

        /// <summary>
        /// Creates a new PdfFont with the specified name, size and style.
        /// </summary>
        /// <param name="fontName">The name of the font.</param>
        /// <param name="fontSize">The size of the font.</param>
        /// <param name="fontStyle">The style of the font.</param>
        public PdfFont( string fontName, float fontSize, FontStyle fontStyle )
            : this( new FontSpecification( fontName, ( fontStyle & FontStyle.Bold ) != 0 , ( fontStyle & FontStyle.Italic ) != 0 , false ), fontSize )
        {
        }

        /// <summary>
        /// Creates a new PdfFont of the specified size.
        /// </summary>
        /// <param name="fontName">The name of the font.</param>
        /// <param name="fontSize">The size of the font.</param>
        public PdfFont(string fontName, float fontSize)
            : this(fontName, fontSize, FontStyle.Regular)
        {
        }

        /// <summary>
        /// Creates an PdfFont that represents the Arial font
        /// with a size of 12 points.
        /// </summary>
        public PdfFont()
            : this("Arial", 12)
        {
            size = null;
        }

        internal PdfFont(FontSpecification spec, float fontSize)
        {
            fontSpec = spec;
            fontInfo = GdiFontLoader.LoadCachedFont(spec);
            size = fontSize;
        }

        internal PdfFont( PdfDictionary dictionary, float fontSize )
            :base(dictionary)
        {
            this.fontInfo = GdiFontLoader.LoadCachedProgram(dictionary);
            this.fontSpec = this.fontInfo.Descriptor;
            size = fontSize;
        }

        PdfFont( PdfFont source, FontMetrics metrics )
        {
            fontInfo = metrics;
            fontSpec = source.subsetFontSpec ?? source.fontSpec; // a subset's name without its tag, as the system font is loaded
            size = source.size;
        }

        /// <summary>
        /// Gets or sets the name of the font.
        /// </summary>
        [Description("Gets or sets the name of the font.")]
        [DefaultValue(null)]
        public string Name
        {
            get
            {
                return fontSpec.FamilyName ;
            }
            set
            {
                if ( string.IsNullOrEmpty(value) )
                {
                    throw new ArgumentException("Font name can not be empty.") ;
                }
                if ( Name != value )
                {
                    this.fontSpec = this.fontSpec.WithFamilyName(value);
                    this.fontInfo = GdiFontLoader.LoadCachedFont(this.fontSpec);
                }
            }
        }

        /// <summary>
        /// Gets the style information for this font.
        /// </summary>
        public FontStyle Style
        {
            get
            {
                FontStyle fontStyle = FontStyle.Regular;
                if( this.Bold)
                {
                    fontStyle |= FontStyle.Bold;
                }
                if (this.Italic)
                {
                    fontStyle |= FontStyle.Italic;
                }
                return fontStyle;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this font is bold.
        /// </summary>
        [Description("Gets a value that indicates whether this font is bold.")]
        [DefaultValue(false)]
        public bool Bold
        {
            get
            {
                return fontSpec.IsBold;
            }
            set
            {
                if (this.Bold != value)
                {
                    this.fontSpec = this.fontSpec.WithBold(value);
                    this.fontInfo = GdiFontLoader.LoadCachedFont(this.fontSpec);
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this font is italic.
        /// </summary>
        [Description("Gets a value that indicates whether this font is italic.")]
        [DefaultValue(false)]
        public bool Italic
        {
            get
            {
                return fontSpec.IsItalic;
            }
            set
            {
                if (this.Italic != value)
                {
                    this.fontSpec = this.fontSpec.WithItalic(value);
                    this.fontInfo = GdiFontLoader.LoadCachedFont(this.fontSpec);
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        [Description("Gets or sets the font size.")]
        [DefaultValue(DefaultFontSize)]
        public float Size
        {
            get
            {
                if (this.size.HasValue)
                {
                    return this.size.Value;
                }
                return DefaultFontSize;
            }
            set
            {
                if (this.size != value)
                {
                    this.size = value;
                }
            }
        }

        internal bool HasExplicitSize()
        {
            return this.size.HasValue ;
        }

        internal float GetHeight()
        {
            return this.fontInfo.BoundingBox.Height;
        }

        internal PdfFontBase GetFontInfo()
        {
            return this.fontInfo;
        }

        internal FontSpecification GetFontSpec()
        {
            return this.fontSpec;
        }

        internal Font ToDrawingFont()
        {
            return this.fontSpec.ToFont(this.Size);
        }

        internal PdfFont Resolve()
        {
            if (this.fontInfo is FontMetrics)
            {
                return this;
            }
            FontSpecification spec = this.fontSpec;
            if (this.fontInfo.IsSubset && this.subsetFontSpec == null)
            {
                string baseName = this.fontInfo.BaseName;
                this.subsetFontSpec = fontSpec.WithFamilyName(baseName);
            }
            if (subsetFontSpec != null)
            {
                spec = subsetFontSpec;
            }
            FontMetrics metrics = GdiFontLoader.LoadCachedFont(spec);
            return new PdfFont(this, metrics);
        }

        /// <summary>
        /// Returns a string that contains the name and size of the font.
        /// </summary>
        /// <returns>The name and size of the font.</returns>
        public override string ToString()
        {
            return string.Format("{0}, {1}", Name, this.Size);
        }
    }
}

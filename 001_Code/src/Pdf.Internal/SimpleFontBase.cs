/*
 * Supplies widths, metrics and a code-to-Unicode codec for single-byte fonts, working from either
 * a font dictionary or a font program. The program is resolved from the BaseFont name on first
 * use, with any prefix up to '+' removed, and resolution is tried only once. CreateMetrics prefers
 * the program and otherwise reads the FontDescriptor; either way it sets the average and missing
 * widths that GetCharWidth falls back on. Widths are built on the first call, from FirstChar,
 * LastChar and Widths when both bounds are present, or else from the program's glyph widths for
 * codes 0 to 255 through the font's encoding.
 */
namespace Pdf.Internal
{
    /// <summary>
    /// Simple font type that parses TrueType/Type1 fonts.
    /// </summary>
    internal abstract class SimpleFontBase : PdfFontBase
    {
        /// <summary>
        /// Resolved at most once. programLoaded separates "not tried yet" from "tried and found
        /// nothing".
        /// </summary>
        private FontProgram program;
        private bool programLoaded;
        private System.Collections.Generic.Dictionary<int, float> widths;
        /// <summary>
        /// averageWidth and missingWidth are set only by CreateMetrics and stay 0 until it runs.
        /// </summary>
        private float averageWidth;
        private float missingWidth;
        /// <summary>
        /// Construct with a font dictioanry.
        /// </summary>
        public SimpleFontBase(PdfDictionary fontDictionary) : base(fontDictionary)
        {
        }
        /// <summary>
        /// Construct from a font program.
        /// </summary>
        public SimpleFontBase(FontProgram fontProgram)
        {
            this.program = fontProgram;
            this.programLoaded = true;
        }
        protected FontProgram Program
        {
            get
            {
                if (!this.programLoaded)
                {
                    string rawname = FontDictionary.GetString("BaseFont");
                    if (!string.IsNullOrEmpty(rawname))
                    {
                        // Strips everything through the first '+'. For example, ABCDEF+SomeFont
                        // becomes SomeFont.
                        int idx = rawname.IndexOf("+");
                        if (idx >= 0)
                        {
                            rawname = rawname.Substring(idx + 1);
                        }
                        this.program = FontProgram.FromName(rawname);
                    }
                    // Marked as loaded even when BaseFont is missing or no program matches, so the
                    // lookup is not retried.
                    this.programLoaded = true;
                }
                return this.program;
            }
        }
        protected override global::FontMetrics CreateMetrics()
        {
            if (this.Program != null)
            {
                // With a program, its average width serves as both fallbacks.
                this.averageWidth = this.missingWidth = this.Program.GetAverageWidth();
                return new ProgramMetrics(this.Program);
            }
            else
            {
                PdfDictionary descriptor = FontDictionary.GetDictionary<PdfDictionary>("FontDescriptor", true);
                // Without a program, the descriptor values are used, each defaulting to 0.
                this.averageWidth = descriptor.GetFloat("AvgWidth", 0);
                this.missingWidth = descriptor.GetFloat("MissingWidth", 0);
                return new DescriptorMetrics(descriptor);
            }
        }
        protected override CharCodec CreateToUnicodeMap()
        {
            if (FontDictionary != null)
            {
                PdfObject2 encoding = FontDictionary["Encoding"];
                // A named encoding maps to a registered built-in encoding, or to null if the name
                // is unknown. A dictionary encoding is combined with the program-derived base
                // encoding.
                if (encoding is PdfName)
                {
                    return GlyphEncoding.GetEncodingByName(encoding.ToString());
                }
                if (encoding is PdfDictionary)
                {
                    GlyphEncoding firstEncoding = this.CreateProgramEncoding();
                    return new DescendantEncoding(firstEncoding, (PdfDictionary)encoding);
                }
            }
            else
            {
                return GlyphEncoding.Empty;
            }
            // An Encoding value that is neither a name nor a dictionary yields null.
            return null;
        }
        protected virtual GlyphEncoding CreateProgramEncoding()
        {
            // The base returns null; Type1Font overrides this to derive an encoding from its
            // program.
            return null;
        }
        /// <summary>
        /// Overload form super.
        /// </summary>
        public override float GetCharWidth(int code)
        {
            // Get width for this character
            if (this.widths == null)
            {
                this.widths = new System.Collections.Generic.Dictionary<int, float>();
                int first_char = -1, last_char = -1;
                if (FontDictionary != null)
                {
                    first_char = FontDictionary.GetInt("FirstChar", -1);
                    last_char = FontDictionary.GetInt("LastChar", -1);
                }
                // Both FirstChar and LastChar must be present. For example, FirstChar 32, LastChar
                // 34 and Widths [250 300 350] give code 33 a width of 300. The Count check stops
                // early if Widths is shorter than the range.
                if (first_char >= 0 && last_char >= 0)
                {
                    PdfArray ws = FontDictionary.GetDictionary<PdfArray>("Widths");
                    if (ws != null)
                    {
                        for (int c = first_char; c <= last_char && c - first_char < ws.Count; c++)
                        {
                            this.widths[c] = ((PdfNumber)ws[c - first_char]).FloatValue;
                        }
                    }
                }
                else
                {
                    FontProgram font = this.Program;
                    if (font != null)
                    {
                        // The codec is cast to GlyphEncoding, so any other codec type throws here.
                        GlyphEncoding encoding = (GlyphEncoding)this.ToUnicodeMap;
                        for (int c = 0; c <= 255; c++)
                        {
                            string glyph_name = encoding.GetGlyphName(c);
                            this.widths[c] = font.GetGlyphWidth(glyph_name);
                        }
                    }
                }
            }
            float result = 0;
            if (!this.widths.TryGetValue(code, out result))
            {
                // A code without an entry gets missingWidth when it is positive, otherwise
                // averageWidth.
                if (this.missingWidth > 0)
                {
                    result = this.missingWidth;
                }
                else
                {
                    result = this.averageWidth;
                }
            }
            return result;
        }
    }
}

/*
 * Builds a Type 1 font from a font dictionary or from a given program, derives its base encoding
 * from that program, and computes glyph boxes from the program's glyph data.
 */
using VELTELIX.Pdf.Drawing;
using System.Drawing;
namespace Pdf.Internal
{
    internal class Type1Font : SimpleFontBase
    {
        public Type1Font(PdfDictionary fontDictionary) : base(fontDictionary)
        {
        }
        /// <summary>
        /// Use an external font program to create the font.
        /// </summary>
        public Type1Font(FontProgram fontProgram) : base(fontProgram)
        {
        }
        protected override GlyphEncoding CreateProgramEncoding()
        {
            FontProgram font = this.Program;
            // Without a loaded program there is no derived base encoding, and null is returned.
            if (font != null)
            {
                return new ProgramEncoding(font);
            }
            return null;
        }
        /// <summary>
        /// Compute text element.
        /// </summary>
        public FloatQuad GetGlyphBox(CharCodec codec, int code)
        {
            string glyph_name = null;
            GlyphEncoding encoding = codec as GlyphEncoding;
            if (encoding != null)
            {
                // The code is treated as a Unicode char and mapped to a glyph name through the
                // shared glyph list. With a codec that is not a glyph encoding, the name stays
                // null and only the code is passed on.
                glyph_name = encoding.GetGlyphNameForChar((char)code);
            }
            FontProgram program = this.Program;
            GlyphInfo glyph = program != null ? program.GetGlyph(glyph_name, code) : null;
            if (glyph != null)
            {
                RectangleF r = glyph.BoundingBox;
                // Packs the glyph width with the box bottom, the negated Y and the negated X. For
                // example, a box at X 10, Y 20 with height 30 gives 50, -20 and -10.
                return new FloatQuad(glyph.Width, r.Bottom, -r.Y, -r.X);
            }
            else
            {
                // An all-zero quad is returned when there is no program or no glyph.
                return new FloatQuad(0, 0, 0, 0);
            }
        }
    }
}

/*
 * Maps character codes to glyphs by handing each one to the wrapped FontMetrics, and only through
 * direct calls to MapCode. The CharCodec route of reading codes out of a byte array is not
 * available.
 */
using System;
using System.Text;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    //====================================================================
    // Pdf.Internal.CodeMapDecoder
    //
    // Maps character codes through the font
    //====================================================================
    internal class CodeMapDecoder : CharCodec
    {
        //--------------------------------------------------------
        // Private Data
        private FontMetrics font;

        //--------------------------------------------------------
        // ctor:
        public CodeMapDecoder(FontMetrics val)
        {
            // The font is set once here, and every MapCode call goes through it.
            font = val;
        }

        //--------------------------------------------------------
        // ReadCharCode
        internal override int ReadCharCode(byte[] code, ref int ofs, StringBuilder glyphsBuilder)
        {
            // Always throws, so this codec must not be given to code that decodes byte strings
            // through ReadCharCode; ofs and glyphsBuilder are left untouched.
            throw new System.InvalidOperationException();
        }

        //--------------------------------------------------------
        // MapCode
        public int MapCode(int start, char start_left, char start_right)
        {
            // Passes the code and both chars unchanged to FontMetrics.ToGlyph and returns whatever
            // it gives back.
            return font.ToGlyph(start, start_left, start_right);
        }
    }
}

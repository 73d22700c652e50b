/*
 * Creates the font object for PDF fonts whose Subtype is TrueType, as chosen in
 * GdiFontLoader.CreateFont, and otherwise keeps the SimpleFontBase behavior.
 */
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
    //===========================================================
    // Pdf.Internal.TrueTypeFont
    // TrueType font extractor
    //===========================================================
    internal class TrueTypeFont : SimpleFontBase
    {
        //--------------------------------------------------------
        // ctor:
        public TrueTypeFont(PdfDictionary ed)
            :
            base(ed)
        {
        }

        //--------------------------------------------------------
        // CreateToUnicodeMap
        //--------------------------------------------------------
        protected override CharCodec CreateToUnicodeMap()
        {
            // Create a decoding context
            CharCodec dir = base.CreateToUnicodeMap();
            // The map built by SimpleFontBase is returned as is when there is one.
            if (dir != null) return dir;

            // If there is none, null is returned, so callers must handle a TrueType font with no
            // Unicode map.
            return null;
        }
    }
}

/*
 * Reads a composite font's first descendant font dictionary and takes from it the CID system
 * registry, the ordering and the default width, which later drive code-to-Unicode mapping and
 * per-code widths. The constructor must run first, because CreateMetrics, CreateToUnicodeMap and
 * GetCharWidth all read the descendant dictionary or the fields it sets. Widths are parsed on
 * demand from the descendant's W array and cached per code, so each code's scan happens once.
 */
namespace Pdf.Internal
{
    /// <summary>
    /// Font type that parses CIDFontType0/Type2.
    /// </summary>
    internal abstract class CidFontBase : PdfFontBase
    {
        /// <summary>
        /// Set once in the constructor from the first DescendantFonts entry. Later lookups of
        /// FontDescriptor and W read from it rather than from the top-level dictionary.
        /// </summary>
        private PdfDictionary descendantFont;
        private string registry;
        private string ordering;
        private float defaultWidth;
        /// <summary>
        /// Created on the first width request. It caches found widths and default-width fallbacks
        /// alike, so each code is scanned at most once.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, float> widths;
        public CidFontBase(PdfDictionary fontDictionary) : base(fontDictionary)
        {
            PdfArray descendants = FontDictionary.GetDictionary<PdfArray>("DescendantFonts");
            this.descendantFont = GetDescendantFont(fontDictionary);
            PdfDictionary info = this.descendantFont.GetDictionary<PdfDictionary>("CIDSystemInfo");
            if (info != null)
            {
                this.registry = info.GetString("Registry");
                this.ordering = info.GetString("Ordering");
            }
            else
            {
                this.registry = null;
                this.ordering = null;
            }
            // DW falls back to 1000 when absent, so a code not covered by W gets that width.
            this.defaultWidth = this.descendantFont.GetFloat("DW", 1000);
        }
        protected CidFontBase()
        {
        }
        /// <summary>
        /// Get the descendant font dictionary from the font dictionary.
        /// </summary>
        public static PdfDictionary GetDescendantFont(PdfDictionary fontDictionary)
        {
            PdfArray arr = fontDictionary.GetDictionary<PdfArray>("DescendantFonts", false);
            // Only the first array element is used; a missing or empty array gives null.
            if (arr != null && arr.Count >= 1)
            {
                fontDictionary = arr[0].Resolved as PdfDictionary;
                // The resolved entry is accepted only when its Type is Font; otherwise null is
                // returned.
                if (fontDictionary.TypeName == "Font")
                {
                    return fontDictionary;
                }
            }
            return null;
        }
        protected override global::FontMetrics CreateMetrics()
        {
            PdfDictionary descriptor = this.descendantFont.GetDictionary<PdfDictionary>("FontDescriptor", true);
            return new DescriptorMetrics(descriptor);
        }
        protected override CharCodec CreateToUnicodeMap()
        {
            PdfObject2 encoding = FontDictionary["Encoding"];
            CMap charMap = null;
            // An embedded CMap stream is used first. A named encoding is loaded by name, except
            // the two Identity names, which leave charMap null.
            if (encoding is PdfStream)
            {
                charMap = new CMap(((PdfStream)encoding).DecodedData);
            }
            else
            {
                string encodingName = encoding.ToString();
                if (encodingName != "Identity-H" && encodingName != "Identity-V")
                {
                    charMap = CMap.Load(encodingName);
                }
            }
            // For the four orderings listed under this registry, a CMap named
            // registry-ordering-UCS2 is loaded and paired with charMap. For example, ordering
            // Japan1 gives the name registry + "-Japan1-UCS2". Every other font reads two-byte
            // big-endian codes as UTF-16.
            if (this.registry == "Adobe" && (this.ordering == "GB1" || this.ordering == "CNS1" || this.ordering == "Japan1" || this.ordering == "Korea1"))
            {
                string fileName = this.registry + "-" + this.ordering + "-UCS2";
                CMap to_unicode = CMap.Load(fileName);
                return new SurrogatePairDecoder(charMap, to_unicode);
            }
            else
            {
                return new Ucs2CharCodec();
            }
        }
        /// <summary>
        /// Overload from super.
        /// </summary>
        public override float GetCharWidth(int code)
        {
            if (this.widths == null)
            {
                this.widths = new System.Collections.Generic.Dictionary<int, float>();
            }
            float result;
            if (this.widths.TryGetValue(code, out result))
            {
                return result;
            }
            result = this.defaultWidth;
            // W mixes two forms. The form c [w1 w2 ...] gives widths for consecutive codes
            // starting at c, and c1 c2 w gives one width for all of c1..c2. The loop does not stop
            // at a match, so a later entry covering the same code replaces an earlier one.
            PdfArray ws = this.descendantFont.GetDictionary<PdfArray>("W", false);
            if (ws != null)
            {
                for (int i = 0; i < ws.Count - 1; i++)
                {
                    int c1 = ((PdfNumber)ws[i]).IntValue;
                    PdfObject2 next = ws[i + 1];
                    if (next is PdfArray)
                    {
                        PdfArray wi = (PdfArray)next;
                        // Uses long so that code - c1 cannot overflow. Example: c1 = 10 with a
                        // three-width array covers codes 10 to 12, and code 11 gives j = 1, the
                        // second width.
                        long j = (long)code - c1;
                        if (j >= 0 && j < wi.Count)
                        {
                            result = ((PdfNumber)wi[(int)j]).FloatValue;
                        }
                    }
                    else
                    {
                        // A range entry needs three items. If its width would lie past the end,
                        // scanning stops and the width found so far is kept.
                        if (i + 2 >= ws.Count)
                        {
                            break;
                        }
                        int c2 = ((PdfNumber)next).IntValue;
                        if (code >= c1 && code <= c2)
                        {
                            result = ((PdfNumber)ws[i + 2]).FloatValue;
                        }
                        // Together with the step below and the loop increment, this moves i past
                        // c1 c2 w. For the array form only the lower step runs, which skips c and
                        // its array.
                        i++;
                    }
                    i++;
                }
            }
            // Stores the result even when it is only the default width.
            this.widths[code] = result;
            return result;
        }
    }
}

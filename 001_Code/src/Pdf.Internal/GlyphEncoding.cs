/*
 * Maps single-byte character codes to glyph names and glyph names to Unicode text, in both
 * directions, for simple-font encodings. A static constructor loads two glyph lists from an
 * embedded zip into shared name-to-text and text-to-name tables, adds a few fixed entries, and
 * registers four built-in encodings by name. Each instance keeps its own two-way tables of codes
 * and glyph names, which subclasses fill through AddMapping or MergeMappings. Decoding reads one
 * byte, resolves its glyph name to text and appends that text, using '?' for empty text. Names
 * missing from the lists are decoded from uniXXXX, x- or a-number, or base.suffix forms and then
 * cached.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
namespace Pdf.Internal
{
    /// <summary>
    /// Font encoding base. Declare interface that let you get string for a code.
    /// </summary>
    internal abstract class GlyphEncoding : CharCodec
    {
        /// <summary>
        /// Shared table from glyph name to Unicode text. It also caches names decoded by
        /// ResolveGlyphText, so it grows at runtime.
        /// </summary>
        private static Dictionary<string, string> glyphTexts;
        /// <summary>
        /// The reverse of glyphTexts. Only the first glyph name seen for a given text is kept.
        /// </summary>
        private static Dictionary<string, string> glyphNamesByText;
        public static readonly EmptyEncoding Empty;
        public static readonly StandardEncoding Standard;
        public static readonly SymbolEncoding Symbol;
        public static readonly ZapfDingbatsEncoding ZapfDingbats;
        /// <summary>
        /// Lookup table for GetEncodingByName, keyed by each encoding's Name and filled only in the
        /// static constructor.
        /// </summary>
        private static Dictionary<string, GlyphEncoding> encodings;
        private string name;
        /// <summary>
        /// Glyph name to string.
        /// </summary>
        static GlyphEncoding()
        {
            glyphTexts = new Dictionary<string, string>();
            glyphNamesByText = new Dictionary<string, string>();
            Empty = new EmptyEncoding();
            Standard = new StandardEncoding();
            Symbol = new SymbolEncoding();
            ZapfDingbats = new ZapfDingbatsEncoding();
            encodings = new Dictionary<string, GlyphEncoding>();
            // The second list is loaded after the first. For a name that appears in both, the
            // second file's text wins, while the text-to-name table keeps the first file's name.
            Stream stream = typeof(GlyphEncoding).Assembly.GetManifestResourceStream("VELTELIX.Pdf.Drawing.Encoding.glyphlist.zip");
            using (stream)
            {
                ZipArchive archive = new ZipArchive(stream);
                using (archive)
                {
                    LoadGlyphList(archive.GetEntryBytes("glyphlist.txt"));
                    LoadGlyphList(archive.GetEntryBytes("additional_glyphlist.txt"));
                }
            }
            // Set after loading so these fixed texts replace any list entries. .notdef maps to
            // empty text, which ReadCharCode turns into '?'.
            GlyphEncoding.glyphTexts[".notdef"] = "";
            GlyphEncoding.glyphTexts["fi"] = "fi";
            GlyphEncoding.glyphTexts["fl"] = "fl";
            GlyphEncoding.glyphTexts["ffi"] = "ffi";
            GlyphEncoding.glyphTexts["ff"] = "ff";
            GlyphEncoding.glyphTexts["pi"] = "pi";
            GlyphEncoding.encodings[GlyphEncoding.Symbol.Name] = GlyphEncoding.Symbol;
            GlyphEncoding.encodings[GlyphEncoding.Standard.Name] = GlyphEncoding.Standard;
            GlyphEncoding.encodings[GlyphEncoding.Empty.Name] = GlyphEncoding.Empty;
            GlyphEncoding.encodings[GlyphEncoding.ZapfDingbats.Name] = GlyphEncoding.ZapfDingbats;
        }
        public static GlyphEncoding GetEncodingByName(string encodingName)
        {
            GlyphEncoding result = null;
            // Returns null for an unknown name; a null name throws from the dictionary lookup.
            GlyphEncoding.encodings.TryGetValue(encodingName, out result);
            return result;
        }
        /// <summary>
        /// Parse internal glyph list from adove glyph list file.
        /// </summary>
        private static void LoadGlyphList(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            using (stream)
            {
                StreamReader reader = new StreamReader(stream);
                using (reader)
                {
                    string s;
                    while ((s = reader.ReadLine()) != null)
                    {
                        // Lines starting with # are skipped, as are lines without ';'.
                        if (s.StartsWith("#"))
                        {
                            continue;
                        }
                        int pos = s.IndexOf(';');
                        if (pos < 0)
                        {
                            continue;
                        }
                        // Each line has the form name;hex hex ..., and each hex value becomes one
                        // char. For example, name;0041 0042 gives "AB".
                        string glyphName = s.Substring(0, pos);
                        string codes = s.Substring(pos + 1);
                        string str = "";
                        string[] array = codes.Split(new char[] { ' ' });
                        for (int i = 0; i < array.Length; i++)
                        {
                            string code = array[i];
                            if (string.IsNullOrEmpty(code))
                            {
                                continue;
                            }
                            int c = int.Parse(code, NumberStyles.HexNumber);
                            str += ((char)c).ToString();
                        }
                        GlyphEncoding.glyphTexts[glyphName] = str;
                        if (!GlyphEncoding.glyphNamesByText.ContainsKey(str))
                        {
                            GlyphEncoding.glyphNamesByText[str] = glyphName;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Per-encoding tables that AddMapping keeps as inverses of each other; the last mapping
        /// for a code or a name wins.
        /// </summary>
        private Dictionary<int, string> glyphNamesByCode = new Dictionary<int, string>();
        private Dictionary<string, int> codesByGlyphName = new Dictionary<string, int>();
        /// <summary>
        /// Base that map glyphName to character.
        /// Construct.
        /// </summary>
        public GlyphEncoding(string name)
        {
            this.name = name;
        }
        public string Name
        {
            get
            {
                return this.name;
            }
        }
        protected void AddMapping(int code, string glyphName)
        {
            this.glyphNamesByCode[code] = glyphName;
            this.codesByGlyphName[glyphName] = code;
        }
        protected void MergeMappings(GlyphEncoding other)
        {
            ArrayHelper.MergeInto<string, int>(this.codesByGlyphName, other.codesByGlyphName);
            ArrayHelper.MergeInto<int, string>(this.glyphNamesByCode, other.glyphNamesByCode);
        }
        public int GetCodeForName(string glyphName)
        {
            int result;
            if (this.codesByGlyphName.TryGetValue(glyphName, out result))
            {
                return result;
            }
            // 0 is the not-found value. The glyph-encoding path of EncodedText treats a code of 0
            // as unmapped.
            return 0;
        }
        /// <summary>
        /// Look up this encoding for the glyph name of the specified code.
        /// </summary>
        public string GetGlyphName(int code)
        {
            string glyphName;
            this.glyphNamesByCode.TryGetValue(code, out glyphName);
            // An unmapped code falls back to the space glyph name rather than null.
            if (glyphName == null)
            {
                glyphName = "space";
            }
            return glyphName;
        }
        public string GetGlyphNameForChar(char c)
        {
            string glyphName;
            GlyphEncoding.glyphNamesByText.TryGetValue(c.ToString(), out glyphName);
            if (glyphName == null)
            {
                // A character missing from the glyph lists also falls back to space, so
                // GetCodeForName then looks up the code for space.
                glyphName = "space";
            }
            return glyphName;
        }
        /// <summary>
        /// Get the text for the code. It also support a basename + sufix scheme such as "mu.oldstyle".
        /// </summary>
        public string GetTextForCode(int code)
        {
            return GlyphEncoding.ResolveGlyphText(this.GetGlyphName(code));
        }
        /// <summary>
        /// Lookup the unicode text for a glyph name.
        /// </summary>
        public static string ResolveGlyphText(string glyphName)
        {
            // First look up our internal glyph list.
            string text = null;
            // Lookup order is the known table first, then the base name before the first '.', then
            // uniXXXX, then short x or a names. A name that matches none of these returns null.
            GlyphEncoding.glyphTexts.TryGetValue(glyphName, out text);
            if (text != null)
            {
                return text;
            }
            // If not existed, try to decode the string.
            try
            {
                int pos = glyphName.IndexOf('.');
                // A suffixed name resolves through its base, so A.sc resolves as A. A leading dot
                // at position 0 is not treated as a suffix.
                if (pos > 0)
                {
                    text = GlyphEncoding.ResolveGlyphText(glyphName.Substring(0, pos));
                }
                else
                {
                    if (glyphName.StartsWith("uni"))
                    {
                        int count = glyphName.Length;
                        StringBuilder sb = new StringBuilder();
                        // Reads four hex digits at a time after the uni prefix. For example,
                        // uni00410042 yields two chars, and a trailing group of fewer than four
                        // digits is ignored.
                        for (int i = 3; i + 4 <= count; i += 4)
                        {
                            int code = int.Parse(glyphName.Substring(i, 4), NumberStyles.HexNumber);
                            // Values in the surrogate range D800 to DFFF are dropped.
                            if (code <= 0xD7FF || code >= 0xE000)
                            {
                                sb.Append((char)code);
                            }
                        }
                        text = sb.ToString();
                        // Decoded results are cached in glyphTexts, so later lookups find them in
                        // the table.
                        GlyphEncoding.glyphTexts[glyphName] = text;
                    }
                    else if (glyphName.Length <= 4 && (glyphName.StartsWith("x") || glyphName.StartsWith("a")))
                    {
                        // Handles names of at most four chars: an x prefix is followed by hex
                        // digits, as in x1F, and an a prefix by decimal digits, as in a5.
                        int code = int.Parse(glyphName.Substring(1), (glyphName.StartsWith("x") ? NumberStyles.HexNumber : NumberStyles.Integer));
                        // Small codes are shifted. For example, a5 gives 5 + 161 = 166, x1F gives
                        // 31 + 163 = 194, and 127 becomes 196; other values are used unchanged.
                        if (code >= 0 && code <= 9)
                        {
                            code += 161;
                        }
                        else
                        {
                            if (code >= 10 && code < 32)
                            {
                                code += 163;
                            }
                            else
                            {
                                if (code == 127)
                                {
                                    code = 196;
                                }
                            }
                        }
                        text = ((char)code).ToString();
                        GlyphEncoding.glyphTexts[glyphName] = text;
                    }
                }
            }
            catch
            {
                // On any parse failure the glyph name itself becomes the text, uncached. For
                // example, abc fails to parse bc as decimal and yields "abc".
                text = glyphName;
            }
            return text;
        }
        internal override int ReadCharCode(byte[] data, ref int offset, StringBuilder text)
        {
            // Consumes exactly one byte, and the byte value is the returned code.
            int code = data[offset];
            string glyphName = this.GetTextForCode(code);
            offset++;
            if (string.IsNullOrEmpty(glyphName))
            {
                text.Append('?');
            }
            else
            {
                text.Append(glyphName);
            }
            return code;
        }
    }
}

/*
 * Maps one- or two-byte character codes to glyph names, then looks up glyph widths and vertical
 * advances from a font program, caching each result by glyph name. A string is measured by mapping
 * each character to a single-byte code and summing those widths. Average width and bounding box
 * are fetched on first use and kept in fields whose starting values, float.MinValue and
 * RectangleF.Empty, mean not yet loaded. The constructor keeps the font dictionary and picks its
 * FontDescriptor, or the font dictionary itself when no descriptor resolves.
 */
using Pdf.Internal;
using VELTELIX.Pdf.Drawing;
using System.Collections.Generic;
using System.Drawing;
namespace Pdf.Internal
{
    internal class CompositeFont : SimpleFontBase
    {
        /// <summary>
        /// The key is the code built by GetGlyphNameForCode: one byte, or two bytes read
        /// big-endian. A missing key yields a null glyph name.
        /// </summary>
        private Dictionary<int, string> glyphNamesByCode;
        /// <summary>
        /// Maps a single-character string to its code. A missing key yields 0, which MeasureText
        /// treats as unencodable.
        /// </summary>
        private Dictionary<string, int> codesByText;
        private FontProgram fontProgram;
        /// <summary>
        /// Keyed by glyph name rather than by code, so codes that share a glyph also share one
        /// cached width.
        /// </summary>
        private Dictionary<string, float> widthCache;
        private Dictionary<string, float> verticalAdvanceCache;
        private float averageWidth;
        private RectangleF boundingBox;
        private PdfMatrix fontMatrix;
        private PdfDictionary descriptor;
        private PdfDictionary fontDict;
        protected override GlyphEncoding CreateProgramEncoding()
        {
            return base.CreateProgramEncoding();
        }
        public CompositeFont(PdfDictionary fontDictionary) : base(fontDictionary)
        {
            this.glyphNamesByCode = new Dictionary<int, string>();
            this.codesByText = new Dictionary<string, int>();
            this.fontProgram = null;
            this.widthCache = new Dictionary<string, float>();
            this.verticalAdvanceCache = new Dictionary<string, float>();
            // GetAverageWidth tests for float.MinValue to decide whether the width is still
            // unloaded.
            this.averageWidth = float.MinValue;
            this.boundingBox = RectangleF.Empty;
            this.fontMatrix = null;
            this.descriptor = null;
            this.fontDict = null;
            this.fontDict = fontDictionary;
            // Falls back to the font dictionary itself when FontDescriptor does not resolve to a
            // dictionary.
            this.descriptor = this.fontDict["FontDescriptor"].Resolved as PdfDictionary;
            if (this.descriptor == null)
            {
                this.descriptor = this.fontDict;
            }
            PdfArray wThis = this.descriptor["DescendantFonts"].Resolved as PdfArray;
        }
        /// <summary>
        /// 计算一个编码字符的宽度。
        /// </summary>
        public float GetCodeWidth(byte[] data, int offset, int length)
        {
            string code = this.GetGlyphNameForCode(data, offset, length);
            // A code with no glyph name has width 0, unless data is the same array instance as
            // defaultCharBytes.
            if (code == null && !object.Equals(defaultCharBytes, data))
            {
                return 0;
            }
            float result = float.MinValue;
            // Each glyph name's width is read from the font program once and then served from the
            // cache.
            if (!this.widthCache.TryGetValue(code, out result))
            {
                result = this.fontProgram.GetGlyphWidth(code);
                this.widthCache[code] = result;
            }
            return result;
        }
        /// <summary>
        /// 计算一个字符的垂直横向宽度。
        /// </summary>
        public float GetVerticalAdvance(byte[] data, int offset, int length)
        {
            string code = this.GetGlyphNameForCode(data, offset, length);
            // A code with no glyph name has a vertical advance of 0.
            if (code == null)
            {
                return 0;
            }
            float result = float.MinValue;
            if (!this.verticalAdvanceCache.TryGetValue(code, out result))
            {
                result = this.fontProgram.GetGlyphVerticalAdvance(code);
                this.verticalAdvanceCache[code] = result;
            }
            return result;
        }
        private string GetGlyphNameForCode(byte[] data, int offset, int length)
        {
            // Codes longer than two bytes are not mapped and yield null.
            if (length > 2)
            {
                return null;
            }
            // Bytes are read big-endian. For data 0x01 0x02 with length 2, code = 1 * 256 + 2 =
            // 258.
            int code = data[offset] & 0xff;
            if (length == 2)
            {
                code = code * 256 + (data[offset + 1] & 0xff);
            }
            string name;
            this.glyphNamesByCode.TryGetValue(code, out name);
            return name;
        }
        /// <summary>
        /// 计算一组字符的宽度。
        /// </summary>
        public float MeasureText(string text)
        {
            float result = 0f;
            // Each UTF-16 unit is looked up on its own, so a surrogate pair is treated as two
            // separate units.
            for (int i = 0; i < text.Length; i++)
            {
                string c = text.Substring(i, 1);
                int code = this.GetCodeForText(c);
                // If any character has no code, the whole measurement returns 0 rather than a
                // partial sum.
                if (code == 0)
                {
                    return 0;
                }
                // Each character is measured as a one-byte code through GetCodeWidth, so it shares
                // that method's width cache.
                result += this.GetCodeWidth(new byte[] { (byte)code }, 0, 1);
            }
            return result;
        }
        private int GetCodeForText(string text)
        {
            int code;
            this.codesByText.TryGetValue(text, out code);
            return code;
        }
        /// <summary>
        /// 创建字体描述信息。
        /// </summary>
        public global::FontMetrics CreateProgramMetrics()
        {
            return new ProgramMetrics(this.fontProgram);
        }
        /// <summary>
        /// 获取字体的平均宽度。
        /// </summary>
        public float GetAverageWidth()
        {
            if (this.averageWidth == float.MinValue)
            {
                // Read from the font program only on the first call.
                this.averageWidth = this.fontProgram.GetAverageWidth();
            }
            return this.averageWidth;
        }
        /// <summary>
        /// 获取字体的边框。
        /// </summary>
        public RectangleF GetBoundingBox()
        {
            if (this.boundingBox == RectangleF.Empty)
            {
                this.boundingBox = this.fontProgram.BoundingBox;
            }
            return this.boundingBox;
        }
        /// <summary>
        /// 获取字体转换矩阵。
        /// </summary>
        public PdfMatrix GetFontMatrix()
        {
            return this.fontMatrix;
        }
        /// <summary>
        /// A one-byte array holding 32. GetCodeWidth compares the caller's array against this exact
        /// instance.
        /// </summary>
        private static byte[] defaultCharBytes = new byte[] { 32 };
    }
}

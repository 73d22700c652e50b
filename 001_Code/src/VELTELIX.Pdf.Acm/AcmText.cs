using VELTELIX.Pdf.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    using FontMetrics = global::Pdf.Internal.FontMetrics;

    /// <summary>
    /// A run of text. It is laid out word by word in the font of its style and wraps at the width of
    /// its block; a line feed in the text starts a new line.
    /// </summary>
    public class AcmText : AcmContent, IFormElement
    {
        private string text;

        public AcmText(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        // A length in glyph space units (1/1000 em) of a font of the given size (points), in inches.
        internal static float hrel(float fontSize, float units)
        {
            return AcmUnit.oyki(units * fontSize / 1000f);
        }

        // A length in inches in glyph space units of a font of the given size: the reverse of hrel.
        internal static float ScaleWidth(float fontSize, float width)
        {
            return AcmUnit.oykj(width) * 1000f / fontSize;
        }

        internal override void vypn(ContentRenderNode node)
        {
            if (string.IsNullOrEmpty(this.text)) return;
            AcmStyle style = this.iwgj();
            PdfFont font = PdfFont.Create(style.FontName, style.FontSize, style.FontStyle, false);
            FontMetrics metrics = (FontMetrics)font.GetFontInfo();
            float size = font.Size;
            float ascent = hrel(size, metrics.Metrics.Ascender);
            float descent = hrel(size, -metrics.Metrics.Descender);
            float lineHeight = ascent + descent + hrel(size, metrics.Metrics.LineGap);
            float spaceWidth = hrel(size, metrics.GetSpaceWidth());

            ContentFlow flow = node.Flow;
            string[] lines = this.text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) flow.FlushContent();
                string line = lines[i];
                int start = 0;
                while (start < line.Length)
                {
                    if (line[start] == ' ' || line[start] == '\t')
                    {
                        flow.AddOffset(spaceWidth, lineHeight);
                        start++;
                        continue;
                    }
                    int end = start;
                    while (end < line.Length && line[end] != ' ' && line[end] != '\t') end++;
                    string word = line.Substring(start, end - start);
                    flow.AddObject(word, MeasureWidth(metrics, size, word), ascent, descent, lineHeight);
                    start = end;
                }
            }
        }

        // The advance width of a word in inches.
        private static float MeasureWidth(FontMetrics metrics, float fontSize, string word)
        {
            char[] chars = word.ToCharArray();
            float units = 0;
            int index = 0;
            while (index < chars.Length)
            {
                FloatQuad glyph = metrics.ReadGlyphInfo(chars, ref index);
                units += glyph != null ? glyph.Left : metrics.Metrics.MissingWidth;
            }
            return hrel(fontSize, units);
        }
    }
}

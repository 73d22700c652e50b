using System;
using System.Collections.Generic;
using System.Drawing;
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
        private bool autoTrim = true;

        public AcmText(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        /// <summary>
        /// Whether white space at the start of the text is dropped where the text starts a line of its block
        /// (first in the block or after a block or a line break), and at its end where it ends the block.
        /// </summary>
        public bool AutoTrim
        {
            get { return this.autoTrim; }
            set { this.autoTrim = value; }
        }

        // True if no inline content comes before (after) this one on its line in its block.
        private bool AtBlockEdge(bool start)
        {
            for (AcmContent content = this; content.Parent != null && !content.IsBlock; content = content.Parent)
            {
                int index = content.ItemIndex + (start ? -1 : 1);
                if (index < 0 || index >= content.Parent.Children.Count) continue;
                AcmContent sibling = content.Parent.Children[index];
                return sibling.IsBlock || (start && sibling is AcmLineBreak);
            }
            return true;
        }

        // The width of the laid-out text: its widest line, in points.
        internal float GetLaidOutWidth()
        {
            float width = 0;
            foreach (RectangleF rectangle in this.GetLaidOutRectangles())
            {
                width = Math.Max(width, rectangle.Width);
            }
            return AcmUnit.InchesToPoints(width);
        }

        // The height of the laid-out text: the height of its lines, in points.
        internal float GetLaidOutHeight()
        {
            float height = 0;
            foreach (RectangleF rectangle in this.GetLaidOutRectangles())
            {
                height += rectangle.Height;
            }
            return AcmUnit.InchesToPoints(height);
        }

        private RectangleF[] GetLaidOutRectangles()
        {
            ContentRenderNode node = this.GetRenderNode();
            CellBorderBuilder[] runs = node == null ? null : node.GetPageRuns();
            List<RectangleF> rectangles = new List<RectangleF>();
            if (runs != null)
            {
                foreach (CellBorderBuilder run in runs) rectangles.AddRange(run.GetRectangles());
            }
            return rectangles.ToArray();
        }

        // A length in glyph space units (1/1000 em) of a font of the given size (points), in inches.
        internal static float GlyphUnitsToInches(float fontSize, float units)
        {
            return AcmUnit.PointsToInches(units * fontSize / 1000f);
        }

        // A length in inches in glyph space units of a font of the given size: the reverse of GlyphUnitsToInches.
        internal static float ScaleWidth(float fontSize, float width)
        {
            return AcmUnit.InchesToPoints(width) * 1000f / fontSize;
        }

        internal override void AddOwnItems(ContentRenderNode node)
        {
            if (string.IsNullOrEmpty(this.text)) return;
            AcmStyle style = this.GetEffectiveStyle();
            PdfFont font = PdfFont.Create(style.FontName, style.FontSize, style.FontStyle, false);
            FontMetrics metrics = (FontMetrics)font.GetFontInfo();
            float size = font.Size;
            float ascent = GlyphUnitsToInches(size, metrics.Metrics.Ascender);
            float descent = GlyphUnitsToInches(size, -metrics.Metrics.Descender);
            float lineHeight = style.LineHeight > 0 ? style.LineHeight.Value : ascent + descent + GlyphUnitsToInches(size, metrics.Metrics.LineGap);
            float spaceWidth = GlyphUnitsToInches(size, metrics.GetSpaceWidth());

            ContentFlow flow = node.Flow;
            string text = this.text.Replace("\r\n", "\n");
            if (this.autoTrim && this.AtBlockEdge(true)) text = text.TrimStart(' ', '\t');
            if (this.autoTrim && this.AtBlockEdge(false)) text = text.TrimEnd(' ', '\t');
            string[] lines = text.Split('\n');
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
            return GlyphUnitsToInches(fontSize, units);
        }
    }
}

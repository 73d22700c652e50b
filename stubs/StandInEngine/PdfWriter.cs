// Part of the stand-in for the native Chromium engine of VELTELIX.WebEngine (see StandInEngine.cs).
namespace StandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Prints a page's text blocks as a PDF: pages of the requested size (points), the text in Helvetica
    /// (bold for headings) wrapped to the width between the margins, a new page when a page is full.
    /// </summary>
    internal static class PdfWriter
    {
        private const float PointsPerPixel = 0.75f;

        public static byte[] Print(Page page, float pageWidth, float pageHeight, float left, float top, float right, float bottom)
        {
            if (pageWidth <= left + right || pageHeight <= top + bottom) throw new ArgumentException("The margins leave no room on the page.");
            List<string> contents = new List<string>();
            StringBuilder content = new StringBuilder();
            float y = pageHeight - top;
            foreach (Page.Block block in page.Blocks)
            {
                float size = block.FontSize * PointsPerPixel;
                float lineHeight = size * 1.25f;
                int maxChars = (int)((pageWidth - left - right) / (size / 2));
                foreach (string line in Page.Wrap(block.Text, maxChars))
                {
                    if (y - lineHeight < bottom && content.Length > 0)
                    {
                        contents.Add(content.ToString());
                        content.Length = 0;
                        y = pageHeight - top;
                    }
                    y -= lineHeight;
                    content.AppendFormat(CultureInfo.InvariantCulture, "BT /{0} {1:0.##} Tf {2:0.##} {3:0.##} Td ({4}) Tj ET\n",
                        block.Bold ? "F2" : "F1", size, left, y + (lineHeight - size), Escape(line));
                }
                y -= size / 2;
            }
            contents.Add(content.ToString());
            return Write(contents, pageWidth, pageHeight);
        }

        /// <summary>
        /// Prints the page cut into spans (top and height in CSS pixels): a PDF page per span, of the given size
        /// (points); a line whose top is in the span goes at ((left + x) * ptPerPx, (top + y - spanTop) * ptPerPx)
        /// from the page's top left corner, on the first page lower by its top margin (@page :first).
        /// </summary>
        public static byte[] PrintSpans(Page page, float pageWidth, float pageHeight, float ptPerPx, float left, float top, List<float[]> spans)
        {
            List<string> contents = new List<string>();
            // Chromium drops page margins that leave no content area: a first-page top margin that pushes the first
            // span off the page (a start past the output area, which the converter moved to the next page) is not used.
            float firstMargin = spans.Count > 0 && (top + spans[0][1]) * ptPerPx + page.FirstPageMarginTop > pageHeight ? 0 : page.FirstPageMarginTop;
            foreach (float[] span in spans)
            {
                StringBuilder content = new StringBuilder();
                foreach (Page.Block block in page.Blocks)
                {
                    float size = block.FontSize * ptPerPx;
                    for (int i = 0; i < block.Lines.Count; i++)
                    {
                        float y = block.LineTops[i];
                        if (y < span[0] || y >= span[0] + span[1]) continue;
                        float x = (left + block.Box.X) * ptPerPx;
                        float baseline = pageHeight - (top + y - span[0]) * ptPerPx - size - (contents.Count == 0 ? firstMargin : 0);
                        content.AppendFormat(CultureInfo.InvariantCulture, "BT /{0} {1:0.##} Tf {2:0.##} {3:0.##} Td ({4}) Tj ET\n",
                            block.Bold ? "F2" : "F1", size, x, baseline, Escape(block.Lines[i]));
                    }
                }
                contents.Add(content.ToString());
            }
            if (contents.Count == 0) contents.Add(string.Empty);
            return Write(contents, pageWidth, pageHeight);
        }

        private static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 32) sb.Append(' ');
                else if (c > 255) sb.Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static byte[] Write(List<string> pageContents, float width, float height)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            MemoryStream output = new MemoryStream();
            List<long> offsets = new List<long>();
            Action<string> raw = s => { byte[] b = latin1.GetBytes(s); output.Write(b, 0, b.Length); };
            Action<string> obj = s => { offsets.Add(output.Position); raw(string.Format("{0} 0 obj\n{1}\nendobj\n", offsets.Count, s)); };

            raw("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            int pageCount = pageContents.Count;
            // 1 catalog, 2 pages, 3-4 fonts, then a page and its content stream per page.
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < pageCount; i++) kids.AppendFormat("{0} 0 R ", 5 + 2 * i);
            obj("<< /Type /Catalog /Pages 2 0 R >>");
            obj(string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", kids.ToString().Trim(), pageCount));
            obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pageCount; i++)
            {
                obj(string.Format(CultureInfo.InvariantCulture,
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents {2} 0 R >>",
                    width, height, 6 + 2 * i));
                string stream = pageContents[i];
                obj(string.Format("<< /Length {0} >>\nstream\n{1}endstream", latin1.GetByteCount(stream), stream));
            }
            long xref = output.Position;
            StringBuilder table = new StringBuilder();
            table.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", offsets.Count + 1);
            foreach (long offset in offsets) table.AppendFormat("{0:0000000000} 00000 n \n", offset);
            table.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", offsets.Count + 1, xref);
            raw(table.ToString());
            return output.ToArray();
        }
    }
}

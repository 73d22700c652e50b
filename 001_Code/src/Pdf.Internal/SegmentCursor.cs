/*
 * Walks an array of layout spans, each with a header, a body and a footer band, to adjust a break
 * offset measured from an origin. Scan calls Step repeatedly. Step skips spans whose Bottom the
 * break position has reached, and otherwise either moves the break to a span's top or enters the
 * span as split, adding or removing footer and header heights depending on direction. index and
 * inside carry progress between calls, and ApplyBoundary adds header and footer heights for given
 * start and end rows.
 */
namespace Pdf.Internal
{
    internal class SegmentCursor
    {
        public SegmentCursor(LayoutSpan[] spans)
        {
            rows = spans;
        }
        
        /// <summary>
        /// The copy shares the rows array but has its own index and inside flag, so scanning the
        /// copy leaves this cursor where it was.
        /// </summary>
        public SegmentCursor Clone()
        {
            SegmentCursor copy = new SegmentCursor(rows);
            copy.index = index;
            copy.inside = inside;
            return copy;
        }
        
        public LayoutSpan this[int index]
        {
            get
            {
                return rows[index];
            }
        }
        
        public bool IsAtEnd()
        {
            return index >= rows.Length && !inside;
        }
        
        /// <summary>
        /// startIndex and endIndex stay -1 unless a span is entered. The adjusted offset is written
        /// back, while Step tests its position as origin plus the offset passed in.
        /// </summary>
        public void Scan(int origin, ref int offset, bool forward, out int startIndex, out int endIndex)
        {
            startIndex = -1;
            endIndex = -1;
            int current = offset;
            while (!IsAtEnd())
            {
                if (Step(origin, offset, ref current, forward, ref startIndex, ref endIndex))
                {
                    break;
                }
            }

            offset = current;
        }
        
        public void ApplyBoundary(int startRow, int endRow, int origin, ref int offset)
        {
            ApplyEdge(startRow, true, origin, ref offset);
            ApplyEdge(endRow, false, origin, ref offset);
        }

        private LayoutSpan[] rows;
        private int index = 0;
        private bool inside = false;
        /// <summary>
        /// Returns true when the scan should stop. Outside a span it clears the table's split flag,
        /// and then it either skips the span, moves the break to span.Top - origin, or enters the
        /// span and records it as the end row.
        /// </summary>
        private bool Step(int origin, int offset, ref int current, bool forward, ref int startIndex, ref int endIndex)
        {
            LayoutSpan span = rows[index];
            int position = origin + offset;
            if (!inside)
            {
                if (span.Table != null)
                    span.Table.HasPageBreakInside = false;
                if (position >= span.BodyTop)
                {
                    if (position >= span.Bottom)
                    {
                        index++;
                    }
                    else
                    {
                        // Example going forward, with Top 100, BodyTop 120, Bottom 500,
                        // FooterHeight 20, origin 0 and offset 300: the position lies in the body,
                        // so endIndex is this span and the offset becomes 320.
                        if (forward)
                        {
                            endIndex = index;
                            current += span.FooterHeight;
                            inside = true;
                            return true;
                        }

                        // Going backward with the same span and offset 130: 130 - 20 is below
                        // BodyTop 120 and Top 100 is past the origin, so the offset becomes 100
                        // and the whole span starts after the break. With offset 300 the footer is
                        // removed instead, giving 280.
                        if (position - span.FooterHeight < span.BodyTop && span.Top > origin)
                        {
                            current = span.Top - origin;
                            return true;
                        }

                        endIndex = index;
                        if (span.FooterHeight > 0)
                        {
                            current -= span.FooterHeight;
                            if (current < 0)
                                current = 0;
                        }
                        inside = true;
                        return true;
                    }
                }
                else
                {
                    // The position is above the body. A break inside the header moves to the span
                    // top when the span starts after origin. If the span starts at or before
                    // origin the break cannot move, so the span is entered and its table marked as
                    // split. A position not past Top leaves the offset unchanged and stops.
                    if (position > span.Top)
                    {
                        if (span.Top > origin)
                        {
                            current = span.Top - origin;
                        }
                        else
                        {
                            endIndex = index;
                            if (forward)
                                current += span.FooterHeight;
                            else
                            {
                                current -= span.FooterHeight;
                                if (current < 0)
                                    current = 0;
                            }
                            if (span.Table != null)
                                span.Table.HasPageBreakInside = true;
                            inside = true;
                        }
                    }

                    return true;
                }
            }
            else
            {
                // Inside a span, this span is the start row. Going backward, the header is taken
                // off first and the position is recomputed from the new offset; going forward, the
                // test uses the unchanged position.
                startIndex = index;
                if (forward)
                {
                    current += span.HeaderHeight;
                }
                else
                {
                    current -= span.HeaderHeight;
                    if (current < 0)
                        current = 0;
                    position = origin + current;
                }

                // If the position has reached the span's Bottom, the cursor leaves the span and
                // moves on. Otherwise the span is also the end row and its footer is applied.
                if (position >= span.Bottom)
                {
                    index++;
                    inside = false;
                }
                else
                {
                    endIndex = index;
                    if (forward)
                        current += span.FooterHeight;
                    else
                    {
                        current -= span.FooterHeight;
                        if (current < 0)
                            current = 0;
                    }
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Indices outside the array, such as the -1 that Scan leaves when no span is entered, are
        /// ignored. The start edge adds the header when the span straddles origin. The end edge
        /// adds the footer when the span straddles origin plus offset, using the offset already
        /// raised by the start edge, so the order in ApplyBoundary matters. For example, a start
        /// span with Top 0, Bottom 800 and header 30, at origin 500, adds 30.
        /// </summary>
        private void ApplyEdge(int rowIndex, bool isStart, int origin, ref int offset)
        {
            if (rowIndex < 0 || !(rowIndex < rows.Length))
                return;
            LayoutSpan span = rows[rowIndex];
            int position = origin + offset;
            if (isStart)
            {
                if (span.Top < origin && span.Bottom > origin)
                {
                    offset += span.HeaderHeight;
                }
            }
            else
            {
                if (span.Top < position && span.Bottom > position)
                {
                    offset += span.FooterHeight;
                }
            }

        }
    }
}

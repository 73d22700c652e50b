namespace Pdf.Internal
{
    internal class SegmentCursor
    {
        public SegmentCursor(LayoutSpan[] spans)
        {
            rows = spans;
        }
        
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
        private bool Step(int origin, int offset, ref int current, bool forward, ref int startIndex, ref int endIndex)
        {
            LayoutSpan span = rows[index];
            int position = origin + offset;
            if (!inside)
            {
                if (span.rwmg != null)
                    span.rwmg.rfex = false;
                if (position >= span.rwmc)
                {
                    if (position >= span.sicg)
                    {
                        index++;
                    }
                    else
                    {
                        if (forward)
                        {
                            endIndex = index;
                            current += span.rwmf;
                            inside = true;
                            return true;
                        }

                        if (position - span.rwmf < span.rwmc && span.sicf > origin)
                        {
                            current = span.sicf - origin;
                            return true;
                        }

                        endIndex = index;
                        if (span.rwmf > 0)
                        {
                            current -= span.rwmf;
                            if (current < 0)
                                current = 0;
                        }
                        inside = true;
                        return true;
                    }
                }
                else
                {
                    if (position > span.sicf)
                    {
                        if (span.sicf > origin)
                        {
                            current = span.sicf - origin;
                        }
                        else
                        {
                            endIndex = index;
                            if (forward)
                                current += span.rwmf;
                            else
                            {
                                current -= span.rwmf;
                                if (current < 0)
                                    current = 0;
                            }
                            if (span.rwmg != null)
                                span.rwmg.rfex = true;
                            inside = true;
                        }
                    }

                    return true;
                }
            }
            else
            {
                startIndex = index;
                if (forward)
                {
                    current += span.rwme;
                }
                else
                {
                    current -= span.rwme;
                    if (current < 0)
                        current = 0;
                    position = origin + current;
                }

                if (position >= span.sicg)
                {
                    index++;
                    inside = false;
                }
                else
                {
                    endIndex = index;
                    if (forward)
                        current += span.rwmf;
                    else
                    {
                        current -= span.rwmf;
                        if (current < 0)
                            current = 0;
                    }
                    return true;
                }
            }

            return false;
        }
        
        private void ApplyEdge(int rowIndex, bool isStart, int origin, ref int offset)
        {
            if (rowIndex < 0 || !(rowIndex < rows.Length))
                return;
            LayoutSpan span = rows[rowIndex];
            int position = origin + offset;
            if (isStart)
            {
                if (span.sicf < origin && span.sicg > origin)
                {
                    offset += span.rwme;
                }
            }
            else
            {
                if (span.sicf < position && span.sicg > position)
                {
                    offset += span.rwmf;
                }
            }

        }
    }
}

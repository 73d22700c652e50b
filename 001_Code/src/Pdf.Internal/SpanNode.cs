using System;
using System.Collections.Generic;

namespace Pdf.Internal
{
    /// <summary>
    /// Range in PDF page.
    /// </summary>
    internal class SpanNode : Interval
    {
        public SpanNode(HtmlBox box, int start, int end)
            : base(start, end)
        {
            InitFlag(box);
        }

        private void InitFlag(HtmlBox box)
        {
            if (box != null)
            {
                if (box.HasPageBreakInside) hasFlag = true;
            }
        }

        private bool hasFlag = false;
        public bool HasFlag { get { return hasFlag; } }
        protected List<SpanNode> children = new List<SpanNode>();

        public override Interval Clone()
        {
            SpanNode copy = new SpanNode(null, start, end);
            copy.children = new List<SpanNode>();
            for (int i = 0; i < children.Count; i++)
            {
                SpanNode child = children[i];
                SpanNode childCopy = (SpanNode)child.Clone();
                copy.children.Add(childCopy);
            }
            copy.hasFlag = hasFlag;
            return copy;
        }

        public void Insert(int depth, HtmlBox box, int start, int end)
        {
            depth++;
            if (start < base.start) start = base.start;
            if (end > base.end) end = base.end;
            if (start >= end) return;
            int startIndex = FindIndex(start);  //  Find first subrange that starts at or after start.
            int endIndex = FindIndex(end);  //  Find first subrange that starts at or after end.
            SpanNode startPrev = GetPrevious(startIndex);   //  Get previous subrange of that subrange.
            SpanNode endPrev = GetPrevious(endIndex);   //  Get previous subrange of that subrange.
            Insert(depth, box, start, end, startIndex, endIndex, startPrev, endPrev);
            if (children.Count == 1)
            {
                SpanNode child = children[0];
                if (child.start == base.start && child.end == base.end)
                {
                    //  If it's covering the whole range.
                    if (child.hasFlag) hasFlag = true;
                    children = child.children;
                }
            }
        }
        private void Insert(int depth, HtmlBox box, int start, int end, int startIndex, int endIndex, SpanNode startPrev, SpanNode endPrev)
        {
            depth++;
            if (TryInsert(depth, box, start, end, startIndex, endIndex, startPrev, endPrev))
            {
                return;
            }

            //  At this point, [start, end] does not fully fit into any subrange
            //  and should extend the prev following subrange.
            bool close = IsTooClose(depth, start, end, startPrev, endPrev);
            if (startPrev != null && start < startPrev.end)
            {
                if (close)
                {
                    //  Their height are too close, merge them.
                    start = startPrev.start;
                    startIndex--;
                    startPrev = GetPrevious(startIndex);
                }
                else
                {
                    //  extend the previous subrange to cover this new subrange.
                    start = startPrev.end;
                    startIndex = FindIndex(start);
                    startPrev = GetPrevious(startIndex);
                }
                if (TryInsert(depth, box, start, end, startIndex, endIndex, startPrev, endPrev)) return;
            }

            //  Now the range has been extended to cover the range start.
            //  Test to see if the range end covers that of the next range.
            if (endPrev != null && end > endPrev.start)
            {
                if (close)
                {
                    //  Their height are too close, merge them.
                    if (end < endPrev.end) end = endPrev.end;
                }
                else
                {
                    end = endPrev.start;
                    endIndex--;
                    endPrev = GetPrevious(endIndex);
                }
                if (TryInsert(depth, box, start, end, startIndex, endIndex, startPrev, endPrev)) return;
            }

            //  Add the subrange directly.
            Wrap(box, startIndex, endIndex, start, end);
        }
        private bool IsTooClose(int depth, int start, int end, SpanNode startPrev, SpanNode endPrev)
        {
            //  we do not do simplification on more than 100 levels.
            if (depth > 100) return false;

            //  this detects when we are dealing with text lines, and we
            //  would rather clip one than producing a non-existent overlap,
            //  which manifests itself as blank lines in the EMF-based image
            //  because the text is outside the clipping regions.
            if (startPrev != null) start = startPrev.start;
            if (endPrev != null && end < endPrev.end) end = endPrev.end;
            int threshold = ThreadScopedState.Current.PageNumber * 2 / 3;
            return (end - start) < UnitScale.ScaleUp(threshold);
        }
        private void Wrap(HtmlBox box, int startIndex, int endIndex, int start, int end)
        {
            SpanNode node = new SpanNode(box, start, end);
            for (int i = startIndex; i < endIndex; i++)
            {
                node.children.Add(children[i]);
            }
            children.RemoveRange(startIndex, endIndex - startIndex);
            children.Insert(startIndex, node);
        }
        private bool TryInsert(int depth, HtmlBox box, int start, int end, int startIndex, int endIndex, SpanNode startPrev, SpanNode endPrev)
        {
            depth++;
            if (startIndex == endIndex)
            {
                if (startPrev != null && start < startPrev.end)
                {
                    if (end <= startPrev.end)
                    {
                        //  The previous one completely contains this one.
                        startPrev.Insert(depth, box, start, end);
                        return true;
                    }
                    return false;
                }
                SpanNode node = new SpanNode(box, start, end);
                children.Insert(startIndex, node);
                return true;
            }

            if ((startIndex + 1) == endIndex)
            {
                if (start < endPrev.start)
                {
                    return false;
                }
                if (start == endPrev.start)
                {
                    if (end < endPrev.end)
                    {
                        // just add to that range
                        endPrev.Insert(depth, box, start, end);
                    }
                    else if (end > endPrev.end)
                    {
                        //  wrap the subrange into the new range.
                        SpanNode node = new SpanNode(box, start, end);
                        children.RemoveAt(endIndex - 1);
                        node.children.Add(endPrev);
                        children.Insert(endIndex - 1, node);
                    }
                    return true;
                }
            }
            else
            {
                //  Merge all intervals between, into one.
                if ((startPrev == null || start > startPrev.end) && end >= endPrev.end)
                {
                    Wrap(box, startIndex, endIndex, start, end);
                    return true;
                }
            }
            return false;
        }
        private SpanNode GetPrevious(int index)
        {
            return (index > 0) ? children[index - 1] : null;
        }
        protected int FindIndex(int position)
        {
            if (children.Count == 0)
            {
                return 0;
            }
            Interval last = children[children.Count - 1];
            if (position > last.start)
            {
                return children.Count;
            }
            int low = 0;
            int high = children.Count;
            while (low < high)
            {
                int mid = (low + high) / 2;
                int prevStart = -1, nextStart = int.MaxValue;
                if (mid > 0) prevStart = children[mid - 1].start;
                if (mid < children.Count) nextStart = children[mid].start;
                if (position > prevStart && position <= nextStart)
                {
                    return mid;
                }

                if (position <= prevStart) high = mid - 1;
                else low = mid + 1;
            }
            return low;
        }
        protected int ResolveEnd(int index, int position)
        {
            if (index > children.Count) return position;
            int prevEnd = 0;
            if (index > 0) prevEnd = children[index - 1].end;
            if (position < prevEnd)
            {
                SpanNode prev = children[index - 1];
                int childIndex = prev.FindIndex(position);
                return prev.ResolveEnd(childIndex, position);
            }

            //  at this point, prevEnd is the end of the previous subrange
            //  and it's <= position, try to find next subrange.
            int result = prevEnd;
            if (index < children.Count) result = children[index].start;
            return result;
        }

        public SpanNode[] SplitAt(int position, bool hitTest)
        {
            if (position < start || position >= end) return null;
            SpanNode node = this;
            int offset = 0;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].HasFlag)
                {
                    node = Flatten(node, i + offset);
                    offset += children[i].children.Count - 1;
                }
            }
            return node.SplitCore(position, hitTest);
        }
        private SpanNode Flatten(SpanNode source, int index)
        {
            SpanNode copy = (SpanNode)source.Clone();
            SpanNode child = source.children[index];
            copy.children.RemoveAt(index);
            for (int i = 0; i < child.children.Count; i++)
            {
                copy.children.Insert(index + i, child.children[i]);
            }
            return copy;
        }

        private SpanNode[] SplitCore(int position, bool hitTest)
        {
            if (children.Count == 0)
            {
                //  Fill the current one.
                return new SpanNode[]
                {
                    new SpanNode(null, start, position),
                    new SpanNode(null, position, end)
                };
            }

            //  Find the first subrange that starts at or after position.
            int index = FindIndex(position);
            if (index == 0)
            {
                //  No previous subrange
                return SplitAt(position, 0);
            }

            SpanNode prev = children[index - 1];
            if (position >= prev.end)
            {
                return SplitAt(position, index);
            }

            //  Test whether the split point is before or after subrange.
            if (prev.start > start)
            {
                return SplitAt(prev.start, index - 1);
            }

            //  At this point, the subrange is possibly overlapping this range.
            if (hitTest)
            {
                //  in hit test mode, don't do cutting
                return SplitAt(prev.start, index - 1);
            }
            else
            {
                //  recursively fill the current range with the subrange.
                SpanNode flattened = Flatten(this, index - 1);
                return flattened.SplitAt(position, hitTest);
            }
        }
        private SpanNode[] SplitAt(int position, int index)
        {
            SpanNode first = new SpanNode(null, start, position);
            for (int i = 0; i < index; i++)
            {
                first.children.Add(children[i]);
            }

            SpanNode second = new SpanNode(null, position, end);
            for (int i = index; i < children.Count; i++) second.children.Add(children[i]);
            return new SpanNode[]
            {
                first,
                second
            };
        }

        /// <summary>
        /// Returns the subrange that covers the given point.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="before">True - returns the subrange before
        /// that point if it exists, null otherwise.
        /// False - returns the subrange covering that point, or the
        /// next one after it if it exists, null otherwise.
        /// </param>
        /// <returns></returns>
        public SpanNode GetNeighbor(int position, bool before)
        {
            //  Find the first subrange that starts at or after position.
            int index = FindIndex(position);
            if (before)
            {
                if (index == 0) return null;
                return children[index - 1];
            }

            //  At this point, the result index will be index or index-1.
            if (index == children.Count) return null;
            SpanNode result = children[index];
            if (index > 0)
            {
                SpanNode prev = children[index - 1];
                if (position < prev.end) result = prev;
            }
            return result;
        }

        internal SpanNode[] ToArray()
        {
            return children.ToArray();
        }
    }
}

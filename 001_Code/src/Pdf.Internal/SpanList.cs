/*
 * Holds the vertical ranges of a page as a list of SpanView objects, kept in order so that
 * FindSpan can locate a position by binary search. The list starts as one open span running to
 * int.MaxValue. SetEnd closes it, and SplitAt, SplitSpan, ResizeSpan and MergeWithNext reshape the
 * ranges in place. ResizeSpan fits a span to a height while a SegmentCursor is scanned over it,
 * and BuildPages turns finished views into PageSlice entries. The private spans list is the only
 * shared state.
 */
using System.Collections.Generic;
using System.Drawing;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
    /// <summary>
    /// Represents a collection of SpanView, which covers
    /// a whole heights of a PDF page.
    /// </summary>
    internal class SpanList
    {
        /// <summary>
        /// The end value int.MaxValue marks the list as still open, which is what SetEnd tests for.
        /// </summary>
        public SpanList(int start)
        {
            //  Initializes the collection with a range.
            SpanView view = new SpanView(start, int.MaxValue);
            spans.Add(view);
        }

        public int Count { get { return spans.Count; } }
        public SpanView this[int index] { get { return spans[index]; } }

        public void CopyTo(List<SpanView> target)
        {
            target.AddRange(spans);
        }

        /// <summary>
        /// Removes all empty ranges at the beginning of the page.
        /// </summary>
        public void TrimLeadingEmpty()
        {
            // Stops at the first span with a nonzero length, and does nothing on an empty list.
            while (spans.Count > 0)
            {
                SpanView view = spans[0];
                if (view.Length == 0) spans.RemoveAt(0);
                else break;
            }
        }

        /// <summary>
        /// Truncates ranges so that it ends at the given position.
        /// </summary>
        /// <param name="position"></param>
        public void SetEnd(int position)
        {
            // An open list is split at position, and then every trailing span whose End lies
            // beyond position is removed.
            bool open = Count > 0 && this.spans[spans.Count - 1].End == int.MaxValue;
            if (open)
            {
                SplitAt(position);
                while (Count > 0)
                {
                    int index = Count - 1;
                    SpanView view = this[index];
                    if (view.End > position) spans.RemoveAt(index);
                    else break;
                }
            }
            else
            {
                //  Just shrink the last one.
                if (Count > 0)
                {
                    int index = Count - 1;
                    SpanView view = this[index];
                    // For a closed list, only the last span is touched: it is dropped if it starts
                    // after position, otherwise its End is set to position.
                    if (view.Start > position) spans.RemoveAt(index);
                    else view.End = position;
                }
            }
        }

        /// <summary>
        /// Returns the index of the span with Start &lt;= position &lt; End, or -1. For example,
        /// with spans [0,100) and [100,200), position 150 checks mid 0, moves low to 1 and returns
        /// 1, while position 200 returns -1. This requires the spans to be sorted and not to
        /// overlap.
        /// </summary>
        private int FindSpan(int position)
        {
            int low = 0;
            int high = spans.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                SpanView view = spans[mid];

                if (position >= view.Start)
                {
                    if (position < view.End) return mid;
                    low = mid + 1;
                }
                else
                {
                    high = mid - 1;
                }
            }
            return -1;
        }

        public SpanView SplitAt(int position)
        {
            int index = FindSpan(position);
            if (index >= 0) return SplitSpan(index, position, false);
            return null;
        }
        /// <summary>
        /// If SpanView.SplitAt returns null, the span stays as it is and is returned. Otherwise its
        /// parts replace it at the same index and the first part is returned.
        /// </summary>
        public SpanView SplitSpan(int index, int position, bool hitTest)
        {
            SpanView view = spans[index];
            SpanView[] parts = view.SplitAt(position, hitTest);
            if (parts != null)
            {
                spans.RemoveAt(index);
                spans.InsertRange(index, parts);
                return parts[0];
            }
            return view;
        }

        public void Apply(HtmlBox box, int start, int end)
        {
            // Empty or reversed ranges are ignored, and the box goes only to the span that
            // contains start.
            if (end <= start) return;
            int index = FindSpan(start);
            if (index < 0) return;
            spans[index].Apply(box, start, end);
        }

        public SpanNode GetNode(int position, bool before)
        {
            int index = FindSpan(position);
            if (index >= 0) return spans[index].GetNode(position, before);
            return null;
        }

        /// <summary>
        /// Views, images and pages are matched by the same index i, and a page is taken only when
        /// document is set and mode &lt;= 1.
        /// </summary>
        public static void BuildPages(List<Image> images, PdfDocument document, int mode, SpanView[] views, List<PageSlice> slices)
        {
            for (int i = 0; i < views.Length; i++)
            {
                SpanView view = views[i];
                PdfPage page = null;
                if (document != null && mode <= 1) page = document.Pages[i];
                Image image = null;
                if (images != null) image = images[i];
                PageSlice slice = new PageSlice(
                    view.Start,
                    view.Length,
                    view.Marker,
                    view.SourceStart,
                    view.SourceEnd,
                    page,
                    image
                    );
                slices.Add(slice);
            }
        }

        /// <summary>
        /// First tries a scan on Clone(). If that scan stops short, height is reduced to where it
        /// stopped. If it finds source bounds while the span can stay whole, the bounds are
        /// recorded, the cursor is scanned over the whole span and the method returns without
        /// splitting.
        /// </summary>
        public void ResizeSpan(int index, int height, bool hitTest, SegmentCursor cursor)
        {
            SpanView view = this.spans[index];

            int sourceStart = -1;
            int sourceEnd = -1;
            bool atEnd = cursor.IsAtEnd();
            if ((view.Length < height || !view.KeepTogether) && !atEnd)
            {
                int length = view.Length;
                if (length > height) length = height;
                int scanned = length;
                cursor.Clone().Scan(view.Start, ref scanned, true, out sourceStart, out sourceEnd);
                if (scanned < length)
                {
                    height = scanned;
                }
                else
                {
                    if (sourceStart >= 0 || sourceEnd >= 0)
                    {
                        if (scanned < height || view.KeepTogether)
                        {
                            view.SourceStart = sourceStart;
                            view.SourceEnd = sourceEnd;
                            scanned = view.Length;
                            cursor.Scan(view.Start, ref scanned, true, out sourceStart, out sourceEnd);
                            return;
                        }
                    }
                }
            }

            // The real cursor is scanned only after the split, so this Clone() scan only picks a
            // height and source bounds.
            if (!atEnd) cursor.Clone().Scan(view.Start, ref height, false, out sourceStart, out sourceEnd);
            if (sourceStart >= 0 || sourceEnd >= 0)
            {
                // Once source bounds exist, a height of 50 or less becomes min(length, 50). For
                // example, height 30 gives 50 for a span of length 80, and 40 for a span of length
                // 40.
                if (height <= 50)
                {
                    if (view.Length > 50) height = 50;
                    else height = view.Length;
                }
            }
            if (height < 5) height = 5;
            // After the floor of 5, view becomes the first part, or the unchanged span if no split
            // happened.
            view = SplitSpan(index, view.Start + height, hitTest);
            if (!atEnd)
            {
                height = view.Length;
                cursor.ApplyBoundary(sourceStart, sourceEnd, view.Start, ref height);
                cursor.Scan(view.Start, ref height, false, out sourceStart, out sourceEnd);
            }
            view.SourceStart = sourceStart;
            view.SourceEnd = sourceEnd;
        }

        /// <summary>
        /// Requires index + 1 &lt; Count. The merged span takes the End and SourceEnd of the next
        /// span and keeps its own SourceStart.
        /// </summary>
        public void MergeWithNext(int index)
        {
            SpanView view = this[index];
            SpanView next = this[index + 1];
            spans.RemoveAt(index + 1);
            view.End = next.End;
            view.SourceEnd = next.SourceEnd;
        }

        private List<SpanView> spans = new List<SpanView>();
    }
}

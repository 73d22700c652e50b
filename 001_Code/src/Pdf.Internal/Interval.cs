using System;
using System.Collections.Generic;

namespace Pdf.Internal
{
    /// <summary>
    /// A half-open range [start, end) of layout units (a vertical band or a horizontal run). Lists of
    /// intervals are kept sorted and merged; subclasses carry content that decides what merges.
    /// </summary>
    internal class Interval
    {
        public int start;
        public int end;

        public Interval(int start, int end)
        {
            this.start = start;
            this.end = end;
        }

        public int Start { get { return start; } }

        public int End { get { return end; } }

        // The same range seen as a vertical band (top, bottom).
        public int Top { get { return start; } set { start = value; } }

        public int Bottom { get { return end; } set { end = value; } }

        public virtual Interval Clone()
        {
            return Copy();
        }

        public virtual Interval Copy()
        {
            return new Interval(start, end);
        }

        /// <summary>
        /// Combines the content of this interval with the content of other over the same range; false when
        /// nothing is left. A plain interval has no content besides its range: union keeps it, subtraction
        /// removes it.
        /// </summary>
        protected virtual bool Combine(Interval other, bool union)
        {
            return union;
        }

        /// <summary>
        /// Whether this interval carries the same content as other (so that touching ones merge).
        /// </summary>
        protected virtual bool HasSameContent(Interval other)
        {
            return true;
        }

        /// <summary>
        /// Unites (union) or subtracts (!union) the intervals of second from those of first, in place.
        /// </summary>
        public static void Combine<T>(List<T> first, List<T> second, bool union) where T : Interval
        {
            List<int> points = new List<int>();
            foreach (T i in first) { points.Add(i.start); points.Add(i.end); }
            foreach (T i in second) { points.Add(i.start); points.Add(i.end); }
            points.Sort();
            List<T> result = new List<T>();
            for (int k = 0; k + 1 < points.Count; k++)
            {
                int start = points[k], end = points[k + 1];
                if (start >= end) continue;
                T a = Covering(first, start, end);
                T b = Covering(second, start, end);
                T piece = null;
                if (a != null)
                {
                    piece = Slice(a, start, end);
                    if (b != null && !piece.Combine(Slice(b, start, end), union)) piece = null;
                }
                else if (b != null && union)
                {
                    piece = Slice(b, start, end);
                }
                if (piece != null) result.Add(piece);
            }
            first.Clear();
            first.AddRange(result);
        }

        /// <summary>
        /// Sorts the intervals, drops empty ones and merges the ones that overlap or touch and carry the
        /// same content.
        /// </summary>
        public static void Normalize<T>(List<T> list) where T : Interval
        {
            list.RemoveAll(i => i.end <= i.start);
            list.Sort((x, y) => x.start.CompareTo(y.start));
            for (int k = 0; k + 1 < list.Count; )
            {
                T current = list[k], next = list[k + 1];
                if (next.start <= current.end && current.HasSameContent(next))
                {
                    if (next.end > current.end) current.end = next.end;
                    list.RemoveAt(k + 1);
                }
                else
                {
                    k++;
                }
            }
        }

        private static T Covering<T>(List<T> list, int start, int end) where T : Interval
        {
            foreach (T i in list)
            {
                if (i.start <= start && i.end >= end) return i;
            }
            return null;
        }

        private static T Slice<T>(T source, int start, int end) where T : Interval
        {
            T copy = (T)source.Copy();
            copy.start = start;
            copy.end = end;
            return copy;
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1})", start, end);
        }
    }
}

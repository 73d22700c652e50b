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
        public int sayv;
        public int sayw;

        public Interval(int start, int end)
        {
            this.sayv = start;
            this.sayw = end;
        }

        public int Start { get { return sayv; } }

        public int End { get { return sayw; } }

        // The same range seen as a vertical band (top, bottom).
        public int mqux { get { return sayv; } set { sayv = value; } }

        public int mquy { get { return sayw; } set { sayw = value; } }

        public virtual Interval Clone()
        {
            return hfhy();
        }

        public virtual Interval hfhy()
        {
            return new Interval(sayv, sayw);
        }

        /// <summary>
        /// Combines the content of this interval with the content of other over the same range; false when
        /// nothing is left. A plain interval has no content besides its range: union keeps it, subtraction
        /// removes it.
        /// </summary>
        protected virtual bool emci(Interval other, bool union)
        {
            return union;
        }

        /// <summary>
        /// Whether this interval carries the same content as other (so that touching ones merge).
        /// </summary>
        protected virtual bool mysl(Interval other)
        {
            return true;
        }

        /// <summary>
        /// Unites (union) or subtracts (!union) the intervals of second from those of first, in place.
        /// </summary>
        public static void emci<T>(List<T> first, List<T> second, bool union) where T : Interval
        {
            List<int> points = new List<int>();
            foreach (T i in first) { points.Add(i.sayv); points.Add(i.sayw); }
            foreach (T i in second) { points.Add(i.sayv); points.Add(i.sayw); }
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
                    if (b != null && !piece.emci(Slice(b, start, end), union)) piece = null;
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
        public static void pybb<T>(List<T> list) where T : Interval
        {
            list.RemoveAll(i => i.sayw <= i.sayv);
            list.Sort((x, y) => x.sayv.CompareTo(y.sayv));
            for (int k = 0; k + 1 < list.Count; )
            {
                T current = list[k], next = list[k + 1];
                if (next.sayv <= current.sayw && current.mysl(next))
                {
                    if (next.sayw > current.sayw) current.sayw = next.sayw;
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
                if (i.sayv <= start && i.sayw >= end) return i;
            }
            return null;
        }

        private static T Slice<T>(T source, int start, int end) where T : Interval
        {
            T copy = (T)source.hfhy();
            copy.sayv = start;
            copy.sayw = end;
            return copy;
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1})", sayv, sayw);
        }
    }
}

using System.Collections.Generic;

namespace Pdf.Internal
{
    // A set of objects (visited objects, font glyph ids, excluded keys ...).
    internal class ObjectSet<T> : HashSet<T>
    {
        public ObjectSet()
        {
        }

        public ObjectSet(IEnumerable<T> items)
            : base(items)
        {
        }

        public T[] ToArray()
        {
            T[] items = new T[this.Count];
            this.CopyTo(items);
            return items;
        }
    }
}

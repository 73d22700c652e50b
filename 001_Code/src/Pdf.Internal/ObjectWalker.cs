using System.Collections.Generic;

namespace Pdf.Internal
{
    // Walks a graph of PDF objects (dictionary entries, array items, reference targets), each
    // object once. The filter is called for every object; returning false stops the walk below it.
    internal class ObjectWalker
    {
        private FilterPredicate filter;
        private HashSet<PdfObject2> visited = new HashSet<PdfObject2>();

        public ObjectWalker(FilterPredicate filter)
        {
            this.filter = filter;
        }

        // Walks every object of a document.
        public void Walk(PdfDocumentCore document)
        {
            this.Walk(document.GetObjects());
            this.Walk(document.GetTrailers());
        }

        public void Walk(IEnumerable<PdfObject2> objects)
        {
            List<PdfObject2> list = new List<PdfObject2>(objects);
            foreach (PdfObject2 obj in list) this.Walk(obj);
        }

        public void Walk(PdfObject2 root)
        {
            if (root == null) return;
            Stack<PdfObject2> pending = new Stack<PdfObject2>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                PdfObject2 obj = pending.Pop();
                if (obj == null || !this.visited.Add(obj)) continue;
                if (this.filter != null && !this.filter(obj)) continue;
                PdfReference reference = obj as PdfReference;
                if (reference != null)
                {
                    if (reference.Resolved != null) pending.Push(reference.Resolved);
                    continue;
                }
                PdfDictionary dictionary = obj as PdfDictionary;
                if (dictionary != null)
                {
                    // The entries as stored (the dictionary's enumerator hands out resolved values).
                    foreach (string key in dictionary.GetKeys()) pending.Push(dictionary[key]);
                    continue;
                }
                PdfArray array = obj as PdfArray;
                if (array != null)
                {
                    foreach (PdfObject2 item in array) pending.Push(item);
                }
            }
        }

        // Returns true if the walk reached the object.
        public bool WasReached(PdfObject2 obj)
        {
            return this.visited.Contains(obj);
        }
    }
}

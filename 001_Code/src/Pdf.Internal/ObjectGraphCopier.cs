using System.Collections.Generic;

namespace Pdf.Internal
{
    // Copies an object and every indirect object it reaches into another document, the copies
    // referring to each other.
    internal static class ObjectGraphCopier
    {
        public static PdfObject2 Copy(PdfObject2 root, PdfDocumentCore target)
        {
            Dictionary<PdfObject2, PdfObject2> map = new Dictionary<PdfObject2, PdfObject2>();
            List<PdfObject2> originals = new List<PdfObject2>();
            new ObjectWalker(delegate(PdfObject2 obj)
            {
                PdfReference reference = obj as PdfReference;
                if (reference != null && reference.Resolved != null && !map.ContainsKey(reference.Resolved))
                {
                    map[reference.Resolved] = null;
                    originals.Add(reference.Resolved);
                }
                return true;
            }).Walk(root);
            foreach (PdfObject2 original in originals)
            {
                PdfObject2 copy = original.DeepCopy();
                copy.SetOwner(null);
                map[original] = copy;
                target.AddObject(copy);
            }
            PdfObject2 rootCopy = map.ContainsKey(root) ? map[root] : root.DeepCopy();
            if (!map.ContainsKey(root)) rootCopy.SetOwner(null);
            Remap(rootCopy, map);
            foreach (PdfObject2 original in originals) Remap(map[original], map);
            return rootCopy;
        }

        // Points the references held directly by obj (and its direct dictionaries and arrays) at the copies.
        private static void Remap(PdfObject2 obj, Dictionary<PdfObject2, PdfObject2> map)
        {
            PdfReference reference = obj as PdfReference;
            if (reference != null)
            {
                PdfObject2 copy;
                if (reference.Resolved != null && map.TryGetValue(reference.Resolved, out copy) && copy != null) reference.SetTarget(copy);
                return;
            }
            PdfDictionary dictionary = obj as PdfDictionary;
            if (dictionary != null)
            {
                foreach (string key in dictionary.GetKeys()) Remap(dictionary[key], map);
                return;
            }
            PdfArray array = obj as PdfArray;
            if (array != null)
            {
                foreach (PdfObject2 item in array) Remap(item, map);
            }
        }
    }
}

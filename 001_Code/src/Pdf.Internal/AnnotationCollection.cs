/*
 * Loads a page's annotations from the "Annots" array of its dictionary, wrapping each entry that
 * resolves to a dictionary in a typed annotation, and later rebuilds that array from the
 * collection in order. The owning page is also the tree parent.
 */
using VELTELIX.Pdf;
namespace Pdf.Internal
{
    public class AnnotationCollection : VELTELIX.Base.BaseObjectCollection<PdfAnnotation>, ITreeNode
    {
        VELTELIX.Pdf.PdfPage page;
        public AnnotationCollection(VELTELIX.Pdf.PdfPage page, PdfDictionary pageDict)
            : base(page)
        {
            this.page = page;
            PdfArray annots = pageDict.GetDictionary<PdfArray>("Annots", false);
            if (annots != null)
            {
                foreach (var item in annots)
                {
                    // Entries that don't resolve to a dictionary are skipped.
                    PdfDictionary annotDict = item.Resolved as PdfDictionary;
                    if (annotDict != null)
                    {
                        var annot = PdfAnnotation.CreateAnnotation(page, annotDict);
                        if (annot != null) Add(annot);
                    }
                }
            }
        }
        ITreeNode ITreeNode.Parent2
        {
            get { return this.page; }
        }
        internal PdfArray BuildAnnotsArray()
        {
            var array = new PdfArray();
            for (int z = 0; z < this.Count; z++)
            {
                var item = this[z];
                // Refreshes Type, Subtype, Rect, F and P before the dictionary is referenced, so
                // the written array reflects each annotation's current state.
                item.PopulateDictionary();
                array.Add(new PdfReference(item.GetPdfDictionary()));
            }
            return array;
        }
    }
}

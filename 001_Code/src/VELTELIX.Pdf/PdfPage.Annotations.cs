using Pdf.Internal;

namespace VELTELIX.Pdf
{
    public partial class PdfPage
    {
        private AnnotationCollection annotations;

        /// <summary>
        /// Gets the annotations of the page (links, comments, form field widgets).
        /// </summary>
        public AnnotationCollection Annotations
        {
            get { return GetAnnotations(); }
        }

        internal AnnotationCollection GetAnnotations()
        {
            if (annotations == null) annotations = new AnnotationCollection(this, GetDictionary());
            return annotations;
        }

        // Writes the page's annotations (Annots) before the document is saved.
        internal void WriteAnnotations()
        {
            if (annotations == null) return;
            if (annotations.Count == 0) GetDictionary()["Annots"] = null;
            else GetDictionary()["Annots"] = annotations.BuildAnnotsArray();
        }
    }
}

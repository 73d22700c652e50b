using Pdf.Internal;
using VELTELIX.Base;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// Base of the public PDF objects (pages, contents, fonts ...): an object of the object tree
    /// that may be backed by a PDF dictionary.
    /// </summary>
    public class PdfObject : BaseObject
    {
        private PdfDictionary dictionary;
        private string typeName;

        public PdfObject()
        {
        }

        internal PdfObject(PdfDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfObject(PdfDictionary dictionary, string typeName)
        {
            this.dictionary = dictionary;
            this.typeName = typeName;
        }

        // The dictionary behind the object (null for objects not backed by one, e.g. a new font).
        internal PdfDictionary GetDictionary()
        {
            return this.dictionary;
        }

        // The PDF type name the object was created for (Page, XObject ...).
        internal string TypeName
        {
            get { return this.typeName; }
        }

        internal PdfDictionary GetDict()
        {
            return this.dictionary;
        }

        /// <summary>
        /// Gets the document this object belongs to; null if it is not in a document.
        /// </summary>
        public virtual PdfDocument Document
        {
            get { return this.FindAncestor<PdfDocument>(); }
        }

        // Writes the object's state into its dictionary before the document is saved.
        internal virtual void BuildContent()
        {
        }

        // Forms and annotations: the dictionary under the names their files use, the nearest owner
        // of a type, and the writing of their dictionaries before the document is saved.
        internal PdfDictionary GetRawDictionary()
        {
            return this.dictionary;
        }

        internal PdfDictionary GetPdfDictionary()
        {
            return this.dictionary;
        }

        internal T FindParent<T>() where T : class
        {
            return this.FindAncestor<T>();
        }

        internal virtual void PopulateDictionary()
        {
        }

        internal virtual void WriteFields()
        {
        }
    }
}

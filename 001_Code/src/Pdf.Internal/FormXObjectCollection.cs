/*
 * Holds the form XObjects of a PDF document and keeps a second index from indirect-object key to
 * form. The constructor fills the list from the file's objects, and the insert and remove hooks
 * keep the index in step, so the key indexer sees only items added through the collection.
 */
using System.Collections.Generic;
using VELTELIX.Base;
using VELTELIX.Pdf.Contents;
using Pdf.Internal;
namespace Pdf.Internal
{
    /// <summary>
    /// Represents a collection of form XObjects in a document.
    /// </summary>
    public class FormXObjectCollection : BaseObjectCollection<PdfFormXObject>, ITreeNode
    {
        Dictionary<PdfObjectKey, PdfFormXObject> formsByKey = new Dictionary<PdfObjectKey, PdfFormXObject>();

        internal FormXObjectCollection(VELTELIX.Pdf.PdfDocument document)
            : base(document)
        {
            // Only dictionaries whose Type is XObject and Subtype is Form are wrapped; the cast
            // expects each such dictionary to be a stream.
            foreach (PdfObject2 obj in document.GetFile().Objects.GetAll())
            {
                PdfDictionary dictionary = obj as PdfDictionary;
                if (dictionary == null) continue;
                if (dictionary.TypeName != "XObject") continue;
                if (dictionary.SubtypeName != "Form") continue;
                PdfFormXObject form = new PdfFormXObject((PdfStream)dictionary);
                this.Add(form);
            }
        }

        protected override void OnItemInserted(object value)
        {
            PdfFormXObject item = (PdfFormXObject)value;
            // A form without an indirect object stays in the list but cannot be found by key; a
            // later form with the same key replaces the earlier one in the index.
            if (item.GetDictionary().IndirectObject != null) formsByKey[item.GetDictionary().IndirectObject] = item;
            base.OnItemInserted(item);
        }
        protected override void OnItemRemoving(object value)
        {
            PdfFormXObject item = (PdfFormXObject)value;
            base.OnItemRemoving(item);
            if (item.GetDictionary().IndirectObject != null) formsByKey.Remove(item.GetDictionary().IndirectObject);
        }

        /// <summary>
        /// Gets the XForm object with the key.
        /// </summary>
        public PdfFormXObject this[PdfObjectKey key]
        {
            get
            {
                PdfFormXObject form = null;
                if (formsByKey.TryGetValue(key, out form)) return form;
                else return null;
            }
        }
    }
}

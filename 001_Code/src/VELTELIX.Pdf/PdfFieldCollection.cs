namespace VELTELIX.Pdf
{
    /// <summary>
    /// The fields of a form, or the fields below a field.
    /// </summary>
    public class PdfFieldCollection : VELTELIX.Base.BaseObjectCollection<PdfField>, global::Pdf.Internal.ITreeNode
    {
        internal PdfFieldCollection(PdfField owner)
            : base(owner)
        {
        }

        // The field the collection belongs to.
        internal PdfField OwnerField
        {
            get { return (PdfField)Owner; }
        }

        // Locks (true) or unlocks (false) the collection against changes.
        internal void SetLocked(bool locked)
        {
            SetReadOnly(locked);
        }

        /// <summary>
        /// Gets the field of the given name; null if there is none.
        /// </summary>
        public PdfField this[string name]
        {
            get
            {
                foreach (PdfField field in this)
                    if (field.Name == name) return field;
                return null;
            }
        }
    }
}

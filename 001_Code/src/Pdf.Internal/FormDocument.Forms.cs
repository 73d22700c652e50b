using VELTELIX.Pdf;

namespace Pdf.Internal
{
    // The form (AcroForm) of a document and the writing of its interactive parts when it is saved.
    internal partial class FormDocument
    {
        private AcroForm acroForm;

        // The document's AcroForm; read from the catalog, or a new one (put into the catalog when saved).
        public AcroForm AcroForm
        {
            get
            {
                if (acroForm == null)
                {
                    PdfDictionary dictionary = core.Catalog.GetDictionary<PdfDictionary>("AcroForm", false) ?? new PdfDictionary();
                    acroForm = new AcroForm(this, dictionary);
                    acroForm.SetOwner(this);
                    // The form's root field belongs to the AcroForm: its fields find the document through it.
                    acroForm.RootFields.OwnerField.SetOwner(acroForm);
                }
                return acroForm;
            }
        }

        // The top-level fields of the form.
        public PdfFieldCollection RootFields
        {
            get { return AcroForm.RootFields; }
        }

        public PdfFieldCollection Fields
        {
            get { return RootFields; }
        }

        public FormDocument Form
        {
            get { return this; }
        }

        public FontManager Fonts
        {
            get { return fontManager; }
        }

        // Writes the form fields, the pages' annotations and the bookmarks into the document's objects.
        internal void WriteInteractive()
        {
            if (acroForm != null && (acroForm.RootFields.Count > 0 || core.Catalog.HasKey("AcroForm")))
            {
                acroForm.WriteFields();
                acroForm.UpdateTree();
                core.Catalog["AcroForm"] = new PdfReference(acroForm.GetDictionary());
            }
            foreach (PdfPage page in pages) page.WriteAnnotations();
            PdfDocument document = Document;
            if (document != null) document.WriteOutline();
        }
    }
}

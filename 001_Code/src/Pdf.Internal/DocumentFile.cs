using VELTELIX.Pdf;

namespace Pdf.Internal
{
    // The file level of a document: its catalog, read and written through typed properties.
    internal class DocumentFile
    {
        private readonly PdfDocument document;

        public DocumentFile(PdfDocument document)
        {
            this.document = document;
        }

        public FormDocument FormDocument
        {
            get { return document.GetDocumentImpl(); }
        }

        public DocumentCatalog Catalog
        {
            get { return new DocumentCatalog(document.GetDocumentImpl()); }
        }
    }

    // The document catalog: what a reader does when it opens the document.
    internal class DocumentCatalog
    {
        private readonly FormDocument form;

        public DocumentCatalog(FormDocument form)
        {
            this.form = form;
        }

        // The place shown when the document opens (OpenAction); null for the first page.
        public PdfDestination OpenAction
        {
            get { return PdfDestination.Load(form, form.Core.Catalog["OpenAction"].Resolved); }
            set { form.Core.Catalog["OpenAction"] = value == null ? null : value.ToPdfObject(); }
        }

        public PdfPageLayout PageLayout
        {
            get { return form.Core.Catalog.GetEnum<PdfPageLayout>("PageLayout"); }
            set { form.Core.Catalog["PageLayout"] = new PdfName(value.ToString()); }
        }
    }
}

using System.Collections.Generic;
using System.IO;
using VELTELIX.Base;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
    // The inside of a PdfDocument: the object store (PdfDocumentCore), the page tree and the
    // fonts the document's text uses. It saves the document and appends other documents' pages.
    internal partial class FormDocument : BaseObject
    {
        private PdfDocumentCore core;
        private PdfPageCollection pages;
        private FontManager fontManager;

        public FormDocument(PdfDocument owner, PdfDocumentCore core)
        {
            this.core = core;
            this.SetOwner(owner);
            this.fontManager = new FontManager(owner);
            PdfDictionary catalog = core.Catalog;
            if (catalog == null)
            {
                catalog = PdfDictionary.Create("Catalog", null);
                PdfDictionary pageTree = PdfDictionary.Create("Pages", null);
                pageTree["Kids"] = new PdfArray();
                pageTree["Count"] = new PdfNumber(0);
                catalog["Pages"] = new PdfReference(pageTree);
                core.AddObject(catalog);
                core.AddObject(pageTree);
                core.SetCatalog(catalog);
            }
            this.pages = new PdfPageCollection(this, catalog.GetDictionary<PdfDictionary>("Pages", true));
        }

        public PdfDocumentCore Core
        {
            get { return this.core; }
        }

        // The fonts the document's text uses (the content source pages are rendered into).
        public FontManager Surface
        {
            get { return this.fontManager; }
        }

        public FontManager FontManager
        {
            get { return this.fontManager; }
        }

        public PdfPageCollection Pages
        {
            get { return this.pages; }
        }

        public PdfDocument Document
        {
            get { return this.GetOwner<PdfDocument>(); }
        }

        // Renders every page (the trial mark, the glyphs the text uses), writes the fonts and the
        // page contents and saves the whole document.
        public void Save(Stream stream)
        {
            this.WriteInteractive();
            foreach (PdfPage page in this.pages) page.Render();
            this.fontManager.FinalizeFonts();
            this.pages.SyncKids(true);
            this.core.SetProducerInfo();
            PdfDocument document = this.Document;
            this.core.Prune(document != null && document.Standard == PdfStandard.PDF_A, true);
            this.pages.RebuildIndex();
            this.core.WriteTo(stream);
            this.fontManager.CommitFonts();
        }

        // Names of the page attributes a page inherits from the page tree.
        private static readonly string[] InheritedKeys = new string[] { "Resources", "MediaBox", "CropBox", "Rotate" };

        // Appends copies of the pages of another document.
        public void AppendDocument(FormDocument source)
        {
            foreach (PdfPage page in source.pages)
            {
                PdfDictionary dictionary = page.GetDictionary();
                foreach (string key in InheritedKeys)
                {
                    if (dictionary.HasKey(key)) continue;
                    for (PdfDictionary node = dictionary.GetDictionary<PdfDictionary>("Parent", false); node != null; node = node.GetDictionary<PdfDictionary>("Parent", false))
                    {
                        if (!node.HasKey(key)) continue;
                        dictionary[key] = node[key];
                        break;
                    }
                }
                page.RecordFonts();
            }
            source.fontManager.FinalizeFonts();
            source.pages.SyncKids(true);
            // Registers the objects the pages now refer to (content streams, fonts) with the source.
            source.core.Prune(false, true);
            source.pages.RebuildIndex();
            Dictionary<PdfObject2, PdfObject2> objectMap = new Dictionary<PdfObject2, PdfObject2>();
            source.core.CopyObjects(true, this.core, null, objectMap);
            this.core.MergeAcroForm(source.core, objectMap);
            this.core.MergeOptionalContent(source.core, objectMap);
            this.core.MergeStructureTrees(source.core, objectMap);
            foreach (PdfPage page in source.pages)
            {
                PdfObject2 copy;
                if (!objectMap.TryGetValue(page.GetDictionary(), out copy)) continue;
                this.pages.Add(new PdfPage((PdfDictionary)copy, null));
            }
        }
    }
}

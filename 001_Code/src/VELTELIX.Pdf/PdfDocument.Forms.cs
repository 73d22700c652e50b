using Pdf.Internal;

namespace VELTELIX.Pdf
{
    // The interactive parts of a document: form fields, bookmarks, viewer preferences and security.
    public partial class PdfDocument
    {
        private PdfBookmark outline;
        private PdfViewerPreference viewerPreferences;

        /// <summary>
        /// Loads a password-protected document from a file (the user or the owner password).
        /// </summary>
        public PdfDocument(string fileName, string password)
        {
            PdfDocumentSecurity security = new PdfDocumentSecurity();
            security.UserPassword = password;
            this.impl = new FormDocument(this, new PdfDocumentCore(fileName, security));
        }

        /// <summary>
        /// Gets the top-level fields of the document's form.
        /// </summary>
        public PdfFieldCollection Fields
        {
            get { return impl.RootFields; }
        }

        /// <summary>
        /// Gets the top-level bookmarks of the document (they are added to the document's outline when saved).
        /// </summary>
        public PdfBookmarkCollection Bookmarks
        {
            get
            {
                if (outline == null) outline = new PdfBookmark(null);
                return outline.ChildNodes;
            }
        }

        /// <summary>
        /// Gets or sets how a reader shows the document when it opens it.
        /// </summary>
        public PdfPageMode PageMode
        {
            get { return impl.Core.Catalog.GetEnum<PdfPageMode>("PageMode"); }
            set { impl.Core.Catalog["PageMode"] = new PdfName(value.ToString()); }
        }

        /// <summary>
        /// Gets the preferences for the reader's window and user interface.
        /// </summary>
        public PdfViewerPreference ViewerPreferences
        {
            get
            {
                if (viewerPreferences == null)
                {
                    PdfDictionary catalog = impl.Core.Catalog;
                    PdfDictionary dictionary = catalog.GetDictionary<PdfDictionary>("ViewerPreferences", false);
                    if (dictionary == null)
                    {
                        dictionary = new PdfDictionary();
                        catalog["ViewerPreferences"] = dictionary;
                    }
                    viewerPreferences = new PdfViewerPreference(this, dictionary);
                }
                return viewerPreferences;
            }
        }

        /// <summary>
        /// Gets the security settings used when the document is saved (passwords and permissions).
        /// </summary>
        public PdfDocumentSecurity Security
        {
            get { return impl.Core.Security; }
        }

        internal FormDocument GetInternalDocument()
        {
            return impl;
        }

        internal DocumentFile GetInternalData()
        {
            return new DocumentFile(this);
        }

        internal DocumentFile GetFile()
        {
            return new DocumentFile(this);
        }

        // Writes the bookmarks into the document's outline before it is saved.
        internal void WriteOutline()
        {
            if (outline == null || outline.ChildNodes.Count == 0) return;
            PdfDictionary root = outline.GetDictionary();
            root.Clear();
            root.TypeName = "Outlines";
            root["Count"] = new PdfNumber(outline.WriteOutline());
            impl.Core.SetOutlines(outline, 0);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Pdf.Internal;
using VELTELIX.Base;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// A PDF document: created empty, or loaded from a file or a stream; its pages can be
    /// changed and it is saved to a file or a stream. Documents can be merged.
    /// </summary>
    public partial class PdfDocument : BaseObject
    {
        private FormDocument impl;

        /// <summary>
        /// Creates an empty document.
        /// </summary>
        public PdfDocument()
        {
            this.impl = new FormDocument(this, new PdfDocumentCore());
        }

        /// <summary>
        /// Loads a document from a file.
        /// </summary>
        public PdfDocument(string fileName)
        {
            this.impl = new FormDocument(this, new PdfDocumentCore(fileName, null));
        }

        /// <summary>
        /// Loads a document from a stream.
        /// </summary>
        public PdfDocument(Stream stream)
        {
            this.impl = new FormDocument(this, new PdfDocumentCore(stream, null));
        }

        /// <summary>
        /// Gets the pages of the document.
        /// </summary>
        public PdfPageCollection Pages
        {
            get { return this.impl.Pages; }
        }

        /// <summary>
        /// Gets or sets whether fonts are embedded into the document.
        /// </summary>
        public bool EmbedFont { get; set; }

        /// <summary>
        /// Gets or sets the standard the document follows.
        /// </summary>
        public PdfStandard Standard { get; set; }

        // Set on documents that only serve internal work (the trial mark is stamped on the result).
        internal bool HideTrialMark { get; set; }

        // Set on the scratch documents used to extract font data.
        internal bool IsFontScratch { get; set; }

        // A font resource name every text content uses instead of its own font (null: none).
        internal string FontResourceName { get; set; }

        internal FormDocument GetDocumentImpl()
        {
            return this.impl;
        }

        internal FormDocument GetContext()
        {
            return this.impl;
        }

        internal PdfDocumentCore GetCore()
        {
            return this.impl.Core;
        }

        /// <summary>
        /// Saves the document to a file.
        /// </summary>
        public void Save(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                this.Save(stream);
            }
        }

        /// <summary>
        /// Saves the document to a stream.
        /// </summary>
        public void Save(Stream stream)
        {
            this.impl.Save(stream);
        }

        /// <summary>
        /// Merges documents into a new document: the pages of each, in order.
        /// </summary>
        public static PdfDocument Merge(params PdfDocument[] documents)
        {
            if (documents == null || documents.Length == 0) throw new ArgumentException("No documents to merge.");
            PdfDocument result = new PdfDocument();
            foreach (PdfDocument document in documents)
                result.impl.AppendDocument(document.impl);
            return result;
        }

        /// <summary>
        /// Merges PDF files into a new document.
        /// </summary>
        public static PdfDocument Merge(params string[] fileNames)
        {
            List<PdfDocument> documents = new List<PdfDocument>();
            foreach (string fileName in fileNames) documents.Add(new PdfDocument(fileName));
            return Merge(documents.ToArray());
        }
    }

    /// <summary>
    /// The standard a document follows.
    /// </summary>
    public enum PdfStandard
    {
        None,
        PDF_A,
        PDF_UA,
    }
}

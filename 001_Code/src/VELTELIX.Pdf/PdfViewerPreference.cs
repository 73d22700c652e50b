using System;
using System.ComponentModel;
using Pdf.Internal;
using VELTELIX.Pdf;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// Represents viewer preferences used by PDF reader.
    /// </summary>
    public class PdfViewerPreference : PdfObject, ITreeNode
    {
        private PdfDocument document;
        private bool autoPrint = false;


        internal PdfViewerPreference(PdfDocument document, PdfDictionary dictionary)
            : base(dictionary, null)
        { this.document = document; }
        #region Properties

        ITreeNode ITreeNode.Parent2 { get { return this.document; } }

        /// <summary>
        /// Specifies whether to print the document silently to the default printer.
        /// </summary>
        /// <remarks>
        /// When true, passing the document to a PDF reader will automatically print the entire document to the 
        /// system's default printer. Note that some PDF readers may ignore this option for security reasons.
        /// </remarks>
        public bool AutoPrint
        {
            get { return this.autoPrint; }
            set { this.autoPrint = value; }
        }


        /// <summary>
        /// Specifies whether to hide the PDF viewer application's tool bars when the document is active.
        /// </summary>
        [DefaultValue(false)]
        public bool HideToolbar
        {
            get { return this.GetDictionary().GetBool("HideToolbar", false); }
            set { this.GetDictionary().SetBool("HideToolbar", value); }
        }
        /// <summary>
        /// Specifies whether to hide the PDF viewer's menu bar when the document is active.
        /// </summary>
        [DefaultValue(false)]
        public bool HideMenubar
        {
            get { return this.GetDictionary().GetBool("HideMenubar", false); }
            set { this.GetDictionary().SetBool("HideMenubar", value); }
        }
        /// <summary>
        /// Specifies whether to hide user interface elements in the document's window when the document is active.
        /// </summary>
        [DefaultValue(false)]
        public bool HideWindowUI
        {
            get { return this.GetDictionary().GetBool("HideWindowUI", false); }
            set { this.GetDictionary().SetBool("HideWindowUI", value); }
        }
        /// <summary>
        /// Specifies whether to resize the document's window to fit the size of the first page displayed when the 
        /// document is active.
        /// </summary>
        [DefaultValue(false)]
        public bool FitWindow
        {
            get { return this.GetDictionary().GetBool("FitWindow", false); }
            set { this.GetDictionary().SetBool("FitWindow", value); }
        }
        /// <summary>
        /// Specifies whether to position the document's window in the moddle of the screen when the document is active.
        /// </summary>
        [DefaultValue(false)]
        public bool CenterWindow
        {
            get { return this.GetDictionary().GetBool("CenterWindow", false); }
            set { this.GetDictionary().SetBool("CenterWindow", value); }
        }
        /// <summary>
        /// Specifies whether the window's title bar should display the document title stored in the document information
        /// dictionary when the document is active. 
        /// </summary>
        [DefaultValue(false)]
        public bool DisplayDocTitle
        {
            get { return this.GetDictionary().GetBool("DisplayDocTitle", false); }
            set { this.GetDictionary().SetBool("DisplayDocTitle", value); }
        }
        /// <summary>
        /// Specifies the page mode that should take effect when the document is not displayed in full-screen mode.
        /// </summary>
        [DefaultValue(PdfPageMode.UseNone)]
        public PdfPageMode NonFullScreenPageMode
        {
            get { return this.GetDictionary().GetEnum<PdfPageMode>("NonFullScreenPageMode"); }
            set
            {
                if (value == PdfPageMode.FullScreen) throw new ArgumentException("NonFullScreenPageMode can not be FullScreen.");
                this.GetDictionary()["NonFullScreenPageMode"] = new PdfName(value.ToString());
            }
        }
        /// <summary>
        /// Specifies the page of the document to be displayed and the location
        /// and zoom factor on the page when the document is active.
        /// </summary>
        [DefaultValue(null)]
        public PdfDestination InitialDestination
        {
            get { return this.document.GetFile().Catalog.OpenAction; }
            set { this.document.GetFile().Catalog.OpenAction = value; }
        }
        /// <summary>
        /// Specifies the layout of pages in the document.
        /// </summary>
        [DefaultValue(PdfPageLayout.SinglePage)]
        public PdfPageLayout PageLayout
        {
            get { return this.document.GetFile().Catalog.PageLayout; }
            set { this.document.GetFile().Catalog.PageLayout = value; }
        }
        internal AccessMode GetDirection()
        {
            return this.GetDictionary().GetEnum<AccessMode>("Direction");
        }
        internal void SetDirection(AccessMode direction)
        {
            this.GetDictionary()["Direction"] = new PdfName(direction.ToString());
        }
        #endregion
    }
}

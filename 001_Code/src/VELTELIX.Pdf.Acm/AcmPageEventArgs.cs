using System;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// Data of AcmRender's BeforeRenderPage and AfterRenderPage events: the page and the first and last
    /// contents placed on it.
    /// </summary>
    public class AcmPageEventArgs : EventArgs
    {
        private PdfPage page;
        private AcmContent firstContent;
        private AcmContent lastContent;

        internal AcmPageEventArgs(PdfPage page, AcmContent firstContent, AcmContent lastContent)
        {
            this.page = page;
            this.firstContent = firstContent;
            this.lastContent = lastContent;
        }

        public PdfPage Page
        {
            get { return this.page; }
        }

        public AcmContent FirstContent
        {
            get { return this.firstContent; }
        }

        public AcmContent LastContent
        {
            get { return this.lastContent; }
        }
    }

    public delegate void AcmPageEventHandler(object sender, AcmPageEventArgs e);
}

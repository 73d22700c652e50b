namespace Pdf.Internal
{
    // The library's private data kept in a page's PieceInfo: whether the page content was
    // changed by the library (the trial mark layer is added on rendering).
    internal class ContainerState : PrivateDataBase
    {
        public ContainerState(PdfDictionary dictionary, bool isNew)
            : base(dictionary, isNew)
        {
        }

        public bool IsDirty
        {
            get { return this.Dictionary.GetBool("Dirty", false); }
            set { this.Dictionary.SetBool("Dirty", value); }
        }
    }

    // The library's private data kept in a document-level PieceInfo.
    internal class PageInfoData : PrivateDataBase
    {
        public PageInfoData(PdfDictionary dictionary, bool isNew)
            : base(dictionary, isNew)
        {
        }
    }
}

namespace VELTELIX.Pdf.Contents
{
    // Content kept in a content stream of its own after the page's content (the trial mark):
    // PdfContent.WriteChildren passes over it; ContentTree writes it separately.
    internal class LayerContent : PdfContent
    {
        protected override bool ShouldWriteState()
        {
            return true;
        }
    }
}

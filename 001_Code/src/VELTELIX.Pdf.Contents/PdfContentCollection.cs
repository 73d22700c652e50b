using VELTELIX.Base;

namespace VELTELIX.Pdf.Contents
{
    /// <summary>
    /// The child contents of a content.
    /// </summary>
    public class PdfContentCollection : BaseObjectCollection<PdfContent>, global::Pdf.Internal.IItemContainer
    {
        internal PdfContentCollection(PdfContent owner)
            : base(owner)
        {
        }
    }
}

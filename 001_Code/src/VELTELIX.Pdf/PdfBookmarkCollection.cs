namespace VELTELIX.Pdf
{
    /// <summary>
    /// <c>PdfBookmarkCollection</c> is a collection of <see cref="VELTELIX.Pdf.PdfBookmark"/> objects.
    /// </summary>
    /// <seealso cref="VELTELIX.Pdf.PdfBookmark"/>
    public class PdfBookmarkCollection:VELTELIX.Base.BaseObjectCollection<PdfBookmark>, global::Pdf.Internal.ITreeNode
    {
        internal PdfBookmarkCollection(PdfBookmark owner):base(owner)
        {}
    }
}

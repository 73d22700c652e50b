using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// A place in a document to go to: a page and a vertical position on it, in points from the bottom of the
    /// page (PDF space; NaN = the top of the page).
    /// </summary>
    public partial class PdfDestination
    {
        public PdfDestination(PdfPage page) : this(page, float.NaN)
        {
        }

        public PdfDestination(PdfPage page, float top)
        {
            if (page == null) throw new System.ArgumentNullException("page");
            Page = page;
            Top = top;
        }

        public PdfPage Page { get; private set; }

        public float Top { get; private set; }

        /// <summary>
        /// The destination as PDF writes it: [page /XYZ left top zoom] (left and zoom kept as they are).
        /// </summary>
        internal PdfObject2 ToPdfObject()
        {
            PdfArray array = new PdfArray();
            array.Add(new PdfReference(Page.GetDictionary()));
            array.Add(new PdfName("XYZ"));
            array.Add(new PdfNumber(0));
            array.Add(new PdfNumber(float.IsNaN(Top) ? Page.MediaBox.Top : Top));
            array.Add(new PdfNumber(0));
            return array;
        }
    }
}

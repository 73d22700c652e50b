using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;
namespace Pdf.Internal
{
    /// <summary>
    /// Represents a PDF annotation unrecognized by EO.Pdf.
    /// </summary>
    internal class PdfGenericAnnotation : PdfAnnotation
    {
        public PdfGenericAnnotation(VELTELIX.Pdf.PdfPage page, PdfDictionary dict)
            : base(ContentKind.Generic, dict)
        {
            //Do nothing.
        }
        internal override void PopulateDictionary()
        {
        }
    }
}

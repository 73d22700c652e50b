using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;
namespace Pdf.Internal
{
    /// <summary>
    /// Represents a text annotation.
    /// </summary>
    public class PdfTextAnnotation : PdfAnnotation
    {
        internal PdfTextAnnotation(VELTELIX.Pdf.PdfPage page, PdfDictionary dict)
            : base(ContentKind.Text, dict)
        {
            //Do nothing.
        }
    }
}

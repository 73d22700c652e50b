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
        /// <summary>
        /// Creates a text annotation (a note) at the specified location with the specified text.
        /// </summary>
        /// <param name="bounds">The location of the note's icon on the page. Unit is point.</param>
        /// <param name="text">The text of the note.</param>
        public PdfTextAnnotation(System.Drawing.RectangleF bounds, string text)
            : base(ContentKind.Text, bounds)
        {
            this.Contents = text;
        }
        /// <summary>
        /// Gets or sets the text of the note.
        /// </summary>
        public string Contents
        {
            get { return this.GetPdfDictionary().GetString("Contents"); }
            set { this.GetPdfDictionary().SetString("Contents", value); }
        }
    }
}

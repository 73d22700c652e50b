using Pdf.Internal;

namespace VELTELIX.Pdf.Contents
{
    /// <summary>
    /// A text object: holds PdfTextContent items that share its font, colour and text state
    /// (written between BT and ET).
    /// </summary>
    public class PdfTextLayer : PdfContent
    {
        public PdfTextLayer()
        {
        }

        internal override void WriteChildren(ObjectWriter writer)
        {
            writer.Write(new PdfOperator.BeginTextOperator());
            base.WriteChildren(writer);
            writer.Write(new PdfOperator.EndTextOperator());
        }
    }
}

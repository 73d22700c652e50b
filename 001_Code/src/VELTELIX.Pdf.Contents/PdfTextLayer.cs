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

        // The start of the current text line (points), where the next relative move (Td) starts from:
        // the ACM layout places each run of text with an offset from the previous one.
        private System.Drawing.PointF textPosition;

        internal System.Drawing.PointF GetTextPosition()
        {
            return this.textPosition;
        }

        internal void SetTextPosition(System.Drawing.PointF position)
        {
            this.textPosition = position;
        }

        internal override void WriteChildren(ObjectWriter writer)
        {
            writer.Write(new PdfOperator.BeginTextOperator());
            base.WriteChildren(writer);
            writer.Write(new PdfOperator.EndTextOperator());
        }
    }
}

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// The shape at the ends of open stroked lines (PDF line cap style 0, 1, 2).
    /// </summary>
    public enum PdfLineCapStyle
    {
        Butt = 0,
        Round = 1,
        ProjectingSquare = 2,
    }
}

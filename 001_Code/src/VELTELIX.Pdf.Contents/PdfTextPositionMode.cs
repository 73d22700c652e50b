namespace VELTELIX.Pdf.Contents
{
    /// <summary>
    /// How a text content is positioned.
    /// </summary>
    public enum PdfTextPositionMode
    {
        // Moved by PdfTextContent.Offset from the start of the current line (Td).
        Offset,
        // Placed by PdfTextContent.TextMatrix (Tm).
        Matrix,
        // On the next line (T*).
        NextLine,
    }
}

namespace VELTELIX.Pdf
{
    /// <summary>
    /// Converts HTML and URLs to PDF. The licence check names this type; its members
    /// (Options, ConvertHtml, ConvertUrl) come with the HtmlToPdf issue (issue 7).
    /// </summary>
    public static partial class HtmlToPdf
    {
    }
}

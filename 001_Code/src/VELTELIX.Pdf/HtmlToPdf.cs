namespace VELTELIX.Pdf
{
    /// <summary>
    /// Converts HTML and URLs to PDF. The licence check names this type and PDF/A clean-up reads
    /// its options; the conversion members (ConvertHtml, ConvertUrl ...) are in
    /// HtmlToPdf.Convert.cs.
    /// </summary>
    public static partial class HtmlToPdf
    {
        private static readonly HtmlToPdfOptions options = new HtmlToPdfOptions();

        /// <summary>
        /// Gets the default conversion options.
        /// </summary>
        public static HtmlToPdfOptions Options
        {
            get { return options; }
        }
    }

    /// <summary>
    /// Options of HTML to PDF conversions (the rest of them are in HtmlToPdfOptions.cs).
    /// </summary>
    public partial class HtmlToPdfOptions
    {
        private int jpegQualityLevel = 80;

        /// <summary>
        /// Gets or sets the JPEG quality level (0-100) used when images are stored as JPEG.
        /// </summary>
        public int JpegQualityLevel
        {
            get { return this.jpegQualityLevel; }
            set { this.jpegQualityLevel = value; }
        }
    }
}

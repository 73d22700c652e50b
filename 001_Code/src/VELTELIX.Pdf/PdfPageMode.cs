namespace VELTELIX.Pdf
{
    /// <summary>
    /// How a PDF reader shows the document when it opens it (the catalog's PageMode; names as PDF writes them).
    /// </summary>
    public enum PdfPageMode
    {
        UseNone,
        UseOutlines,
        UseThumbs,
        FullScreen,
        UseOC,
        UseAttachments,
    }

    /// <summary>
    /// How a PDF reader lays out the pages (the catalog's PageLayout; names as PDF writes them).
    /// </summary>
    public enum PdfPageLayout
    {
        SinglePage,
        OneColumn,
        TwoColumnLeft,
        TwoColumnRight,
        TwoPageLeft,
        TwoPageRight,
    }
}

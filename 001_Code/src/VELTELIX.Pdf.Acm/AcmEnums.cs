namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// Horizontal alignment of the lines of a block.
    /// </summary>
    public enum AcmHorizontalAlign
    {
        Left,
        Center,
        Right,
    }

    /// <summary>
    /// Vertical alignment of the contents of a block that is taller than its contents.
    /// </summary>
    public enum AcmVerticalAlign
    {
        Top,
        Middle,
        Bottom,
    }

    /// <summary>
    /// Whether a content is drawn.
    /// </summary>
    public enum AcmDisplay
    {
        Visible,
        Hidden,
    }

    /// <summary>
    /// The line style of a border side.
    /// </summary>
    public enum AcmLineStyle
    {
        None,
        Solid,
        Dashed,
        Dotted,
    }
}

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// What an ItemControl shows.
    /// </summary>
    public enum ItemType
    {
        Resource
    }
}

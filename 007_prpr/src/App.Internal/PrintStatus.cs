namespace App.Internal
{
    /// <summary>
    /// The engine's report on a print job (AfterPrintEventArgs turns it into a PrintResult).
    /// </summary>
    internal enum PrintStatus
    {
        Success = 0,
        Canceled = 1,
        Failed = 2
    }

    /// <summary>
    /// The engine's resource kinds (NetworkRequest maps them to the public ResourceType).
    /// </summary>
    internal enum ResourceKind
    {
        MainFrame = 0,
        SubFrame = 1,
        StyleSheet = 2,
        Script = 3,
        Image = 4,
        Font = 5,
        SubResource = 6,
        Object = 7,
        Media = 8,
        Favicon = 12,
        XmlHttpRequest = 13
    }
}

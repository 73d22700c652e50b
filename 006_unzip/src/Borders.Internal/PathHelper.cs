namespace Borders.Internal
{
    internal static class PathHelper
    {
        /// <summary>A web application root path is usable when it names an existing directory.</summary>
        public static bool IsApplicationPathValid(string path)
        {
            return !string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path);
        }
    }

    /// <summary>Whether the builders' property grids show only the basic properties.</summary>
    internal static class ModeSettings
    {
        public static bool IsBasicMode { get; set; }
    }
}

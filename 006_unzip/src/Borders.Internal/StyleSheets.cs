using System.Collections;
using System.IO;

namespace Borders.Internal
{
    /// <summary>Style sheets the preview page carries inline: the CSS file the previewed control names
    /// (its CssFile, "~/" meaning the web application root the preview serves).</summary>
    internal static class StyleSheets
    {
        public static IEnumerable GetStyleSheets()
        {
            ArrayList sheets = new ArrayList();
            VELTELIX.Web.WebControl control = PreviewService.PreviewControl as VELTELIX.Web.WebControl;
            string root = PreviewService.HostDirectory;
            if (control == null || string.IsNullOrEmpty(control.CssFile) || string.IsNullOrEmpty(root))
                return sheets;
            string path = Path.Combine(root, control.CssFile.TrimStart('~', '/', '\\'));
            if (File.Exists(path))
                sheets.Add(File.ReadAllText(path));
            return sheets;
        }
    }
}

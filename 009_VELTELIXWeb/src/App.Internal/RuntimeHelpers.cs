using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

namespace App.Internal
{
    /// <summary>JavaScript string escaping for the scripts the controls write into the page.</summary>
    internal static class ScriptEscaper
    {
        /// <summary>Escapes text for use inside a JavaScript string literal (no quotes added).</summary>
        public static string Escape(string text)
        {
            if (text == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(text.Length + 8);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '<': sb.Append("\\x3C"); break;
                    case '>': sb.Append("\\x3E"); break;
                    case '&': sb.Append("\\x26"); break;
                    default:
                        if (c < 0x20)
                            sb.AppendFormat("\\x{0:X2}", (int)c);
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Reverses <see cref="Escape"/> (and \uXXXX escapes) on the text of a JavaScript string literal.</summary>
        public static string Unescape(string text)
        {
            if (text == null || text.IndexOf('\\') < 0)
                return text;
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c != '\\' || i + 1 >= text.Length)
                {
                    sb.Append(c);
                    continue;
                }
                char e = text[++i];
                switch (e)
                {
                    case 'r': sb.Append('\r'); break;
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'x': sb.Append((char)Convert.ToInt32(text.Substring(i + 1, 2), 16)); i += 2; break;
                    case 'u': sb.Append((char)Convert.ToInt32(text.Substring(i + 1, 4), 16)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Escapes text for a JavaScript string literal, quoted or not (callback scripts).</summary>
        public static string EscapeString(string text, bool addQuotes)
        {
            return addQuotes ? QuoteString(text) : Escape(text);
        }

        /// <summary>A quoted JavaScript string literal, or null when the text is null.</summary>
        public static string QuoteString(string text)
        {
            return text == null ? "null" : "\"" + Escape(text) + "\"";
        }

        /// <summary>As <see cref="QuoteString(string)"/>; the escaping keeps it safe inside an HTML attribute too.</summary>
        public static string QuoteString(string text, bool forAttribute)
        {
            return forAttribute ? EncodeAttribute(QuoteString(text)) : QuoteString(text);
        }

        /// <summary>Encodes a script for an HTML attribute value.</summary>
        public static string EncodeAttribute(string script)
        {
            return HttpUtility.HtmlAttributeEncode(script);
        }
    }

    /// <summary>HTTP date headers (RFC 1123).</summary>
    internal static class HttpDateHelper
    {
        public static string Format(DateTime time)
        {
            return time.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture);
        }

        public static bool TryParse(string text, out DateTime time)
        {
            int semicolon = text.IndexOf(';');
            if (semicolon > 0)
                text = text.Substring(0, semicolon);
            if (!DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
                return false;
            time = time.ToLocalTime();
            return true;
        }
    }

    /// <summary>Virtual path helpers (System.Web's own VirtualPathUtility covers most of it).</summary>
    internal static class PathHelper
    {
        public static bool IsAppRelative(string path)
        {
            return path != null && (path == "~" || path.StartsWith("~/") || path.StartsWith("~\\"));
        }

        public static bool IsRooted(string path)
        {
            return path != null && (path.StartsWith("/") || path.StartsWith("\\") || Path.IsPathRooted(path));
        }

        /// <summary>The path without its query string.</summary>
        public static string StripQueryString(string path)
        {
            int i = path == null ? -1 : path.IndexOf('?');
            return i < 0 ? path : path.Substring(0, i);
        }

        /// <summary>Whether the path is a full URL ("http://..."), a drive path ("c:\...") or rooted ("/...").</summary>
        public static bool IsAbsoluteUrlOrPath(string path)
        {
            return path != null && (path.IndexOf("://") > 0 || path.IndexOf(":\\") > 0 || path.StartsWith("/") || path.StartsWith("\\"));
        }

        public static string NormalizePath(string path)
        {
            return path == null ? null : path.Replace('\\', '/');
        }

        /// <summary>Resolves a path that may be relative to <paramref name="basePath"/> to a URL the client can use.</summary>
        public static string ResolveClientUrl(System.Web.UI.Control control, string basePath, string path)
        {
            path = NormalizePath(path);
            if (path.IndexOf("://") > 0 || path.StartsWith("/"))
                return path;
            if (!IsAppRelative(path) && basePath != null)
                path = NormalizePath(basePath).TrimEnd('/') + "/" + path;
            if (control != null)
                return control.ResolveClientUrl(path);
            return IsAppRelative(path) && HttpRuntime.AppDomainAppVirtualPath != null ? VirtualPathUtility.ToAbsolute(path) : path;
        }

        /// <summary>Makes a physical file path relative to the application root ("~/..."); other paths stay as they are.</summary>
        public static string MakeAppRelative(string physicalPath, string rootPath)
        {
            if (physicalPath == null || !StringHelpers.IsNonEmpty(rootPath))
                return physicalPath;
            string root = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(physicalPath);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return physicalPath;
            return "~/" + NormalizePath(full.Substring(root.Length));
        }

        /// <summary>Maps an app-relative path ("~/images") onto the application root folder; a relative path joins the base path.</summary>
        public static string ResolveUrl(string rootPath, string basePath, string path)
        {
            if (path == null)
                return rootPath;
            if (IsAppRelative(path))
                return rootPath == null ? path : Path.Combine(rootPath, path.Substring(path.Length > 1 ? 2 : 1));
            if (IsRooted(path) || path.IndexOf("://") > 0)
                return path;
            return Path.Combine(basePath ?? rootPath ?? string.Empty, path);
        }

        /// <summary>Resolves a file in a directory (app-relative or absolute) to a URL.</summary>
        public static string ResolveControlUrl(System.Web.UI.Control control, string directory, string fileName)
        {
            string path = NormalizePath(directory).TrimEnd('/') + "/" + fileName;
            if (control != null)
                return control.ResolveUrl(path);
            return IsAppRelative(path) && HttpRuntime.AppDomainAppVirtualPath != null ? VirtualPathUtility.ToAbsolute(path) : path;
        }
    }

    /// <summary>Diagnostics of the runtime: written to the product's own trace (<see cref="VELTELIX.Web.Runtime.Trace(string)"/>).</summary>
    internal static class Logger
    {
        public static void Write(string message)
        {
            VELTELIX.Web.Runtime.Trace(message);
        }

        public static void sijx(string message)
        {
            Write(message);
        }
    }

    internal static class TraceFormatter
    {
        public static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args ?? new object[0]);
            }
            catch (FormatException)
            {
                return format;
            }
        }
    }

    /// <summary>Per-request state shared by the controls of one page (script emitter, render flags).</summary>
    internal static class ContextStore
    {
        private const string Key = "__eo_context_store";

        [ThreadStatic]
        private static Hashtable offline;

        /// <summary>Gets the table of the current request; <paramref name="reset"/> starts a new one.</summary>
        public static Hashtable GetTable(bool reset)
        {
            HttpContext context = HttpContext.Current;
            Hashtable table = context != null ? (Hashtable)context.Items[Key] : offline;
            if (table == null || reset)
            {
                table = new Hashtable();
                if (context != null)
                    context.Items[Key] = table;
                else
                    offline = table;
            }
            return table;
        }
    }

    /// <summary>Writes the script file holding the culture settings named by <see cref="VELTELIX.Web.Runtime.CultureJSFile"/>.</summary>
    internal static class CultureScripts
    {
        private class CultureScriptFile : ScriptFileBase
        {
            protected override string BuildFileContent()
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                DateTimeFormatInfo dates = culture.DateTimeFormat;
                return string.Format("{0}.r.culture={{name:{1},months:{2},days:{3},firstDay:{4}}};",
                    ScriptLibrary.ScriptNamespace, ScriptEscaper.QuoteString(culture.Name),
                    ToArray(dates.MonthNames), ToArray(dates.DayNames), (int)dates.FirstDayOfWeek);
            }

            private static string ToArray(string[] values)
            {
                string[] quoted = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                    quoted[i] = ScriptEscaper.QuoteString(values[i]);
                return "[" + string.Join(",", quoted) + "]";
            }
        }

        public static ScriptFileBase WriteCultureScript(Page page, HtmlTextWriter writer, bool force)
        {
            string file = VELTELIX.Web.Runtime.CultureJSFile;
            if (page == null || !StringHelpers.IsNonEmpty(file))
                return null;
            CultureScriptFile script = new CultureScriptFile();
            script.WriteScriptFile(page, file);
            return script;
        }
    }

    /// <summary>Attaches a control sited on a design surface to the design-time editor.</summary>
    internal static class SiteHelper
    {
        public static void AttachSite(ISite site)
        {
            IDesignerEditor editor = DesignerServices.DesignerEditor;
            if (editor != null && site.Component != null)
                editor.AttachComponent(site.Component);
        }
    }
}

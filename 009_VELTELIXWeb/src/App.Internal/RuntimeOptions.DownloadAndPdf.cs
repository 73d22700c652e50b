using System;
using System.Web;
using System.Web.UI;

namespace App.Internal
{
    /// <summary>Runtime members of the download and PDF controls (Downloader, ASPXToPDF).</summary>
    internal partial class RuntimeOptions
    {
        /// <summary>The configured handler URL (web.config eo/handler path) when one other than eo_web.ashx is set, else null.</summary>
        public string GetConfiguredHandlerUrl()
        {
            return UsesHandler ? GetHandlerUrl() : null;
        }

        /// <summary>Marks the response as a file download named fileName (Content-Disposition: attachment).</summary>
        public void SetDownloadHeaders(object browser, HttpResponse response, string fileName)
        {
            string encoded = HttpUtility.UrlPathEncode(fileName ?? string.Empty);
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + encoded + "\"; filename*=UTF-8''" + encoded);
        }

        /// <summary>Adds a word to the spell checker's dictionary of a language (global: of every language).</summary>
        public void AddWordToDictionary(string lang, string word, bool global)
        {
            SpellCheckerRenderer.AddWordsToDictionary(global ? null : lang, word, false);
        }

        /// <summary>The ASPXToPDF control of the page being processed, or null.</summary>
        public VELTELIX.Web.ASPXToPDF FindAspxToPdf()
        {
            Page page = HttpContext.Current == null ? null : HttpContext.Current.Handler as Page;
            if (page == null)
                return null;
            System.Web.UI.Control[] found = ControlSearch.FindControlsOfType(page, typeof(VELTELIX.Web.ASPXToPDF));
            return found.Length > 0 ? (VELTELIX.Web.ASPXToPDF)found[0] : null;
        }
    }
}

namespace App.Internal
{
    internal static partial class WebControlsModule
    {
        /// <summary>An appSettings value of web.config, "" when it is not set.</summary>
        public static string ReadAppSetting(string name)
        {
            return System.Configuration.ConfigurationManager.AppSettings[name] ?? string.Empty;
        }

        /// <summary>A new instance of a service the engine was configured with (AJAXPostedFile for the uploads).</summary>
        public static object GetRegisteredService(Type type)
        {
            WebPageHost host = DesignerServices.WebPageHost as WebPageHost;
            return host == null || host.Services == null ? null : host.Services.GetService(type);
        }
    }
}

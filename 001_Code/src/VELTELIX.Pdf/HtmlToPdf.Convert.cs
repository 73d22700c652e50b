using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Host.Internal;
using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// Converts HTML and URLs to PDF: the page is loaded and laid out by the HTML engine (a WebView of an
    /// engine from the pool), printed by it, and the printed pages are placed on the output pages with the
    /// options' page size, output area, header and footer.
    /// </summary>
    public static partial class HtmlToPdf
    {
        [ThreadStatic]
        private static HtmlToPdfResult lastResult;

        [ThreadStatic]
        private static Stack<byte[]> savedOptions;

        /// <summary>
        /// The result of the last conversion on this thread.
        /// </summary>
        public static HtmlToPdfResult Result
        {
            get { return lastResult; }
        }

        /// <summary>
        /// Most conversions that may run at once (0 = 25).
        /// </summary>
        public static int MaxConcurrentTaskCount { get; set; }

        /// <summary>
        /// How long an idle engine stays up (TimeSpan.MinValue = 10 minutes).
        /// </summary>
        public static TimeSpan EngineIdleTimeout { get; set; } = TimeSpan.MinValue;

        /// <summary>
        /// Where the engine keeps its cache (null = its default).
        /// </summary>
        public static string CacheFolder { get; set; }

        public static bool DisableGPU { get; set; }

        public static HtmlToPdfResult ConvertHtml(string html, string fileName)
        {
            return ConvertHtml(html, fileName, Options);
        }

        public static HtmlToPdfResult ConvertHtml(string html, string fileName, HtmlToPdfOptions options)
        {
            return ToFile(AlignMode.Center, html, fileName, options);
        }

        public static HtmlToPdfResult ConvertHtml(string html, Stream stream)
        {
            return ConvertHtml(html, stream, Options);
        }

        public static HtmlToPdfResult ConvertHtml(string html, Stream stream, HtmlToPdfOptions options)
        {
            return ToStream(AlignMode.Center, html, stream, options);
        }

        public static HtmlToPdfResult ConvertHtml(string html, PdfDocument doc)
        {
            return ConvertHtml(html, doc, Options);
        }

        public static HtmlToPdfResult ConvertHtml(string html, PdfDocument doc, HtmlToPdfOptions options)
        {
            return Convert(AlignMode.Center, html, doc, options);
        }

        public static HtmlToPdfResult ConvertUrl(string url, string fileName)
        {
            return ConvertUrl(url, fileName, Options);
        }

        public static HtmlToPdfResult ConvertUrl(string url, string fileName, HtmlToPdfOptions options)
        {
            return ToFile(AlignMode.Start, url, fileName, options);
        }

        public static HtmlToPdfResult ConvertUrl(string url, Stream stream)
        {
            return ConvertUrl(url, stream, Options);
        }

        public static HtmlToPdfResult ConvertUrl(string url, Stream stream, HtmlToPdfOptions options)
        {
            return ToStream(AlignMode.Start, url, stream, options);
        }

        public static HtmlToPdfResult ConvertUrl(string url, PdfDocument doc)
        {
            return ConvertUrl(url, doc, Options);
        }

        public static HtmlToPdfResult ConvertUrl(string url, PdfDocument doc, HtmlToPdfOptions options)
        {
            return Convert(AlignMode.Start, url, doc, options);
        }

        private static HtmlToPdfResult ToFile(AlignMode mode, string urlOrHtml, string fileName, HtmlToPdfOptions options)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");
            PdfDocument doc = new PdfDocument();
            HtmlToPdfResult result = Convert(mode, urlOrHtml, doc, options);
            doc.Save(fileName);
            return result;
        }

        private static HtmlToPdfResult ToStream(AlignMode mode, string urlOrHtml, Stream stream, HtmlToPdfOptions options)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            PdfDocument doc = new PdfDocument();
            HtmlToPdfResult result = Convert(mode, urlOrHtml, doc, options);
            doc.Save(stream);
            return result;
        }

        private static HtmlToPdfResult Convert(AlignMode mode, string urlOrHtml, PdfDocument doc, HtmlToPdfOptions options)
        {
            if (urlOrHtml == null) throw new ArgumentNullException(mode == AlignMode.Start ? "url" : "html");
            if (doc == null) throw new ArgumentNullException("doc");
            if (options == null) options = Options;
            HtmlToPdfResult result;
            using (HtmlToPdfSession session = new HtmlToPdfSession(options))
            {
                session.SetHtml(mode, urlOrHtml, null, false);
                result = new HtmlToPdfConverter(session, options, doc, null).Convert();
            }
            return result;
        }

        /// <summary>
        /// Saves Options; the page event handlers then change Options freely until PopOptions restores them.
        /// </summary>
        internal static void ResetOptionsFromCascade()
        {
            if (savedOptions == null) savedOptions = new Stack<byte[]>();
            savedOptions.Push(Options.Serialize());
        }

        internal static void PopOptions()
        {
            if (savedOptions == null || savedOptions.Count == 0) return;
            HtmlToPdfOptions.Deserialize(savedOptions.Pop(), Options);
        }

        /// <summary>
        /// Records a finished conversion (HtmlToPdf.Result; the trace).
        /// </summary>
        internal static void SetDefaultLogProps(HtmlToPdfResult result)
        {
            lastResult = result;
            if (result != null && result.PdfDocument != null)
                Logger.Log(string.Format("HtmlToPdf: pages {0}-{1}, end position {2}", result.StartPageIndex, result.EndPageIndex, result.EndPosition));
        }

        /// <summary>
        /// Whether a server certificate the engine refused is trusted by this machine.
        /// </summary>
        internal static bool IsTrustedCertificate(X509Certificate certificate)
        {
            if (certificate == null) return false;
            try
            {
                return new X509Certificate2(certificate).Verify();
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// A console message of the page.
        /// </summary>
        internal static void LogConsoleMessage(string message)
        {
            Logger.Log("HtmlToPdf console: " + message);
        }
    }

    /// <summary>
    /// A loaded page kept for conversion (one WebView of the engine pool).
    /// </summary>
    public class HtmlToPdfSession : IDisposable
    {
        private readonly HtmlToPdfOptions options;
        private PdfRenderer renderer;

        internal HtmlToPdfSession(HtmlToPdfOptions options)
        {
            this.options = options;
            this.renderer = new PdfRenderer(new ConversionOptions(), options);
        }

        /// <summary>
        /// Loads a URL (AlignMode.Start), HTML (Center) or submits the page's form (End).
        /// </summary>
        internal void SetHtml(AlignMode mode, string urlOrHtml, string buttonName, bool flag)
        {
            GetRenderer().LoadContent(mode, urlOrHtml, options, buttonName, int.MinValue, int.MinValue, null, flag);
        }

        internal PdfRenderer GetRenderer()
        {
            if (renderer == null) throw new ObjectDisposedException("HtmlToPdfSession");
            return renderer;
        }

        internal PageStyle GetPageStyle()
        {
            return GetRenderer().GetPageStyle(false);
        }

        internal string GetCurrentUrl()
        {
            return GetRenderer().GetCurrentUrl();
        }

        /// <summary>
        /// Converts more HTML (the header and footer pages) with these options, in a session of its own, at
        /// the scale of this session's output.
        /// </summary>
        internal HtmlToPdfResult _ConvertHtml(string html, HtmlToPdfOptions options, float outputScale)
        {
            HtmlToPdfOptions o = (HtmlToPdfOptions)((ICloneable)options).Clone();
            o.HeaderHtmlFormat = null;
            o.FooterHtmlFormat = null;
            o.HeaderHtmls = null;
            o.FooterHtmls = null;
            o.StartPageIndex = -1;
            o.StartPosition = 0;
            o.ColumnCount = -1;
            o.AutoFitX = HtmlToPdfAutoFitMode.None;
            o.AutoFitY = HtmlToPdfAutoFitMode.None;
            o.BeforeRenderPage = null;
            o.AfterRenderPage = null;
            o.AutoBookmark = false;
            o.ZoomLevel = outputScale * 96f / new PageMetrics(options.AutoAdjustForDPI).DpiX;
            using (HtmlToPdfSession session = new HtmlToPdfSession(o))
            {
                session.SetHtml(AlignMode.Center, html, null, false);
                return new HtmlToPdfConverter(session, o, null, null).Convert();
            }
        }

        public void Dispose()
        {
            PdfRenderer r = renderer;
            renderer = null;
            if (r != null) r.Shutdown(true);
        }
    }
}

using System;
using System.Drawing;
using VELTELIX.WebBrowser;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// What a conversion produced: the document, where the output starts and ends, and the DOM of the
    /// converted page with the location of each element.
    /// </summary>
    public class HtmlToPdfResult
    {
        public PdfDocument PdfDocument { get; internal set; }

        public HtmlDocument HtmlDocument { get; internal set; }

        /// <summary>Index of the first page the output was written on.</summary>
        public int StartPageIndex { get; internal set; }

        /// <summary>Index of the last page the output was written on.</summary>
        public int EndPageIndex { get; internal set; }

        public int StartColumnIndex { get; internal set; }

        public int EndColumnIndex { get; internal set; }

        /// <summary>Vertical position (inches) where the output starts on the first page.</summary>
        public float StartPosition { get; internal set; }

        /// <summary>Vertical position (inches) where the output ends on the last page.</summary>
        public float EndPosition { get; internal set; }

        /// <summary>Scale from the page's pixels to the output.</summary>
        public float OutputScale { get; internal set; }

        /// <summary>The page number the next conversion continues with (see HtmlToPdfOptions.Follow).</summary>
        public int NextPageNumber { get; internal set; }

        /// <summary>Images of the pages (HtmlToPdfOptions.GeneratePageImages).</summary>
        public Image[] PageImages { get; internal set; }
    }

    /// <summary>
    /// A conversion failed. ErrorCode tells why.
    /// </summary>
    public class HtmlToPdfException : Exception
    {
        public HtmlToPdfException(string message) : this(HtmlToPdfErrorCode.GenericError, message, null)
        {
        }

        public HtmlToPdfException(HtmlToPdfErrorCode errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public HtmlToPdfErrorCode ErrorCode { get; private set; }

        // The engine or its WebView failed.
        internal static void ThrowEngineFailed(Exception ex, string message)
        {
            if (ex is HtmlToPdfException) throw ex;
            throw new HtmlToPdfException(HtmlToPdfErrorCode.WebViewFailed, message ?? ("The HTML to PDF engine failed: " + ex.Message), ex);
        }

        // Too many conversions run at the same time.
        internal static void ThrowEngineBusy()
        {
            throw new HtmlToPdfException(HtmlToPdfErrorCode.EngineBusy,
                "Too many conversions are running at the same time (see HtmlToPdf.MaxConcurrentTaskCount).", null);
        }

        // The server answered with an HTTP error.
        internal static void ThrowHttpError(int statusCode)
        {
            throw new HtmlToPdfException(HtmlToPdfErrorCode.HttpError,
                string.Format("The server returned HTTP status code {0}.", statusCode), null);
        }

        // The page could not be loaded.
        internal static void ThrowLoadFailed(LoadFailedEventArgs e)
        {
            throw new HtmlToPdfException(HtmlToPdfErrorCode.LoadFailed,
                string.Format("Failed to load URL '{0}'. Error code: {1}. {2}", e.Url, e.ErrorCode, e.ErrorMessage), null);
        }

        // Waiting for the page timed out.
        internal static void ThrowTimeout(string message)
        {
            throw new HtmlToPdfException(HtmlToPdfErrorCode.Timeout, message, null);
        }

        // The page's content size could not be measured.
        internal static void ThrowInvalidDocument()
        {
            throw new HtmlToPdfException(HtmlToPdfErrorCode.InvalidDocument, "Failed to measure the page's content.", null);
        }

        /// <summary>
        /// Rethrows ex as an HtmlToPdfException (as is when it already is one).
        /// </summary>
        internal static void WrapAndThrow(Exception ex)
        {
            HtmlToPdfException h = ex as HtmlToPdfException;
            if (h != null) throw h;
            throw new HtmlToPdfException(HtmlToPdfErrorCode.GenericError, "HTML to PDF conversion failed: " + ex.Message, ex);
        }
    }
}

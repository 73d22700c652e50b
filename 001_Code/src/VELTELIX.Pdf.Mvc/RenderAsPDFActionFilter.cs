using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;

namespace VELTELIX.Pdf.Mvc
{
    /// <summary>
    /// The work behind the RenderAsPDF attributes of VELTELIX.Pdf.Mvc2/3/4/5 (the MVC counterpart of
    /// VELTELIX.Web's ASPXToPDF): captures the HTML the action's result writes to the current response,
    /// converts it with HtmlToPdf and sends the PDF back in its place.
    /// </summary>
    public static class RenderAsPDFActionFilter
    {
        private static readonly object ActionNameKey = new object();
        private static readonly object CaptureKey = new object();

        /// <summary>
        /// What one request's result is being captured for.
        /// </summary>
        private class Capture
        {
            public TextWriter OriginalOutput;
            public StringWriter Html = new StringWriter();
            public bool SendToClient;
            public bool AutoFormsAuthentication;
            public string ResultFileName;
            public bool ResultAsDownload;
        }

        /// <summary>
        /// Remembers the action whose result is converted (its name names the PDF file by default).
        /// </summary>
        public static void OnActionExecuting(string actionName)
        {
            HttpContext.Current.Items[ActionNameKey] = actionName;
        }

        /// <summary>
        /// Starts capturing the result's output: the response writes into a buffer until OnResultExecuted.
        /// </summary>
        public static void OnResultExecuting(bool sendToClient, bool autoFormsAuthentication, string resultFileName, bool resultAsDownload)
        {
            HttpContext context = HttpContext.Current;
            if (context.Items[CaptureKey] != null)
                return;
            Capture capture = new Capture();
            capture.SendToClient = sendToClient;
            capture.AutoFormsAuthentication = autoFormsAuthentication;
            capture.ResultFileName = resultFileName;
            capture.ResultAsDownload = resultAsDownload;
            capture.OriginalOutput = context.Response.Output;
            context.Response.Output = capture.Html;
            context.Items[CaptureKey] = capture;
        }

        /// <summary>
        /// Converts the captured HTML to PDF (HtmlToPdf.Result holds it) and sends the PDF to the client
        /// in place of the HTML, or the HTML as it was when the PDF is not sent.
        /// </summary>
        public static void OnResultExecuted()
        {
            HttpContext context = HttpContext.Current;
            Capture capture = (Capture)context.Items[CaptureKey];
            if (capture == null)
                return;
            context.Items.Remove(CaptureKey);
            HttpResponse response = context.Response;
            response.Output = capture.OriginalOutput;
            string html = capture.Html.ToString();

            HttpRequest request = context.Request;
            Uri pageUrl = request.Url;
            HtmlToPdfOptions options = (HtmlToPdfOptions)((ICloneable)HtmlToPdf.Options).Clone();
            options.BaseUrl = String.Format("{0}://{1}{2}", pageUrl.Scheme, pageUrl.Authority, pageUrl.AbsolutePath);
            if (capture.AutoFormsAuthentication)
            {
                AddCookie(options, request, FormsAuthentication.FormsCookieName);
                SessionStateSection sessionSection = (SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState");
                AddCookie(options, request, sessionSection.CookieName);
            }
            PdfDocument document = new PdfDocument();
            HtmlToPdf.ConvertHtml(html, document, options);

            if (!capture.SendToClient)
            {
                response.Write(html);
                return;
            }
            string fileName = capture.ResultFileName;
            if (string.IsNullOrEmpty(fileName))
                fileName = context.Items[ActionNameKey] + ".pdf";
            response.Clear();
            response.ClearHeaders();
            response.Charset = string.Empty;
            response.ContentType = "application/pdf";
            if (capture.ResultAsDownload)
                response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(fileName));
            document.Save(response.OutputStream);
        }

        /// <summary>
        /// Passes the request's cookie of this name (forms ticket, session id) on to the conversion.
        /// </summary>
        private static void AddCookie(HtmlToPdfOptions options, HttpRequest request, string name)
        {
            HttpCookie cookie = string.IsNullOrEmpty(name) ? null : request.Cookies[name];
            if (cookie == null)
                return;
            Cookie netCookie = new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain);
            netCookie.HttpOnly = cookie.HttpOnly;
            netCookie.Secure = cookie.Secure;
            options.Cookies.Add(netCookie);
        }
    }
}

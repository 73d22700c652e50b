using System;
using System.Web.Mvc;
using VELTELIX.Pdf.Mvc;

namespace VELTELIX.Pdf.Mvc5
{
    /// <summary>
    /// Mark a controller or action method with this attribute to convert the result HTML to PDF.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class RenderAsPDFAttribute : ActionFilterAttribute, IActionFilter, IResultFilter
    {
        /// <summary>
        /// Constructors.
        /// </summary>
        public RenderAsPDFAttribute()
        {
            this.AutoConvert = true;
            this.ResultAsDownload = true;
            this.SendToClient = true;
            this.AutoFormsAuthentication = true;
        }

        /// <summary>
        /// Get or set whether to enable automatic conversion. By default it is true.
        /// </summary>
        public bool AutoConvert { get; set; }

        /// <summary>
        /// Set whether to automatically add forms authentication headers to the conversion.
        /// </summary>
        public bool AutoFormsAuthentication { get; set; }

        /// <summary>
        /// Get or set whether to send the converted PDF to client. By default it is true.
        /// </summary>
        public bool SendToClient { get; set; }

        /// <summary>
        /// Set the result file name.
        /// </summary>
        public string ResultFileName { get; set; }
        
        /// <summary>
        /// Set whether to send the result as a downloadable file or include it in the HTTP response contents.
        /// </summary>
        public bool ResultAsDownload { get; set; }

        void IActionFilter.OnActionExecuting(ActionExecutingContext filterContext)
        {
            RenderAsPDFActionFilter.OnActionExecuting(filterContext.ActionDescriptor.ActionName);
        }

        void IResultFilter.OnResultExecuting(ResultExecutingContext filterContext)
        {
            if (this.AutoConvert)
                RenderAsPDFActionFilter.OnResultExecuting(this.SendToClient, AutoFormsAuthentication, ResultFileName, ResultAsDownload);
        }

        void IResultFilter.OnResultExecuted(ResultExecutedContext filterContext)
        {
            RenderAsPDFActionFilter.OnResultExecuted();
        }
    }
}

using System;
using System.Linq;
using System.Web.Mvc;
using VELTELIX.Pdf.Mvc;

namespace VELTELIX.Pdf.Mvc3
{
    /// <summary>
    /// Controller filter that converts the result from your view to PDF.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Method,
                    Inherited = true,
                    AllowMultiple = true)]
    public class RenderAsPDFAttribute : ActionFilterAttribute, IActionFilter, IResultFilter
    {

        /// <summary>
        /// Create a RenderAsPDFAttribute instance.
        /// </summary>
        public RenderAsPDFAttribute()
        {
            AutoConvert = true;
            ResultAsDownload = true;
            SendToClient = true;
            AutoFormsAuthentication = true;
        }

        /// <summary>
        /// Convert to PDF.
        /// </summary>
        public bool AutoConvert
        {
            get;
            set;
        }

        /// <summary>
        /// Pass the current forms authentication on to the conversion.
        /// </summary>
        public bool AutoFormsAuthentication
        {
            get;
            set;
        }

        /// <summary>
        /// Send the result PDF to browser.
        /// </summary>
        public bool SendToClient
        {
            get;
            set;
        }

        /// <summary>
        /// Result file Name.
        /// </summary>
        public string ResultFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate whether the ResultFileName is an attachment (display prompt for downloading) or it should be opened inline.
        /// </summary>
        public bool ResultAsDownload
        {
            get;
            set;
        }



        /// <summary>
        /// Occurs before called controller action method.
        /// </summary>
        /// <param name="filterContext">Information about the current request and action.</param>
        void IActionFilter.OnActionExecuting(ActionExecutingContext filterContext)
        {
            RenderAsPDFActionFilter.OnActionExecuting(filterContext.ActionDescriptor.ActionName);
        }


        /// <summary>
        /// Called before the action result executes.
        /// </summary>
        /// <param name="filterContext">Information about the current request and action result.</param>
        void IResultFilter.OnResultExecuting(ResultExecutingContext filterContext)
        {
            if (AutoConvert)
            {
                RenderAsPDFActionFilter.OnResultExecuting(SendToClient,
                    AutoFormsAuthentication, ResultFileName, ResultAsDownload);
            }
        }


        /// <summary>
        /// Executed after the action result executes.
        /// </summary>
        /// <param name="filterContext">Information about the current request and result.</param>
        void IResultFilter.OnResultExecuted(ResultExecutedContext filterContext)
        {
            RenderAsPDFActionFilter.OnResultExecuted();
        }



    }


}

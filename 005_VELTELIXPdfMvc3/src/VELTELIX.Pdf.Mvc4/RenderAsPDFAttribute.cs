/*
 * Attribute for MVC controllers or actions that forwards filter events to the static
 * VELTELIX.Pdf.Mvc.RenderAsPDFActionFilter class. Before the action runs, it passes on the action
 * name. Before the result runs, it passes its option properties, but only when AutoConvert is
 * true. OnResultExecuted is forwarded every time.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace VELTELIX.Pdf.Mvc4 {
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
  public class RenderAsPDFAttribute : ActionFilterAttribute, IActionFilter, IResultFilter {
		/// <summary>
		/// Every flag starts as true, and ResultFileName stays null until it is set.
		/// </summary>
		public RenderAsPDFAttribute() {
			AutoConvert = true;
			ResultAsDownload = true;
			SendToClient = true;
			AutoFormsAuthentication = true;
		}

		public bool AutoConvert { get; set; }

		public bool AutoFormsAuthentication { get; set; }

		public bool SendToClient { get; set; }

		public string ResultFileName { get; set; }

		public bool ResultAsDownload { get; set; }

    #region IActionFilter Members

    void IActionFilter.OnActionExecuting(ActionExecutingContext filterContext) {
      VELTELIX.Pdf.Mvc.RenderAsPDFActionFilter.OnActionExecuting(filterContext.ActionDescriptor.ActionName);
    }

    /// <summary>
    /// With AutoConvert false this call is skipped, but OnResultExecuted still runs.
    /// </summary>
    void IResultFilter.OnResultExecuting(ResultExecutingContext filterContext) {
      if (AutoConvert)
        VELTELIX.Pdf.Mvc.RenderAsPDFActionFilter.OnResultExecuting(
					SendToClient, AutoFormsAuthentication,
					ResultFileName, ResultAsDownload);
    }

    void IResultFilter.OnResultExecuted(ResultExecutedContext filterContext) {
			VELTELIX.Pdf.Mvc.RenderAsPDFActionFilter.OnResultExecuted();
    }

    #endregion
  }
}

using System;

using System.Web.Mvc;
using VELTELIX.Pdf.Mvc;

namespace VELTELIX.Pdf.Mvc2
{
	/// <summary>
	/// Converts the HTML output of an MVC action to PDF that is either sent to the
	/// client, or kept on the server.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true )]
	public class RenderAsPDFAttribute : ActionFilterAttribute, IActionFilter, IResultFilter
	{
		/// <summary>
		/// Construct a RenderAsPDFAttribute instance.
		/// </summary>
		public RenderAsPDFAttribute()
		{
			AutoConvert = true;
			ResultAsDownload = true;
			SendToClient = true;
            AutoFormsAuthentication = true;
		}

		/// <summary>
		/// Indicates whether this filter should automatically convert the view output to PDF.
		/// The default value is true.  Set it to false to disable autoconversion.
		/// </summary>
		public bool AutoConvert
		{
			get;
			set;
		}

        /// <summary>
        /// Indicates whether this filter should automatically add the PDF viewer
        /// to the forms authentication ignore url list, so the viewer can view 
        /// authenticated documents.  The default value is true.
        /// </summary>
        public bool AutoFormsAuthentication
        {
            get;
            set;
        }

		/// <summary>
		/// Indicates whether to send the PDF result to the client.  The
		/// default value is true.  Set it to false if you want to keep
		/// the PDF in memory for later use.
		/// </summary>
		public bool SendToClient
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name for the resulting file.
		/// </summary>
		public string ResultFileName
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether to send the result to the client as a 
		/// Content-Disposition: attachment.
		/// </summary>
		public bool ResultAsDownload
		{
			get;
			set;
		}

		void IActionFilter.OnActionExecuting( ActionExecutingContext filterContext )
		{
			RenderAsPDFActionFilter.OnActionExecuting( filterContext.ActionDescriptor.ActionName );
		}

		void IResultFilter.OnResultExecuting( ResultExecutingContext filterContext )
		{
            if ( AutoConvert )
			    RenderAsPDFActionFilter.OnResultExecuting( SendToClient, AutoFormsAuthentication, ResultFileName, ResultAsDownload );
		}

		void IResultFilter.OnResultExecuted( ResultExecutedContext filterContext )
		{
            RenderAsPDFActionFilter.OnResultExecuted();
		}
	}
}

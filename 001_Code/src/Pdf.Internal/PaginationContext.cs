/*
 * Bundles the paginator and HTML-to-PDF session a pagination pass uses, with flags for whether
 * pagination is enabled (true by default) and done; constructors fill it from nothing, a
 * paginator, or a session.
 */
namespace Pdf.Internal
{
	internal class PaginationContext
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::VELTELIX.Pdf.HtmlToPdfSession Session { get; private set; }

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public bool FromSession { get; private set; }

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::VELTELIX.Pdf.Paginator Paginator { get; set; }

		internal bool IsEnabled { get; set; } = true;

		internal bool IsPaginated { get; set; }

		public PaginationContext()
		{
		}

		/// <summary>
		/// Session is read from the paginator, so a null paginator throws here.
		/// </summary>
		public PaginationContext(global::VELTELIX.Pdf.Paginator paginator)
		{
			this.Session = paginator.Session;
			this.Paginator = paginator;
		}

		/// <summary>
		/// FromSession marks a context built without a paginator; Paginator stays null until
		/// assigned.
		/// </summary>
		public PaginationContext(global::VELTELIX.Pdf.HtmlToPdfSession session)
		{
			this.Session = session;
			this.FromSession = true;
		}
	}
}

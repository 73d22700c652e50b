using System.Runtime.CompilerServices;

// The products built on VELTELIX.Base use its internal classes (Host.Internal: IPC records, logger, caches, licensing).
[assembly: InternalsVisibleTo("VELTELIX.Pdf")]
[assembly: InternalsVisibleTo("VELTELIX.WebBrowser")]
[assembly: InternalsVisibleTo("VELTELIX.WebEngine")]
[assembly: InternalsVisibleTo("VELTELIX.Web")]
[assembly: InternalsVisibleTo("VELTELIX.Web.Design")]
[assembly: InternalsVisibleTo("Enterprise.Tests")]
// The engine stand-in (stubs/StandInEngine) answers the WebView's requests in VELTELIX.Base's internal record types.
[assembly: InternalsVisibleTo("StandInEngine")]

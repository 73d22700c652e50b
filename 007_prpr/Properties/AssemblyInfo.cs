using System.Runtime.CompilerServices;

// VELTELIX.Pdf's HtmlToPdf pipeline calls the WebView's internal renderer-command members (SendRendererCommand, LoadRequest, RunTask, CopyPageImage).
[assembly: InternalsVisibleTo("VELTELIX.Pdf")]
[assembly: InternalsVisibleTo("Enterprise.Tests")]

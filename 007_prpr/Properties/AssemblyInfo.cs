using System.Runtime.CompilerServices;

// VELTELIX.Pdf's HtmlToPdf pipeline calls the WebView's internal renderer-command members (knpz, knoe, knnp, knpp).
[assembly: InternalsVisibleTo("VELTELIX.Pdf")]
[assembly: InternalsVisibleTo("Enterprise.Tests")]

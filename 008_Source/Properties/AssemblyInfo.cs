using System.Runtime.CompilerServices;

// VELTELIX.WebBrowser (WebView) and VELTELIX.Pdf (HtmlToPdf's engine pool) use the engine's internal request
// channel (SendRequest, TypedRecordHandle, RecordEnvelope, IdentityCache); StandInEngine subclasses Engine.
[assembly: InternalsVisibleTo("VELTELIX.WebBrowser")]
[assembly: InternalsVisibleTo("VELTELIX.Pdf")]
[assembly: InternalsVisibleTo("StandInEngine")]
[assembly: InternalsVisibleTo("Enterprise.Tests")]

using System.Reflection;

// GenerateAssemblyInfo is off (Directory.Build.props): the assembly's identity is stated here.
// VELTELIX.Web's PdfBridge requires VELTELIX.Pdf 3.0.68.2 or later.
[assembly: AssemblyTitle("VELTELIX.Pdf")]
[assembly: AssemblyProduct("VELTELIX.Pdf")]
[assembly: AssemblyVersion("3.0.68.2")]
[assembly: AssemblyFileVersion("3.0.68.2")]

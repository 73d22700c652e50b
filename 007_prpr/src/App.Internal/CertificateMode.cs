using VELTELIX.Base;

namespace App.Internal
{
    internal enum CertificateMode
    {
        Ignore = 0,

        Prompt = 1,

        // As a print action (BeforePrintEventArgs): show the print dialog / print with the given settings.
        ShowDialog = 1,

        Print = 2,

        Cancel = 3
    }
}

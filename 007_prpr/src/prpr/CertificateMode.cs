using VELTELIX.Base;

namespace App.Internal
{
    internal enum CertificateMode
    {
        Ignore = 0,

        Prompt = 1,

        Cancel = 3
    }
}

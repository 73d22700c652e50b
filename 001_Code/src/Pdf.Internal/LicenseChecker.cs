/*
 * Exposes the shared content-container license check through the ILicenseCheck interface,
 * returning its result unchanged.
 */
namespace Pdf.Internal
{
    using VELTELIX.Pdf.Contents;

    internal class LicenseChecker : LicenseCheckBase, ILicenseCheck
    {
        public LicenseChecker()
        {
        }

        public bool Check()
        {
            return PdfContentContainer.CheckLicense();
        }
    }
}

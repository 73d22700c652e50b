namespace Pdf.Internal
{
    // A licence check a product part offers (see LicenseChecker).
    internal interface ILicenseCheck
    {
        bool Check();
    }

    // Base of the licence checks.
    internal abstract class LicenseCheckBase
    {
    }
}

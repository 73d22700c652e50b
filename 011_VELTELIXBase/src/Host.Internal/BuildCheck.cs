namespace Host.Internal
{
    /// <summary>Build-time checks of the license code.</summary>
    internal class BuildCheck
    {
        /// <summary>
        /// True while components are used by a designer (Visual Studio design surface):
        /// licenses are not enforced at design time, only when the application runs.
        /// </summary>
        public static bool gftl(object component)
        {
            System.ComponentModel.IComponent c = component as System.ComponentModel.IComponent;
            if (c != null && c.Site != null && c.Site.DesignMode)
            {
                return true;
            }
            return System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
        }
    }
}

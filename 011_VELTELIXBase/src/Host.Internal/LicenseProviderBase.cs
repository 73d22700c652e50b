/*
 * Base contract for license providers. By default, ShouldValidate skips components whose site is
 * in design mode, and ValidateLicense accepts every instance while reporting handled as false.
 */
using System;
using System.ComponentModel;

namespace Host.Internal
{
	public abstract class LicenseProviderBase
	{
		internal abstract void Initialize();

		internal abstract Type GetLicenseType(string name);

		internal abstract void Reset();

		internal abstract string[] GetKeys();

		internal abstract void SetKey(string key);

		internal virtual bool ShouldValidate(object instance)
		{
			IComponent component = instance as IComponent;
			// Objects that are not components, and components without a site, are always
			// validated.
			return component == null || component.Site == null || !component.Site.DesignMode;
		}

		internal virtual bool ValidateLicense(object instance, string key, LicenseFeature[] features, bool strict, out bool handled)
		{
			handled = false;
			return true;
		}
	}
}

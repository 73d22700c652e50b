/*
 * Immutable holder for a license's order terms: start, end, version and flags. The constructor
 * replaces the end date for one specific base license id.
 */
using System;

namespace Host.Internal
{
	public class LicenseTerms
	{
		private DateTime validFrom;

		private DateTime validUntil;

		private int version;

		private int flags;

		public LicenseTerms(string licenseId, DateTime validFrom, DateTime validUntil, int version, int flags)
		{
			if (licenseId != null)
			{
				// The comparison below uses the base key from LicenseManager.GetBaseKey, not the
				// raw id.
				licenseId = LicenseManager.GetBaseKey(licenseId);
			}
			if (licenseId == "40872333051")
			{
				validUntil = new DateTime(2022, 8, 13);
			}
			this.validFrom = validFrom;
			this.validUntil = validUntil;
			this.version = version;
			this.flags = flags;
		}

		/// <summary>
		/// Same as the full constructor with flags set to 0.
		/// </summary>
		public LicenseTerms(string licenseId, DateTime validFrom, DateTime validUntil, int version) : this(licenseId, validFrom, validUntil, version, 0)
		{
		}

		public DateTime ValidFrom
		{
			get
			{
				return this.validFrom;
			}
		}

		public DateTime ValidUntil
		{
			get
			{
				return this.validUntil;
			}
		}

		public int Version
		{
			get
			{
				return this.version;
			}
		}

		public int Flags
		{
			get
			{
				return this.flags;
			}
		}
	}
}

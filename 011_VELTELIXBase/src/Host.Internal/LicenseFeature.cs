/*
 * Holds one licensed feature: its type, version, host and expiry time. It is built either
 * directly, with an expiry that never passes, or from an XML element's attributes with a shared
 * expiry time and an upper-cased host.
 */
using System;
using System.Xml;

namespace Host.Internal
{
	public class LicenseFeature
	{
		private string type;

		private string version;

		private DateTime expiresAt;

		private string host;

		private LicenseFeature()
		{
		}

		public LicenseFeature(string type, string host, string version)
		{
			this.type = type;
			this.host = host;
			this.version = version;
			this.expiresAt = DateTime.MaxValue;
		}

		public static LicenseFeature FromElement(XmlElement element, DateTime expiresAt)
		{
			LicenseFeature feature = new LicenseFeature
			{
				type = element.GetAttribute("type"),
				version = element.GetAttribute("version"),
				host = element.GetAttribute("host")
			};
			// GetAttribute returns an empty string for a missing attribute, so a missing host
			// stays empty here and the Host property then reports null.
			feature.host = feature.host?.ToUpper();
			feature.expiresAt = expiresAt;
			return feature;
		}

		public string Type
		{
			get
			{
				return this.type;
			}
		}

		public string Version
		{
			get
			{
				return this.version;
			}
		}

		public string Host
		{
			get
			{
				// An empty host is reported as null, so callers test one value for "no host".
				if (!(this.host == string.Empty))
				{
					return this.host;
				}
				return null;
			}
		}

		public bool IsExpired
		{
			get
			{
				// Compares against local time, and DateTime.MaxValue never counts as expired.
				return this.expiresAt < DateTime.Now;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}", new object[]
			{
				this.host,
				this.type,
				this.version,
				this.expiresAt
			});
		}
	}
}

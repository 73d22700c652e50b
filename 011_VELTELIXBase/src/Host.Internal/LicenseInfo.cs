/*
 * Parses license XML into an id, a list of features sharing one expiry, optional order terms and a
 * signature. It then checks the signature against the document text with the signature removed.
 * LoadFromXml returns null when that check fails or throws. Errors from loading or parsing the XML
 * happen before the try block and reach the caller.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Host.Internal
{
	public class LicenseInfo
	{
		protected string licenseId;

		protected string product;

		protected string signature;

		private LicenseTerms terms;

		public static LicenseInfo LoadFromXml(string xml)
		{
			LicenseInfo info = new LicenseInfo();
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(xml);
			info.Parse(xmlDocument.DocumentElement);
			try
			{
				// The signature is taken out of the text because it cannot be part of the content
				// it signs.
				string text = TextCodec.ReplaceSignature(xml, string.Empty);
				text = TextCodec.StripWhitespace(text);
				if (!LicenseInfo.VerifySignature(text, info.signature))
				{
					info = null;
				}
			}
			catch
			{
				info = null;
			}
			return info;
		}

		private static bool VerifySignature(string text, string signature)
		{
			// The runtime's major version picks the scheme. Above 24, an RSA check runs over the
			// UTF-8 bytes using the base64-decoded signature. Otherwise a keyed hash string must
			// equal the signature.
			Version version = LicenseUtil.GetVersion();
			if (version.Major > 24)
			{
				byte[] data = Encoding.UTF8.GetBytes(text);
				byte[] signatureBytes = Convert.FromBase64String(signature);
				return RsaHybridCipher.DefaultKeys.Verify(data, signatureBytes);
			}
			string a = TextCodec.ComputeHash(text, "LICENSE_HASH_KEY_PLACEHOLDER");
			return a == signature;
		}

		private void Parse(XmlElement root)
		{
			XmlElement xmlElement = root["licenseId"];
			this.licenseId = xmlElement.InnerText;
			// A fixed en-US culture makes date parsing independent of the machine's culture.
			IFormatProvider provider = new CultureInfo("en-US", false);
			// With no expiresAt element, or an empty one, every feature gets DateTime.MaxValue and
			// never expires.
			DateTime maxValue = DateTime.MaxValue;
			XmlElement xmlElement2 = root["expiresAt"];
			if (xmlElement2 != null)
			{
				string innerText = xmlElement2.InnerText;
				if (innerText != null && innerText != string.Empty)
				{
					maxValue = DateTime.Parse(innerText, provider);
				}
			}
			XmlElement xmlElement3 = root["allow"];
			foreach (XmlNode xmlNode in xmlElement3.ChildNodes)
			{
				if (xmlNode is XmlElement xmlElement4 && xmlElement4.Name == "add")
				{
					LicenseFeature value = LicenseFeature.FromElement(xmlElement4, maxValue);
					this.features.Add(value);
				}
			}
			XmlElement xmlElement5 = root["orderInfo"];
			if (xmlElement5 != null)
			{
				// The date and version attributes are required once orderInfo exists: if either is
				// missing, Parse throws on the empty string.
				DateTime date = DateTime.Parse(xmlElement5.GetAttribute("date"), provider);
				int version = int.Parse(xmlElement5.GetAttribute("version"));
				DateTime dateTime = date.AddYears(1);
				// GetAttribute never returns null. A missing subExpiresAt gives an empty string,
				// TryParse fails, and the end date falls back to the order date plus one year.
				string text = xmlElement5.GetAttribute("subExpiresAt");
				if (text != null)
				{
					text = text.Trim();
					if (!DateTime.TryParse(text, provider, DateTimeStyles.None, out dateTime))
					{
						dateTime = date.AddYears(1);
					}
				}
				int flags = 0;
				text = xmlElement5.GetAttribute("flags");
				if (text != null)
				{
					text = text.Trim();
					if (text != string.Empty)
					{
						// An unparsable flags value leaves flags at 0, because TryParse outputs 0
						// on failure.
						int.TryParse(text, out flags);
					}
				}
				this.terms = new LicenseTerms(this.licenseId, date, dateTime, version, flags);
			}
			XmlElement xmlElement6 = root["signature"];
			this.signature = xmlElement6.InnerText;
		}

		public string LicenseId
		{
			get
			{
				return this.licenseId;
			}
		}

		public LicenseTerms Terms
		{
			get
			{
				return this.terms;
			}
		}

		public LicenseFeature[] Features
		{
			get
			{
				// Builds a new array on each call, so callers cannot change the internal list.
				return (LicenseFeature[])this.features.ToArray(typeof(LicenseFeature));
			}
		}

		protected ArrayList features = new ArrayList();
	}
}

/*
 * Gathers ASN.1 object identifiers as dotted-decimal string constants, grouped under the roles
 * their names give: content types, key algorithms, signed attributes, and timestamp and revocation
 * references.
 */
namespace Pdf.Internal
{
	internal class ObjectIdentifiers
	{
		/// <summary>
		/// Because these are const, each value is copied into calling code at compile time, so
		/// changing one means rebuilding the code that uses it.
		/// </summary>
		public const string Pkcs7DataOid = "1.2.840.113549.1.7.1";

		public const string SignedDataOid = "1.2.840.113549.1.7.2";

		public const string RsaEncryptionOid = "1.2.840.113549.1.1.1";

		public const string DsaOid = "1.2.840.10040.4.1";

		public const string EcPublicKeyOid = "1.2.840.10045.2.1";

		public const string ContentTypeOid = "1.2.840.113549.1.9.3";

		public const string MessageDigestOid = "1.2.840.113549.1.9.4";

		public const string SigningTimeOid = "1.2.840.113549.1.9.5";

		/// <summary>
		/// These two sit under the 1.2.840.113583 arc rather than 1.2.840.113549.
		/// </summary>
		public const string AdobeSignatureOid = "1.2.840.113583.1.1.8";

		public const string AdobeTimestampOid = "1.2.840.113583.1.1.9.1";

		public const string OcspOid = "1.3.6.1.5.5.7.48.1";

		public const string SigningCertificateOid = "1.2.840.113549.1.9.16.2.12";

		public const string CertificateHashOid = "1.2.840.113549.1.9.16.2.47";
	}
}

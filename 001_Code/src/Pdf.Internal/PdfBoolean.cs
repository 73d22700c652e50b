/*
 * PDF boolean token whose text is true or false, convertible implicitly to bool and deep-copied
 * into a new instance carrying the same value.
 */
namespace Pdf.Internal
{
	public class PdfBoolean : PdfRawToken
	{
		public PdfBoolean() : this(false)
		{
		}

		public PdfBoolean(bool value) : base(value ? "true" : "false")
		{
			this.boolValue = value;
		}

		public static implicit operator bool(PdfBoolean value)
		{
			return value.boolValue;
		}

		public override PdfObject2 DeepCopy()
		{
			return this.CopyOwnerTo(new PdfBoolean(this.boolValue));
		}

		private bool boolValue;
	}
}

/*
 * A combo box list field: both constructors pass TokenKind.Whitespace to PdfListField, and the
 * loading constructor also passes its form field and dictionary.
 */
namespace VELTELIX.Pdf
{
	/// <summary>
	/// A combo box
	/// </summary>
	public class PdfComboBoxField:PdfListField
	{
		internal PdfComboBoxField ( global::Pdf.Internal.FormField formField , global::Pdf.Internal.PdfDictionary dictionary ) : base ( formField , global::Pdf.Internal.TokenKind.Whitespace , dictionary )
		{
		}
		public PdfComboBoxField ( ) : base ( global::Pdf.Internal.TokenKind . Whitespace  )
		{
		}
	}
}

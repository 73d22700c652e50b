namespace VELTELIX.Pdf
{
	/// <summary>
	/// A clickable push button that doesn't retain a value.
	/// </summary>
	public class PdfPushButtonField:PdfField
	{
		internal PdfPushButtonField ( global::Pdf.Internal.FormField formField , global::Pdf.Internal.PdfDictionary dictionary ) : base ( formField , global::Pdf.Internal.TokenKind.Identifier , dictionary )
		{
		}
		
		
		public PdfPushButtonField ( ) : base ( global::Pdf.Internal.TokenKind . Identifier  )
		{
		}
	}
}

/*
 * A list box list field built on PdfListField with TokenKind.Comment, which differs here only in
 * the font it creates.
 */
using VELTELIX.Pdf.Drawing;


namespace VELTELIX.Pdf
{
	/// <summary>
	/// A list box.
	/// </summary>
	public class PdfListBoxField:PdfListField
	{
		internal PdfListBoxField ( global::Pdf.Internal.FormField formField , global::Pdf.Internal.PdfDictionary dictionary ) : base ( formField , global::Pdf.Internal.TokenKind.Comment , dictionary )
		{
		}
		public PdfListBoxField ( ) : base ( global::Pdf.Internal.TokenKind . Comment  )
		{
		}
		/// <summary>
		/// Each call returns a new PdfFont with Size 12 and no other property set here.
		/// </summary>
		internal override PdfFont CreateFont ( )
		{
			PdfFont font = new PdfFont ( ) ;
			font . Size = 12 ;
			return font ;
		}
	}
}

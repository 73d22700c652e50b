using Pdf.Internal;

namespace VELTELIX.Pdf
{
	/// <summary>
	/// Form field that are not one of text field, radio button field, check box field, push button field and signature field.
	/// </summary>
	/// <remarks>
	///   Provides access to the generic AcroForm field (not text field, radio button field, check box field, push button field and signature field).
	/// </remarks>
	/// <seealso cref="PdfDocument.Form"/>
	/// <pdffeature>VELTELIX.Pdf/Form Fields</pdffeature>
	public class PdfGenericField : PdfField
	{
		string m_fieldType;

		internal PdfGenericField(FormField ev, PdfDictionary pdfObject, string fieldType)
			:base(ev, TokenKind.Unknown, pdfObject)
		{
			m_fieldType = fieldType;
		}

		/// <summary>
		///   The form field type (form field subtype).
		/// </summary>
		public string FieldType
		{
			get
			{
				return m_fieldType;
			}
		}
	}
}

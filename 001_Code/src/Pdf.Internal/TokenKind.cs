/*
 * Token categories numbered 0 to 8, Unknown first and Whitespace last.
 */
namespace Pdf.Internal
{
	internal enum TokenKind
	{
		Unknown = 0,
		Identifier = 1,
		Number = 2,
		Text = 3,
		Operator = 4,
		Keyword = 5,
		Punctuation = 6,
		Comment = 7,
		Whitespace = 8
	}
}

/*
 * Font style bits that combine by bitwise OR.
 */
using System;

namespace Pdf.Internal
{
	[Flags]
	internal enum FontStyleFlags
	{
		None = 0,
		Regular = 0,
		Default = 0,
		Bold = 1,
		Italic = 2,
		/// <summary>
		/// Equals Bold | Italic, that is 1 | 2 = 3.
		/// </summary>
		BoldItalic = 3,
		Underline = 8,
		Strikeout = 24,
		Shadow = 256
	}
}

/*
 * Ordering choice: None, Ascending, Descending or Random, numbered 0 to 3.
 */
namespace Pdf.Internal
{
	internal enum SortOrder
	{
		None = 0,
		Ascending = 1,
		Descending = 2,
		Random = 3
	}
}

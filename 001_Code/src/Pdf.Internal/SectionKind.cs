/*
 * Section categories: None at 0, then Primary at 1 and Secondary at 2.
 */
namespace Pdf.Internal
{
	public enum SectionKind
	{
		None = 0,
		Primary = 1,
		Secondary = 2
	}
}

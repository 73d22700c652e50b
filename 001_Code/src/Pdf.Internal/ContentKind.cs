/*
 * Kinds of content, numbered 0 to 3: Text, Link, Widget, Generic.
 */
namespace Pdf.Internal
{
	public enum ContentKind
	{
		Text = 0,
		Link = 1,
		Widget = 2,
		Generic = 3
	}
}

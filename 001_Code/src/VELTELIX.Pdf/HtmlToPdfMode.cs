/*
 * Conversion mode: Classic is 0, the default value; Integrated is 1.
 */
namespace VELTELIX.Pdf
{
	public enum HtmlToPdfMode
	{
		Classic = 0,
		Integrated = 1
	}
}

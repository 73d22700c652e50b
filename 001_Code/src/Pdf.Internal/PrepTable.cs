/*
 * Represents the font table tagged "prep" and passes only that tag to FontTable.
 */
namespace Pdf.Internal
{
	internal class PrepTable : FontTable
	{
		public PrepTable()
			: base("prep")
		{
		}
	}
}

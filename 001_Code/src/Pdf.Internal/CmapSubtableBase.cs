/*
 * Base for cmap subtables, whose ToMappings call the empty OnMappingFound hook for each mapping.
 */
namespace Pdf.Internal
{
	internal class CmapSubtableBase
	{
		protected void OnMappingFound(CmapTable.CodeRangeMapping mapping)
		{
		}
	}
}

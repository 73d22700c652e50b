/*
 * Wraps the font table tagged fpgm, adding no parsing of its own.
 */
namespace Pdf.Internal
{
	internal class FpgmTable : FontTable
	{
		public FpgmTable() : base("fpgm")
		{
		}
	}
}

/*
 * Opening access: read only (0) or read and write (1).
 */
namespace Pdf.Internal
{
	public enum AccessMode
	{
		ReadOnly = 0,
		ReadWrite = 1
	}
}

/*
 * Each member is a distinct power of two, so members combine bitwise without overlap.
 */
namespace Pdf.Internal
{
	internal enum DocumentFlags
	{
		Compressed = 2,
		Encrypted = 4,
		Linearized = 16,
		Tagged = 128,
		Searchable = 256,
		Embedded = 512,
		Printable = 1024,
		Editable = 2048,
		Hidden = 4096,
		Signed = 8192,
		Locked = 65536
	}
}

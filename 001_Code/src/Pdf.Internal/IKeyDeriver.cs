/*
 * Derives a key byte array from two KeyMaterial values and a label string.
 */
namespace Pdf.Internal
{
	public interface IKeyDeriver
	{
		byte[] DeriveKey(KeyMaterial first, KeyMaterial second, string label);
	}
}

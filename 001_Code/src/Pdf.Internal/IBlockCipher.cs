/*
 * Block cipher contract: reports block size and key info, transforms byte arrays.
 */
namespace Pdf.Internal
{
	internal interface IBlockCipher
	{
		int BlockSize();

		CipherParameters GetKeyInfo();

		byte[] Transform(byte[] input);
	}
}

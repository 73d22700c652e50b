/*
 * Ciphers a stream in either direction given key, dictionary and object number.
 */
using System.IO;

namespace Pdf.Internal
{
	public interface IStreamCipher
	{
		void Encrypt(byte[] key, Stream stream, PdfDictionary dictionary, int objectNumber);

		void Decrypt(byte[] key, Stream stream, PdfDictionary dictionary, int objectNumber);
	}
}

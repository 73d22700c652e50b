/*
 * Checksum fed by single values or byte ranges, counting bytes, and resettable.
 */
namespace Pdf.Internal
{
	internal interface IChecksum
	{
		long ByteCount {
			get;
		}

		void Reset();

		void Update(int value);

		void Update(byte[] buffer);

		void Update(byte[] buffer, int offset, int length);
	}
}

/*
 * Holds a reusable byte array with a separate Count of valid bytes; EnsureCapacity grows the array
 * only when it is too small and always sets Count to the requested size.
 */
using System;

namespace Host.Internal
{
	internal class ByteBuffer
	{
		public byte[] Buffer
		{
			get;
			private set;
		}

		public int Count
		{
			get;
			private set;
		}

		public ByteBuffer()
		{
			this.Buffer = EmptyArray<byte>.Empty;
		}

		public void EnsureCapacity(int size, bool preserveContent = false)
		{
			if (Buffer == null)
				Buffer = new byte[size];
			if (Buffer.Length < size)
			{
				byte[] newBuffer = new byte[size];
				if (preserveContent)
					Array.Copy(Buffer, newBuffer, Buffer.Length);
				Buffer = newBuffer;
			}
			// Count can be smaller than Buffer.Length: asking for 100 and then 40 keeps the
			// 100-byte array and sets Count to 40.
			Count = size;
		}
	}
}

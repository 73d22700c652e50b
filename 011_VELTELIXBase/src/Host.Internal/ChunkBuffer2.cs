using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using nint = System.IntPtr;

namespace Host.Internal {

	/// <summary>
	/// Queue of received byte chunks, read through a cursor.
	/// Also holds a native receive buffer and a pinned overlapped structure.
	/// </summary>
	internal class ChunkBuffer2 : ReadCursor {
		public const int BufferSize = 4096;
		#region Members
		private bool flag;
		private int firstOffset;//offset into the first chunk
		private int availableCount;
		private NativeOverlapped overlapped;
		private GCHandle overlappedHandle;
		private nint pinnedAddress;
		private bool isOpen;
		private nint nativeBuffer;
		private LinkedList<byte[]> chunks = new LinkedList<byte[]>();
		private byte[] intBuffer = new byte[4];
		#endregion
		public ChunkBuffer2(bool flag) {
			this.flag = flag;
			overlappedHandle = GCHandle.Alloc(overlapped, GCHandleType.Pinned);
			pinnedAddress = overlappedHandle.AddrOfPinnedObject();
			nativeBuffer = Marshal.AllocHGlobal(BufferSize);
		}
		public void Release() {
			lock (this) {
				if (nativeBuffer != IntPtr.Zero) {
					overlappedHandle.Free();
					Marshal.FreeHGlobal(nativeBuffer);
					nativeBuffer = IntPtr.Zero;
				}
			}
		}
		public nint PinnedAddress {
			get { return pinnedAddress; }
		}
		public bool IsOpen {
			get { return isOpen; }
			set { isOpen = value; }
		}
		public nint NativeBuffer {
			get { return nativeBuffer; }
		}
		public void CopyFromNative(int count) {
			byte[] data = new byte[count];
			Marshal.Copy(nativeBuffer, data, 0, count);
			Enqueue(data);
		}
		public void Enqueue(byte[] chunk) {
			lock (this) {
				chunks.AddLast(chunk);
				availableCount += chunk.Length;
			}
		}
		public bool IsEmpty() {
			lock (this) {
				return availableCount == 0;
			}
		}
		public override void Skip(int bytes) {
			lock (this) {
				firstOffset += bytes;
				LinkedListNode<byte[]> node = chunks.First;
				while (node != null && node.Value.Length <= firstOffset) {
					firstOffset -= node.Value.Length;
					chunks.RemoveFirst();
					node = chunks.First;
				}
				availableCount -= bytes;
			}
		}
		public byte[] PeekChunk() {
			lock (this) {
				return chunks.First.Value;
			}
		}
		public int GetAvailableCount() {
			lock (this) {
				return availableCount;
			}
		}
		public int GetFirstOffset() {
			lock (this) {
				return firstOffset;
			}
		}
		public void ReadInto(byte[] target) {
			lock (this) {
				int copied = 0;
				int offset = firstOffset;
				LinkedListNode<byte[]> node = chunks.First;
				while (copied < target.Length) {
					int count = Math.Min(target.Length - copied, node.Value.Length - offset);
					Array.Copy(node.Value, offset, target, copied, count);
					copied += count;
					offset += count;
					if (offset >= node.Value.Length) {
						offset = 0;
						node = node.Next;
					}
				}
			}
		}
		public override int ReadInt() {
			ReadInto(intBuffer);
			return BitConverter.ToInt32(intBuffer, 0);
		}
	}
}

using System;
using System.Security;
using System.IO;
using nint = System.IntPtr;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;
using int64 = System.Int64;
using uint8 = System.Byte;
using uint16 = System.UInt16;
using uint32 = System.UInt32;
using uint64 = System.UInt64;
using nuint = System.UIntPtr;
using bool8 = System.SByte;

namespace Host.Internal {
	/// <summary>
	/// Used to deserilize data from serialized bytes.
	/// </summary>
	internal class MemoryCursor : ReadCursor {
		#region Input implementation
		private System.IO.MemoryStream stream;
		private System.IO.BinaryReader reader;
		#endregion Input
		public MemoryCursor(byte[] data) {
			stream = new System.IO.MemoryStream(data);
			reader = new System.IO.BinaryReader(stream);
		}
		public override int ReadInt() {
			long p = stream.Position;
			int value = reader.ReadInt32();
			stream.Position = p;
			return value;
		}
		public override void Skip(int bytes) {
			stream.Seek(bytes, System.IO.SeekOrigin.Current);
		}
	}
}

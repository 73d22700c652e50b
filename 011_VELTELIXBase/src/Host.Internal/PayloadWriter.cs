using System;
using System.Drawing;
using System.Security;
using Int32 = System.Int32;

namespace Host.Internal {
	/// <summary>
	/// Used to serialize data to byte[] (to be sent by message pipe).
	/// </summary>
	internal class PayloadWriter {
		#region Members
		private System.IO.MemoryStream stream;
		private System.IO.BinaryWriter writer = null;
		private BinaryWriterAdapter stringSink;
		#endregion
		public PayloadWriter(System.IO.BinaryWriter writer = null) {
			if (writer == null) {
				stream = new System.IO.MemoryStream();
				writer = new System.IO.BinaryWriter(stream);
			}
			this.writer = writer;
			if (stream == null) {
				stream = writer.BaseStream as System.IO.MemoryStream;
			}
		}
		#region Utility methods
		public void WriteByte(byte value) {
			writer.Write(value);
		}
		public void WriteInt(int value) {
			writer.Write(value);
		}
		public void WriteLong(long value) {
			writer.Write(value);
		}
		public void WriteFloat(float value) {
			writer.Write(value);
		}
		public void WriteDouble(double value) {
			writer.Write(value);
		}
		public void WriteString(string value, bool is0) {
			if (null == stringSink) {
				stringSink = new BinaryWriterAdapter(this.writer);
			}
			StringCodec.WriteString(stringSink, value, is0);
		}
		public void WriteString(SecureString value, bool is0) {
			if (null == stringSink) {
				stringSink = new BinaryWriterAdapter(this.writer);
			}
			StringCodec.WriteString(stringSink, value, is0);
		}
		public void WriteString(string value) {
			this.WriteString(value, false);
		}
		public void WriteBool(Boolean value) {
			writer.Write(value);
		}
		public void WriteDateTime(DateTime value) {
			value = value.ToUniversalTime();
			WriteInt(value.Year);
			WriteInt(value.Month);
			WriteInt(value.Day);
			WriteInt(value.Hour);
			WriteInt(value.Minute);
			WriteInt(value.Second);
			WriteInt(value.Millisecond);
		}
		public void WriteRectangle(Rectangle rect) {
			WriteInt(rect.X);
			WriteInt(rect.Y);
			WriteInt(rect.Width);
			WriteInt(rect.Height);
		}
		public void WriteSize(Size sz) {
			WriteInt(sz.Width);
			WriteInt(sz.Height);
		}
		public void WriteBytes(byte[] value) {
			WriteBytes(value, 0, value.Length);
		}
		public void WriteBytes(byte[] value, Int32 offset, Int32 count) {
			writer.Write(value, offset, count);
		}
		#endregion Utility methods
		public void Flush() {
			writer.Flush();
		}
		/// <summary>
		/// Writes the total length at the start, followed by the record.
		/// </summary>
		public void WriteRecord<TRecord>(TRecord value) where TRecord : Record {
			writer.Flush();
			int lastPositionForLenthOnly = (int)(stream.Length);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			writer.Write(lastPositionForLenthOnly);//fill in length.
			value.Write(this);
			writer.Flush();//commit memory bytes.
		}
		public byte[] ToArray() {
			return stream.ToArray();
		}
	}
}

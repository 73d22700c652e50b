using System;
using System.Drawing;
using System.Security;

namespace Host.Internal {
	#region Serialization-enabled types
	/// <summary>
	/// Used to serialize.
	/// </summary>
	internal class RecordSerializer<TRecord> : RecordHolder<TRecord> where TRecord : Record, new() {
		#region Members
		private PayloadWriter writer;
		private DateTime stampTime;
		#endregion
		#region Methods
		protected RecordSerializer(TRecord redirect)
			: base(redirect) {
			InitWriter();
		}
		private void InitWriter() {
			writer = new PayloadWriter();
			writer.WriteInt(0);//length placeholder.
			Record.Write(writer);
		}
		/// <summary>
		/// Time measurement start.
		/// </summary>
		public void StampNow() {
			this.stampTime = DateTime.Now;
		}
		public bool HasStamp {
			get { return stampTime != DateTime.MinValue; }
		}
		#endregion
		public void WriteInt(int value) {
			writer.WriteInt(value);
		}
		public void WriteLong(long value) {
			writer.WriteLong(value);
		}
		public void WriteFloat(float value) {
			writer.WriteFloat(value);
		}
		public void WriteDouble(double value) {
			writer.WriteDouble(value);
		}
		public void WriteString(string value, bool is0 = false) {
			writer.WriteString(value, is0);
		}
		public void WriteString(SecureString value, bool is0 = false) {
			writer.WriteString(value, is0);
		}
		public void WriteByte(byte value) {
			writer.WriteByte(value);
		}
		public void WriteBool(Boolean value) {
			writer.WriteBool(value);
		}
		public void WriteDateTime(DateTime value) {
			writer.WriteDateTime(value);
		}
		public void WriteRectangle(Rectangle value) {
			writer.WriteRectangle(value);
		}
		public void WriteSize(Size value) {
			writer.WriteSize(value);
		}
		public void WriteBytes(byte[] value) {
			writer.WriteBytes(value);
		}
		public void WriteBytes(byte[] value, int offset, int count) {
			writer.WriteBytes(value, offset, count);
		}
		public static implicit operator PayloadWriter(RecordSerializer<TRecord> value) {
			return value == null ? null : value.writer;
		}
		public byte[] Serialize() {
			writer.WriteRecord(Record);
			return writer.ToArray();
		}
		public void Deserialize(byte[] serializedMessage) {
			MemoryCursor input = new MemoryCursor(serializedMessage);
			input.Skip(4/*length*/);
			Record.Read(input);
			InitWriter();
			int bytesProcessed = Record.GetSize();
			WriteBytes(serializedMessage, bytesProcessed, serializedMessage.Length - bytesProcessed);
		}
	}
	#endregion
}

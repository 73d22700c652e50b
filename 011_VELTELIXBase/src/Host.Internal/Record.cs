namespace Host.Internal {
	/// <summary>
	/// Base class of some message.
	/// </summary>
	internal class Record {
		#region Members
		private int recordValue;
		#endregion
		public Record() {//for deserialization.
		}
		public Record(int value) {
			this.recordValue = value;
		}
		#region Methods to override
		public virtual int GetSize() {//4 bytes length + 4 bytes value
			return 4 + 4 /*recordValue*/;
		}
		public virtual void Write(PayloadWriter out1) {
			out1.WriteInt(recordValue);
		}
		public virtual void Read(ReadCursor input) {
			recordValue = input.ReadInt();
			input.Skip(4);
		}
		#endregion
		public int Value {
			get { return recordValue; }
			set { recordValue = value; }
		}
	}
}

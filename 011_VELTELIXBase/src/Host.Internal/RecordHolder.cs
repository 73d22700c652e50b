using System.Security;

namespace Host.Internal {
	#region Unmodified types
	/// <summary>
	/// Holds a record.
	/// </summary>
	/// <typeparam name="TRecord">Record type.</typeparam>
	internal class RecordHolder<TRecord> where TRecord : Record, new() {
		#region Members
		private TRecord record;
		#endregion Members
		#region Constructors
		public RecordHolder(TRecord redirect) {
			SetRecord(redirect);
		}
		public RecordHolder() {
		}
		#endregion
		#region Properties
		public void SetRecord(TRecord value) {
			record = value;
		}
		public TRecord Record {
			get { return record; }
		}
		public int Value {
			get { return record.Value; }
			set { record.Value = value; }
		}
		#endregion
	}
	#endregion
}

using System;
using System.Globalization;

namespace Host.Internal {
	#region Unmodified types
	/// <summary>
	/// Message class which has only contains an enum code.
	/// </summary>
	/// <typeparam name="T">Enum, int or uint type.</typeparam>
	internal class EnumRecord<T> : Record
		where T : struct , IConvertible
		 {
		#region Members
		private T typedValue;
		#endregion Members
		#region Constructors
		//static type check:
		static EnumRecord() {
			Type valueType = typeof(T);
			if (!valueType.IsEnum) {
				if (valueType != typeof(int)) {
					if (valueType != typeof(uint)) {
						throw new Exception("Type T must be an enum, int or uint.");
					}
				}
			}
		}
		public EnumRecord() {//for deserialization.
		}
		public EnumRecord(T code) {
			this.typedValue = code;
		}
		#endregion
		#region Properties
		public  T TypedValue {
			get { return typedValue; }
		}
		#endregion
		#region Methods
		public override int GetSize() {
			return base.GetSize() + (sizeof(int)/*write as int*/);
		}
		#endregion
		public override void Write(PayloadWriter out1) {
			base.Write(out1);
			out1.WriteInt(typedValue.ToInt32(CultureInfo.InvariantCulture));
		}
		public override void Read(ReadCursor input1) {
			base.Read(input1);
			typedValue = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), input1.ReadInt()) : (T)Convert.ChangeType(input1.ReadInt(), typeof(T), CultureInfo.InvariantCulture);
			input1.Skip(4);
		}
	}
	#endregion
}

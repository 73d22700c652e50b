namespace Host.Internal {
	/// <summary>
	/// Reads values from serialized bytes.
	/// ReadInt does not move the position; Skip does.
	/// </summary>
	internal abstract class ReadCursor {
		protected ReadCursor() {
		}
		public abstract void Skip(int bytes);
		public abstract int ReadInt();
	}
}

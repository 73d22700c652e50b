/*
 * Adapts a BinaryWriter to the IStringSink interface, so serialization code can write primitives,
 * strings and byte ranges through one sink. Before every Write, the writer is passed by reference
 * to the OnBeforeWrite hook, which lets a subclass inspect or replace the target writer before
 * each value. Commit forwards to the OnCommit hook. Both hooks do nothing here.
 */
using System.IO;

namespace Host.Internal
{
	internal class BinaryWriterAdapter : IStringSink
	{
		/// <summary>
		/// Not readonly because OnBeforeWrite receives it by ref and may swap it.
		/// </summary>
		private BinaryWriter writer;

		public BinaryWriterAdapter(BinaryWriter writer)
		{
			this.writer = writer;
		}

		/// <summary>
		/// Wraps the stream in a BinaryWriter that uses its default UTF-8 encoding.
		/// </summary>
		public BinaryWriterAdapter(System.IO.Stream stream) : this(new BinaryWriter(stream))
		{
		}

		void IStringSink.Write(bool value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		void IStringSink.Write(byte value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		void IStringSink.Write(short value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		void IStringSink.Write(int value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		void IStringSink.Write(uint value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		void IStringSink.Write(string value)
		{
			this.OnBeforeWrite(ref this.writer);
			// BinaryWriter writes a length prefix before the encoded characters.
			this.writer.Write(value);
		}

		void IStringSink.Write(float value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		void IStringSink.Write(long value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		void IStringSink.Write(byte[] buffer, int offset, int count)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(buffer, offset, count);
		}

		void IStringSink.Write(byte[] buffer)
		{
			this.OnBeforeWrite(ref this.writer);
			// Writes the raw bytes only, with no length prefix, so the reader must already know
			// the count.
			this.writer.Write(buffer, 0, buffer.Length);
		}

		void IStringSink.Write(double value)
		{
			this.OnBeforeWrite(ref this.writer);
			this.writer.Write(value);
		}

		public void Flush()
		{
			this.writer.Flush();
		}

		public void Commit()
		{
			this.OnCommit();
		}

		protected virtual void OnBeforeWrite(ref BinaryWriter writer)
		{
		}

		protected virtual void OnCommit()
		{
		}
	}
}

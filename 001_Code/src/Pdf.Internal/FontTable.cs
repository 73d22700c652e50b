/*
 * Keeps one font table's raw bytes together with the font and directory record it came from, and
 * lets each table kind parse those bytes into fields and write itself back. Load builds the table,
 * opens a sub-stream over the record's byte range, copies all of it into Data, rewinds, and then
 * passes the reader to ParseData. A subclass therefore parses from the table's first byte, while
 * Data keeps the unparsed copy that the default Write emits.
 */
using System;
using System.IO;
namespace Pdf.Internal
{
	internal abstract class FontTable
	{
		private byte[] data;
		private string tag;
		private OpenTypeFont font;
		private TableRecord record;
		protected FontTable(string tag)
		{
			this.tag = tag;
		}
		public static T Load<T>(OpenTypeFont font, TableRecord record, BigEndianReader reader) where T : FontTable, new()
		{
			T table = Activator.CreateInstance<T>();
			table.font = font;
			table.record = record;
			StreamMuxer muxer = new StreamMuxer(reader.BaseStream, true);
			try
			{
				Stream stream = muxer.CreateSubStream(true, false, record.Offset, record.Length);
				try
				{
					reader = new BigEndianReader(stream);
					table.data = reader.ReadAllBytes();
					// Rewinds after the full copy so that ParseData starts at the table's first
					// byte and not at its end.
					stream.Seek(0L, SeekOrigin.Begin);
					table.ParseData(reader);
				}
				finally
				{
					if (stream != null)
					{
						((IDisposable)stream).Dispose();
					}
				}
			}
			finally
			{
				if (muxer != null)
				{
					((IDisposable)muxer).Dispose();
				}
			}
			return table;
		}
		public string Tag
		{
			get
			{
				return this.tag;
			}
		}
		public OpenTypeFont Font
		{
			get
			{
				return this.font;
			}
		}
		public TableRecord Record
		{
			get
			{
				return this.record;
			}
		}
		public byte[] Data
		{
			get
			{
				return this.data;
			}
		}
		protected virtual void ParseData(BigEndianReader reader)
		{
		}
		/// <summary>
		/// Writes the bytes exactly as loaded. Subclasses that change fields override this to
		/// serialize them instead.
		/// </summary>
		public virtual void Write(BigEndianWriter writer)
		{
			writer.WriteBytes(this.data);
		}
	}
}

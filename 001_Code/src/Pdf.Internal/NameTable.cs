/*
 * Reads the name table header and each name record, and pulls the family and subfamily strings
 * from the string storage. Reading a string jumps to its storage position and then returns, so the
 * record list is still read in sequence. Only Unicode and Windows platform records with language
 * 1033 are used, decoded as big-endian UTF-16. For each name ID, the first such record found is
 * kept.
 */
using System.IO;
using System.Text;
namespace Pdf.Internal
{
	internal class NameTable : FontTable
	{
		private class NameRecord
		{
			public ushort PlatformId;
			public ushort EncodingId;
			public ushort LanguageId;
			public ushort NameId;
			public ushort Length;
			public ushort Offset;
		}
		public ushort Format;
		public ushort RecordCount;
		/// <summary>
		/// The offset from the table start to the string storage area. Each record's Offset is
		/// added to it.
		/// </summary>
		public ushort StorageOffset;
		public string FamilyName = string.Empty;
		public string SubfamilyName = string.Empty;
		public NameTable() : base("name")
		{
		}
		protected override void ParseData(BigEndianReader reader)
		{
			this.Format = reader.ReadUInt16();
			this.RecordCount = reader.ReadUInt16();
			this.StorageOffset = reader.ReadUInt16();
			for (int i = 0; i < this.RecordCount; i++)
			{
				NameTable.NameRecord record = this.ReadNameRecord(reader);
				Stream stream = reader.BaseStream;
				byte[] buffer = new byte[record.Length];
				// Saves the position inside the record array so that the next ReadNameRecord
				// continues after this record once the string has been read.
				long position = stream.Position;
				stream.Seek((long)(this.StorageOffset + (ulong)record.Offset), SeekOrigin.Begin);
				stream.Read(buffer, 0, buffer.Length);
				stream.Seek(position, SeekOrigin.Begin);
				if (record.PlatformId == 0 || record.PlatformId == 3)
				{
					// The IsNullOrEmpty check keeps the first matching record. A later record with
					// the same name ID and language does not replace it.
					if (record.NameId == 1 && record.LanguageId == 1033 && string.IsNullOrEmpty(this.FamilyName))
					{
						this.FamilyName = Encoding.BigEndianUnicode.GetString(buffer, 0, buffer.Length);
					}
					if (record.NameId == 2 && record.LanguageId == 1033 && string.IsNullOrEmpty(this.SubfamilyName))
					{
						this.SubfamilyName = Encoding.BigEndianUnicode.GetString(buffer, 0, buffer.Length);
					}
				}
			}
		}
		/// <summary>
		/// Reads the six 16-bit fields of one record, in file order.
		/// </summary>
		private NameTable.NameRecord ReadNameRecord(BigEndianReader reader)
		{
			return new NameTable.NameRecord
			{
				PlatformId = reader.ReadUInt16(),
				EncodingId = reader.ReadUInt16(),
				LanguageId = reader.ReadUInt16(),
				NameId = reader.ReadUInt16(),
				Length = reader.ReadUInt16(),
				Offset = reader.ReadUInt16()
			};
		}
	}
}

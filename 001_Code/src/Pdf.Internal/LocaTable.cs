/*
 * Holds the glyph location array, stored internally as byte offsets into glyf. It reads and writes
 * either the short format, which is 16-bit values in half-byte units, or the long format, which is
 * 32-bit byte offsets. The font's head table chooses the format, so head must be loaded before
 * this table is parsed.
 */
namespace Pdf.Internal
{
	internal class LocaTable : FontTable
	{
		public int[] Offsets;
		public bool IsShortFormat;
		public LocaTable() : base("loca")
		{
		}
		protected override void ParseData(BigEndianReader reader)
		{
			// An IndexToLocFormat of 0 selects the short form. Any other value is read as 32-bit
			// offsets.
			this.IsShortFormat = (this.Font.Head.IndexToLocFormat == 0);
			if (this.IsShortFormat)
			{
				// The entry count comes from the table's byte length. For example, 202 bytes give
				// 101 short entries.
				int count = (int)reader.BaseStream.Length / 2;
				this.Offsets = new int[count];
				for (int i = 0; i < count; i++)
				{
					// Short entries store the offset divided by two, so a stored 0x40 becomes byte
					// offset 128.
					this.Offsets[i] = 2 * reader.ReadUInt16();
				}
				return;
			}
			int longCount = (int)reader.BaseStream.Length / 4;
			this.Offsets = new int[longCount];
			for (int j = 0; j < longCount; j++)
			{
				this.Offsets[j] = reader.ReadInt32();
			}
		}
		public override void Write(BigEndianWriter writer)
		{
			if (this.IsShortFormat)
			{
				for (int i = 0; i < this.Offsets.Length; i++)
				{
					// Halves each offset back into short form. This relies on the offsets being
					// even.
					writer.WriteInt16(this.Offsets[i] / 2);
				}
				return;
			}
			for (int j = 0; j < this.Offsets.Length; j++)
			{
				writer.WriteInt32(this.Offsets[j]);
			}
		}
	}
}

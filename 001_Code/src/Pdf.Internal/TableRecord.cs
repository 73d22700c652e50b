/*
 * Describes one entry of a font's table directory, read and written big-endian in the same field
 * order.
 */
namespace Pdf.Internal
{
	internal struct TableRecord
	{
		public string Tag;
		public uint Checksum;
		public int Offset;
		public int Length;
		public int PaddedLength
		{
			get
			{
				return ArrayHelper.AlignTo4(this.Length);
			}
		}
		public void Read(BigEndianReader reader)
		{
			this.Tag = reader.ReadString(4);
			this.Checksum = reader.ReadUInt32();
			this.Offset = reader.ReadInt32();
			this.Length = reader.ReadInt32();
		}
		public void Write(BigEndianWriter writer)
		{
			// Read takes back exactly four characters, so a Tag of another length shifts every
			// field after it.
			writer.WriteString(this.Tag);
			writer.WriteUInt32(this.Checksum);
			writer.WriteInt32(this.Offset);
			writer.WriteUInt32((uint)this.Length);
		}
	}
}

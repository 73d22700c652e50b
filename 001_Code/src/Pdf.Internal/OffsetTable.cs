/*
 * Holds the sfnt header that comes before the table directory: a 32-bit version, then four 16-bit
 * values. Read and Write use the same field order. The table count is read as a signed 16-bit
 * value into an int.
 */
using System;
namespace Pdf.Internal
{
	internal struct OffsetTable
	{
		public uint Version;
		public int NumTables;
		public ushort SearchRange;
		public ushort EntrySelector;
		public ushort RangeShift;
		public void Read(BigEndianReader reader)
		{
			this.Version = reader.ReadUInt32();
			this.NumTables = reader.ReadInt16();
			this.SearchRange = reader.ReadUInt16();
			this.EntrySelector = reader.ReadUInt16();
			this.RangeShift = reader.ReadUInt16();
		}
		public void Write(BigEndianWriter writer)
		{
			writer.WriteUInt32(this.Version);
			writer.WriteInt16(this.NumTables);
			writer.WriteUInt16(this.SearchRange);
			writer.WriteUInt16(this.EntrySelector);
			writer.WriteUInt16(this.RangeShift);
		}
	}
}

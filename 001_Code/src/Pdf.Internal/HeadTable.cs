/*
 * Holds a font's head table: ParseData decodes its big-endian fields in stored order into public
 * fields, and ClearCheckSum zeroes the checksum adjustment both in the raw Data bytes and in the
 * parsed field, so the two stay in step.
 */
using System;
namespace Pdf.Internal
{
	internal class HeadTable : FontTable
	{
		public int Version;
		public int FontRevision;
		public uint CheckSumAdjustment;
		public uint MagicNumber;
		public ushort Flags;
		public ushort UnitsPerEm;
		public long Created;
		public long Modified;
		public short XMin;
		public short YMin;
		public short XMax;
		public short YMax;
		public ushort MacStyle;
		public ushort LowestRecPpem;
		public short FontDirectionHint;
		public short IndexToLocFormat;
		public short GlyphDataFormat;
		public HeadTable() : base("head")
		{
		}
		/// <summary>
		/// The reads follow the stored field order, so the sequence must not change; Version and
		/// FontRevision take bytes 0 to 7.
		/// </summary>
		protected override void ParseData(BigEndianReader reader)
		{
			this.Version = reader.ReadInt32();
			this.FontRevision = reader.ReadInt32();
			this.CheckSumAdjustment = reader.ReadUInt32();
			this.MagicNumber = reader.ReadUInt32();
			this.Flags = reader.ReadUInt16();
			this.UnitsPerEm = reader.ReadUInt16();
			this.Created = reader.ReadInt64();
			this.Modified = reader.ReadInt64();
			this.XMin = reader.ReadInt16();
			this.YMin = reader.ReadInt16();
			this.XMax = reader.ReadInt16();
			this.YMax = reader.ReadInt16();
			this.MacStyle = reader.ReadUInt16();
			this.LowestRecPpem = reader.ReadUInt16();
			this.FontDirectionHint = reader.ReadInt16();
			this.IndexToLocFormat = reader.ReadInt16();
			this.GlyphDataFormat = reader.ReadInt16();
		}
		/// <summary>
		/// Bytes 8 to 11 hold CheckSumAdjustment, right after the four-byte Version and
		/// FontRevision, so Data needs at least 12 bytes.
		/// </summary>
		public void ClearCheckSum()
		{
			this.Data[8] = 0;
			this.Data[9] = 0;
			this.Data[10] = 0;
			this.Data[11] = 0;
			this.CheckSumAdjustment = 0u;
		}
	}
}

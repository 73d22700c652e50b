/*
 * Reads and writes the fixed sequence of horizontal-header fields, and can merge that header
 * across several fonts. UnifyHorizontalMetrics requires the first font's header to agree with
 * every other font on the fields from Version through CaretSlopeRun. When they agree, it raises
 * the first font's NumberOfHMetrics to the largest count among them. It then sets the modified
 * flag so that Write serializes the fields. An unmodified table is written back from the bytes it
 * was loaded from.
 */
using System;
namespace Pdf.Internal
{
	internal class HheaTable : FontTable
	{
		public int Version;
		public short Ascender;
		public short Descender;
		public short LineGap;
		public ushort AdvanceWidthMax;
		public short MinLeftSideBearing;
		public short MinRightSideBearing;
		public short XMaxExtent;
		public short CaretSlopeRise;
		public short CaretSlopeRun;
		public short CaretOffset;
		public short Reserved1;
		public short Reserved2;
		public short Reserved3;
		public short Reserved4;
		public short MetricDataFormat;
		public ushort NumberOfHMetrics;
		/// <summary>
		/// Set only by UnifyHorizontalMetrics. Write uses it to choose between field serialization
		/// and the raw loaded bytes.
		/// </summary>
		private bool modified;
		public HheaTable() : base("hhea")
		{
		}
		/// <summary>
		/// Reads the fields in file order, starting with a 32-bit version followed by 16-bit
		/// values. The reads must stay in step with Write.
		/// </summary>
		protected override void ParseData(BigEndianReader reader)
		{
			this.Version = reader.ReadInt32();
			this.Ascender = reader.ReadInt16();
			this.Descender = reader.ReadInt16();
			this.LineGap = reader.ReadInt16();
			this.AdvanceWidthMax = reader.ReadUInt16();
			this.MinLeftSideBearing = reader.ReadInt16();
			this.MinRightSideBearing = reader.ReadInt16();
			this.XMaxExtent = reader.ReadInt16();
			this.CaretSlopeRise = reader.ReadInt16();
			this.CaretSlopeRun = reader.ReadInt16();
			this.CaretOffset = reader.ReadInt16();
			this.Reserved1 = reader.ReadInt16();
			this.Reserved2 = reader.ReadInt16();
			this.Reserved3 = reader.ReadInt16();
			this.Reserved4 = reader.ReadInt16();
			this.MetricDataFormat = reader.ReadInt16();
			this.NumberOfHMetrics = reader.ReadUInt16();
		}
		public override void Write(BigEndianWriter writer)
		{
			if (!this.modified)
			{
				base.Write(writer);
				return;
			}
			// Writes the fields in the same order and with the same widths as ParseData, so that
			// the two stay byte-compatible.
			writer.WriteInt32(this.Version);
			writer.WriteInt16(this.Ascender);
			writer.WriteInt16(this.Descender);
			writer.WriteInt16(this.LineGap);
			writer.WriteUInt16(this.AdvanceWidthMax);
			writer.WriteInt16(this.MinLeftSideBearing);
			writer.WriteInt16(this.MinRightSideBearing);
			writer.WriteInt16(this.XMaxExtent);
			writer.WriteInt16(this.CaretSlopeRise);
			writer.WriteInt16(this.CaretSlopeRun);
			writer.WriteInt16(this.CaretOffset);
			writer.WriteInt16(this.Reserved1);
			writer.WriteInt16(this.Reserved2);
			writer.WriteInt16(this.Reserved3);
			writer.WriteInt16(this.Reserved4);
			writer.WriteInt16(this.MetricDataFormat);
			writer.WriteUInt16(this.NumberOfHMetrics);
		}
		/// <summary>
		/// fonts must hold at least one font with an hhea table. On any mismatch, the method
		/// returns false before it changes anything. For example, metric counts of 200, 350 and 300
		/// leave the first font's header at 350 and marked as modified. No other font's header is
		/// changed.
		/// </summary>
		public static bool UnifyHorizontalMetrics(OpenTypeFont[] fonts)
		{
			HheaTable first = fonts[0].Hhea;
			ushort numberOfHMetrics = first.NumberOfHMetrics;
			for (int i = 1; i < fonts.Length; i++)
			{
				HheaTable other = fonts[i].Hhea;
				if (other.Version != first.Version || other.Ascender != first.Ascender || other.Descender != first.Descender || other.LineGap != first.LineGap || other.AdvanceWidthMax != first.AdvanceWidthMax || other.MinLeftSideBearing != first.MinLeftSideBearing || other.MinRightSideBearing != first.MinRightSideBearing || other.XMaxExtent != first.XMaxExtent || other.CaretSlopeRise != first.CaretSlopeRise || other.CaretSlopeRun != first.CaretSlopeRun)
				{
					return false;
				}
				// Keeps the largest count so that the shared header covers the longest hmtx among
				// the fonts.
				if (other.NumberOfHMetrics > numberOfHMetrics)
				{
					numberOfHMetrics = other.NumberOfHMetrics;
				}
			}
			first.NumberOfHMetrics = numberOfHMetrics;
			first.modified = true;
			return true;
		}
	}
}

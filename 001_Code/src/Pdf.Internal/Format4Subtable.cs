using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Pdf.Internal
{
	/// <summary>
	/// Format 4: Segment mapping to delta values
	/// </summary>
	internal class Format4Subtable : CmapSubtableBase
	{
		public ushort Version;
		public ushort Length;
		private SegmentHeader header;
		private Segment[] segments;
		public ushort[] EndCodes;
		public ushort[] StartCodes;
		public short[] IdDeltas;
		public ushort[] IdRangeOffsets;
		public ushort[] GlyphIdArray;
		public Format4Subtable(Stream stream)
		{
			BigEndianReader reader = new BigEndianReader(stream);

			// Read subtable header.
			this.Version = reader.ReadUShort();
			this.Length = reader.ReadUShort();

			this.header = new SegmentHeader(reader);

			// Read segment.
			int segCount = this.header.SegmentCount;
			EndCodes = new ushort[segCount];
			StartCodes = new ushort[segCount];
			IdDeltas = new short[segCount];
			IdRangeOffsets = new ushort[segCount];
			for (int i = 0; i < segCount; i++)
			{
				EndCodes[i] = reader.ReadUShort();
			}
			reader.ReadUShort();
			for (int i = 0; i < segCount; i++)
			{
				StartCodes[i] = reader.ReadUShort();
			}
			for (int i = 0; i < segCount; i++)
			{
				IdDeltas[i] = reader.ReadShort();
			}
			for (int i = 0; i < segCount; i++)
			{
				IdRangeOffsets[i] = reader.ReadUShort();
			}

			// Generate segments.
			segments = new Segment[segCount];
			for (int i = 0; i < segCount; i++)
			{
				Segment seg = new Segment(null);
				seg.StartCode = StartCodes[i];
				seg.EndCode = EndCodes[i];
				seg.IdDelta = IdDeltas[i];
				seg.IdRangeOffset = IdRangeOffsets[i];
				segments[i] = seg;
			}

			// Read character mapping.
			int glyphCount = (this.Length - (16 + 8 * segCount)) / 2;
			this.GlyphIdArray = new ushort[glyphCount];
			for (int i = 0; i < glyphCount; i++)
			{
				this.GlyphIdArray[i] = reader.ReadUShort();
			}
		}
		public Format4Subtable(CmapTable.CodeRangeMapping[] mappings)
		{
			this.header = new SegmentHeader(mappings.Length);
			this.segments = new Segment[mappings.Length];
			for (int i = 0; i < segments.Length; i++)
			{
				segments[i] = new Segment(mappings[i]);
			}
		}

		public int GetGlyphIndex(int code)
		{
			// Find the segment.
			int segCount = this.header.SegmentCount;
			int segIdx;
			for (segIdx = 0; segIdx < segCount && code > segments[segIdx].EndCode; segIdx++) ;
			if (segIdx >= segments.Length)
				return 0;
			Segment seg = segments[segIdx];
			if (code < seg.StartCode)
				return 0;

			// Find the character.
			return GetGlyphIndex(code, seg, segCount, segIdx);
		}
		private int GetGlyphIndex(int code, Segment segment, int segCount, int segIndex)
		{
			int charCode;
			if (segment.IdRangeOffset == 0)
			{
				charCode = code + segment.IdDelta;
				charCode &= 0xffff; // Keep the low 16 bits.
			}
			else
			{
				int idx = segment.IdRangeOffset / 2 + (code - segment.StartCode) - (segCount - segIndex);
				if (GlyphIdArray[idx] == 0)
					return 0;
				charCode = GlyphIdArray[idx] + segment.IdDelta;
				charCode &= 0xffff; // Keep the low 16 bits.
			}
			return charCode;
		}
		public CmapTable.CodeRangeMapping[] ToMappings()
		{
			List<CmapTable.CodeRangeMapping> group = new List<CmapTable.CodeRangeMapping>();
			for (int i = 0; i < this.segments.Length; i++)
			{
				Segment end = this.segments[i];
				if (end.IdRangeOffset == 0 || end.IdRangeOffset == 0xffff)
				{
					// Mode 1.
					CmapTable.CodeRangeMapping r = end;
					OnMappingFound(r);
					group.Add(r);
				}
				else
				{
					// Mode 2.
					int decodeStart = end.IdRangeOffset / 2;
					int offset = this.segments.Length - i;
					int decodeEnd = decodeStart - offset;
					int length = end.EndCode - end.StartCode + 1;
					for (int j = 0; j < length; j++)
					{
						ushort k = this.GlyphIdArray[decodeEnd + j];
						CmapTable.CodeRangeMapping g = new CmapTable.CodeRangeMapping();
						g.StartCode = (uint)(end.StartCode + j);
						g.EndCode = g.StartCode;
						g.GlyphId = (ushort)(k == 0 ? 0 : (k + end.IdDelta) & 0xffff);
						OnMappingFound(g);
						group.Add(g);
					}
				}
			}
			return group.ToArray();
		}
		public void Write(BigEndianWriter writer)
		{
			// Write table header.
			writer.WriteUShort(4);
			int length = 8 * this.segments.Length + 16; // Assume no glyph index table.
			writer.WriteShort(length);

			// Write desc.
			this.header.Write(writer);

			// End code table.
			foreach (Segment q in this.segments)
			{
				writer.WriteUShort(q.EndCode);
			}
			writer.WriteUShort(0); // Reserved pad.

			// Start code table.
			foreach (Segment q in this.segments)
			{
				writer.WriteUShort(q.StartCode);
			}

			// ID delta table.
			foreach (Segment q in this.segments)
			{
				writer.WriteShort(q.IdDelta);
			}

			// ID range table.
			foreach (Segment q in this.segments)
			{
				writer.WriteUShort(0);
			}
		}
		public void FillCodeMap(Dictionary<int, int> map)
		{
			int segCount = this.header.SegmentCount;
			for (int i = 0; i < segCount; i++)
			{
				Segment seg = this.segments[i];
				for (int j = seg.StartCode; j <= seg.EndCode; j++)
				{
					int zero = GetGlyphIndex(j, seg, segCount, i);
					if (zero != 0)
						map[zero] = j;
				}
			}
		}

		/// <summary>
		/// Descriptor of Format 4 table.
		/// </summary>
		private class SegmentHeader
		{
			/// <summary>
			/// Language field of the sub-table.
			/// </summary>
			public ushort Format;
			/// <summary>
			/// Two times the segment count.
			/// </summary>
			public ushort SegCountX2;
			/// <summary>
			/// Search value for an efficient search.
			/// </summary>
			public ushort SearchRange;
			/// <summary>
			/// Logarithm2(searchRange/2).
			/// </summary>
			public ushort EntrySelector;
			/// <summary>
			/// RangeShift value for an efficient search.
			/// </summary>
			public ushort RangeShift;

			/// <summary>
			/// Initialize a SegmentHeader structure with CMAP Format 4 table header.
			/// </summary>
			/// <param name="reader"></param>
			public SegmentHeader(BigEndianReader reader)
			{
				this.Format = reader.ReadUShort();
				this.SegCountX2 = reader.ReadUShort();
				this.SearchRange = reader.ReadUShort();
				this.EntrySelector = reader.ReadUShort();
				this.RangeShift = reader.ReadUShort();
			}

			/// <summary>
			/// Extract info from segment count.
			/// </summary>
			public SegmentHeader(int segCount)
			{
				this.SegCountX2 = (ushort)(segCount * 2);
				this.EntrySelector = 0;
				int i = 2;
				while (i <= segCount)
				{
					this.EntrySelector++;
					i *= 2;
				}
				this.SearchRange = (ushort)i;
				this.RangeShift = (ushort)(this.SegCountX2 - this.SearchRange);
			}

			public void Write(BigEndianWriter writer)
			{
				writer.WriteUShort(this.Format);
				writer.WriteUShort(this.SegCountX2);
				writer.WriteUShort(this.SearchRange);
				writer.WriteUShort(this.EntrySelector);
				writer.WriteUShort(this.RangeShift);
			}

			public int SegmentCount
			{
				get { return SegCountX2 / 2; }
			}
		}
		private class Segment
		{
			/// <summary>
			/// Start character code for segment.
			/// </summary>
			public ushort StartCode;
			/// <summary>
			/// End character code for segment.
			/// </summary>
			public ushort EndCode;
			/// <summary>
			/// Delta for all character codes in segment.
			/// </summary>
			public short IdDelta;
			/// <summary>
			/// Offset in bytes to glyph indexArray, or 0.
			/// </summary>
			public ushort IdRangeOffset;
			public Segment(CmapTable.CodeRangeMapping mapping)
			{
				if (mapping != null)
				{
					this.StartCode = (ushort)mapping.StartCode;
					this.EndCode = (ushort)mapping.EndCode;
					this.IdDelta = (short)(mapping.GlyphId - mapping.StartCode);
				}
			}
			public static implicit operator CmapTable.CodeRangeMapping(Format4Subtable.Segment segment)
			{
				CmapTable.CodeRangeMapping seg = new CmapTable.CodeRangeMapping();
				seg.StartCode = segment.StartCode;
				seg.EndCode = segment.EndCode;
				seg.GlyphId = (ushort)(segment.StartCode + segment.IdDelta);
				return seg;
			}
		}
	}
}

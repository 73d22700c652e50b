using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Pdf.Internal
{
	/// <summary>
	/// Character mapping format 12.
	/// </summary>
	internal class Format12Subtable : CmapSubtableBase
	{
		public ushort Version;
		public uint Length;
		public uint Language;
		public int GroupCount;
		private SequentialGroup[] groups;
		/// <summary>
		/// Initialize a Format12Subtable object with Format 12 table data.
		/// </summary>
		/// <param name="stream"></param>
		public Format12Subtable(Stream stream)
		{
			BigEndianReader reader = new BigEndianReader(stream);

			this.Version = reader.ReadUShort();
			reader.ReadUShort(); // reserved.
			this.Length = reader.ReadULong();
			this.Language = reader.ReadULong();
			this.GroupCount = reader.ReadCount();

			groups = new SequentialGroup[this.GroupCount];
			for (int i = 0; i < groups.Length; i++)
			{
				groups[i] = new SequentialGroup(reader);
			}
		}
		/// <summary>
		/// Create a new Format 12 subtable.
		/// </summary>
		/// <param name="mappings"></param>
		public Format12Subtable(CmapTable.CodeRangeMapping[] mappings)
		{
			this.GroupCount = mappings.Length;
			this.groups = new SequentialGroup[this.GroupCount];
			for (int i = 0; i < mappings.Length; i++)
			{
				this.groups[i] = new SequentialGroup(mappings[i]);
			}
		}

		public uint GetGlyphIndex(uint code)
		{
			for (int i = 0; i < this.groups.Length; i++)
			{
				SequentialGroup group = this.groups[i];
				if (code >= group.StartCharCode && code <= group.EndCharCode)
					return group.StartGlyphId + code - group.StartCharCode;
			}
			return 0;
		}

		public CmapTable.CodeRangeMapping[] ToMappings()
		{
			CmapTable.CodeRangeMapping[] q = new CmapTable.CodeRangeMapping[this.groups.Length];
			for (int i = 0; i < q.Length; i++)
			{
				CmapTable.CodeRangeMapping group = this.groups[i];
				OnMappingFound(group);
				q[i] = group;
			}
			return q;
		}

		public void Write(BigEndianWriter writer)
		{
			writer.WriteUShort(12); // Format
			writer.WriteUShort(0); // Reserved
			// Length in bytes of the subtable.
			uint length = (uint)(16 + this.GroupCount * 12);
			writer.WriteULong(length);
			// Language.
			writer.WriteULong(0); // Is always zero for own fonts.
			// Number of sequential-map groups.
			writer.WriteLong(this.GroupCount);
			// Groups
			for (int i = 0; i < this.GroupCount; i++)
			{
				this.groups[i].Write(writer);
			}
		}
		public void FillCodeMap(Dictionary<int, int> map)
		{
			foreach (SequentialGroup group in groups)
			{
				for (uint i = group.StartCharCode; i <= group.EndCharCode; i++)
				{
					uint zero = group.StartGlyphId + i - group.StartCharCode;
					if (zero != 0)
						map[(int)zero] = (int)i;
				}
			}
		}

		/// <summary>
		/// A sequential character group in CMAP Format 12.
		/// </summary>
		private class SequentialGroup
		{
			/// <summary>
			/// First character code in this group.
			/// </summary>
			public uint StartCharCode;
			/// <summary>
			/// Last characters code in this group.
			/// </summary>
			public uint EndCharCode;
			/// <summary>
			/// Glyph index corresponding to the starting character code.
			/// </summary>
			public uint StartGlyphId;
			/// <summary>
			/// Read a CMAP sequential group from input data.
			/// </summary>
			/// <param name="reader"></param>
			public SequentialGroup(BigEndianReader reader)
			{
				this.StartCharCode = reader.ReadULong();
				this.EndCharCode = reader.ReadULong();
				this.StartGlyphId = reader.ReadULong();
			}
			/// <summary>
			/// Convert to binary.
			/// </summary>
			/// <param name="writer"></param>
			public void Write(BigEndianWriter writer)
			{
				writer.WriteULong(this.StartCharCode);
				writer.WriteULong(this.EndCharCode);
				writer.WriteULong(this.StartGlyphId);
			}
			/// <summary>
			/// Create a new group from a code range mapping.
			/// </summary>
			/// <param name="mapping"></param>
			public SequentialGroup(CmapTable.CodeRangeMapping mapping)
			{
				this.StartCharCode = mapping.StartCode;
				this.EndCharCode = mapping.EndCode;
				this.StartGlyphId = mapping.GlyphId;
			}
			public static implicit operator CmapTable.CodeRangeMapping(Format12Subtable.SequentialGroup group)
			{
				CmapTable.CodeRangeMapping seg = new CmapTable.CodeRangeMapping();
				seg.StartCode = group.StartCharCode;
				seg.EndCode = group.EndCharCode;
				seg.GlyphId = group.StartGlyphId;
				return seg;
			}
		}
	}
}

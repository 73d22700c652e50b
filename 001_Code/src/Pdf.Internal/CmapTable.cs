using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

namespace Pdf.Internal
{
	/// <summary>
	/// Read CMAP table.
	/// </summary>
	internal class CmapTable : FontTable
	{
		/// <summary>
		/// Whether the loaded Microsoft subtable uses encoding 0.
		/// </summary>
		public bool HasDefaultEncoding;

		public Format4Subtable segmentTable;
		public Format12Subtable groupTable;

		// The names FontMetrics and FontDescriptor2 use.
		public bool IsSymbolic { get { return this.HasDefaultEncoding; } }
		public Format4Subtable Format4 { get { return this.segmentTable; } }
		public Format12Subtable Format12 { get { return this.groupTable; } }

		public CmapTable()
			: base("cmap")
		{
		}
		protected override void ParseData(BigEndianReader reader)
		{
			uint version = reader.ReadUShort();	// Version
			uint count = reader.ReadUShort();	// Subtables in this table.
			if (count == 0)
				return;

			SubtableHeader table = null;
			SubtableHeader wideTable = null;
			for (int i = 0; i < count; i++)
			{
				SubtableHeader q = new SubtableHeader(reader);
				if (q.PlatformId != 3) // Microsoft table
					continue;
				if (q.EncodingId == 0 || q.EncodingId == 1)
					table = q;
				else if (q.EncodingId == 10)
					wideTable = q;
			}

			if (table != null)
			{
				this.HasDefaultEncoding = table.EncodingId == 0;
				LoadSubtable(reader, table);
			}
			if (wideTable != null)
				LoadSubtable(reader, wideTable);
		}

		private void LoadSubtable(BigEndianReader reader, SubtableHeader header)
		{
			StreamMuxer subReader = new StreamMuxer(reader.InputStream, true);
			try
			{
				Stream stream = subReader.CreateSubStream(true, false, header.Offset, reader.InputStream.Length - header.Offset);
				try
				{
					if (header.EncodingId == 0 || header.EncodingId == 1) // Encoding 0 or 1
						this.segmentTable = new Format4Subtable(stream);
					else
						this.groupTable = new Format12Subtable(stream);
				}
				finally
				{
					if (stream != null)
						((IDisposable)stream).Dispose();
				}
			}
			finally
			{
				if (subReader != null)
					((IDisposable)subReader).Dispose();
			}
		}

		/// <summary>
		/// Write table.
		/// </summary>
		/// <param name="writer"></param>
		public override void Write(BigEndianWriter writer)
		{
			if (this.Data != null)
			{
				// Copy data from loaded resource.
				base.Write(writer);
			}
			else
			{
				// Version
				writer.WriteShort(0);

				// Encoding table
				if (this.segmentTable == null && this.groupTable == null)
				{
					// No valid encoding table.
					writer.WriteShort(0);
				}
				else
				{
					writer.WriteShort(1);
					// Platform 3, Microsoft.
					writer.WriteShort(3);
					if (this.segmentTable != null)
					{
						if (this.HasDefaultEncoding) // MS encoding 0
							writer.WriteShort(0);
						else // MS encoding 1
							writer.WriteShort(1);
					}
					else // MS encoding 10
						writer.WriteShort(10);
					writer.WriteLong(12); // 12 === The length of the header.

					// Encode glyph table.
					if (this.segmentTable != null)
						this.segmentTable.Write(writer);
					else
						this.groupTable.Write(writer);
				}
			}
		}

		/// <summary>
		/// Try to convert multiple fonts into a single one by 
		/// combining their existing CMAP tables. Returns false
		/// when the tables can not be combined.
		/// </summary>
		/// <param name="fonts"></param>
		/// <returns></returns>
		public static bool TryMerge(OpenTypeFont[] fonts)
		{

			int ugc16Count = 0;
			int msUnicodeCount = 0;
			for (int i = 0; i < fonts.Length; i++)
			{
				CmapTable q = fonts[i].Cmap;
				if (q != null)
				{
					ugc16Count++;
					if (q.HasDefaultEncoding)
						msUnicodeCount++;
				}
			}

			if (ugc16Count == 0) // Nothing to merge.
				return true;

			if (ugc16Count != fonts.Length)
				return false;

			// All fonts must use the same encoding.
			if (msUnicodeCount > 0 && msUnicodeCount != fonts.Length)
				return false;

			List<CmapTable.CodeRangeMapping> groups = new List<CmapTable.CodeRangeMapping>();
			for (int i = 0; i < fonts.Length; i++)
			{
				CmapTable.CodeRangeMapping[] segs = null;
				CmapTable cmap = fonts[i].Cmap;
				if (cmap.groupTable != null)
					segs = cmap.groupTable.ToMappings();
				else if (cmap.segmentTable != null)
					segs = cmap.segmentTable.ToMappings();
				if (segs != null)
					groups.AddRange(segs);
			}

			// Combine all Ucs to one big array.
			if (groups.Count == 0)
				return true;
			groups.Sort();

			// Combine groups in oder into a minimal set of CMAP.
			List<CmapTable.CodeRangeMapping> reorder = new List<CmapTable.CodeRangeMapping>();
			for (int i = 0; i < groups.Count; i++)
			{
				CmapTable.CodeRangeMapping curr = groups[i];

				// Combine each continuous mapping group in different fonts.
				int counter = i + 1;
				while (counter < groups.Count)
				{
					if (groups[counter].StartCode != curr.StartCode)
						break;
					counter++;
				}
				int contCount = counter - i;
				if (contCount > 1)
				{
					int contIdx = 1; // Skip the first one, since it's already set.

					while (contIdx < contCount)
					{
						CmapTable.CodeRangeMapping nextContG = groups[i + contIdx];
						if (nextContG.GlyphId != curr.GlyphId) // Their font character must be the same too.
							return false;
						contIdx++;
					}
					i = counter - 1;

					// Set end character id to the last one of the group.
					curr.EndCode = groups[i].EndCode; // Chat end.
				}

				reorder.Add(curr);
			}

			// Merge to archive less parts in the final file.
			for (int i = 0; i < reorder.Count - 1; i++)
			{
				CmapTable.CodeRangeMapping curr = reorder[i];
				CmapTable.CodeRangeMapping next = reorder[i + 1];
				uint espected = curr.EndCode + 1;
				if (next.StartCode > espected) // No-merge if there is a gap.
					continue;
				bool hNext = next.StartCode < espected;
				bool zDep = next.StartCode - curr.StartCode == next.GlyphId - curr.GlyphId;
				if (zDep) // It may be ideal for us to place missing char in other fonts.
				{
					if (next.EndCode > curr.EndCode)
						curr.EndCode = next.EndCode; // Expend curr.
					reorder.RemoveAt(i + 1);
					i--;
				}
				else
				{
					// Overlapped but not able to merge.
					if (hNext)
						return false;
				}
			}

			// Test whether maximum id is over 0xFFFF.
			bool needFormat12 = false;
			for (int i = 0; i < reorder.Count; i++)
			{
				CmapTable.CodeRangeMapping g = reorder[i];
				if (!needFormat12)
				{
					if (g.EndCode > 0xFFFF)
						needFormat12 = true;
					else
					{
						int ilen = (int)(g.GlyphId - g.StartCode);
						if (ilen > 0xFFFF)
							needFormat12 = true;
					}
				}
			}

			CmapTable merged = new CmapTable();
			merged.HasDefaultEncoding = msUnicodeCount > 0;
			if (needFormat12)
			{
				merged.groupTable = new Format12Subtable(reorder.ToArray());
			}
			else
			{
				merged.segmentTable = new Format4Subtable(reorder.ToArray());
			}

			// Set font parameters.
			fonts[0].Cmap = merged;
			return true;
		}

		private class SubtableHeader
		{
			public ushort PlatformId;
			public ushort EncodingId;
			public int Offset;
			public SubtableHeader(BigEndianReader reader)
			{
				PlatformId = reader.ReadUShort();
				EncodingId = reader.ReadUShort();
				Offset = reader.ReadCount();
			}
		}
		public class CodeRangeMapping : IComparable<CodeRangeMapping>
		{
			/// <summary>
			/// First character of the section.
			/// </summary>
			public uint StartCode;
			/// <summary>
			/// Ending character of the section.
			/// </summary>
			public uint EndCode;
			/// <summary>
			/// Glyph index of the first character of the section.
			/// </summary>
			public uint GlyphId;
			int IComparable<CodeRangeMapping>.CompareTo(CodeRangeMapping other)
			{
				if (this.StartCode < other.StartCode)
					return -1;
				else if (this.StartCode > other.StartCode)
					return 1;
				else if (this.EndCode < other.EndCode)
					return -1;
				else if (this.EndCode > other.EndCode)
					return 1;
				return 0;
			}
		}
	}
}

/*
 * Loads an sfnt font from bytes into per-tag table objects, and can produce new font bytes in two
 * ways: as a subset that keeps only chosen glyphs, or as a merge of several fonts that share glyph
 * numbering. Both derived forms start from the private copy constructor. That constructor shares
 * the source's table objects but creates fresh loca and glyf tables. The public constructor then
 * fills those two tables, and Rebuild serializes every present table into a new directory and byte
 * array, which replaces Data.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace Pdf.Internal
{
	internal class OpenTypeFont
	{
		internal const string TagCmap = "cmap";
		internal const string TagOs2 = "OS/2";
		internal const string TagCvt = "cvt ";
		internal const string TagFpgm = "fpgm";
		internal const string TagMaxp = "maxp";
		internal const string TagName = "name";
		internal const string TagPrep = "prep";
		internal const string TagHead = "head";
		internal const string TagHhea = "hhea";
		internal const string TagHmtx = "hmtx";
		internal const string TagPost = "post";
		internal const string TagGlyf = "glyf";
		internal const string TagLoca = "loca";
		internal const string TagCff = "CFF ";
		private PdfStream sourceStream;
		private Dictionary<string, TableRecord> tableRecords;
		/// <summary>
		/// The complete font bytes. This is the parsed input, or after Rebuild the newly written
		/// font. GlyfTable reads glyph outlines from this array.
		/// </summary>
		private byte[] data;
		private OffsetTable offsetTable;
		private CmapTable cmap;
		private Os2Table os2;
		private ControlValueTable cvt;
		private FpgmTable fpgm;
		private MaxpTable maxp;
		private NameTable name;
		private PrepTable prep;
		private HeadTable head;
		private HheaTable hhea;
		private HmtxTable hmtx;
		private PostTable post;
		internal GlyfTable glyf;
		private LocaTable loca;
		private byte[] cff;
		private bool isValid;
		public OpenTypeFont(PdfStream stream) : this(stream.DecodedData, 0)
		{
			this.sourceStream = stream;
		}
		/// <summary>
		/// startOffset moves the reader to the offset table. The CFF copy adds it to the record
		/// offset to find the table within fontData.
		/// </summary>
		public OpenTypeFont(byte[] fontData, int startOffset)
		{
			this.data = fontData;
			MemoryStream memoryStream = new MemoryStream(fontData);
			BigEndianReader reader = new BigEndianReader(memoryStream);
			if (startOffset > 0)
			{
				memoryStream.Seek(startOffset, SeekOrigin.Begin);
			}
			this.ReadTables(reader);
			TableRecord record;
			if (this.tableRecords.TryGetValue("CFF ", out record))
			{
				this.cff = new byte[record.Length];
				Buffer.BlockCopy(this.data, startOffset + record.Offset, this.cff, 0, record.Length);
			}
			// A font without a maxp table is marked as not valid, because every glyph lookup
			// depends on its glyph count.
			this.isValid = true;
			if (this.maxp == null)
			{
				this.isValid = false;
			}
		}
		/// <summary>
		/// Reads the header and then one directory record per table. If a tag appears twice, the
		/// later record replaces the earlier one. The load order matters: head must come before
		/// loca, because LocaTable chooses its format from Font.Head while it parses.
		/// </summary>
		private void ReadTables(BigEndianReader reader)
		{
			this.offsetTable.Read(reader);
			Dictionary<string, TableRecord> dictionary = new Dictionary<string, TableRecord>();
			for (int i = 0; i < this.offsetTable.NumTables; i++)
			{
				TableRecord value = default(TableRecord);
				value.Read(reader);
				dictionary[value.Tag] = value;
			}
			this.tableRecords = dictionary;
			this.cmap = this.LoadTable<CmapTable>(reader, dictionary, "cmap");
			this.cvt = this.LoadTable<ControlValueTable>(reader, dictionary, "cvt ");
			this.fpgm = this.LoadTable<FpgmTable>(reader, dictionary, "fpgm");
			this.maxp = this.LoadTable<MaxpTable>(reader, dictionary, "maxp");
			this.name = this.LoadTable<NameTable>(reader, dictionary, "name");
			this.head = this.LoadTable<HeadTable>(reader, dictionary, "head");
			this.hhea = this.LoadTable<HheaTable>(reader, dictionary, "hhea");
			this.hmtx = this.LoadTable<HmtxTable>(reader, dictionary, "hmtx");
			this.os2 = this.LoadTable<Os2Table>(reader, dictionary, "OS/2");
			this.post = this.LoadTable<PostTable>(reader, dictionary, "post");
			this.glyf = this.LoadTable<GlyfTable>(reader, dictionary, "glyf");
			this.loca = this.LoadTable<LocaTable>(reader, dictionary, "loca");
			this.prep = this.LoadTable<PrepTable>(reader, dictionary, "prep");
		}
		/// <summary>
		/// A tag that is not in the directory gives null, so any table property may be null for a
		/// font that lacks that table.
		/// </summary>
		private T LoadTable<T>(BigEndianReader reader, Dictionary<string, TableRecord> records, string tag) where T : FontTable, new()
		{
			TableRecord record;
			if (records.TryGetValue(tag, out record))
			{
				return FontTable.Load<T>(this, record, reader);
			}
			return default(T);
		}
		public string FamilyName
		{
			get
			{
				if (this.name == null)
				{
					return null;
				}
				return this.name.FamilyName;
			}
		}
		public bool IsValid
		{
			get
			{
				return this.isValid;
			}
		}
		public byte[] Data
		{
			get
			{
				return this.data;
			}
		}
		public CmapTable Cmap
		{
			get
			{
				return this.cmap;
			}
			internal set
			{
				this.cmap = value;
			}
		}
		public Os2Table Os2
		{
			get
			{
				return this.os2;
			}
		}
		public NameTable Name
		{
			get
			{
				return this.name;
			}
		}
		public HeadTable Head
		{
			get
			{
				return this.head;
			}
		}
		public HheaTable Hhea
		{
			get
			{
				return this.hhea;
			}
		}
		public HmtxTable Hmtx
		{
			get
			{
				return this.hmtx;
			}
		}
		public LocaTable Loca
		{
			get
			{
				return this.loca;
			}
		}
		public MaxpTable Maxp
		{
			get
			{
				return this.maxp;
			}
			internal set
			{
				this.maxp = value;
			}
		}
		public PostTable Post
		{
			get
			{
				return this.post;
			}
		}
		public GlyfTable Glyf
		{
			get
			{
				return this.glyf;
			}
		}
		public byte[] Cff
		{
			get
			{
				return this.cff;
			}
		}
		/// <summary>
		/// Shares every table except loca and glyf with the source. loca gets numGlyphs+1 zeroed
		/// offsets, so it has room for the end offset of the last glyph. The source must have both
		/// maxp and loca.
		/// </summary>
		private OpenTypeFont(OpenTypeFont source)
		{
			this.cvt = source.cvt;
			this.fpgm = source.fpgm;
			this.head = source.head;
			this.hhea = source.hhea;
			this.hmtx = source.hmtx;
			this.maxp = source.maxp;
			this.prep = source.prep;
			this.os2 = source.os2;
			this.name = source.name;
			this.cmap = source.cmap;
			this.loca = new LocaTable();
			this.loca.IsShortFormat = source.Loca.IsShortFormat;
			int numGlyphs = source.maxp.NumGlyphs;
			this.loca.Offsets = new int[numGlyphs + 1];
			this.glyf = new GlyfTable();
		}
		/// <summary>
		/// Adds glyph 0 and all composite components to the caller's glyph set, so the set is
		/// changed in place. The loop then walks every source glyph ID. Each ID gets the current
		/// offset, and bytes are copied only for IDs that are in the set. The IDs left out become
		/// zero-length entries.
		/// </summary>
		public OpenTypeFont(OpenTypeFont source, ObjectSet<int> glyphs) : this(source)
		{
			source.glyf.ExpandComposites(glyphs);
			int[] glyphIds = glyphs.ToArray();
			Array.Sort<int>(glyphIds);
			int totalLength = 0;
			for (int i = 0; i < glyphIds.Length; i++)
			{
				totalLength += source.glyf.GetGlyphLength(glyphIds[i]);
			}
			this.glyf.GlyphData = new byte[totalLength];
			int offset = 0;
			int next = 0;
			int numGlyphs = source.maxp.NumGlyphs;
			for (int glyph = 0; glyph < numGlyphs; glyph++)
			{
				// For example, with glyphs {0, 3} of lengths 40 and 60, Offsets becomes 0, 40, 40,
				// 40, 100 and so on, and the final entry is 100.
				this.loca.Offsets[glyph] = offset;
				if (next < glyphIds.Length && glyphIds[next] == glyph)
				{
					next++;
					int length = source.glyf.CopyGlyph(glyph, this.glyf.GlyphData, offset);
					offset += length;
				}
			}
			this.loca.Offsets[numGlyphs] = offset;
			this.Rebuild();
		}
		/// <summary>
		/// Builds one font whose glyph i is the first non-empty glyph i found across fonts, in
		/// array order. fonts[baseIndex] supplies all the other tables and the glyph count.
		/// </summary>
		public OpenTypeFont(OpenTypeFont[] fonts, int baseIndex) : this(fonts[baseIndex])
		{
			int numGlyphs = this.maxp.NumGlyphs;
			MemoryStream memoryStream = new MemoryStream();
			for (int i = 0; i < numGlyphs; i++)
			{
				this.loca.Offsets[i] = (int)memoryStream.Length;
				for (int j = 0; j < fonts.Length; j++)
				{
					OpenTypeFont font = fonts[j];
					int offset = font.Glyf.GetGlyphOffset(i);
					int length = font.Glyf.GetGlyphLength(i);
					if (length != 0)
					{
						// Before it keeps a glyph, the method checks it against every later font.
						// A non-empty glyph with different bytes in any later font throws.
						for (int k = j + 1; k < fonts.Length; k++)
						{
							if (!this.GlyphsMatch(font, fonts[k], i))
							{
								throw new Exception("Glyph data conflict");
							}
						}
						memoryStream.Write(font.Data, offset, length);
						break;
					}
				}
			}
			this.loca.Offsets[numGlyphs] = (int)memoryStream.Length;
			this.glyf.GlyphData = memoryStream.ToArray();
			this.Rebuild();
		}
		/// <summary>
		/// Treats an empty glyph on either side as a match, so only two non-empty outlines can
		/// conflict. They must have the same length and identical bytes.
		/// </summary>
		private bool GlyphsMatch(OpenTypeFont first, OpenTypeFont second, int glyph)
		{
			int firstOffset = first.Glyf.GetGlyphOffset(glyph);
			int firstLength = first.Glyf.GetGlyphLength(glyph);
			int secondOffset = second.Glyf.GetGlyphOffset(glyph);
			int secondLength = second.Glyf.GetGlyphLength(glyph);
			if (firstLength == 0 || secondLength == 0)
			{
				return true;
			}
			if (firstLength != secondLength)
			{
				return false;
			}
			byte[] firstData = first.Data;
			byte[] secondData = second.Data;
			for (int i = 0; i < firstLength; i++)
			{
				if (firstData[firstOffset] != secondData[secondOffset])
				{
					return false;
				}
				firstOffset++;
				secondOffset++;
			}
			return true;
		}
		private void Rebuild()
		{
			MemoryStream memoryStream = new MemoryStream();
			BigEndianWriter writer = new BigEndianWriter(memoryStream);
			// This array lists the tables that Rebuild writes. Tables that are null are dropped by
			// the sort and count that follow.
			FontTable[] tables = new FontTable[]
			{
				this.cvt,
				this.os2,
				this.fpgm,
				this.name,
				this.glyf,
				this.head,
				this.hhea,
				this.hmtx,
				this.loca,
				this.maxp,
				this.prep,
				this.cmap
			};
			// Sorts by ordinal tag, with nulls last, so that the present tables form a prefix
			// whose length is count. Ordinal order puts "OS/2" before the lowercase tags.
			Array.Sort<FontTable>(tables, (FontTable first, FontTable second) =>
			{
				if (first == null && second == null)
				{
					return 0;
				}
				if (first == null)
				{
					return 1;
				}
				if (second == null)
				{
					return -1;
				}
				return string.CompareOrdinal(first.Tag, second.Tag);
			});
			int count;
			for (count = 0; count < tables.Length; count++)
			{
				if (tables[count] == null)
				{
					break;
				}
			}
			// Fills the binary-search fields: selector is floor(log2(count)), searchRange is
			// 16·2^selector, and rangeShift is 16·count−searchRange. For example, 11 tables give
			// selector 3, searchRange 128 and rangeShift 48.
			int selector = OpenTypeFont.EntrySelectors[count];
			this.offsetTable.Version = 65536u;
			this.offsetTable.NumTables = count;
			this.offsetTable.SearchRange = (ushort)((1 << selector) * 16);
			this.offsetTable.EntrySelector = (ushort)selector;
			this.offsetTable.RangeShift = (ushort)((count - (1 << selector)) * 16);
			this.offsetTable.Write(writer);
			// Called before any table is serialized, so the head bytes written below reflect the
			// state after this call.
			this.head.ClearCheckSum();
			byte[][] tableData = new byte[count][];
			// Serializes every table first, because each directory record needs the table's length
			// and checksum before any table data is written.
			for (int j = 0; j < count; j++)
			{
				MemoryStream tableStream = new MemoryStream();
				BigEndianWriter tableWriter = new BigEndianWriter(tableStream);
				tables[j].Write(tableWriter);
				tableData[j] = tableStream.ToArray();
			}
			// The first table starts after the 12-byte header and the 16-byte records. With 11
			// tables, that is offset 188. Each later table starts after the previous one's padded
			// length.
			int offset = 12 + 16 * count;
			for (int k = 0; k < count; k++)
			{
				byte[] bytes = tableData[k];
				TableRecord record = default(TableRecord);
				record.Tag = tables[k].Tag;
				record.Offset = offset;
				record.Length = bytes.Length;
				record.Checksum = OpenTypeFont.CalculateChecksum(bytes);
				record.Write(writer);
				offset += record.PaddedLength;
			}
			// Writes the tables in directory order, padding each with zero bytes to a 4-byte
			// boundary, so that the data matches the offsets recorded above.
			for (int l = 0; l < count; l++)
			{
				byte[] bytes = tableData[l];
				writer.WriteBytes(bytes);
				int length = bytes.Length;
				int paddedLength = ArrayHelper.AlignTo4(length);
				while (length < paddedLength)
				{
					writer.WriteByte(0);
					length++;
				}
			}
			this.data = memoryStream.ToArray();
		}
		/// <summary>
		/// Sums the bytes as big-endian 32-bit words, with the missing tail bytes counted as zero,
		/// and lets the total wrap modulo 2^32. For example, 01 02 03 04 05 gives 0x01020304 +
		/// 0x05000000 = 0x06020304.
		/// </summary>
		private static uint CalculateChecksum(byte[] bytes)
		{
			uint sum = 0u;
			int length = bytes.Length;
			int paddedLength = ArrayHelper.AlignTo4(length);
			int wordCount = paddedLength >> 2;
			for (int i = 0; i < wordCount; i++)
			{
				uint word = 0u;
				int start = i * 4;
				for (int j = 0; j < 4; j++)
				{
					word <<= 8;
					if (start + j < bytes.Length)
					{
						word += bytes[start + j];
					}
				}
				sum += word;
			}
			return sum;
		}
		/// <summary>
		/// Indexed by table count, this gives floor(log2(count)) for Rebuild, with 0 for counts 0
		/// and 1. It covers counts up to 30.
		/// </summary>
		private static readonly int[] EntrySelectors = new int[]
		{
			0,
			0,
			1,
			1,
			2,
			2,
			2,
			2,
			3,
			3,
			3,
			3,
			3,
			3,
			3,
			3,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4,
			4
		};
	}
}

/*
 * Locates, measures, copies and walks glyph outlines. It does this by pairing loca offsets with
 * this table's record offset, which gives absolute positions in the owning font's Data.
 * ExpandComposites grows a glyph set until it holds every component that a composite glyph refers
 * to, however deeply nested. When a font is rebuilt, GlyphData holds the newly assembled outlines,
 * and Write emits only that buffer. All lookups read Font.Maxp and Font.Loca when they are called,
 * so both must already be set.
 */
using System;
using System.IO;
namespace Pdf.Internal
{
	internal class GlyfTable : FontTable
	{
		private const int ArgsAreWords = 1;
		private const int WeHaveAScale = 8;
		private const int MoreComponents = 32;
		private const int WeHaveAnXAndYScale = 64;
		private const int WeHaveATwoByTwo = 128;
		public byte[] GlyphData;
		public GlyfTable() : base("glyf")
		{
		}
		/// <summary>
		/// Copies the glyph's bytes from the font's Data, using the distance between this glyph's
		/// offset and the next one as its length. The result is the number of bytes copied, or 0
		/// when the end offset comes back as 0.
		/// </summary>
		public int CopyGlyph(int glyph, byte[] target, int targetOffset)
		{
			int start = this.GetGlyphOffset(glyph);
			int end = this.GetGlyphOffset(glyph + 1);
			int result;
			if (end > 0 && start >= 0)
			{
				int length = end - start;
				Buffer.BlockCopy(this.Font.Data, start, target, targetOffset, length);
				result = length;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public int GetGlyphLength(int glyph)
		{
			int result;
			// Glyph n needs loca entry n+1 for its end, so the last loca entry and anything after
			// it give length 0.
			if (glyph >= this.Font.Loca.Offsets.Length - 1)
			{
				result = 0;
				return result;
			}
			int end = this.GetGlyphOffset(glyph + 1);
			int start = this.GetGlyphOffset(glyph);
			if (end > 0 && start >= 0)
			{
				result = end - start;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Returns an absolute position in Font.Data, or 0 for a glyph past the glyph count, past
		/// the loca array, or whose loca offset is beyond the table length. For example, a loca
		/// offset of 100 with a record offset of 5000 gives 5100.
		/// </summary>
		public int GetGlyphOffset(int glyph)
		{
			int numGlyphs = this.Font.Maxp.NumGlyphs;
			int result;
			if (glyph > numGlyphs)
			{
				result = 0;
			}
			else
			{
				if (glyph >= this.Font.Loca.Offsets.Length)
				{
					result = 0;
				}
				else
				{
					int offset = this.Font.Loca.Offsets[glyph];
					if (offset > this.Record.Length)
					{
						result = 0;
					}
					else
					{
						result = this.Record.Offset + offset;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Takes the original count and a copy of the IDs before anything is added. The loop then
		/// walks only the caller's glyphs, and recursion handles the components found along the
		/// way. Glyph 0 is always added to the set.
		/// </summary>
		public void ExpandComposites(ObjectSet<int> glyphs)
		{
			int count = glyphs.Count;
			int[] glyphIds = glyphs.ToArray();
			glyphs.Add(0);
			for (int i = 0; i < count; i++)
			{
				this.AddComponentGlyphs(glyphs, glyphIds[i]);
			}
		}
		private void AddComponentGlyphs(ObjectSet<int> glyphs, int glyph)
		{
			int offset = this.GetGlyphOffset(glyph);
			// Equal start and end offsets mean the glyph has no outline. This includes
			// out-of-range glyphs, for which both lookups return 0.
			if (offset == this.GetGlyphOffset(glyph + 1))
			{
				return;
			}
			MemoryStream memoryStream = new MemoryStream(this.Font.Data);
			memoryStream.Seek(offset, SeekOrigin.Begin);
			BigEndianReader reader = new BigEndianReader(memoryStream);
			int numberOfContours = reader.ReadInt16();
			// A non-negative contour count marks a simple glyph, which has no components to
			// follow.
			if (numberOfContours >= 0)
			{
				return;
			}
			// Skips the four 16-bit bounding-box values that follow the contour count.
			memoryStream.Seek(8L, SeekOrigin.Current);
			while (true)
			{
				int flags = reader.ReadUInt16();
				ushort component = reader.ReadUInt16();
				// The Contains check stops a component shared by several composites from being
				// walked more than once.
				if (!glyphs.Contains(component))
				{
					glyphs.Add(component);
					this.AddComponentGlyphs(glyphs, component);
				}
				if ((flags & 32) == 0)
				{
					break;
				}
				// The argument size depends on the ArgsAreWords bit, which selects two 16-bit
				// values over two bytes. After that, WeHaveAScale adds one value,
				// WeHaveAnXAndYScale adds two, and WeHaveATwoByTwo adds four 2-byte values. For
				// example, flags 0x21 skip 4 bytes.
				int skip = ((flags & 1) != 0) ? 4 : 2;
				if ((flags & 8) != 0)
				{
					skip += 2;
				}
				else
				{
					if ((flags & 64) != 0)
					{
						skip += 4;
					}
				}
				if ((flags & 128) != 0)
				{
					skip += 8;
				}
				memoryStream.Seek(skip, SeekOrigin.Current);
			}
		}
		/// <summary>
		/// Emits only the rebuilt outlines. A table that was loaded but never given GlyphData
		/// writes nothing.
		/// </summary>
		public override void Write(BigEndianWriter writer)
		{
			if (this.GlyphData != null)
			{
				writer.WriteBytes(this.GlyphData);
			}
		}
		public void GetGlyphHeader(int glyph, out short xMin, out short yMin, out short xMax, out short yMax)
		{
			int offset = this.GetGlyphOffset(glyph);
			byte[] data = this.Font.Data;
			short numberOfContours = BigEndianReader.ReadInt16(data, ref offset);
			xMin = BigEndianReader.ReadInt16(data, ref offset);
			yMin = BigEndianReader.ReadInt16(data, ref offset);
			xMax = BigEndianReader.ReadInt16(data, ref offset);
			yMax = BigEndianReader.ReadInt16(data, ref offset);
		}
	}
}

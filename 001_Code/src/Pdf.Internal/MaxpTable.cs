/*
 * Parses the maximum-profile table. It always reads the version and glyph count, and reads the
 * remaining limits only for version 1.0 and later. ShareMaxpTable makes several fonts use one
 * instance, the one with the most glyphs, so that later glyph loops and rebuilds see a single
 * glyph count.
 */
using System;
namespace Pdf.Internal
{
	internal class MaxpTable : FontTable
	{
		public int Version;
		public ushort NumGlyphs;
		public ushort MaxPoints;
		public ushort MaxContours;
		public ushort MaxCompositePoints;
		public ushort MaxCompositeContours;
		public ushort MaxZones;
		public ushort MaxTwilightPoints;
		public ushort MaxStorage;
		public ushort MaxFunctionDefs;
		public ushort MaxInstructionDefs;
		public ushort MaxStackElements;
		public ushort MaxSizeOfInstructions;
		public ushort MaxComponentElements;
		public ushort MaxComponentDepth;
		public MaxpTable() : base("maxp")
		{
		}
		protected override void ParseData(BigEndianReader reader)
		{
			this.Version = reader.ReadInt32();
			this.NumGlyphs = reader.ReadUInt16();
			// Version 0.5 (fonts with CFF outlines) holds only the glyph count.
			if (this.Version < 0x00010000)
			{
				return;
			}
			this.MaxPoints = reader.ReadUInt16();
			this.MaxContours = reader.ReadUInt16();
			this.MaxCompositePoints = reader.ReadUInt16();
			this.MaxCompositeContours = reader.ReadUInt16();
			this.MaxZones = reader.ReadUInt16();
			this.MaxTwilightPoints = reader.ReadUInt16();
			this.MaxStorage = reader.ReadUInt16();
			this.MaxFunctionDefs = reader.ReadUInt16();
			this.MaxInstructionDefs = reader.ReadUInt16();
			this.MaxStackElements = reader.ReadUInt16();
			this.MaxSizeOfInstructions = reader.ReadUInt16();
			this.MaxComponentElements = reader.ReadUInt16();
			this.MaxComponentDepth = reader.ReadUInt16();
		}
		/// <summary>
		/// fonts must be non-empty. The comparison is strict, so on a tie the earliest font wins.
		/// For example, glyph counts of 100, 250 and 250 select index 1. Every font, including the
		/// chosen one, then refers to that same MaxpTable object, so a change through one font is
		/// seen by all of them.
		/// </summary>
		public static void ShareMaxpTable(OpenTypeFont[] fonts)
		{
			int index = 0;
			ushort maxGlyphs = fonts[0].Maxp.NumGlyphs;
			for (int i = 1; i < fonts.Length; i++)
			{
				ushort numGlyphs = fonts[i].Maxp.NumGlyphs;
				if (numGlyphs > maxGlyphs)
				{
					maxGlyphs = numGlyphs;
					index = i;
				}
			}
			MaxpTable maxp = fonts[index].Maxp;
			for (int j = 0; j < fonts.Length; j++)
			{
				fonts[j].Maxp = maxp;
			}
		}
	}
}

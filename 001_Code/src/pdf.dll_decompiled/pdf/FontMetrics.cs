using System.Collections.Generic;

namespace Pdf.Internal
{
	internal class FontMetrics : PdfFontBase
	{
		public FontMetrics(Type1Font fonts)
		{
			this.type1Font = fonts;
			this.fontSpec = fonts.Descriptor;
		}

		public FontMetrics(FontSpecification font, OpenTypeFont tt)
		{
			this.fontSpec = font;
			this.openTypeFont = tt;
		}

		public override FontSpecification Descriptor
		{
			get
			{
				return this.fontSpec;
			}
		}

		internal OpenTypeFont FontProgram
		{
			get
			{
				return this.openTypeFont;
			}
		}

		protected override global::FontMetrics CreateMetrics()
		{
			if (this.openTypeFont != null)
			{
				return new FontDescriptor2(this.fontSpec, this);
			}
			return this.type1Font.Metrics;
		}

		protected override CharCodec CreateToUnicodeMap()
		{
			if (this.openTypeFont != null)
			{
				return new CodeMapDecoder(this);
			}
			return this.type1Font.ToUnicodeMap;
		}

		private float ToPdfUnits(float width)
		{
			return width * 1000f / this.openTypeFont.Head.UnitsPerEm;
		}

		public override float GetCharWidth(int c)
		{
			float value;
			lock (this)
			{
				if (this.type1Font != null)
				{
					value = this.type1Font.GetCharWidth(c);
				}
				else
				{
					ValueRangeSet.ValueRange valueRange = null;
					if (!this.widths.TryFind(c, out valueRange))
					{
						int num = this.openTypeFont.Hhea.NumberOfHMetrics;
						if (c >= num)
						{
							c = num - 1;
						}
						float num2 = this.openTypeFont.Hmtx.HMetrics[c].AdvanceWidth;
						num2 = this.ToPdfUnits(num2);
						valueRange.SetValue(num2);
					}
					value = valueRange.Value;
				}
			}
			return value;
		}

		private int GetGlyphIndex(uint code)
		{
			if (this.openTypeFont.Cmap.IsSymbolic)
			{
				if (code < 256U)
				{
					code += (uint)(this.openTypeFont.Os2.FirstCharIndex & 65280);
				}
			}
			int num = 0;
			Format12Subtable format12Subtable = this.openTypeFont.Cmap.Format12;
			if (format12Subtable != null)
			{
				num = (int)format12Subtable.GetGlyphIndex(code);
			}
			if (num == 0)
			{
				Format4Subtable format4Subtable = this.openTypeFont.Cmap.Format4;
				if (format4Subtable != null)
				{
					num = format4Subtable.GetGlyphIndex((int)code);
				}
			}
			return num;
		}

		internal int ToGlyph(int codeLen, char c0, char c1)
		{
			int result = 0;
			uint num = c0;
			lock (this)
			{
				if (!this.codeToGlyph.TryGetValue(num, out result))
				{
					if (codeLen > 1)
					{
						uint num2 = (uint)(c0 - '\ud800');
						uint num3 = (uint)(c1 - '\udc00');
						num = 65536U + num2 * 1024U + num3;
					}
					result = this.GetGlyphIndex(num);
					this.codeToGlyph[num] = result;
					this.glyphToCode[result] = num;
				}
			}
			return result;
		}

		public float GetGlyphWidth(int gid)
		{
			if (this.type1Font != null)
			{
				FloatQuad floatQuad = this.type1Font.GetGlyphBox(this.ToUnicodeMap, gid);
				return floatQuad.Top;
			}
			HmtxTable hmtx = this.openTypeFont.Hmtx;
			float num = 0f;
			if (gid < hmtx.HMetrics.Length)
			{
				num = hmtx.HMetrics[gid].LeftSideBearing;
			}
			else
			{
				num = hmtx.LeftSideBearings[gid - hmtx.HMetrics.Length];
			}
			num = num * 1000f / this.openTypeFont.Head.UnitsPerEm;
			return num;
		}

		public float GetSpaceWidth()
		{
			float result;
			lock (this)
			{
				if (this.spaceWidth == null)
				{
					char[] array = new char[]
					{
						' '
					};
					int num = 0;
					FloatQuad floatQuad = this.ReadGlyphInfo(array, ref num);
					this.spaceWidth = new float?(floatQuad.Left);
				}
				result = this.spaceWidth.Value;
			}
			return result;
		}

		public FloatQuad ReadGlyphInfo(char[] chars, ref int pos)
		{
			char c = chars[pos];
			pos++;
			if (this.type1Font != null)
			{
				return this.type1Font.GetGlyphBox(this.ToUnicodeMap, c);
			}
			int num = 0;
			if (char.IsSurrogate(c))
			{
				if (pos < chars.Length)
				{
					char c2 = chars[pos];
					if (char.IsSurrogatePair(c, c2))
					{
						num = this.ToGlyph(2, c, c2);
					}
					else
					{
						num = this.ToGlyph(1, c2, '\0');
					}
				}
				pos++;
			}
			else
			{
				num = this.ToGlyph(1, c, '\0');
			}
			GlyfTable glyfTable = this.openTypeFont.Glyf;
			short num2;
			short num3;
			short num4;
			short num5;
			if (glyfTable != null)
			{
				glyfTable.GetGlyphHeader(num, out num2, out num3, out num4, out num5);
			}
			else
			{
				// CFF outlines: the font's bounding box stands for the glyph's
				HeadTable head = this.openTypeFont.Head;
				num2 = head.XMin;
				num3 = head.YMin;
				num4 = head.XMax;
				num5 = head.YMax;
			}
			float num6 = this.ToPdfUnits(num5);
			float num7 = this.ToPdfUnits((float)(-(float)num3));
			float num8 = this.ToPdfUnits(num2);
			HmtxTable hmtx = this.openTypeFont.Hmtx;
			float num9 = 0f;
			if (num < hmtx.HMetrics.Length)
			{
				num9 = hmtx.HMetrics[num].AdvanceWidth;
			}
			else
			{
				num9 = hmtx.HMetrics[hmtx.HMetrics.Length - 1].AdvanceWidth;
			}
			num9 = this.ToPdfUnits(num9);
			return new FloatQuad(num9, num6, num7, num8);
		}

		public void Remap(Dictionary<int, int> map)
		{
			Format12Subtable format12Subtable = this.openTypeFont.Cmap.Format12;
			if (format12Subtable != null)
			{
				format12Subtable.FillCodeMap(map);
				return;
			}
			Format4Subtable format4Subtable = this.openTypeFont.Cmap.Format4;
			if (format4Subtable != null)
			{
				format4Subtable.FillCodeMap(map);
			}
		}

		private FontSpecification fontSpec;

		private Type1Font type1Font;

		private OpenTypeFont openTypeFont;

		private Dictionary<uint, int> codeToGlyph = new Dictionary<uint, int>();

		private Dictionary<int, uint> glyphToCode = new Dictionary<int, uint>();

		private ValueRangeSet widths = new ValueRangeSet();

		private float? spaceWidth = null;
	}
}

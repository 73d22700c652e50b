/*
 * Gives PDF text layout one metrics interface over either a Type 1 font or an OpenType font
 * program, with results in the PDF scale of 1000 units per em. Each query checks which constructor
 * was used: Type 1 requests are passed straight through, while OpenType requests read the cmap,
 * hmtx, head and glyf tables. Code-to-glyph lookups, widths and the space width are computed on
 * first use and cached, with the caches guarded by a lock on the instance.
 */
using System.Collections.Generic;

namespace Pdf.Internal
{
	internal class FontMetrics : PdfFontBase
	{
		/// <summary>
		/// Type 1 mode leaves openTypeFont null, and the null checks below rely on that.
		/// </summary>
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

		/// <summary>
		/// OpenType fonts get a descriptor built over this object, and Type 1 fonts reuse their own
		/// metrics.
		/// </summary>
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

		/// <summary>
		/// Scales font design units to 1000 per em; for example, 1024 units in a 2048-unit em gives
		/// 500.
		/// </summary>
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
						// Per the hmtx rule, indices at or past NumberOfHMetrics share the last
						// advance width, so they are clamped to the final entry.
						int numberOfHMetrics = this.openTypeFont.Hhea.NumberOfHMetrics;
						if (c >= numberOfHMetrics)
						{
							c = numberOfHMetrics - 1;
						}
						float width = this.openTypeFont.Hmtx.HMetrics[c].AdvanceWidth;
						width = this.ToPdfUnits(width);
						valueRange.SetValue(width);
					}
					value = valueRange.Value;
				}
			}
			return value;
		}

		private int GetGlyphIndex(uint code)
		{
			// In a symbolic cmap, single-byte codes are moved into the font's own page by adding
			// the high byte of FirstCharIndex; for example, FirstCharIndex 0xF020 turns code 0x41
			// into 0xF041.
			if (this.openTypeFont.Cmap.IsSymbolic)
			{
				if (code < 256U)
				{
					code += (uint)(this.openTypeFont.Os2.FirstCharIndex & 65280);
				}
			}
			int glyph = 0;
			Format12Subtable format12Subtable = this.openTypeFont.Cmap.Format12;
			// The format 12 subtable is tried first; format 4 is tried only when it is missing or
			// returns glyph 0.
			if (format12Subtable != null)
			{
				glyph = (int)format12Subtable.GetGlyphIndex(code);
			}
			if (glyph == 0)
			{
				Format4Subtable format4Subtable = this.openTypeFont.Cmap.Format4;
				if (format4Subtable != null)
				{
					glyph = format4Subtable.GetGlyphIndex((int)code);
				}
			}
			return glyph;
		}

		internal int ToGlyph(int codeLen, char c0, char c1)
		{
			int result = 0;
			uint code = c0;
			lock (this)
			{
				if (!this.codeToGlyph.TryGetValue(code, out result))
				{
					// Rebuilds the code point from a UTF-16 surrogate pair; for example, D83D and
					// DE00 give 65536 + 61*1024 + 512 = 0x1F600.
					if (codeLen > 1)
					{
						uint high = (uint)(c0 - '\ud800');
						uint low = (uint)(c1 - '\udc00');
						code = 65536U + high * 1024U + low;
					}
					result = this.GetGlyphIndex(code);
					this.codeToGlyph[code] = result;
					this.glyphToCode[result] = code;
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
			// In OpenType mode the result is the glyph's left side bearing, scaled to PDF units;
			// glyphs past the full metrics take their bearing from the trailing LeftSideBearings
			// array.
			HmtxTable hmtx = this.openTypeFont.Hmtx;
			float bearing = 0f;
			if (gid < hmtx.HMetrics.Length)
			{
				bearing = hmtx.HMetrics[gid].LeftSideBearing;
			}
			else
			{
				bearing = hmtx.LeftSideBearings[gid - hmtx.HMetrics.Length];
			}
			bearing = bearing * 1000f / this.openTypeFont.Head.UnitsPerEm;
			return bearing;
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
					int pos = 0;
					FloatQuad floatQuad = this.ReadGlyphInfo(array, ref pos);
					this.spaceWidth = new float?(floatQuad.Left);
				}
				result = this.spaceWidth.Value;
			}
			return result;
		}

		/// <summary>
		/// Reads one character, or two for a surrogate pair, and advances pos past what was read.
		/// </summary>
		public FloatQuad ReadGlyphInfo(char[] chars, ref int pos)
		{
			char c = chars[pos];
			pos++;
			if (this.type1Font != null)
			{
				return this.type1Font.GetGlyphBox(this.ToUnicodeMap, c);
			}
			int glyph = 0;
			if (char.IsSurrogate(c))
			{
				if (pos < chars.Length)
				{
					char c2 = chars[pos];
					if (char.IsSurrogatePair(c, c2))
					{
						glyph = this.ToGlyph(2, c, c2);
					}
					else
					{
						glyph = this.ToGlyph(1, c2, '\0');
					}
				}
				pos++;
			}
			else
			{
				glyph = this.ToGlyph(1, c, '\0');
			}
			GlyfTable glyfTable = this.openTypeFont.Glyf;
			short xMin;
			short yMin;
			short xMax;
			short yMax;
			if (glyfTable != null)
			{
				glyfTable.GetGlyphHeader(glyph, out xMin, out yMin, out xMax, out yMax);
			}
			else
			{
				// CFF outlines: the font's bounding box stands for the glyph's
				HeadTable head = this.openTypeFont.Head;
				xMin = head.XMin;
				yMin = head.YMin;
				xMax = head.XMax;
				yMax = head.YMax;
			}
			float top = this.ToPdfUnits(yMax);
			// yMin is negated, so a glyph that goes below the baseline gets a positive bottom
			// value.
			float bottom = this.ToPdfUnits((float)(-(float)yMin));
			float left = this.ToPdfUnits(xMin);
			HmtxTable hmtx = this.openTypeFont.Hmtx;
			float advance = 0f;
			if (glyph < hmtx.HMetrics.Length)
			{
				advance = hmtx.HMetrics[glyph].AdvanceWidth;
			}
			else
			{
				advance = hmtx.HMetrics[hmtx.HMetrics.Length - 1].AdvanceWidth;
			}
			advance = this.ToPdfUnits(advance);
			return new FloatQuad(advance, top, bottom, left);
		}

		/// <summary>
		/// Fills the map from the format 12 subtable if there is one, and otherwise from format 4;
		/// the two are never combined.
		/// </summary>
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

		/// <summary>
		/// These caches are written only inside lock(this), together with the call in ToGlyph.
		/// </summary>
		private Dictionary<uint, int> codeToGlyph = new Dictionary<uint, int>();

		private Dictionary<int, uint> glyphToCode = new Dictionary<int, uint>();

		private ValueRangeSet widths = new ValueRangeSet();

		private float? spaceWidth = null;
	}
}

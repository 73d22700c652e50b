/*
 * Derives PDF font-descriptor metrics from an OpenType font program. The constructor reads the
 * head, post, cmap, OS/2 and hhea tables once and scales each length to a 1000-unit em. The
 * read-only overrides then return the stored values, so nothing is recomputed after construction.
 */
using System;
using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
	internal class FontDescriptor2 : global::FontMetrics
	{
		public FontDescriptor2(FontSpecification fontSpec, FontMetrics metrics)
		{
			this.fontSpec = fontSpec;
			this.metrics = metrics;
			OpenTypeFont fontProgram = metrics.FontProgram;
			// Must be set before any ToPdfUnits call, because every conversion divides by it.
			this.unitsPerEm = fontProgram.Head.UnitsPerEm;
			this.italicAngle = fontProgram.Post.ItalicAngle;
			this.isSymbolic = fontProgram.Cmap.IsSymbolic;
			// The OS/2 typographic ascender is used only when its flag is nonzero; otherwise the
			// hhea ascender stands in.
			if (fontProgram.Os2.TypoAscenderFlag != 0)
			{
				this.ascender = this.ToPdfUnits(fontProgram.Os2.TypoAscender);
			}
			else
			{
				this.ascender = this.ToPdfUnits(fontProgram.Hhea.Ascender);
			}
			if (fontProgram.Os2.TypoDescenderFlag != 0)
			{
				this.descender = fontProgram.Os2.TypoDescender;
				// Keeps the OS/2 magnitude but takes the sign from hhea, so a typo descender of
				// 200 with an hhea descender of -250 becomes -200 before scaling.
				this.descender = (float)Math.Abs(this.descender) * Math.Sign(fontProgram.Hhea.Descender);
				this.descender = this.ToPdfUnits(this.descender);
			}
			else
			{
				this.descender = this.ToPdfUnits(fontProgram.Hhea.Descender);
			}
			float xMin = this.ToPdfUnits(fontProgram.Head.XMin);
			float yMin = this.ToPdfUnits(fontProgram.Head.YMin);
			float xMax = this.ToPdfUnits(fontProgram.Head.XMax);
			float yMax = this.ToPdfUnits(fontProgram.Head.YMax);
			this.boundingBox = new PdfRectangle(xMin, yMin, xMax, yMax);
			// Cap height falls back to the hhea ascender when the OS/2 table is older than version
			// 2 or reports zero.
			if (fontProgram.Os2.Version >= 2 && fontProgram.Os2.CapHeight != 0)
			{
				this.capHeight = this.ToPdfUnits(fontProgram.Os2.CapHeight);
			}
			else
			{
				this.capHeight = this.ToPdfUnits(fontProgram.Hhea.Ascender);
			}
			this.wordSpacing = this.ToPdfUnits(fontProgram.Hhea.AdvanceWidthMax);
			if (fontProgram.Os2.Version >= 2 && fontProgram.Os2.XHeight != 0)
			{
				this.xHeight = this.ToPdfUnits(fontProgram.Os2.XHeight);
				return;
			}
			// The fallback is 0.66 of the already scaled ascender, truncated to an integer: an
			// ascender of 800 gives 528.
			this.xHeight = (int)(0.66f * this.ascender);
		}

		/// <summary>
		/// Scales a font-unit length to thousandths of an em; with 2048 units per em, 1638 becomes
		/// about 799.8.
		/// </summary>
		private float ToPdfUnits(float width)
		{
			return width * 1000f / this.unitsPerEm;
		}

		public override float Ascent
		{
			get
			{
				return this.ascender;
			}
		}

		public override float StemV
		{
			get
			{
				return this.stemV;
			}
		}

		public override float Descent
		{
			get
			{
				return this.descender;
			}
		}

		public override int Flags
		{
			get
			{
				// 32 is the PDF Nonsymbolic flag and 4 the Symbolic flag, chosen from what the
				// cmap reports.
				if (!this.isSymbolic)
				{
					return 32;
				}
				return 4;
			}
		}

		public override PdfRectangle BoundingBox
		{
			get
			{
				return this.boundingBox;
			}
		}

		public override string FontName
		{
			get
			{
				return this.fontSpec.FamilyName;
			}
		}

		public override float CapHeight
		{
			get
			{
				return this.capHeight;
			}
		}

		public override float WordSpacing
		{
			get
			{
				return this.wordSpacing;
			}
		}

		public override float MissingWidth
		{
			get
			{
				return 0f;
			}
		}

		public override float ItalicAngle
		{
			get
			{
				return this.italicAngle;
			}
		}

		public override float XHeight
		{
			get
			{
				return this.xHeight;
			}
		}

		private FontSpecification fontSpec;

		private float unitsPerEm;

		private FontMetrics metrics;

		private float ascender;

		private float descender;

		private float stemV;

		private PdfRectangle boundingBox;

		private bool isSymbolic;

		private float capHeight;

		private float italicAngle;

		private float wordSpacing;

		private float xHeight;
	}
}

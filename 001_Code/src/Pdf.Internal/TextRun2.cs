/*
 * Splits a laid-out row's segments into text runs that share font name, size, style and color, and
 * draws each run into a PDF text layer. RunBuilder walks every token once and collects characters
 * in a StringBuilder. It closes a run when the style changes, when a token carries no text, or
 * when a space is too wide next to the font's space width. Each run records its start x and its
 * width. Draw converts the start to page points relative to the layer's current text position,
 * then adds underline or strike-out lines when the style asks for them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Acm;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;
namespace Pdf.Internal
{
	class TextRun2
	{
		AcmContent content;
		LayoutBox2 row;
		PdfFont font;
		Color color;
		string text;
		/// <summary>
		/// Start of the run in layout units, measured from the row's content left.
		/// </summary>
		float xpos;
		/// <summary>
		/// Width of the run in layout units, used as the length of decoration lines.
		/// </summary>
		float size;
		FontStyle? fontStyle;
		float? fontSize;

		TextRun2()
		{ }
		public static TextRun2[] CreateRuns(LayoutBox2 row)
		{
			var builder = new RunBuilder(row);
			// The result is null, not an empty array, when the row produced no text.
			return builder.Runs;
		}

		public PdfFont Font
		{
			get { return font; }
		}

		public string Text
		{
			get { return text; }
		}
		public float StartX
		{
			get { return xpos; }
		}

		public void Draw(PdfTextLayer sec)
		{
			if (String.IsNullOrEmpty(text)) return;
			// Runs whose content is not visible are skipped, and so get no decorations either.
			if (content.GetEffectiveStyle().Display.Value != AcmDisplay.Visible) return;

			var item = new PdfTextContent();
			item.SaveGfxState = false;

			var pt = row.Container.ToAbsolutePoint(new PointF(row.Bounds.X + row.ContentLeft + xpos, row.Bounds.Top + row.LineWidth));
			item.PositionMode = PdfTextPositionMode.Offset;
			item.NonStrokingColor = color;
			// Y is flipped against the page height because PDF page space grows upward, then
			// converted to points.
			pt.Y = this.row.Container.Page.Size.Height - pt.Y;
			pt = AcmUnit.ToPoints(pt);

			// The text is placed as an offset from the layer's previous text position. The layer's
			// position is then moved here, so the next run's offset is relative to this run.
			var offset = new PointF(pt.X - sec.GetTextPosition().X, pt.Y - sec.GetTextPosition().Y);
			item.Offset = offset;
			sec.SetTextPosition(pt);
			item.Text = this.text;
			item.Font = this.font;
			sec.Contents.Add(item);

			if (fontStyle != null && ((fontStyle.Value & FontStyle.Underline) != 0
				|| (fontStyle.Value & FontStyle.Strikeout) != 0))
				DrawDecorations(pt);
		}

		void DrawDecorations(PointF pt)
		{
			// Without a font size, 12 is used to size the decoration offsets.
			var width = fontSize != null ? fontSize.Value : 12.0f;
			var shape = new PdfPathContent();
			shape.StrokeAdjustment = true;
			shape.StrokingColor = color;
			shape.LineWidth = 1f;

			if (fontStyle == null || (fontStyle.Value & FontStyle.Underline) != 0)
			{
				var start = pt;
				// The underline sits ceil(size / 6) points below the baseline: size 12 gives 2.
				start.Y -= (int)Math.Ceiling(width / 6.0f);
				var end = new PointF(start.X + AcmUnit.ToPoints(size), start.Y);
				var line = new PdfSubPath();
				line.MoveTo(start);
				line.LineTo(end);
				shape.Path.SubPaths.Add(line);
			}

			if (fontStyle == null || (fontStyle.Value & FontStyle.Strikeout) != 0)
			{
				var start = pt;
				// The strike-out rises by size / 72 * 0.3 layout units converted to points: size
				// 12 gives 0.05 before conversion.
				start.Y += AcmUnit.ToPoints(width / 72.0f * 0.3f);
				var end = new PointF(start.X + AcmUnit.ToPoints(size), start.Y);
				var line = new PdfSubPath();
				line.MoveTo(start);
				line.LineTo(end);
				shape.Path.SubPaths.Add(line);
			}

			// Decorations go to the page's contents, not to the text layer.
			this.row.Container.Page.Contents.Add(shape);
		}

		class RunBuilder
		{
			LayoutBox2 row;

			string name;
			float? fontSize;
			FontStyle? fontStyle;
			AcmContent last;
			PdfFont font;
			/// <summary>
			/// Width of the current font's space character, against which each space token is
			/// tested.
			/// </summary>
			float fh;
			Color color;
			float xpos;
			List<TextRun2> rc;
			StringBuilder builder = new StringBuilder();

			public RunBuilder(LayoutBox2 row)
			{
				// Reset runs before any style is read, so a font exists for FitsSpace before the
				// first styled segment.
				Reset();
				this.row = row;
				var x = 0.0f;
				for (var i = 0; i < row.Lines.Length; i++)
				{
					var line = row.Lines[i];
					for (var j = 0; j < line.Segments.Length; j++)
					{
						var pr = line.Segments[j];
						if (pr.Content == null) continue;

						// Style is compared only when the content object changes. Consecutive
						// segments from the same content stay in the current run.
						if (pr.Content != last)
						{
							var style = pr.Content.GetEffectiveStyle();
							var fontName = style.FontName;
							var fontSize = style.FontSize;
							var fontStyle = style.FontStyle;
							var foreColor = style.ForegroundColor;
							// Any difference closes the pending run at the current x, and Reset
							// recreates the font for the new style.
							if ((fontName != name) || (fontSize != this.fontSize) || (fontStyle != this.fontStyle) || (foreColor != this.color))
							{
								Break(x - xpos);
								this.name = fontName;
								this.fontSize = fontSize;
								this.fontStyle = fontStyle;
								this.color = foreColor;
								Reset();
							}
							last = pr.Content;
						}

						foreach (var pset in pr.Tokens)
						{
							bool eof = false;
							switch (pset.Kind)
							{
								case TrimMode.None:
									AppendSpace(pset, x, ref eof);
									break;
								case TrimMode.Left:
									// Left tokens append their string, and xpos is taken from the
									// first append. A non-string value ends the run, and Right or
									// Both tokens always end it.
									if (pset.Value is string)
									{
										if (builder.Length == 0) xpos = x;
										builder.Append((string)pset.Value);
									}
									else eof = true;
									break;
								case TrimMode.Right:
								case TrimMode.Both:
									eof = true;
									break;
							}
							// The run's width is x minus its start: a start of 10 and x of 60 give
							// 50. The token's advance still moves x afterwards.
							if (eof) Break(x - xpos);
							x += pset.Advance;
						}
					}
				}
				// Closes whatever run remains after the last token.
				Break(x - xpos);
			}

			void AppendSpace(Token peq, float x, ref bool eof)
			{
				if (FitsSpace(peq.Advance))
				{
					if (builder.Length == 0) xpos = x;
					builder.Append(' ');
				}
				else eof = true;
			}

			bool FitsSpace(float halfWidth)
			{
				// The advance is scaled by the font size. A space fits when it exceeds the space
				// width by less than 1: against a space of 5, a scaled 5.5 fits and 6.2 does not.
				halfWidth = AcmText.ScaleWidth(font.Size, halfWidth);
				var diff = halfWidth - fh;
				return diff < 1.0f;
			}

			void Reset()
			{
				font = PdfFont.Create(name, fontSize, fontStyle, false);
				var ft = (FontMetrics)font.GetFontInfo();
				fh = ft.GetSpaceWidth();
			}

			void Break(float pos)
			{
				if (builder.Length > 0)
				{
					var sec = new TextRun2();
					sec.content = last;
					sec.row = row;
					sec.font = PdfFont.Create(name, fontSize, fontStyle, false);
					// An empty color falls back to black.
					sec.color = this.color.IsEmpty ? Color.Black : this.color;
					sec.xpos = xpos;
					sec.text = builder.ToString();
					sec.size = pos;
					sec.fontStyle = fontStyle;
					sec.fontSize = fontSize;
					// Each run gets a fresh builder, so the next run starts empty and takes a new
					// xpos on its first append.
					builder = new StringBuilder();
					if (rc == null) rc = new List<TextRun2>();
					rc.Add(sec);
				}
			}

			public TextRun2[] Runs
			{
				get { return rc == null ? null : rc.ToArray(); }
			}
		}
	}
}

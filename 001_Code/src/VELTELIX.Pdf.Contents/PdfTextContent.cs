/*
 * Shows one run of text in a content tree, placed by an offset, a full text matrix or a move to
 * the next line. The text is kept either as a plain string or as font-encoded bytes. DrawChildren
 * resolves a font and turns a plain string into the encoded form. WriteChildren emits operators
 * only from that encoded form. When rendering without a content source, DrawText draws each
 * character through System.Drawing and moves the tracked matrix by each character's advance.
 */
using System;
using System.IO;
using System.Collections.Generic;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Contents
{
	using FontMetrics = global::Pdf.Internal.FontMetrics;
	/// <summary>
	/// Represents a text content.
	/// </summary>
	public class PdfTextContent : PdfContent
	{
		/// <summary>
		/// Creates an PdfTextContent object.
		/// </summary>
		public PdfTextContent()
		{
			this.InitFields();
		}

		/// <summary>
		/// Creates an PdfTextContent object.
		/// </summary>
		public PdfTextContent(string text)
		{
			this.Text=text;
			this.InitFields();
		}

		internal PdfTextContent(PdfOperator.TextRun op)
		{
			// The positioning operator that came with the parsed run picks the mode; any other
			// source leaves the default Offset mode with a zero offset.
			if(op.FontSource is PdfOperator.MoveTextOperator)
			{
				this.positionMode=PdfTextPositionMode.Offset;
				this.offset=new Drawing.PdfPoint(((PdfOperator.MoveTextOperator)op.FontSource).TranslateX, ((PdfOperator.MoveTextOperator)op.FontSource).TranslateY);
			}
			else if(op.FontSource is PdfOperator.SetTextMatrixOperator)
			{
				this.positionMode=PdfTextPositionMode.Matrix;
				this.textMatrix=new PdfMatrix((PdfOperator.SetTextMatrixOperator)op.FontSource);
			}
			else if(op.FontSource is PdfOperator.NextLineOperator)
			{
				this.positionMode=PdfTextPositionMode.NextLine;
			}
			this.encodedText=op.EncodedText;
			this.InitFields();
		}
		private PdfTextPositionMode positionMode = PdfTextPositionMode.Offset;
		private Drawing.PdfPoint offset;
		private Drawing.PdfMatrix textMatrix;
		private EncodedText encodedText;
		private string text;
		
		/// <summary>
		/// Splits the encoded codes into an array of strings and numbers; each entry gives a code
		/// count and a spacing adjustment.
		/// </summary>
		internal ScaleEntry[] runs;

		private void InitFields()
		{
			// Keeps Offset and TextMatrix non-null so the mode can be switched without null
			// checks.
			if(this.offset==null) this.offset=new Drawing.PdfPoint();
			if(this.textMatrix==null) this.textMatrix=new PdfMatrix();
		}

		protected override bool HasNoOwnState()
		{
			return false;
		}

		public PdfTextPositionMode PositionMode
		{
            get { return positionMode; }
			set
			{
				if(this.positionMode!=value)
				{
					this.positionMode=value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the offset used when PositionMode is set to Offset.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the offset used when PositionMode is set to Offset.")]
		public Drawing.PdfPoint Offset
		{
            get { return offset; }
			set
			{
				PdfFloatArray.Swap(ref this.offset, value, this);
			}
		}
		/// <summary>
		/// Gets or sets the current text matrix.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the current text matrix.")]
		public Drawing.PdfMatrix TextMatrix
		{
			get 
			{
				return this.textMatrix;
			}
			set
			{
				PdfFloatArray.Swap(ref this.textMatrix, value, this);
			}
		}

		public string Text
		{
			get
			{
				if(this.encodedText==null) return this.text;
				else return this.encodedText.ToString();
			}
			set
			{
				// Compares against the visible text, which may come from the encoded form. A
				// change drops the encoding, so the next draw re-encodes with the current font.
				if(this.Text!=value)
				{
					this.text=value;
					this.encodedText=null;
				}
			}
		}

        protected override bool ShouldWriteState()
		{
			return false;
		}

        internal override void WriteChildren(ObjectWriter writer)
        {
			TextRun run;
			run = default(TextRun);
			// Plain text set through Text is not written until DrawChildren has encoded it.
			if(this.encodedText==null) return;

			switch(this.positionMode)
			{
				case PdfTextPositionMode.Offset:
					// A zero offset writes no move operator.
					if(this.offset!=null && (this.offset.X!=0 || this.offset.Y!=0)) writer.Write(new PdfOperator.MoveTextOperator(this.offset.X, this.offset.Y));
					break;
				case PdfTextPositionMode.Matrix:
					if(this.textMatrix!=null) writer.Write(new PdfOperator.SetTextMatrixOperator(this.textMatrix));
					break;
				case PdfTextPositionMode.NextLine:
					writer.Write(new PdfOperator.NextLineOperator());
					break;
			}

            if(GetCurrentState().TextState.Rise == null)
			{
				// Without runs, the whole byte string is shown at once.
				if(this.runs==null) writer.Write(new PdfOperator.ShowTextOperator(this.encodedText.Bytes));
				else 
				{
					this.encodedText.Reset();
					byte[] buffer = new byte[4];
					System.Collections.Generic.List<PdfObject2> items = new System.Collections.Generic.List<PdfObject2>();

					// Example: runs with counts 3 and 2, where the first has adjustment 50, give a
					// string of three codes, the number -50, then a string of two codes. The last
					// run never gets an adjustment. If the codes run out, the partial string is
					// still added and the loop stops.
					for(int i=0;i<this.runs.Length;i++)
					{
						bool finished = false;
						System.IO.MemoryStream stream = new System.IO.MemoryStream();
						ScaleEntry entry = this.runs[i];
						for(int j=0;j<entry.Index;j++)
                        {
							if(this.encodedText.MoveNext(ref run))
                            {
								// Each code is written big-endian in its own byte count, which the
								// four-byte buffer bounds.
								CharCodec.WriteBigEndian(run.Code, buffer, 0, run.ByteCount);
								stream.Write(buffer, 0, run.ByteCount);
                            }
                            else
                            {
								finished = true;
                                break;
                            }
						}
						if(stream.Length>0)
						{
							items.Add(new PdfString(stream.ToArray()));

							if(i<this.runs.Length-1)
							{
								items.Add(new PdfNumber(-entry.Adjustment));
							}
						}
						if(finished) break;
					}

					writer.Write(new PdfOperator.ShowTextArrayOperator(items.ToArray()));
				}
			}
		}

		internal override void DrawChildren(RenderContext context)
        {
			TextStyle style=GraphicsState.Current.TextState;
			PdfFont font=style.Font;
			// Font lookup order: the current text state, then the nearest ancestor content with a
			// Font, then a default PdfFont.
			if(font==null)
			{
				PdfContent current=this;
				PdfContent parent=null;
				while(current.Parent!=null)
				{
					parent=current.Parent;
					if(parent==null)
					{
						break;
					}
					font=parent.Font;
					if(font!=null)
					{
						break;
					}
					current=parent;
				}
				if(font==null) font=new PdfFont();
			}

			font=font.Resolve();
			FontMetrics metrics=(FontMetrics)font.GetFontInfo();
			EncodedText encoded=new EncodedText(this.Text, metrics.ToUnicodeMap);
			// The first draw after plain text was set adopts the resolved font and keeps the
			// encoded bytes, so WriteChildren can emit them later.
			if(this.text!=null)
			{
				this.Font=font;
				this.encodedText=encoded;
				this.text=null;
			}

			// With a content source, glyphs are recorded instead of drawn.
			if(!context.HasContentSource)
            {
				this.DrawText(context, encoded, style, font);
			}
            else
            {
                if(font.GetFontInfo() is FontMetrics)
                {
					context.Source.RecordGlyphs(metrics, encoded);
				}
			}
		}

		private void DrawText(RenderContext context, EncodedText encoded, TextStyle style, PdfFont font)
		{
			PdfMatrix position = null;
			switch(this.positionMode)
			{
				case PdfTextPositionMode.Offset:
					position=new PdfMatrix(1, 0, 0, 1, this.offset.X, this.offset.Y);
					break;
				case PdfTextPositionMode.Matrix:
					position=this.textMatrix;
					break;
				case PdfTextPositionMode.NextLine:
					position=new PdfMatrix(1, 0, 0, 1, 0, GraphicsState.Current.TextState.Font.GetHeight());
					break;
			}

			// The position is applied to both the tracked matrix and the GDI+ target so that the
			// two stay aligned.
			context.CurrentMatrix.Multiply(position);
			context.GraphicsTarget.MultiplyTransform((System.Drawing.Drawing2D.Matrix)position);

			if(encoded!=null) 
			{
				// Characters are always painted in black.
				System.Drawing.Brush brush=System.Drawing.Brushes.Black;
				FontMetrics metrics = (FontMetrics)font.GetFontInfo();
				float ascent=font.GetFontInfo().Metrics.Ascent;
				// Ascent is given in thousandths of the font size: an ascent of 718 at size 12
				// gives 8.616 units.
				ascent=ascent*font.Size/1000;

				float shift=0;
				if(encoded.SegmentCount>0)
				{
					int firstCode=encoded.FirstCharCode;
					// The shift backs up by the first glyph's width: a width of 500 at size 12
					// gives -6.
					shift = -metrics.GetGlyphWidth(firstCode)*font.Size/1000;
				}

				//	flip the y axis
				PdfMatrix matrix=new PdfMatrix();
				// PDF y runs upward and GDI+ y runs downward, so text is drawn in a flipped space
				// lifted by the ascent. At size 0 no flip is applied.
				if(font.Size>0)
				{
					matrix.Translate(0, ascent);
					matrix.FlipY();
				}
				matrix.Translate(shift, 0);
				context.GraphicsTarget.MultiplyTransform((System.Drawing.Drawing2D.Matrix)matrix);

                using (System.Drawing.Font drawingFont = font.ToDrawingFont())
                {
                    encoded.Reset();
                    TextRun run;
                    run = default(TextRun);
                    while(encoded.MoveNext(ref run))
                    {
                        context.GraphicsTarget.DrawString(run.Text, drawingFont, brush, 0, 0);

                        // The advance is (width × size + character spacing) / 1000; with width
                        // 500, size 12 and spacing 0, each character moves 6 units.
                        float advance = font.GetFontInfo().GetCharWidth(run.CharCode);
                        advance *= font.Size;
						advance+=style.CharacterSpacing;
						advance/=1000;
						
						matrix = new PdfMatrix(1, 0, 0, 1, advance, 0);
						context.CurrentMatrix.Multiply(matrix);
						context.GraphicsTarget.MultiplyTransform((System.Drawing.Drawing2D.Matrix)matrix);
                    }
                }
				//	flip the y axis back
				matrix=new PdfMatrix();
				if(font.Size>0)
				{
					matrix.FlipY();
					matrix.Translate(0, -ascent);
				}
				matrix.Translate(-shift, 0);
				// Only the graphics target is reset; the tracked matrix keeps the accumulated
				// advances.
				context.GraphicsTarget.MultiplyTransform((System.Drawing.Drawing2D.Matrix)matrix);
			}
		}
	}
}

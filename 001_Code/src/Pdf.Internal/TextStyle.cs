/*
 * Holds the text-state parameters of one graphics state, storing each as a nullable field where
 * null means never set. The getters hide this by returning defaults. Clone, MergeFrom, IsEmpty and
 * WriteOperators work on the raw fields, so only set values are copied, overlaid or written.
 * ResolveFontName has to run before WriteOperators, because the font operator is written only once
 * a resource name has been resolved.
 */
using VELTELIX.Base;

namespace Pdf.Internal
{
	internal class TextStyle : BaseObject, ITreeNode
	{
		internal TextStyle(GraphicsState state)
		{
			this.graphicsState = state;
		}

		/// <summary>
		/// Exposes the owning graphics state as this node's parent in the tree.
		/// </summary>
		ITreeNode ITreeNode.Parent2
		{
			get
			{
				return this.graphicsState;
			}
		}

		public float CharacterSpacing
		{
			get
			{
				if (this.characterSpacing != null)
				{
					return this.characterSpacing.Value;
				}
				return 0f;
			}
			set
			{
				// Any assignment, even of the default 0, leaves the field set, so WriteOperators
				// will emit it and IsEmpty turns false.
				if (this.characterSpacing == null || this.characterSpacing.Value != value)
				{
					this.characterSpacing = new float?(value);
				}
			}
		}

		public float? Rise
		{
			get
			{
				return this.rise;
			}
			set
			{
				this.rise = value;
			}
		}

		public float HorizontalScale
		{
			get
			{
				if (this.horizontalScale != null)
				{
					return this.horizontalScale.Value;
				}
				return 100f;
			}
			set
			{
				if (this.horizontalScale == null || this.horizontalScale.Value != value)
				{
					this.horizontalScale = new float?(value);
				}
			}
		}

		public float WordSpacing
		{
			get
			{
				if (this.wordSpacing != null)
				{
					return this.wordSpacing.Value;
				}
				return 0f;
			}
			set
			{
				if (this.wordSpacing == null || this.wordSpacing.Value != value)
				{
					this.wordSpacing = new float?(value);
				}
			}
		}

		public VELTELIX.Pdf.Drawing.PdfFont Font
		{
			get
			{
				return this.font;
			}
			set
			{
				if (this.font != value)
				{
					this.font = value;
				}
			}
		}

		public CursorShape RenderingMode
		{
			get
			{
				if (this.renderingMode != null)
				{
					return this.renderingMode.Value;
				}
				return CursorShape.Default;
			}
			set
			{
				if (this.renderingMode == null || this.renderingMode.Value != value)
				{
					this.renderingMode = new CursorShape?(value);
				}
			}
		}

		public float Leading
		{
			get
			{
				if (this.leading != null)
				{
					return this.leading.Value;
				}
				return 0f;
			}
			set
			{
				if (this.leading == null || this.leading.Value != value)
				{
					this.leading = new float?(value);
				}
			}
		}

		/// <summary>
		/// Copies the raw nullable fields, not the getter defaults, so values that are unset here
		/// stay unset in the copy, which belongs to owner.
		/// </summary>
		internal TextStyle Clone(GraphicsState owner)
		{
			return new TextStyle(owner)
			{
				characterSpacing = this.characterSpacing,
				rise = this.rise,
				horizontalScale = this.horizontalScale,
				wordSpacing = this.wordSpacing,
				renderingMode = this.renderingMode,
				leading = this.leading,
				font = this.font
			};
		}

		/// <summary>
		/// Overlays other onto this style: the nullable numbers are combined through
		/// GraphicsState.Merge, while the rendering mode and font are replaced only when other has
		/// them set.
		/// </summary>
		internal void MergeFrom(TextStyle other)
		{
			this.characterSpacing = GraphicsState.Merge(this.characterSpacing, other.characterSpacing);
			this.rise = GraphicsState.Merge(this.rise, other.rise);
			this.horizontalScale = GraphicsState.Merge(this.horizontalScale, other.horizontalScale);
			this.wordSpacing = GraphicsState.Merge(this.wordSpacing, other.wordSpacing);
			this.leading = GraphicsState.Merge(this.leading, other.leading);
			if (other.renderingMode != null)
			{
				this.renderingMode = other.renderingMode;
			}
			this.horizontalScale = GraphicsState.Merge(this.horizontalScale, other.horizontalScale);
			if (other.font != null)
			{
				this.font = other.font;
			}
		}

		public void ResolveFontName(VELTELIX.Pdf.Contents.PdfContent content)
		{
			if (this.font != null)
			{
				// A document-wide font resource name takes precedence over a lookup for each font.
				if (content.Document.FontResourceName != null)
				{
					this.fontResourceName = content.Document.FontResourceName;
				}
				else
				{
					PdfDictionary pdfDictionary = this.font.GetDictionary();
					// When the font has no dictionary of its own, the document's font manager is
					// asked for one by the font's descriptor.
					if (pdfDictionary == null)
					{
						FontManager fontManager = content.Document.GetContext().Fonts;
						pdfDictionary = fontManager.GetFontDictionary(this.font.GetFontInfo().Descriptor);
					}
					// If neither source yields a dictionary, fontResourceName keeps whatever value
					// it had, so a style that was never resolved writes no font operator.
					if (pdfDictionary != null)
					{
						this.fontResourceName = content.GetResourceScope().GetOrAddResourceName(ProcessStatus.Blocked, pdfDictionary);
					}
				}
			}
		}

		public void WriteOperators(ObjectWriter writer)
		{
			// Each operator is written only for a field that has been set; the font operator also
			// needs a resolved resource name.
			if (this.font != null && this.fontResourceName != null)
			{
				writer.Write(new PdfOperator.SetFontOperator(this.fontResourceName, this.font.Size));
			}
			if (this.rise != null)
			{
				writer.Write(new PdfOperator.RiseOperator(this.rise.Value));
			}
			if (this.characterSpacing != null)
			{
				writer.Write(new PdfOperator.CharSpacingOperator(this.characterSpacing.Value));
			}
			if (this.wordSpacing != null)
			{
				writer.Write(new PdfOperator.WordSpacingOperator(this.wordSpacing.Value));
			}
			if (this.leading != null)
			{
				writer.Write(new PdfOperator.LeadingOperator(this.leading.Value));
			}
			if (this.renderingMode != null)
			{
				writer.Write(new PdfOperator.RenderModeOperator(this.renderingMode.Value));
			}
		}

		public bool IsEmpty
		{
			get
			{
				// True only when no field has been set, font included.
				return this.characterSpacing == null && this.rise == null && this.wordSpacing == null && this.leading == null && this.renderingMode == null && this.horizontalScale == null && this.font == null;
			}
		}

		private GraphicsState graphicsState;

		private float? characterSpacing = null;

		private float? rise = null;

		private float? wordSpacing = null;

		private float? leading = null;

		private VELTELIX.Pdf.Drawing.PdfFont font;

		private CursorShape? renderingMode = null;

		private float? horizontalScale = null;

		private string fontResourceName;
	}
}

using VELTELIX.Pdf.Drawing;

namespace Pdf.Internal
{
	internal abstract class PdfFontBase
	{
		PdfDictionary m_FontDict;
		string m_FontTag;
		string m_BaseFont;
		FontSpecification m_NormalFontDescriptor;
		global::FontMetrics m_FontMetrics;

		protected abstract global::FontMetrics CreateMetrics ();
        protected abstract CharCodec CreateToUnicodeMap();
        public abstract float GetCharWidth(int charCode);

        /// <summary>
        /// Gets the font dictionary.
        /// </summary>
        /// <value>The font dictionary.</value>
        internal PdfDictionary FontDictionary
        {
            get
            {
                return m_FontDict;
            }
        }

        /// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fontDict">The font dictionary.</param>
		public PdfFontBase (PdfDictionary fontDict)
		{
			m_FontDict = fontDict;
			var baseFont = m_FontDict.GetString ("BaseFont");
			if (baseFont != null)
			{
				baseFont = baseFont.Trim ();
			}
			else
			{
				baseFont = string.Empty;
			}
			//Completes Font TAG
			var indexOfPlus = baseFont.IndexOf ('+');
			if (indexOfPlus > 0)
			{
				m_FontTag = baseFont.Substring (0, indexOfPlus).Trim ();
				baseFont = baseFont.Substring (indexOfPlus + 1).Trim ();
			}
			m_BaseFont = baseFont;
		}

		protected PdfFontBase ()
		{
		}

		/// <summary>
		/// Gets the font descriptor.
		/// </summary>
		/// <value>The font descriptor.</value>
		public virtual FontSpecification Descriptor {
			get {
				if (m_NormalFontDescriptor == null)
				{
					var fontFamilyName = this.Metrics.FontFamilyName;
					if (fontFamilyName != null)
					{
						var i = fontFamilyName.IndexOf (",");
						if (i > 0)
						{
							fontFamilyName = fontFamilyName.Substring (0, i);
							fontFamilyName = fontFamilyName.Trim ();
						}
					}
					bool bold = m_FontMetrics.FontWeight > 400f;
					bool italic = m_FontMetrics.IsItalic;
					m_NormalFontDescriptor = new FontSpecification (fontFamilyName, bold, italic, false);
				}
				return m_NormalFontDescriptor;
			}
		}

		public string FontName
		{
			get {
				return this.Metrics.FontFamilyName;
			}
		}

		/// <summary>
		/// Gets the font metrics.
		/// </summary>
		/// <value>The font metrics.</value>
		public global::FontMetrics Metrics {
			get {
				if(m_FontMetrics == null)
				{
					m_FontMetrics = this.CreateMetrics ();
				}
				return m_FontMetrics;
			}
		}

		/// <summary>
		/// Gets the character map.
		/// </summary>
		/// <value>The character map.</value>
		public CharCodec ToUnicodeMap {
			get {
				if(m_ToUnicodeMap != null)
				{
					return m_ToUnicodeMap;
				}
				PdfStream tuStream = null;
				if(m_FontDict != null)
				{
					tuStream = m_FontDict.GetDictionary<PdfStream> ("ToUnicode", false);
				}
				if (tuStream != null)
				{
					m_ToUnicodeMap = new SurrogatePairDecoder (tuStream.DecodedData);
				}
				else
				{
					m_ToUnicodeMap = this.CreateToUnicodeMap ();
				}
				if (m_ToUnicodeMap == null)
				{
					m_ToUnicodeMap = GlyphEncoding.Empty;
				}
				return m_ToUnicodeMap;
			}
		}

		CharCodec m_ToUnicodeMap;

        /// <summary>
		/// Gets the bbox.
		/// </summary>
		/// <value>The bbox.</value>
		public PdfRectangle BoundingBox {
			get {
				return this.Metrics.MaximumFontBounds;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the base font name carries a subset tag.
		/// </summary>
		/// <value><c>true</c> if a subset tag is present; otherwise, <c>false</c>.</value>
		public bool IsSubset {
			get {
				return m_FontTag != null;
			}
		}

		/// <summary>
		/// Gets the base font name.
		/// </summary>
		/// <value>The base font name.</value>
		public string BaseName {
			get {
				return m_BaseFont;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pdf.Internal
{
	/// <summary>
	/// FontSpecification describes a font by family name and style flags.
	/// </summary>
	internal class FontSpecification
	{
		/// <summary>
		/// The font family name.
		/// </summary>
		string m_FontFamily;
		/// <summary>
		/// Indicates whether to use bold.
		/// </summary>
		bool m_Bold;
		/// <summary>
		/// Indicates whether to use italic.
		/// </summary>
		bool m_Italic;
		/// <summary>
		/// Indicates whether to use underline.
		/// </summary>
		bool m_Underline;
		/// <summary>
		/// Normalized font families.
		/// </summary>
		static Dictionary<string, string> s_FontFamilies;

		static FontSpecification()
		{
			s_FontFamilies = new Dictionary<string, string>();
            var fontCollection = new System.Drawing.Text.InstalledFontCollection();
            foreach (var fontFamily in fontCollection.Families)
			{
                var name = fontFamily.Name;
				var molded = Normalize (name);
				s_FontFamilies [molded] = name;
			}
		}

		static string Normalize(string family)
		{
			family = family.Replace (" ", string.Empty);
			family = family.ToLower ();
			return family;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="font">The font.</param>
		public FontSpecification(Font font):this(font.Name, font.Bold, font.Italic, false)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fontFamily">The font family.</param>
		/// <param name="bold">Indicates whether to use boldface.</param>
		/// <param name="italic">Indicates whether to use italic.</param>
		/// <param name="underline">Indicates whether to underlie.</param>
		public FontSpecification(string fontFamily, bool bold, bool italic, bool underline)
		{
			if (string.IsNullOrEmpty (fontFamily))
			{
				fontFamily = "Arial";
			}
			m_FontFamily = fontFamily.Trim ();
			m_Bold = bold;
			m_Italic = italic;
			m_Underline = underline;
		}

		public FontSpecification Clone()
		{
			return new FontSpecification (m_FontFamily, m_Bold, m_Italic, m_Underline);
		}

		/// <summary>
		/// Gets the font family.
		/// </summary>
		/// <value>The font family.</value>
		public string FamilyName {
			get {
				return m_FontFamily;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="FontSpecification"/> is bold.
		/// </summary>
		/// <value><c>true</c> if bold; otherwise, <c>false</c>.</value>
		public bool IsBold {
			get {
				return m_Bold;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="FontSpecification"/> is italic.
		/// </summary>
		/// <value><c>true</c> if italic; otherwise, <c>false</c>.</value>
		public bool IsItalic {
			get {
				return m_Italic;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="FontSpecification"/> is underlined.
		/// </summary>
		/// <value><c>true</c> if underline; otherwise, <c>false</c>.</value>
		public bool IsUnderlined {
			get {
				return m_Underline;
			}
		}

		public FontSpecification WithFamilyName(string value)
		{
			return new FontSpecification (value, m_Bold, m_Italic, m_Underline);
		}

		public FontSpecification WithBold(bool value)
		{
			return new FontSpecification (m_FontFamily, value, m_Italic, m_Underline);
		}

		public FontSpecification WithItalic(bool value)
		{
			return new FontSpecification (m_FontFamily, m_Bold, value, m_Underline);
		}

        /// <summary>
        /// Creates a font of the given size.
        /// </summary>
        /// <param name="emSize">The em size, clamped to the range 1 to 128.</param>
        /// <returns>The created font.</returns>
        internal Font ToFont(float emSize)
        {
            FontStyle fontStyle = FontStyle.Regular;
            if (this.IsBold)
                fontStyle |= FontStyle.Bold;
            if (this.IsItalic)
                fontStyle |= FontStyle.Italic;
            return ToFont(m_FontFamily, emSize, fontStyle);
        }

        internal Font ToFont(string fontName, float emSize, FontStyle fontStyle)
        {
            if (emSize < 1f)
                emSize = 1f;
            if (emSize > 128f)
                emSize = 128f;
            fontName = Normalize(fontName);
            string molded;
            if (s_FontFamilies.TryGetValue(fontName, out molded))
                fontName = molded;
            return new Font
                                    (
                                        fontName,
                                        Math.Abs(emSize),
                                        fontStyle,
                                        GraphicsUnit.World
                                    );
        }

        public override bool Equals (object obj)
		{
            var pfd = obj as FontSpecification;
			if (pfd == null)
			{
				return false;
			}
			return
				m_FontFamily == pfd.m_FontFamily &&
				m_Bold == pfd.m_Bold &&
				m_Italic == pfd.m_Italic &&
				m_Underline == pfd.m_Underline;
		}

		public override int GetHashCode ()
		{
			int ret = m_FontFamily.GetHashCode ();
			if (m_Bold)
			{
				ret <<= 1;
			}
			if (m_Underline)
			{
				ret &= 0xf0;
			}
			if (m_Italic)
			{
				ret = ~ret;
			}
			return ret;
		}

		/// <summary>
		/// Checks the family name against a list of common font families.
		/// </summary>
		/// <param name="familyName">Name of the family.</param>
		/// <returns><c>true</c> if the family name is not in the list; otherwise, <c>false</c>.</returns>
		public static bool IsStandardFamily(string familyName)
		{
			familyName = "|" + familyName + "|";
            string fontFamilies = "|Arial|Arial Black|Comic Sans MS|Courier New|Times New Roman|Verdana|";
			if (fontFamilies.IndexOf(familyName, StringComparison.InvariantCultureIgnoreCase) < 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns <c>true</c> if the family name is not in the list of common families, or if bold or italic is set.
		/// </summary>
		public bool IsStandardFont()
		{
			if (IsStandardFamily (m_FontFamily))
			{
				return true;
			}
			if (m_Bold || m_Italic)
			{
				return true;
			}
			return false;
		}

		public string ToCss()
		{
			var sb = new System.Text.StringBuilder ();
			sb.Append ("font-family:'");
			sb.Append (this.FamilyName);
			sb.Append ("';");
			if (m_Bold)
			{
				sb.Append ("font-weight:bold;");
			}
			if (m_Italic)
			{
				sb.Append ("font-style:italic;");
			}
			return sb.ToString ();
		}
    }
}

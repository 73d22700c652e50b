/*
 * Holds a font's format number and vertical metrics as plain get/set properties. Height is its own
 * stored value, and nothing here derives it from Ascender, Descender or LineGap.
 */
namespace Pdf.Internal
{
	public class FontHeader
	{
		private int m_format;
		private float m_height;
		private float m_lineGap;
		private float m_descender;
		private float m_ascender;

		public int Format
		{
			get { return m_format; }
			set { m_format = value; }
		}
		public float Ascender
		{
			get { return m_ascender; }
			set { m_ascender = value; }
		}
		public float Descender
		{
			get { return m_descender; }
			set { m_descender = value; }
		}
		public float LineGap
		{
			get { return m_lineGap; }
			set { m_lineGap = value; }
		}
		public float Height
		{
			get { return m_height; }
			set { m_height = value; }
		}
	}
}

/*
 * Holds a font's family name, style name, point size and scale as plain mutable properties; each
 * setter stores its value as given, with no checks or derived state.
 */
namespace Pdf.Internal
{
	public class FontDescriptor3
	{
		private string m_familyName;
		private string m_styleName;
		private float m_pointSize;
		private float m_scale;

		public string FamilyName
		{
			get { return m_familyName; }
			set { m_familyName = value; }
		}
		public string StyleName
		{
			get { return m_styleName; }
			set { m_styleName = value; }
		}
		public float PointSize
		{
			get { return m_pointSize; }
			set { m_pointSize = value; }
		}
		public float Scale
		{
			get { return m_scale; }
			set { m_scale = value; }
		}
	}
}

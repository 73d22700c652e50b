namespace Pdf.Internal
{
	/// <summary>
	/// Four float values describing a box.
	/// </summary>
	internal class FloatQuad
	{
		/// <summary>
		/// The left value.
		/// </summary>
		private float m_Left;
		/// <summary>
		/// The bottom value.
		/// </summary>
		private float m_Bottom;
		/// <summary>
		/// The right value.
		/// </summary>
		private float m_Right;
		/// <summary>
		/// The top value.
		/// </summary>
		private float m_Top;
		/// <summary>
		/// Initializes a new instance of the <see cref="FloatQuad"/> class.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="bottom">The bottom value.</param>
		/// <param name="right">The right value.</param>
		/// <param name="top">The top value.</param>
		public FloatQuad(float left, float bottom, float right, float top)
		{
			m_Left = left;
			m_Bottom = bottom;
			m_Right = right;
			m_Top = top;
		}

		/// <summary>
		/// Gets the left value.
		/// </summary>
		public float Left {
			get { return m_Left; }

		}
		/// <summary>
		/// Gets the bottom value.
		/// </summary>
		public float Bottom {
			get { return m_Bottom; }
		}
		/// <summary>
		/// Gets the right value.
		/// </summary>
		public float Right {
			get { return m_Right; }
		}
		/// <summary>
		/// Gets the top value.
		/// </summary>
		public float Top {
			get { return m_Top; }
		}
	}
}

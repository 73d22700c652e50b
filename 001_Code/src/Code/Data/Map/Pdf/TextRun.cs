namespace Pdf.Internal
{
	internal struct TextRun
	{
		public int Start;
		public int Length;
		public int Style;
		public string Text;
	}
}

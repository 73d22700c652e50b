namespace Pdf.Internal
{
	internal struct ScaleEntry
	{
		public int Index;
		public float Scale;
		// TJ adjustment after the run of Index characters (PdfTextContent.runs).
		public float Adjustment;
	}
}

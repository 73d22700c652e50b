namespace Pdf.Internal
{
	internal struct ScaleEntry
	{
		public int Index;
		public float Scale;
	}
}

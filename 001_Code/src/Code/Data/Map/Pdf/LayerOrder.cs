namespace Pdf.Internal
{
	internal enum LayerOrder
	{
		Back = 0,
		Middle = 1,
		Front = 2
	}
}

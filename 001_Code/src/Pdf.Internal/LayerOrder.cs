namespace Pdf.Internal
{
	internal enum LayerOrder
	{
		// None (the default): the edge of an inline box is not at the edge of a line. Back: the
		// box's outline continues into its neighbour at that edge; Front: it opens there.
		None = 0,
		Back = 1,
		Middle = 2,
		Front = 3
	}
}

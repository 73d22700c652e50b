namespace Pdf.Internal
{
	internal enum Magnification
	{
		Zoom50 = 0,
		Zoom75 = 1,
		Zoom100 = 2,
		Zoom150 = 3,
		Zoom200 = 4,
		Zoom400 = 5,
		// Kinds of the items of an ACM layout flow (ContentFlow): a line of text, blank space before a
		// block's contents (top padding), after them (bottom padding), and the start and end marks of
		// a nested block. Zoom400 is the blank filler space of a flow.
		Sized = 6,
		Leading = 7,
		EndMark = 8,
		Nested = 9,
		Trailing = 10
	}
}

/*
 * Stages numbered 1 to 4: Begin, Read, Write, End; 0 has no name.
 */
namespace Pdf.Internal
{
	internal enum ProcessingStage
	{
		Begin = 1,
		Read = 2,
		Write = 3,
		End = 4
	}
}

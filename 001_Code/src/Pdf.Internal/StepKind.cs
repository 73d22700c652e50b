/*
 * Six ordinal steps, First through Sixth, numbered 1 to 6.
 */
namespace Pdf.Internal
{
	internal enum StepKind
	{
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
		Fifth = 5,
		Sixth = 6
	}
}

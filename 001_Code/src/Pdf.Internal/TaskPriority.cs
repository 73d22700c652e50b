/*
 * Priorities rising from Lowest at 0 to Critical at 5.
 */
namespace Pdf.Internal
{
	internal enum TaskPriority
	{
		Lowest = 0,
		Low = 1,
		Normal = 2,
		High = 3,
		Highest = 4,
		Critical = 5
	}
}

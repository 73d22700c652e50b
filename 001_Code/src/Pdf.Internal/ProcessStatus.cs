namespace Pdf.Internal
{
	internal enum ProcessStatus
	{
		Idle = 0,
		Default = 0,
		Starting = 1,
		Running = 2,
		Stopped = 3,
		Paused = 4,
		Blocked = 5,
		Cancelled = 6,
		Completed = 7,
		Failed = 8,
		// Resource categories (ResourceManager): ColorSpace, Pattern and XObject beside the states above.
		ColorSpace = 9,
		Pattern = 10,
		XObject = 11
	}
}

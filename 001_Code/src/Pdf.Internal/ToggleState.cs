/*
 * Two-state switch: Off is 0 and On is 1.
 */
namespace Pdf.Internal
{
	internal enum ToggleState
	{
		Off = 0,
		On = 1
	}
}

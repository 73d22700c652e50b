/*
 * Validates a boxed Orientation: only Horizontal and Vertical pass, and other numeric values fail.
 */
using System.Windows.Controls;

namespace Controls.Internal
{
	internal static class OrientationHelper
	{
		internal static bool IsValidOrientation(object value)
		{
			Orientation orientation = (Orientation)value;
			return orientation == Orientation.Horizontal || orientation == Orientation.Vertical;
		}
	}
}

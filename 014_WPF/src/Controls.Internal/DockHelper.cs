/*
 * Validates a boxed Dock: only Left, Top, Right and Bottom pass, and any other numeric value
 * fails.
 */
using System.Windows.Controls;

namespace Controls.Internal
{
	internal static class DockHelper
	{
		internal static bool IsValidDock(object value)
		{
			Dock dock = (Dock)value;
			return dock == Dock.Left || dock == Dock.Top || dock == Dock.Right || dock == Dock.Bottom;
		}
	}
}

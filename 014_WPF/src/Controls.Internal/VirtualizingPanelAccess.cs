/*
 * Extension methods that call VirtualizingPanel's non-public RemoveInternalChildRange and
 * BringIndexIntoView on a given panel.
 */
using System.Reflection;
using System.Windows.Controls;

namespace Controls.Internal
{
	internal static class VirtualizingPanelAccess
	{
		internal static void RemoveChildRange(this VirtualizingPanel panel, UIElementCollection children, int index, int range)
		{
			// Arguments go in the order children, start index, count.
			object[] args = new object[3] { children, index, range };
			typeof(System.Windows.Controls.VirtualizingPanel).InvokeMember("RemoveInternalChildRange", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, panel, args);
		}

		internal static void BringItemIntoView(this VirtualizingPanel panel, int index)
		{
			// The index is boxed as the only argument.
			object[] args = new object[1] { index };
			typeof(System.Windows.Controls.VirtualizingPanel).InvokeMember("BringIndexIntoView", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, panel, args);
		}
	}
}

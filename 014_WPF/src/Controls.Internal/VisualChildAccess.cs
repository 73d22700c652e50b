/*
 * Lets code outside a Visual subclass add or remove a visual child by invoking Visual's protected
 * AddVisualChild and RemoveVisualChild on the parent, with the child as the only argument.
 */
using System.Reflection;
using System.Windows.Media;

namespace Controls.Internal
{
	internal static class VisualChildAccess
	{
		public static void AddRawVisualChild(this Visual parent, Visual child)
		{
			typeof(Visual).InvokeMember("AddVisualChild", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, parent, new object[1] { child });
		}

		public static void RemoveRawVisualChild(this Visual parent, Visual child)
		{
			typeof(Visual).InvokeMember("RemoveVisualChild", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, parent, new object[1] { child });
		}
	}
}

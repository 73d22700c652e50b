/*
 * Applies Separator's non-public static PrepareContainer to a container control, passing the
 * control as the only argument.
 */
using System.Reflection;
using System.Windows.Controls;

namespace Controls.Internal
{
	internal static class SeparatorAccess
	{
		internal static void PrepareSeparatorContainer(Control container)
		{
			typeof(System.Windows.Controls.Separator).InvokeMember("PrepareContainer", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[1] { container });
		}
	}
}

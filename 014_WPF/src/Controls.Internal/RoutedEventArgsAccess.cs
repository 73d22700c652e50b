/*
 * Reads the non-public UserInitiated property of RoutedEventArgs by reflection. For a
 * RoutedEventArgs argument, C# picks this overload over the EventArgs one in EventArgsAccess.
 */
using System.Reflection;
using System.Windows;

namespace Controls.Internal
{
	internal static class RoutedEventArgsAccess
	{
		internal static bool IsUserInitiated(this RoutedEventArgs e)
		{
			return (bool)typeof(System.Windows.RoutedEventArgs).InvokeMember("UserInitiated", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, e, AutomationNotifier.NO_PARAMS);
		}
	}
}

/*
 * Exposes Window's non-public static DialogCancelCommand field as a RoutedCommand. It is read by
 * reflection on every property access rather than cached.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Controls.Internal
{
	internal static class WindowCommands2
	{
		internal static RoutedCommand CancelDialogCommand => (RoutedCommand)typeof(Window).InvokeMember("DialogCancelCommand", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField, null, null, AutomationNotifier.NO_PARAMS);
	}
}

/*
 * Executes a RoutedCommand through its non-public ExecuteCore with the parameter, target and
 * user-initiated flag, and returns the bool it reports.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Controls.Internal
{
	internal static class RoutedCommandAccess
	{
		internal static bool ExecuteRoutedCommand(this RoutedCommand command, object parameter, IInputElement target, bool userInitiated)
		{
			// The lookup starts at the command's runtime type, not at RoutedCommand.
			Type type = command.GetType();
			object[] args = new object[3] { parameter, target, userInitiated };
			return (bool)type.InvokeMember("ExecuteCore", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, command, args);
		}
	}
}

/*
 * Extension that reads the non-public UserInitiated property declared on System.EventArgs from the
 * given instance through reflection.
 */
using System;
using System.Reflection;

namespace Controls.Internal
{
	internal static class EventArgsAccess
	{
		internal static bool IsUserInitiated(this EventArgs e)
		{
			return (bool)typeof(System.EventArgs).InvokeMember("UserInitiated", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, e, AutomationNotifier.vwnj);
		}
	}
}

/*
 * Reads the non-public UserInitiated property of any EventArgs by reflection, looked up on the
 * argument's runtime type and unboxed to bool.
 */
using System;
using System.Reflection;

namespace Controls.Internal
{
	internal static class EventArgsAccess
	{
		internal static bool IsUserInitiated(this EventArgs e)
		{
			return (bool)e.GetType().InvokeMember("UserInitiated", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, e, AutomationNotifier.NO_PARAMS);
		}
	}
}

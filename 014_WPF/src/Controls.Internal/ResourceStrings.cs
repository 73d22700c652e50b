/*
 * Fetches localized strings from the internal System.Windows.SR type in the assembly that defines
 * Window. It invokes that type's static Get with a name and, optionally, format arguments.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Controls.Internal
{
	internal static class ResourceStrings
	{
		/// <summary>
		/// Resolved lazily by LoadResourceType on the first call to either overload, then reused by
		/// both.
		/// </summary>
		private static Type resourceType;

		internal static string GetResourceString(string name)
		{
			// b is 0 only while resourceType is still null, and that case triggers the load.
			byte b;
			if (resourceType == null)
			{
				b = 0;
			}
			else
			{
				b = 1;
			}
			if (b == 0)
			{
				LoadResourceType();
			}
			object[] args = new object[1] { name };
			return (string)resourceType.InvokeMember("Get", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}

		internal static string GetResourceString(string name, params object[] formatArgs)
		{
			byte b;
			if (resourceType == null)
			{
				b = 0;
			}
			else
			{
				b = 1;
			}
			if (b == 0)
			{
				LoadResourceType();
			}
			// formatArgs is passed as a single array element, so Get receives exactly two
			// arguments.
			object[] args = new object[2] { name, formatArgs };
			return (string)resourceType.InvokeMember("Get", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}

		private static void LoadResourceType()
		{
			resourceType = typeof(Window).Assembly.GetType("System.Windows.SR");
		}
	}
}

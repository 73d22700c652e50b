/*
 * Removes access-key markers from text by calling AccessText's non-public static
 * RemoveAccessKeyMarker and returning its result as a string.
 */
using System.Reflection;
using System.Windows.Controls;

namespace Controls.Internal
{
	internal static class AccessTextAccess
	{
		internal static string StripAccessKey(string text)
		{
			object[] args = new object[1] { text };
			return (string)typeof(System.Windows.Controls.AccessText).InvokeMember("RemoveAccessKeyMarker", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}
	}
}

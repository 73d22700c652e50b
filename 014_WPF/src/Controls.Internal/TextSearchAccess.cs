/*
 * Reaches TextSearch's non-public prefix matching by reflection. Static helpers find the index of
 * the item matching a prefix, read an item's primary text and obtain the TextSearch instance for
 * an ItemsControl. EnsureTextSearch supplies the instance that the GetCurrentPrefix extension
 * needs.
 */
using System.Reflection;
using System.Windows.Controls;

namespace Controls.Internal
{
	internal static class TextSearchAccess
	{
		public static int FindMatchingPrefixIndex(ItemsControl itemsControl, string prefix)
		{
			// These are static calls, so the target is null. The boxed int result is unboxed.
			return (int)typeof(System.Windows.Controls.TextSearch).InvokeMember("FindMatchingPrefix", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[2] { itemsControl, prefix });
		}

		public static string GetPrimaryText(ItemsControl itemsControl, object item)
		{
			return (string)typeof(System.Windows.Controls.TextSearch).InvokeMember("GetPrimaryTextFromItem", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[2] { itemsControl, item });
		}

		public static TextSearch EnsureTextSearch(ItemsControl itemsControl)
		{
			object[] args = new object[1] { itemsControl };
			return (TextSearch)typeof(System.Windows.Controls.TextSearch).InvokeMember("EnsureInstance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}

		public static string GetCurrentPrefix(this TextSearch textSearch)
		{
			// Resolved on the instance's runtime type rather than typeof(TextSearch).
			return (string)textSearch.GetType().InvokeMember("GetCurrentPrefix", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, textSearch, AutomationNotifier.NO_PARAMS);
		}
	}
}

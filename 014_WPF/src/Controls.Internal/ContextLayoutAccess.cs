/*
 * Reaches WPF's internal layout manager by reflection. GetLayoutManager looks up the internal
 * type, stores it in layoutManagerType and fetches the manager for a dispatcher through its static
 * From method. ForceLayoutUpdate reuses that stored type, so GetLayoutManager must run first or
 * layoutManagerType is still null.
 */
using System;
using System.Reflection;
using System.Windows.Threading;

namespace Controls.Internal
{
	internal static class ContextLayoutAccess
	{
		private static Type layoutManagerType;

		internal static ContextLayoutManager GetLayoutManager(Dispatcher dispatcher)
		{
			layoutManagerType = typeof(System.Windows.ContentElement).Assembly.GetType("System.Windows.ContextLayoutManager");
			return new ContextLayoutManager(layoutManagerType.InvokeMember("From", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[1] { dispatcher }));
		}

		internal static void ForceLayoutUpdate(object layoutManager)
		{
			// layoutManager must be an instance of the stored type, such as the object From
			// returned, or InvokeMember throws instead of running UpdateLayout.
			layoutManagerType.InvokeMember("UpdateLayout", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, layoutManager, AutomationNotifier.NO_PARAMS);
		}
	}
}

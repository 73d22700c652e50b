/*
 * Extension helpers that reach non-public FrameworkElement members by name: raising CLR events by
 * key, adding and removing handlers in the element's handler store, checking for a non-default
 * property value, finding the framework parent, and attaching or detaching logical children. Each
 * call looks up its member again, and nothing is cached.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Controls.Internal
{
	internal static class FrameworkElementAccess
	{
		/// <summary>
		/// Pairs with AddEventHandlerToStore, where the same EventPrivateKey identifies the
		/// handlers. Arguments go in the order key, then event args.
		/// </summary>
		internal static void RaiseEventByKey(this FrameworkElement element, EventPrivateKey key, EventArgs e)
		{
			object[] args = new object[2] { key, e };
			typeof(System.Windows.FrameworkElement).InvokeMember("RaiseClrEvent", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, element, args);
		}

		internal static void AddEventHandlerToStore(this FrameworkElement element, EventPrivateKey key, Delegate handler)
		{
			object[] args = new object[2] { key, handler };
			typeof(System.Windows.FrameworkElement).InvokeMember("EventHandlersStoreAdd", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, element, args);
		}

		/// <summary>
		/// Takes the same key and delegate arguments as AddEventHandlerToStore.
		/// </summary>
		internal static void RemoveEventHandlerFromStore(this FrameworkElement element, EventPrivateKey key, Delegate handler)
		{
			object[] args = new object[2] { key, handler };
			typeof(System.Windows.FrameworkElement).InvokeMember("EventHandlersStoreRemove", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, element, args);
		}

		internal static bool IsNonDefaultValueSet(this FrameworkElement element, DependencyProperty property)
		{
			return (bool)typeof(System.Windows.FrameworkElement).InvokeMember("HasNonDefaultValue", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, element, new object[1] { property });
		}

		/// <summary>
		/// The lookup is static, so no target instance is given and the element travels as the only
		/// argument.
		/// </summary>
		internal static DependencyObject FindFrameworkParent(DependencyObject element)
		{
			return (DependencyObject)typeof(System.Windows.FrameworkElement).InvokeMember("GetFrameworkParent", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[1] { element });
		}

		/// <summary>
		/// Invokes the protected AddLogicalChild on the element. DetachLogicalChild below is its
		/// counterpart for the same child.
		/// </summary>
		internal static void AttachLogicalChild(this FrameworkElement element, object child)
		{
			typeof(System.Windows.FrameworkElement).InvokeMember("AddLogicalChild", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, element, new object[1] { child });
		}

		internal static void DetachLogicalChild(this FrameworkElement element, object child)
		{
			typeof(System.Windows.FrameworkElement).InvokeMember("RemoveLogicalChild", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, element, new object[1] { child });
		}
	}
}

/*
 * Exposes non-public Popup members through reflection as extension and static helpers:
 * repositioning, setting DropOpposite, subscribing to PopupCouldClose, and forwarding to Popup's
 * own IsOpen coerce and change callbacks. IsChildOfPopup is the only member that uses public tree
 * APIs instead, checking an element's logical parent.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Controls.Internal
{
	internal static class PopupAccess
	{
		internal static void RepositionPopup(this Popup popup)
		{
			popup.GetType().InvokeMember("Reposition", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, popup, AutomationNotifier.NO_PARAMS);
		}

		internal static void SetDropOpposite(this Popup popup, bool dropOpposite)
		{
			object[] args = new object[1] { dropOpposite };
			typeof(System.Windows.Controls.Primitives.Popup).InvokeMember("DropOpposite", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetProperty, null, popup, args);
		}

		internal static void AddPopupCouldCloseHandler(this Popup popup, EventHandler handler)
		{
			// Calls the event's add accessor directly, because a non-public event cannot be
			// subscribed with += from outside the class.
			typeof(System.Windows.Controls.Primitives.Popup).InvokeMember("add_PopupCouldClose", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, popup, new object[1] { handler });
		}

		/// <summary>
		/// Returns true only when the element's logical parent is the popup itself. An element with
		/// no logical parent but a visual parent returns false early.
		/// </summary>
		internal static bool IsChildOfPopup(Popup popup, UIElement element)
		{
			object parent = System.Windows.LogicalTreeHelper.GetParent(element);
			if (parent == null)
			{
				if (System.Windows.Media.VisualTreeHelper.GetParent(element) != null)
				{
					return false;
				}
			}
			if (parent != popup)
			{
				return false;
			}
			return true;
		}

		internal static object CoerceIsOpenValue(DependencyObject target, object value)
		{
			// Has the same shape as CoerceValueCallback. It forwards target and value to Popup's
			// static CoerceIsOpen and returns that result unchanged.
			return typeof(System.Windows.Controls.Primitives.Popup).InvokeMember("CoerceIsOpen", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[2] { target, value });
		}

		internal static void HandleIsOpenChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			// Has the same shape as PropertyChangedCallback and forwards both arguments to Popup's
			// static OnIsOpenChanged.
			typeof(System.Windows.Controls.Primitives.Popup).InvokeMember("OnIsOpenChanged", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[2] { target, e });
		}
	}
}

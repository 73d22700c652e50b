/*
 * Hooks into WPF's internal tree-walk notifications by reflection. The static constructor creates
 * the tracked list and registers OnTreeVisited, so the first use of any member chains it onto
 * TreeWalkHelper's static TreeChangeDelegate. Later RegisterTreeChangeCallback calls append more
 * handlers to the same invocation list. ApplyTreeChangeInvalidation forwards straight to
 * TreeWalkHelper.InvalidateOnTreeChange.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Controls.Internal
{
	internal static class TreeWalkAccess
	{
		private static List<DependencyObject> trackedTargets;

		static TreeWalkAccess()
		{
			trackedTargets = new List<DependencyObject>();
			RegisterTreeChangeCallback(OnTreeVisited);
		}

		internal static void RegisterTreeChangeCallback(Func<DependencyObject, object, bool> callback)
		{
			// The delegate is read, combined and written back so existing handlers stay in the
			// chain. Delegate.Combine with a null current returns just the new delegate.
			Delegate current = GetTreeChangeDelegate();
			// Builds the closed VisitedCallback<TreeChangeInfo> type. Delegate.Combine throws
			// unless both delegates have this same type.
			Type type = typeof(FrameworkElement).Assembly.GetType("System.Windows.VisitedCallback`1").MakeGenericType(GetTreeChangeInfoType());
			// Binds callback.Method with a null target, so any target object the callback carried
			// is dropped. CreateDelegate throws if the method's signature does not fit the
			// delegate type.
			SetTreeChangeDelegate(Delegate.Combine(current, Delegate.CreateDelegate(type, null, callback.Method)));
		}

		internal static Delegate GetTreeChangeDelegate()
		{
			return (Delegate)typeof(FrameworkElement).Assembly.GetType("System.Windows.TreeWalkHelper").InvokeMember("TreeChangeDelegate", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField, null, null, new object[0]);
		}

		internal static void SetTreeChangeDelegate(Delegate value)
		{
			typeof(FrameworkElement).Assembly.GetType("System.Windows.TreeWalkHelper").InvokeMember("TreeChangeDelegate", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.SetField, null, null, new object[1] { value });
		}

		internal static Type GetTreeChangeInfoType()
		{
			return typeof(FrameworkElement).Assembly.GetType("System.Windows.TreeChangeInfo");
		}

		internal static void ApplyTreeChangeInvalidation(FrameworkElement element, FrameworkContentElement contentElement, DependencyObject parent, bool isAddOperation)
		{
			// Arguments follow InvalidateOnTreeChange's parameter order: element, content element,
			// parent, then the add flag.
			typeof(FrameworkElement).Assembly.GetType("System.Windows.TreeWalkHelper").InvokeMember("InvalidateOnTreeChange", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, new object[4] { element, contentElement, parent, isAddOperation });
		}

		internal static void TrackTarget(DependencyObject target)
		{
			// List.Add does not check for duplicates, so tracking a target twice stores it twice.
			trackedTargets.Add(target);
		}

		internal static bool OnTreeVisited(DependencyObject target, object info)
		{
			NotifyTrackedTarget(target);
			// Always returns true to the tree walk.
			return true;
		}

		internal static void NotifyTrackedTarget(DependencyObject target)
		{
		}
	}
}

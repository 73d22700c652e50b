/*
 * Provides extension methods that call non-public ScrollViewer members by reflection: key-driven
 * scrolling through ScrollInDirection, bringing a visual's rectangle into view through
 * MakeVisible, and reading and writing the InChildInvalidateMeasure field. Every lookup uses
 * typeof(ScrollViewer), so instances of subclasses still reach the base members.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Controls.Internal
{
	internal static class ScrollViewerAccess
	{
		internal static void ScrollByKey(this ScrollViewer scrollViewer, KeyEventArgs e)
		{
			object[] args = new object[1] { e };
			typeof(System.Windows.Controls.ScrollViewer).InvokeMember("ScrollInDirection", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, scrollViewer, args);
		}

		internal static bool IsInChildInvalidateMeasure(this ScrollViewer scrollViewer)
		{
			// InChildInvalidateMeasure is a field rather than a property, hence GetField. The
			// boxed value is unboxed to bool.
			return (bool)typeof(System.Windows.Controls.ScrollViewer).InvokeMember("InChildInvalidateMeasure", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, scrollViewer, AutomationNotifier.NO_PARAMS);
		}

		internal static void SetChildInvalidateMeasure(this ScrollViewer scrollViewer, bool value)
		{
			// The bool is boxed into the argument array, and SetField writes it into the field.
			object[] args = new object[1] { value };
			typeof(System.Windows.Controls.ScrollViewer).InvokeMember("InChildInvalidateMeasure", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetField, null, scrollViewer, args);
		}

		internal static void ScrollVisualIntoView(this ScrollViewer scrollViewer, Visual child, Rect rect)
		{
			object[] args = new object[2] { child, rect };
			// Passes child and rect in MakeVisible's parameter order.
			typeof(System.Windows.Controls.ScrollViewer).InvokeMember("MakeVisible", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, scrollViewer, args);
		}
	}
}

/*
 * Extension methods that read a panel's non-public HasLogicalOrientation and LogicalOrientation
 * properties and call its non-public InvalidateZState method, all through reflection on each call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace Controls.Internal
{
    internal static class PanelInternals
    {
        public static bool HasLogicalOrientation(this Panel target)
        {
            // Both property reads look the member up on the runtime type of target, not on Panel,
            // and unbox the result to bool or Orientation.
            return (bool)target.GetType().InvokeMember("HasLogicalOrientation",
                BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null /* default binding */,
                target, AutomationNotifier.NO_PARAMS);
        }

        public static Orientation GetLogicalOrientation(this Panel target)
        {
            return (Orientation)target.GetType().InvokeMember("LogicalOrientation",
                BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null /* default binding */,
                target, AutomationNotifier.NO_PARAMS);
        }

        public static void InvalidateZState(this Panel target)
        {
            // Unlike the two getters, this method is resolved on typeof(Panel) regardless of the
            // target's runtime type.
            typeof(Panel).InvokeMember("InvalidateZState",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null /* default binding */,
                target, AutomationNotifier.NO_PARAMS);
        }
    }
}

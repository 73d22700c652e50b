/*
 * Extension that calls UIElementCollection's non-public MoveVisualChild through reflection,
 * passing the child to move and the visual marking its new position, in that order; exceptions
 * from the call arrive wrapped in TargetInvocationException.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Controls.Internal
{
    static class UIElementCollectionInternals
    {
        internal static void MoveVisualChild(this UIElementCollection collection, Visual child, Visual newPosition)
        {
            object[] args = new object[] { child, newPosition };

            typeof(UIElementCollection).InvokeMember("MoveVisualChild",
                BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic, null, collection, args);
        }
    }
}

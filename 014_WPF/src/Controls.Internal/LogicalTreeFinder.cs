/*
 * Walks up the logical tree recursively and returns the nearest ancestor of type T, or null once
 * the root is passed without a match.
 */
using System.Windows;

namespace Controls.Internal
{
    static class LogicalTreeFinder
    {
        internal static T FindLogicalAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(element);
            if (parent == null)
            {
                return default(T);
            }
            // The starting element itself is never tested, only its parents.
            if (parent is T)
            {
                return (T)((object)parent);
            }
            return LogicalTreeFinder.FindLogicalAncestor<T>(parent);
        }
    }
}

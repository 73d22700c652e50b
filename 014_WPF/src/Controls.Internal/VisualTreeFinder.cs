/*
 * Helpers that walk WPF trees upward from an element to a typed ancestor, or downward to typed or
 * named descendants. Upward walks step through GetParentObject, which handles both content
 * elements and visuals. Downward searches use VisualTreeHelper, and some of them apply templates
 * first so that template-generated children exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Controls.Internal
{
    static class VisualTreeFinder
    {
        /// <summary>
        /// An object that is neither a ContentElement nor a Visual yields null, which ends any
        /// upward walk.
        /// </summary>
        private static System.Windows.DependencyObject GetParentObject(System.Windows.DependencyObject element)
        {
            if (element is System.Windows.ContentElement)
            {
                return System.Windows.ContentOperations.GetParent((System.Windows.ContentElement)element);
            }
            if (element is System.Windows.Media.Visual)
            {
                return System.Windows.Media.VisualTreeHelper.GetParent(element);
            }
            return null;
        }
        /// <summary>
        /// The search starts at the parent, so the element itself never matches. Reaching the root
        /// returns null.
        /// </summary>
        internal static T FindAncestor<T>(System.Windows.DependencyObject element) where T : class
        {
            System.Windows.DependencyObject dependencyObject = VisualTreeFinder.GetParentObject(element);
            if (dependencyObject == null)
            {
                return default(T);
            }
            T match = dependencyObject as T;
            if (match == null)
            {
                return VisualTreeFinder.FindAncestor<T>(dependencyObject);
            }
            return match;
        }
        internal static T FindAncestorImplementing<T>(System.Windows.DependencyObject element, Type interfaceType) where T : System.Windows.DependencyObject
        {
            System.Windows.DependencyObject dependencyObject = VisualTreeFinder.GetParentObject(element);
            if (dependencyObject == null)
            {
                return default(T);
            }
            T match = dependencyObject as T;
            // Both the type T and the interface are required. An interfaceType that is not an
            // interface never appears in GetInterfaces, so that search climbs to the root and
            // returns null.
            if (match == null || !match.GetType().GetInterfaces().Contains(interfaceType))
            {
                return VisualTreeFinder.FindAncestorImplementing<T>(dependencyObject, interfaceType);
            }
            return match;
        }
        internal static void CollectDescendants<T>(System.Windows.DependencyObject element, System.Collections.Generic.IList<T> results) where T : System.Windows.DependencyObject
        {
            if (element == null || results == null)
            {
                return;
            }
            // The template is applied first so that template parts are visible to
            // VisualTreeHelper.
            if (element is System.Windows.FrameworkElement)
            {
                (element as System.Windows.FrameworkElement).ApplyTemplate();
            }
            int childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                System.Windows.DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(element, i);
                // A matching child is collected but not searched further, so a T nested inside
                // another T is not added.
                if (typeof(T).IsAssignableFrom(child.GetType()))
                {
                    results.Add((T)((object)child));
                }
                else
                {
                    VisualTreeFinder.CollectDescendants<T>(child, results);
                }
            }
        }
        internal static T FindDescendant<T>(System.Windows.DependencyObject element) where T : System.Windows.DependencyObject
        {
            // The element itself matches only on its exact type, while its children match on T or
            // any subclass of T.
            if (element.GetType() == typeof(T))
            {
                return (T)((object)element);
            }
            if (element is System.Windows.FrameworkElement)
            {
                (element as System.Windows.FrameworkElement).ApplyTemplate();
            }
            // Direct children are checked before any recursion, so a matching child wins over a
            // deeper match under an earlier sibling.
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element); i++)
            {
                System.Windows.DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(element, i);
                if (typeof(T).IsAssignableFrom(child.GetType()))
                {
                    return (T)((object)child);
                }
            }
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element); i++)
            {
                T match = VisualTreeFinder.FindDescendant<T>(System.Windows.Media.VisualTreeHelper.GetChild(element, i));
                if (match != null)
                {
                    return match;
                }
            }
            return default(T);
        }
        /// <summary>
        /// This search applies no templates. With a null or empty name, it returns the first T
        /// found depth-first.
        /// </summary>
        internal static T FindNamedDescendant<T>(System.Windows.DependencyObject element, string name) where T : System.Windows.DependencyObject
        {
            if (element == null)
            {
                return default(T);
            }
            T match = default(T);
            int childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                System.Windows.DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(element, i);
                if ((child as T) != null)
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        System.Windows.FrameworkElement frameworkElement = child as System.Windows.FrameworkElement;
                        // A T with a different name, or one that is not a FrameworkElement, is not
                        // a match, but its subtree is still searched.
                        if (frameworkElement == null || !(frameworkElement.Name == name))
                        {
                            match = VisualTreeFinder.FindNamedDescendant<T>(child, name);
                            if (match != null)
                            {
                                break;
                            }
                            continue;
                        }
                        match = (T)((object)child);
                        break;
                    }
                    else
                    {
                        match = (T)((object)child);
                        break;
                    }
                }
                else
                {
                    match = VisualTreeFinder.FindNamedDescendant<T>(child, name);
                    if (match != null)
                    {
                        break;
                    }
                }
            }
            return match;
        }

        /// <summary>
        /// The search is depth-first over visual children only, so an element passed as both
        /// arguments returns false.
        /// </summary>
        public static bool IsDescendantOf(System.Windows.UIElement child, System.Windows.UIElement parent)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                System.Windows.DependencyObject current = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (current == child)
                {
                    return true;
                }
                if (VisualTreeFinder.IsDescendantOf(child, (System.Windows.UIElement)current))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the element itself if it is a Visual. Otherwise it climbs through parents until
        /// one is a Visual, and returns null if the chain ends first.
        /// </summary>
        internal static System.Windows.Media.Visual FindNearestVisual(System.Windows.DependencyObject element)
        {
            System.Windows.Media.Visual visual = null;
            while (element != null)
            {
                visual = (element as System.Windows.Media.Visual);
                if (visual != null)
                {
                    break;
                }
                element = VisualTreeFinder.GetParentObject(element);
            }
            return visual;
        }
    }
}

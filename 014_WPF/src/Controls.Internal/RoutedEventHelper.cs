/*
 * Raises routed events and adds or removes routed handlers on any DependencyObject by dispatching
 * to UIElement or ContentElement, the two kinds that expose these methods. Any other object is
 * silently ignored, so a caller gets no error when passing an element that cannot take routed
 * events.
 */
using System;
using System.Windows;

namespace Controls.Internal
{
    static class RoutedEventHelper
    {
        internal static void RaiseRoutedEvent(System.Windows.DependencyObject element, System.Windows.RoutedEventArgs args)
        {
            if (element is System.Windows.UIElement)
            {
                (element as System.Windows.UIElement).RaiseEvent(args);
                // Returning here keeps the UIElement path from also reaching the ContentElement
                // test.
                return;
            }
            // Anything neither UIElement nor ContentElement falls through, and the event is not
            // raised.
            if (element is System.Windows.ContentElement)
            {
                (element as System.Windows.ContentElement).RaiseEvent(args);
            }
        }

        /// <summary>
        /// WPF's AddHandler throws if the delegate type does not match the routed event's handler
        /// type.
        /// </summary>
        internal static void AddRoutedHandler(System.Windows.DependencyObject element, System.Windows.RoutedEvent routedEvent, System.Delegate handler)
        {
            System.Windows.UIElement uIElement = element as System.Windows.UIElement;
            if (uIElement != null)
            {
                uIElement.AddHandler(routedEvent, handler);
                return;
            }
            System.Windows.ContentElement contentElement = element as System.Windows.ContentElement;
            if (contentElement != null)
            {
                contentElement.AddHandler(routedEvent, handler);
            }
        }
        /// <summary>
        /// Removal needs the same routed event and delegate instance that were passed to
        /// AddRoutedHandler.
        /// </summary>
        internal static void RemoveRoutedHandler(System.Windows.DependencyObject element, System.Windows.RoutedEvent routedEvent, System.Delegate handler)
        {
            System.Windows.UIElement uIElement = element as System.Windows.UIElement;
            if (uIElement != null)
            {
                uIElement.RemoveHandler(routedEvent, handler);
                return;
            }
            System.Windows.ContentElement contentElement = element as System.Windows.ContentElement;
            if (contentElement != null)
            {
                contentElement.RemoveHandler(routedEvent, handler);
            }
        }
    }
}

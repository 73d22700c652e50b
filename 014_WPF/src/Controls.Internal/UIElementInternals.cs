/*
 * Adds and removes routed-event handlers on whichever of UIElement, ContentElement or UIElement3D
 * the given object is, and moves an element's non-public MeasureData to and from a LayoutSnapshot
 * through reflection. GetMeasureData reads MeasureData and unpacks its AvailableSize and Viewport
 * into a new LayoutSnapshot. SetMeasureData builds a fresh MeasureData from a snapshot's Size and
 * Bounds and assigns it. The two handler methods use the same type tests in the same order.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Controls.Internal
{
    static class UIElementInternals
    {
        /// <summary>
        /// Type tests run UIElement, then ContentElement, then UIElement3D; null throws
        /// ArgumentNullException, and any other DependencyObject, such as a plain Visual, throws
        /// ArgumentException with a resource message that includes its runtime type.
        /// </summary>
        internal static void AddHandlerToElement(DependencyObject d, RoutedEvent routedEvent, Delegate handler)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }
            UIElement uie = d as UIElement;
            if (uie != null)
            {
                uie.AddHandler(routedEvent, handler);
                return;
            }
            ContentElement ce = d as ContentElement;
            if (ce != null)
            {
                ce.AddHandler(routedEvent, handler);
                return;
            }
            UIElement3D uie3D = d as UIElement3D;
            if (uie3D == null)
            {
                throw new ArgumentException(ResourceStrings.GetResourceString("Invalid_IInputElement", new object[] { d.GetType() }));
            }
            uie3D.AddHandler(routedEvent, handler);
        }

        /// <summary>
        /// Mirrors AddHandlerToElement step for step, with the same null and type checks, calling
        /// RemoveHandler instead.
        /// </summary>
        internal static void RemoveHandlerFromElement(DependencyObject d, RoutedEvent routedEvent, Delegate handler)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }
            UIElement uie = d as UIElement;
            if (uie != null)
            {
                uie.RemoveHandler(routedEvent, handler);
                return;
            }
            ContentElement ce = d as ContentElement;
            if (ce != null)
            {
                ce.RemoveHandler(routedEvent, handler);
                return;
            }
            UIElement3D uie3D = d as UIElement3D;
            if (uie3D == null)
            {
                throw new ArgumentException(ResourceStrings.GetResourceString("Invalid_IInputElement", new object[] { d.GetType() }));
            }
            uie3D.RemoveHandler(routedEvent, handler);
        }

        internal static LayoutSnapshot GetMeasureData(this UIElement target)
        {
            object measureData = typeof(UIElement).InvokeMember( "MeasureData",
                BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.NonPublic, null /* default binding */,
                target, AutomationNotifier.NO_PARAMS );

            // MeasureData's type is not public, so it is fetched by name from the assembly that
            // holds PresentationSource.
            Type dataType = typeof( PresentationSource ).Assembly.GetType( "System.Windows.MeasureData" );

            Size availableSize = (Size)dataType.InvokeMember("AvailableSize",
                BindingFlags.GetProperty, null /* default binding */, measureData, AutomationNotifier.NO_PARAMS);

            Rect viewport = (Rect)dataType.InvokeMember("Viewport",
                BindingFlags.GetProperty, null /* default binding */, measureData, AutomationNotifier.NO_PARAMS);

            // AvailableSize and Viewport go to the LayoutSnapshot constructor in that order.
            return new LayoutSnapshot( availableSize, viewport );
        }

        internal static void SetMeasureData( this UIElement target, LayoutSnapshot value )
        {
            // The snapshot's Size and Bounds become the two constructor arguments, in that order.
            object[] args = new object[]{ value.Size, value.Bounds };

            // With CreateInstance, InvokeMember calls a constructor matching the two arguments,
            // and NonPublic lets it choose a non-public one; each call builds a new object rather
            // than editing the existing one.
            object measureData = typeof(PresentationSource).Assembly.GetType("System.Windows.MeasureData").InvokeMember("",
                BindingFlags.NonPublic | BindingFlags.CreateInstance,
                null, null, args);

            // Assigns the new object through the non-public MeasureData property setter on
            // UIElement.
            typeof(UIElement).InvokeMember("MeasureData",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetProperty, null, target, new object[]{ measureData });
        }
    }
}

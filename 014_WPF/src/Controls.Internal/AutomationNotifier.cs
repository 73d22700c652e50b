using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using LorlaNor;

namespace Controls.Internal
{
    /// <summary>
    /// Shared helpers: empty argument lists for reflection calls, default values, value sources and
    /// the selection events of selector automation peers.
    /// </summary>
    internal static class AutomationNotifier
    {
        internal static readonly object[] NO_PARAMS = new object[0];

        internal static BaseValueSourceInternal DeterminePropertyBaseValueSource(DependencyObject element, DependencyProperty property, PropertyMetadata metadata, out bool isSet)
        {
            BaseValueSource source = DependencyPropertyHelper.GetValueSource(element, property).BaseValueSource;
            isSet = source != BaseValueSource.Default && source != BaseValueSource.Unknown;
            return (BaseValueSourceInternal)(short)source;
        }

        internal static bool IsValueSet(DependencyObject element, DependencyProperty property)
        {
            return element.ReadLocalValue(property) != DependencyProperty.UnsetValue;
        }

        /// <summary>Freezes a shared default value so that it can be used across threads.</summary>
        internal static T Freeze<T>(T value)
        {
            Freezable freezable = value as Freezable;
            if (freezable != null && freezable.CanFreeze && !freezable.IsFrozen)
                freezable.Freeze();
            return value;
        }

        internal static T Prepare<T>(T value) { return Freeze(value); }

        internal static T ToDefaultValue<T>(T value) { return Freeze(value); }

        internal static void RaiseSelectionEvents(SelectorAutomationPeer peer, SelectionChangedEventArgs e)
        {
            typeof(SelectorAutomationPeer).InvokeMember("RaiseSelectionEvents", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, peer, new object[] { e });
        }

        internal static void RaiseSelectionChangedEvent(SelectorAutomationPeer peer, SelectionChangedEventArgs e)
        {
            RaiseSelectionEvents(peer, e);
        }
    }
}

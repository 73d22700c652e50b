/*
 * Static predicates for dependency properties: two report whether a property's base value comes
 * from its metadata default, and the rest take a boxed value and return bool, matching the shape
 * of a validation callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Reflection;

namespace Controls.Internal
{
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class PropertyValueChecks
    {
        internal static bool HasLocalValue(DependencyObject dependencyObject, DependencyProperty dependencyProperty)
        {
            // Any source other than Default counts, so values from styles, templates or
            // inheritance also return true, not just values set locally.
            return !(DependencyPropertyHelper.GetValueSource(dependencyObject, dependencyProperty).BaseValueSource == BaseValueSource.Default);
        }

        internal static bool IsDefaultValue(DependencyObject dependencyObject, DependencyProperty dependencyProperty)
        {
            return !HasLocalValue(dependencyObject, dependencyProperty);
        }

        /// <summary>
        /// The cast throws if the boxed value is not an Orientation, so callers must pass that
        /// exact type.
        /// </summary>
        internal static bool IsValidOrientation(object value)
        {
            Orientation orientation = (Orientation)value;
            return orientation == Orientation.Horizontal || orientation == Orientation.Vertical;
        }

        internal static bool IsValidTickBarPlacement(object value)
        {
            TickBarPlacement tickBarPlacement = (TickBarPlacement)value;

            return tickBarPlacement == TickBarPlacement.Left ||
                tickBarPlacement == TickBarPlacement.Top ||
                tickBarPlacement == TickBarPlacement.Right ||
                tickBarPlacement == TickBarPlacement.Bottom;
        }

        /// <summary>
        /// For example, 1.5 passes, while NaN or PositiveInfinity returns false.
        /// </summary>
        internal static bool IsFiniteNumber(object value)
        {
            double d = (double)value;
            return !(double.IsNaN(d) || double.IsInfinity(d));
        }
    }
}

using System.Windows;
using System.Windows.Data;

namespace Controls.Internal
{
    /// <summary>
    /// Binds a target property to a source object's property.
    /// </summary>
    internal static class BindingHelper
    {
        static BindingExpressionBase Bind(DependencyObject source, DependencyProperty sourceProperty, DependencyObject target, DependencyProperty targetProperty, IValueConverter converter, BindingMode mode)
        {
            Binding binding = new Binding();
            binding.Source = source;
            binding.Path = new PropertyPath(sourceProperty);
            binding.Mode = mode;
            binding.Converter = converter;
            return BindingOperations.SetBinding(target, targetProperty, binding);
        }

        internal static BindingExpressionBase Bind(DependencyObject source, DependencyProperty sourceProperty, DependencyObject target, DependencyProperty targetProperty, IValueConverter converter = null)
        {
            return Bind(source, sourceProperty, target, targetProperty, converter, BindingMode.OneWay);
        }

        internal static BindingExpressionBase BindOneWay(DependencyObject source, DependencyProperty sourceProperty, DependencyObject target, DependencyProperty targetProperty, IValueConverter converter = null)
        {
            return Bind(source, sourceProperty, target, targetProperty, converter, BindingMode.OneWay);
        }

        internal static BindingExpressionBase SetBinding(DependencyObject source, DependencyProperty sourceProperty, DependencyObject target, DependencyProperty targetProperty)
        {
            return Bind(source, sourceProperty, target, targetProperty, null, BindingMode.OneWay);
        }

        internal static BindingExpressionBase BindTwoWay(DependencyObject source, DependencyProperty sourceProperty, DependencyObject target, DependencyProperty targetProperty, IValueConverter converter = null)
        {
            return Bind(source, sourceProperty, target, targetProperty, converter, BindingMode.TwoWay);
        }
    }
}

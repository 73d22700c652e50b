/*
 * Keeps one binding expression per element and pairs each store change with an attach or detach
 * call. Attach stores the expression and then attaches it. Detach first detaches any stored
 * expression and then drops the entry.
 */
using System.Windows;

namespace Controls.Internal
{
    using System.Reflection;
    using System.Windows;
    using Internal;
    using System.Windows.Data;

    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    class BindingExpressionTracker:AttachedValueStore<BindingExpression>
    {
        internal  void Detach( DependencyObject element)
        {
            BindingExpression bindingExpression = Get(element);
            if (bindingExpression != null)
            {
                BindingExpressionInternals.DetachBinding(bindingExpression);
            }
            // Runs even when nothing was stored, so Detach on an untracked element still reaches
            // the store's Remove.
            base.Remove(element);
        }
        internal  void Attach( DependencyObject element, BindingExpression expression)
        {
            base.Set(element, expression);
            BindingExpressionInternals.AttachBinding(expression, element);
        }
    }
}

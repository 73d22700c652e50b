/*
 * Exposes non-public members of the WPF binding classes through reflection. A static factory calls
 * BindingExpressionBase.CreateUntargetedBindingExpression, and extension methods call Activate,
 * Deactivate, Attach and Detach or read Value on a BindingExpression. Each member is looked up by
 * name at the moment of the call, so a member the loaded WPF assembly lacks surfaces only then, as
 * a reflection exception. An exception thrown inside the invoked member reaches the caller wrapped
 * in TargetInvocationException.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Controls.Internal
{
    static class BindingHelpers
    {
        internal static BindingExpressionBase CreateUntargetedBindingExpression(DependencyObject d, Binding binding)
        {
            object[] args = new object[] { d, binding };
            // Static non-public call taking d and binding in that order; a result that is not a
            // BindingExpressionBase would fail this cast with InvalidCastException.
            BindingExpressionBase expression = (BindingExpressionBase)typeof(BindingExpressionBase).InvokeMember(
                "CreateUntargetedBindingExpression",
                BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, args);
            return expression;
        }
    }

    static class BindingExpressionInternals
    {
        /// <summary>
        /// Extension over an existing expression; value is placed alone in the argument array
        /// handed to the non-public instance Activate.
        /// </summary>
        internal static void ActivateBinding(this BindingExpression target, Object value)
        {
            object[] arg = new object[] { value };
            typeof(BindingExpression).InvokeMember("Activate",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, target, arg);
        }

        internal static void DeactivateBinding(this BindingExpression target)
        {
            typeof(BindingExpression).InvokeMember("Deactivate",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, target, AutomationNotifier.NO_PARAMS);
        }

        internal static object GetBindingValue(this BindingExpression target)
        {
            // Value is read as a non-public instance property (GetProperty), not invoked as a
            // method, and comes back boxed as object with no cast.
            return typeof(BindingExpression).InvokeMember("Value",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, target, AutomationNotifier.NO_PARAMS);
        }

        internal static void AttachBinding(this BindingExpression target, DependencyObject d)
        {
            // d is the only argument to the non-public Attach; Detach below takes none.
            object[] arg = new object[] { d };
            typeof(BindingExpression).InvokeMember("Attach",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, target, arg);
        }

        internal static void DetachBinding(this BindingExpression target)
        {
            typeof(BindingExpression).InvokeMember("Detach",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, target, AutomationNotifier.NO_PARAMS);
        }
    }
}

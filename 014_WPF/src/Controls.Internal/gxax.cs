using System;
using System.Reflection;

namespace Controls.Internal
{
    internal static class gxax
    {
        /// <summary>Creates a delegate of the given type over a static or instance method.</summary>
        internal static Delegate wcnn(Type type, object target, MethodInfo method)
        {
            return Delegate.CreateDelegate(type, target, method);
        }
    }
}

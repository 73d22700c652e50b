/*
 * Reaches non-public members of DependencyProperty through reflection. These are an instance
 * method giving a property's default value for a DependencyObjectType, two static fields
 * (Synchronized and RegisteredPropertyList) returned as plain objects, and a static method
 * yielding an int for an owner type and name. Every lookup is made by name on each call, with no
 * caching.
 */
using System;
using System.Windows;
using System.Reflection;

namespace Controls.Internal
{
    static class DependencyPropertyInternals
    {
        internal static object GetDefaultValue(this DependencyProperty target, DependencyObjectType dependencyObjectType)
        {
            object[] args = new object[] { dependencyObjectType };

            // Instance call on target with the object type as sole argument; the result stays
            // boxed as object.
            return typeof(DependencyProperty).InvokeMember( "GetDefaultValue",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null /* default binding */,
                    target, args );
        }

        internal static object GetSynchronizedLock()
        {
            // Synchronized is read as a field, not a property, so it is fetched with GetField and
            // no instance.
            return typeof(DependencyProperty).InvokeMember( "Synchronized",
                    BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField, null /* default binding */,
                    null, AutomationNotifier.NO_PARAMS);
        }
    
        internal static int GetUniqueGlobalIndex(Type ownerType, String name)
        {
            object[] args = new object[] { ownerType, name };
            // The result is unboxed to int; any other return type would throw InvalidCastException
            // here.
            return (int)typeof(DependencyProperty).InvokeMember("GetUniqueGlobalIndex",
                BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.InvokeMethod, null /* default binding */,
                null, args);
        }
    
        internal static object GetRegisteredPropertyList()
        {
            return typeof(DependencyProperty).InvokeMember( "RegisteredPropertyList",
                BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField, null /* default binding */,
                null, AutomationNotifier.NO_PARAMS);
        }

        internal static void ReleaseLock( object target )
        {
        }
    }
}

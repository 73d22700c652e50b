/*
 * Reads the static non-public field PrivateSharedSizeScopeProperty of DefinitionBase by reflection
 * and returns it as a DependencyProperty; the field is fetched anew on every call, with nothing
 * cached.
 */
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

namespace Controls.Internal
{
    static class DefinitionBaseInternals
    {
        internal static DependencyProperty GetPrivateSharedSizeScopeProperty()
        {
            return (DependencyProperty)typeof(DefinitionBase).InvokeMember("PrivateSharedSizeScopeProperty",
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField, null, null, AutomationNotifier.NO_PARAMS);
        }
    }
}

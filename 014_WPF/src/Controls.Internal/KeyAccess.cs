/*
 * Reads the non-public RealKey property from a key event argument object, resolved on its runtime
 * type, and unboxes the result to Key.
 */
using System.Reflection;
using System.Windows.Input;

namespace Controls.Internal
{
	internal static class KeyAccess
	{
		internal static Key GetRealKey(object keyEventArgs)
		{
			return (Key)keyEventArgs.GetType().InvokeMember("RealKey", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, keyEventArgs, AutomationNotifier.NO_PARAMS);
		}
	}
}

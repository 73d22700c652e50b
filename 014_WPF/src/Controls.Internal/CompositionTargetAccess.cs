/*
 * Reports whether a CompositionTarget is disposed by invoking its non-public IsDisposed getter on
 * that instance and unboxing the bool.
 */
using System.Reflection;
using System.Windows.Media;

namespace Controls.Internal
{
	internal static class CompositionTargetAccess
	{
		public static bool IsCompositionTargetDisposed(CompositionTarget target)
		{
			return (bool)typeof(CompositionTarget).InvokeMember("get_IsDisposed", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, target, new object[0]);
		}
	}
}

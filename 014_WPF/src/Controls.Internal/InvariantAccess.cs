/*
 * Forwards a condition and message to the internal MS.Internal.Invariant.Assert. The type is
 * looked up in Freezable's assembly on every call.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Controls.Internal
{
	internal static class InvariantAccess
	{
		internal static void AssertInvariant(bool condition, string message)
		{
			Type type = typeof(Freezable).Assembly.GetType("MS.Internal.Invariant");
			object[] args = new object[2] { condition, message };
			type.InvokeMember("Assert", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}
	}
}

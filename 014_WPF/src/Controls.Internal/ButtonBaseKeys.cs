/*
 * Exposes ButtonBase's non-public IsPressedPropertyKey, read once when the class initializes, so
 * IsPressed can be set from outside ButtonBase.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Controls.Internal
{
	internal static class ButtonBaseKeys
	{
		public static readonly DependencyPropertyKey IsPressedKey = (DependencyPropertyKey)typeof(ButtonBase).InvokeMember("IsPressedPropertyKey", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField, null, null, new object[0]);
	}
}

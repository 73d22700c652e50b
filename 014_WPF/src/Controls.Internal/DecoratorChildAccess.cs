/*
 * Reads and writes the private _child field of a Decorator directly, without going through its
 * Child property. The FieldInfo is resolved once in the static constructor and shared by both
 * methods.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Controls.Internal
{
	internal static class DecoratorChildAccess
	{
		private static FieldInfo childField;

		public static UIElement GetDecoratorChild(Decorator decorator)
		{
			return (UIElement)childField.GetValue(decorator);
		}

		public static void SetDecoratorChild(Decorator decorator, UIElement child)
		{
			childField.SetValue(decorator, child);
		}

		static DecoratorChildAccess()
		{
			childField = typeof(System.Windows.Controls.Decorator).GetField("_child", BindingFlags.Instance | BindingFlags.NonPublic);
		}
	}
}

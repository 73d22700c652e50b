/*
 * Parses gesture text, optionally with a display string, into a KeyGesture through one shared
 * KeyGestureConverter created in the static constructor.
 */
using System.Windows.Input;

namespace Controls.Internal
{
	internal static class KeyGestureParser
	{
		internal static KeyGestureConverter GestureConverter;

		static KeyGestureParser()
		{
			GestureConverter = new KeyGestureConverter();
		}

		internal static KeyGesture ParseKeyGesture(string gestureText, string displayString)
		{
			if (!string.IsNullOrEmpty(displayString))
			{
				// For example, "Ctrl+S" and "Save" become "Ctrl+S,Save".
				gestureText = gestureText + "," + displayString;
			}
			return GestureConverter.ConvertFromInvariantString(gestureText) as KeyGesture;
		}
	}
}

/*
 * Gets the PresentationSource for an element by passing it to PresentationSource's non-public
 * static CriticalFromVisual and casting the result.
 */
using System.Reflection;
using System.Windows;

namespace Controls.Internal
{
	internal static class PresentationSourceAccess
	{
		internal static PresentationSource GetPresentationSource(DependencyObject element)
		{
			object[] args = new object[1] { element };
			return (PresentationSource)typeof(System.Windows.PresentationSource).InvokeMember("CriticalFromVisual", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}
	}
}

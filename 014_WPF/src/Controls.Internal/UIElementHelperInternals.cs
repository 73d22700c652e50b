/*
 * Gives access to the non-public MS.Internal.UIElementHelper type, which the static constructor
 * resolves once from the assembly holding ContentElement, and forwards three static calls to it
 * through reflection. GetUIElementAncestor instead walks the trees with public helpers only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Reflection;
using System.Security;

namespace Controls.Internal
{
    static class UIElementHelperInternals
	{
		static Type _uiElementHelper;

		static UIElementHelperInternals()
		{
			// If the type is not found, _uiElementHelper stays null and each of the three
			// forwarding methods throws NullReferenceException.
			_uiElementHelper = typeof( ContentElement ).Assembly.GetType( "MS.Internal.UIElementHelper" );
		}

		internal static bool IsUIElementOrUIElement3D(DependencyObject d)
		{
			object[] args = new object[] { d };
			return (bool)_uiElementHelper.InvokeMember("IsUIElementOrUIElement3D", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}

		internal static DependencyObject PredictFocus(DependencyObject d, FocusNavigationDirection direction)
		{
			object[] args = new object[] { d, direction };
			return (DependencyObject)_uiElementHelper.InvokeMember("PredictFocus", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}

		//Helper method to get the UIParent from a DependencyObject
		internal static DependencyObject GetUIParent(DependencyObject d)
		{
			object[] args = new object[] { d };
			return (DependencyObject)_uiElementHelper.InvokeMember("GetUIParent", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
		}

		/// <summary>
		/// Returns depObj itself when it is already a UIElement, and null for null input.
		/// </summary>
		public static UIElement GetUIElementAncestor( DependencyObject depObj )
		{
			UIElement uiParent = null;

			while( depObj != null )
			{
				uiParent = depObj as UIElement;

				if( uiParent != null )
					break;

				// Visual and Visual3D nodes step up the visual tree, while any other node, such as
				// a ContentElement, steps up the logical tree; the loop stops at the first
				// UIElement or when a parent comes back null.
				depObj = ( depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D ) ? VisualTreeHelper.GetParent( depObj ) : LogicalTreeHelper.GetParent( depObj );
			}
			return uiParent;
		}
	}
}

/*
 * Wraps non-public members of Keyboard and KeyboardNavigation, mostly by reflection, so controls
 * can test focusability, predict and show focus, hook navigation events and read internal
 * dependency properties. CurrentNavigation fetches the shared KeyboardNavigation instance, and the
 * FocusChanged accessors route every add and remove through it. The menu-mode and main-focus-scope
 * hookups instead take the instance as an extension target. CreateEnterMenuModeHandler builds a
 * delegate of a nested non-public type that can then be handed to AddEnterMenuMode and
 * RemoveEnterMenuMode. ToFocusDirection and IsKeyboardMostRecentInput are the only members that
 * use public API alone.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;

namespace Controls.Internal
{
    internal static class KeyboardInternals
    {
        /// <summary>
        /// Calls the static non-public Keyboard.IsFocusable with the element and unboxes its bool
        /// result.
        /// </summary>
        public static bool IsFocusableElement(DependencyObject element)
        {
            object[] args = new object[] { element };
            return (bool)typeof(Keyboard).InvokeMember("IsFocusable", BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic, null /* default binding */, null /* no instance */, args);
        }
    }
    
	static class KeyboardNavigationInternals
    {
        [System.Security.SecurityCritical]
        internal static bool IsKeyboardMostRecentInput()
        {
            // True only when the most recent input device is a KeyboardDevice; a null device gives
            // false, since 'is' fails on null.
            return InputManager.Current.MostRecentInputDevice is KeyboardDevice;
        }

        internal static UIElement GetParentUIElementFromContent(ContentElement element)
        {
            object[] args = new object[] { element };
            
            // The reflected method name is GetParentUIElementFromContentElement, longer than this
            // wrapper's; a null result passes through the cast unchanged.
            return (UIElement)typeof(KeyboardNavigation).InvokeMember( "GetParentUIElementFromContentElement",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic, null /* default binding */,
                null /* no instance */, args);
        }

        public static void ShowFocusVisual()
        {
            typeof( KeyboardNavigation ).InvokeMember( "ShowFocusVisual",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic, null /* default binding */,
                null /* no instance */, AutomationNotifier.NO_PARAMS );
        }

        /// <summary>
        /// Reads the static non-public Current property on every access, so no instance is cached
        /// here; the FocusChanged accessors rely on it.
        /// </summary>
        public static KeyboardNavigation CurrentNavigation
        {
            get
            {
                return (KeyboardNavigation)typeof(KeyboardNavigation).InvokeMember( "Current",
                    BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.NonPublic, null /* default binding */,
                    null /* no instance */, AutomationNotifier.NO_PARAMS);
            }
        }

        public static DependencyObject PredictFocusedElement(this KeyboardNavigation target,
            DependencyObject referenceElement, FocusNavigationDirection direction)
        {
            // The direction enum is boxed into the argument array after the reference element,
            // matching the order the invoked method is looked up with.
            object[] args = new object[] { referenceElement, direction };
            
            return (DependencyObject)typeof(KeyboardNavigation).InvokeMember( "PredictFocusedElement",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null /* default binding */,
                target /* instance */, args);
        }

		/// <summary>
		/// A custom event whose add and remove forward the handler to the non-public
		/// add_FocusChanged and remove_FocusChanged accessors of whatever CurrentNavigation returns
		/// at that moment; no handler list is kept in this class.
		/// </summary>
		internal static event KeyboardFocusChangedEventHandler FocusChanged
		{
			add
			{
				object[] args = new object[] { value };
				typeof(KeyboardNavigation).InvokeMember("add_FocusChanged",
					BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null /* default binding */,
					KeyboardNavigationInternals.CurrentNavigation /* instance */, args);
			}

			remove
			{
				object[] args = new object[] { value };
				typeof(KeyboardNavigation).InvokeMember("remove_FocusChanged",
					BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null /* default binding */,
					KeyboardNavigationInternals.CurrentNavigation /* instance */, args);
			}
		}

		/// <summary>
		/// The handler is typed object because its delegate type is nested and non-public; unless
		/// it is of that type, as CreateEnterMenuModeHandler produces, the default binder cannot
		/// match it to the accessor's parameter.
		/// </summary>
		internal static void RemoveEnterMenuMode( this KeyboardNavigation target, object value )
        {
            object[] args = new object[] { value };
            typeof(KeyboardNavigation).InvokeMember("remove_EnterMenuMode",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null /* default binding */,
                target /* instance */, args);
        }

        internal static void AddEnterMenuMode( this KeyboardNavigation target, object value )
        {
            object[] args = new object[] { value };
            typeof(KeyboardNavigation).InvokeMember("add_EnterMenuMode",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null /* default binding */,
                target /* instance */, args);
        }

        /// <summary>
        /// Same forwarding pattern, but the handler is a public EventHandler, so it is typed
        /// directly.
        /// </summary>
        internal static void AddFocusEnterMainFocusScope(this KeyboardNavigation target, EventHandler value)
        {
            typeof(KeyboardNavigation).InvokeMember("add_FocusEnterMainFocusScope",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null /* default binding */,
                target /* instance */, new object[] { value });
        }

        /// <summary>
        /// Maps only the four arrow keys, each to the like-named direction; for example Key.Up
        /// yields FocusNavigationDirection.Up.
        /// </summary>
        internal static FocusNavigationDirection ToFocusDirection(Key key)
        {
            switch (key)
            {
                case Key.Left: return FocusNavigationDirection.Left;
                case Key.Up: return FocusNavigationDirection.Up;
                case Key.Right: return FocusNavigationDirection.Right;
                case Key.Down: return FocusNavigationDirection.Down;
            }
            // Any other key, Tab included, ends here and throws NotSupportedException, so callers
            // must limit input to arrow keys first.
            throw new NotSupportedException();
        }

        internal static void SetTabOnceActiveElement(DependencyObject d, DependencyObject value)
        {
            object[] args = new object[] { d, value };
            // Passes d and value, in that order, to the static non-public SetTabOnceActiveElement.
            typeof(KeyboardNavigation).InvokeMember("SetTabOnceActiveElement",
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
        }

        internal static DependencyProperty GetDirectionalNavigationMarginProperty()
        {
            // Read as a static non-public field, so the DependencyProperty object itself is
            // returned for use with GetValue or SetValue.
            return (DependencyProperty)typeof(KeyboardNavigation).InvokeMember("DirectionalNavigationMarginProperty",
                BindingFlags.GetField | BindingFlags.Static | BindingFlags.NonPublic, null, null, AutomationNotifier.NO_PARAMS);
        }

        internal static void EnableKeyboardCues(DependencyObject d, bool value)
        {
            object[] args = new object[] { d, value };
            // Static non-public call with the element and a boxed bool.
            typeof(KeyboardNavigation).InvokeMember("EnableKeyboardCues",
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
        }

        internal static DependencyProperty GetShowKeyboardCuesProperty()
        {
            return (DependencyProperty)typeof(KeyboardNavigation).InvokeMember("ShowKeyboardCuesProperty",
                BindingFlags.GetField | BindingFlags.Static | BindingFlags.NonPublic, null, null, AutomationNotifier.NO_PARAMS);
        }

        /// <summary>
        /// Only method.Method is used: a new delegate of the nested handler type is bound to
        /// target, so target must be an instance of the method's declaring type, or null for a
        /// static method, and the signature must fit.
        /// </summary>
        internal static object CreateEnterMenuModeHandler(Func<object, EventArgs, bool> method, object target)
        {
            // GetType returns null when the nested type is not found, and CreateDelegate then
            // throws ArgumentNullException.
            Type type = typeof(KeyboardNavigation).Assembly.GetType("System.Windows.Input.KeyboardNavigation+EnterMenuModeEventHandler");
            return Delegate.CreateDelegate(type, target, method.Method);
        }

        internal static Visual GetVisualRoot(DependencyObject d)
        {
            object[] args = new object[] { d };
            // Static non-public KeyboardNavigation.GetVisualRoot with d, cast to Visual.
            return (Visual)typeof(KeyboardNavigation).InvokeMember("GetVisualRoot",
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
        }
    }
}

/*
 * Exposes non-public members of Selector, its nested SelectionChanger and
 * InternalSelectedItemsStorage types, ItemsControl and ItemAutomationPeer through reflection, so
 * code outside the WPF assembly can drive selection. The static constructor resolves the nested
 * types, two properties and the SelectJustThisItem overloads once and keeps them in static fields.
 * The other members look up members by name on every call. The changer object from
 * GetSelectionChange is the instance on which the BeginSelectionChange, SelectItem, UnselectItem,
 * SelectOnlyItem and EndSelectionChange wrappers invoke; it travels as plain object because its
 * type is not public.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Reflection;

namespace Controls.Internal
{
    internal static class SelectorInternals
    {
        /// <summary>
        /// Reflection handles filled once by the static constructor; _itemInfo and
        /// _selectJustThisItem_1 stay null when the WPF assembly has no ItemsControl+ItemInfo type.
        /// </summary>
        static Type _selector;
        static Type _selectionChanger;
        static Type _internalSelectedItemsStorage;
        static Type _itemInfo;
        static System.Reflection.PropertyInfo _selectionChange;
        static System.Reflection.PropertyInfo _canSelectMultiple;
        /// <summary>
        /// _0 is the SelectJustThisItem overload taking (object, bool) and _1 the one taking
        /// (ItemInfo, bool); SelectOnlyItem uses whichever was found, preferring _0.
        /// </summary>
        static System.Reflection.MethodInfo _selectJustThisItem_0;
        static System.Reflection.MethodInfo _selectJustThisItem_1;

        static SelectorInternals()
        {
            _selector = typeof(Selector);
            // Nested types are named with a plus sign after the declaring type, as reflection
            // requires for GetType by name.
            _selectionChanger = _selector.Assembly.GetType("System.Windows.Controls.Primitives.Selector+SelectionChanger");
            _internalSelectedItemsStorage = _selector.Assembly.GetType("System.Windows.Controls.Primitives.Selector+InternalSelectedItemsStorage");
            _itemInfo = _selector.Assembly.GetType("System.Windows.Controls.ItemsControl+ItemInfo");

            _selectionChange = _selector.GetProperty("SelectionChange",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            _canSelectMultiple = _selector.GetProperty("CanSelectMultiple",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            _selectJustThisItem_0 = _selectionChanger.GetMethod("SelectJustThisItem",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                null, new Type[] { typeof(object), typeof(bool) }, null);
            // The ItemInfo overload is searched only when that type exists, since a null entry in
            // the parameter type array would make GetMethod throw.
            if (_itemInfo != null)
            {
                _selectJustThisItem_1 = _selectionChanger.GetMethod("SelectJustThisItem",
                   System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                   null, new Type[] { _itemInfo, typeof(bool) }, null);
            }

        }

        public static object GetSelectionChange(this Selector target)
        {
            // Reads through the cached PropertyInfo; the returned object is what the
            // changer-taking methods below expect as their selectionChanger argument.
            return _selectionChange.GetValue(target, null);
        }

        public static void SelectOnlyItem(object selectionChanger, object item, bool assumeInItemsCollection)
        {
            // When both overloads exist, the (object, bool) one wins and receives the item
            // unchanged.
            if (_selectJustThisItem_0 != null)
            {
                _selectJustThisItem_0.Invoke(selectionChanger, new object[] { item, assumeInItemsCollection });
                return;
            }
            if (_selectJustThisItem_1 != null)
            {
                // Otherwise the item is wrapped in a new ItemInfo built from (item, null, -1),
                // allowing a non-public constructor; if neither overload was found, the method
                // returns without doing anything.
                object info = Activator.CreateInstance(_itemInfo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { item, null, -1 }, null);
                _selectJustThisItem_1.Invoke(selectionChanger, new object[] { info, assumeInItemsCollection });
            }
        }

        public static int GetInternalSelectedIndex(this Selector selector)
        {
            // Reads through the cached _selector, which is typeof(Selector), and unboxes the index
            // to int.
            return (int)_selector.InvokeMember("InternalSelectedIndex",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, selector, AutomationNotifier.NO_PARAMS);
        }

        public static object GetInternalSelectedItem(this Selector selector)
        {
            return _selector.InvokeMember("InternalSelectedItem",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, selector, AutomationNotifier.NO_PARAMS);
        }

        public static void InitializeMousePosition(this Selector selector)
        {
            typeof(Selector).InvokeMember("SetInitialMousePosition",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selector, AutomationNotifier.NO_PARAMS);
        }

        public static void ResetMousePosition(this Selector selector)
        {
            typeof(Selector).InvokeMember("ResetLastMousePosition",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selector, AutomationNotifier.NO_PARAMS);
        }

        public static void SetCanSelectMultiple(this Selector selector, bool value)
        {
            // Writes through the cached PropertyInfo, so the non-public property needs a setter;
            // otherwise SetValue throws ArgumentException.
            _canSelectMultiple.SetValue(selector, value, null);
        }

        public static bool GetDidMouseMove(this Selector selector)
        {
            // Despite the Get prefix, DidMouseMove is invoked as a method, and it is resolved on
            // the selector's runtime type rather than on Selector.
            return (bool)(selector.GetType().InvokeMember("DidMouseMove",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selector, AutomationNotifier.NO_PARAMS));
        }

        internal static IEnumerable GetSelectedItemsStorage(this Selector selector)
        {
            // Reads the non-public _selectedItems field directly and casts it to IEnumerable.
            return (IEnumerable)typeof(Selector).InvokeMember("_selectedItems",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, selector, AutomationNotifier.NO_PARAMS);
        }

        public static bool ContainsSelectedItem(this Selector selector, object value)
        {
            // Reads the same _selectedItems field, then calls the non-public Contains of
            // InternalSelectedItemsStorage on it with value and unboxes the bool.
            object selectedItems = typeof(Selector).InvokeMember("_selectedItems", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, selector, AutomationNotifier.NO_PARAMS);
            return (bool)_internalSelectedItemsStorage.InvokeMember("Contains", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selectedItems, new object[] { value });
        }

        public static void RaiseSelectedChangedAutomation(this Selector selector, DependencyObject item, bool isSelected)
        {
            // Resolved on the runtime type; item and the boxed isSelected are passed in that
            // order.
            selector.GetType().InvokeMember("RaiseIsSelectedChangedAutomationEvent",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selector, new object[] { item, isSelected });
        }

        internal static bool GetCanSelectMultiple(this Selector selector)
        {
            // Unlike SetCanSelectMultiple, this goes through InvokeMember on Selector instead of
            // the cached _canSelectMultiple.
            return (bool)typeof(Selector).InvokeMember("CanSelectMultiple",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, selector, AutomationNotifier.NO_PARAMS);
        }

        internal static void SelectAllItems(this Selector selector)
        {
            typeof(Selector).InvokeMember("SelectAllImpl",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selector, AutomationNotifier.NO_PARAMS);
        }

        internal static void UnselectAllItems(this Selector selector)
        {
            typeof(Selector).InvokeMember("UnselectAllImpl",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selector, AutomationNotifier.NO_PARAMS);
        }

        internal static bool SetSelectedItems(this Selector selector, IEnumerable e)
        {
            // The sequence is passed as a single argument, and the invoked method's bool result is
            // unboxed.
            return (bool)typeof(Selector).InvokeMember("SetSelectedItemsImpl",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, selector, new object[] { e });
        }

        internal static object GetFocusedItem(this Selector selector)
        {
            // FocusedItem belongs to ItemsControl, so it is looked up there; a Selector derives
            // from ItemsControl, so the instance fits.
            return typeof(ItemsControl).InvokeMember("FocusedItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, selector, AutomationNotifier.NO_PARAMS);
        }
        internal static IList GetSelectedItemsList(this Selector selector)
        {
            // SelectedItemsImpl is read as a property on the runtime type and cast to IList.
            return (IList)selector.GetType().InvokeMember("SelectedItemsImpl",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, selector, AutomationNotifier.NO_PARAMS);
        }

        internal static DependencyProperty GetSelectedItemsImplProperty()
        {
            // Static non-public field holding the DependencyProperty itself, fetched on each call.
            return (DependencyProperty)typeof(Selector).InvokeMember("SelectedItemsImplProperty",
                BindingFlags.GetField | BindingFlags.Static | BindingFlags.NonPublic, null, null, AutomationNotifier.NO_PARAMS);
        }

        internal static bool IsUiSelectable(DependencyObject d)
        {
            object[] arg = new object[] { d };
            // Static non-public UiGetIsSelectable on Selector with d, unboxed to bool.
            return (bool)typeof(Selector).InvokeMember("UiGetIsSelectable",
                BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic, null, null, arg);
        }

        internal static void BeginSelectionChange(object selecionChanger)
        {
            // This and the three methods after it invoke members of the nested SelectionChanger
            // type on the object passed in, which must be an instance of that type, such as the
            // one GetSelectionChange returns.
            _selectionChanger.InvokeMember("Begin",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null,
                selecionChanger, AutomationNotifier.NO_PARAMS);
        }

        internal static bool UnselectItem(object selectionChanger, object obj)
        {
            // Returns the bool from the non-public Unselect, unboxed.
            return (bool)_selectionChanger.InvokeMember("Unselect",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null,
                selectionChanger, new object[] { obj });
        }

        internal static void SelectItem(object selectionChanger, object obj, bool assumeInItemsCollection)
        {
            object[] args = new object[] { obj, assumeInItemsCollection };
            _selectionChanger.InvokeMember("Select",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null,
                selectionChanger, args);
        }

        internal static void EndSelectionChange(object selectionChanger)
        {
            _selectionChanger.InvokeMember("End",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null,
                selectionChanger, AutomationNotifier.NO_PARAMS);
        }

        internal static UIElement GetItemWrapper(this ItemAutomationPeer item)
        {
            // GetWrapper is a non-public instance method of ItemAutomationPeer; its result is cast
            // to UIElement.
            return (UIElement)typeof(ItemAutomationPeer).InvokeMember("GetWrapper",
                BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, item, AutomationNotifier.NO_PARAMS);
        }

        internal static DependencyPropertyKey GetIsSelectionActivePropertyKey()
        {
            // Returns the DependencyPropertyKey rather than the property, since setting a
            // read-only dependency property needs the key.
            return (DependencyPropertyKey)typeof(Selector).InvokeMember("IsSelectionActivePropertyKey",
                BindingFlags.GetField | BindingFlags.Static | BindingFlags.NonPublic, null, null, AutomationNotifier.NO_PARAMS);
        }
    }
}

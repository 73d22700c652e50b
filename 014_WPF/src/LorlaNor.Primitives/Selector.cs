using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controls.Internal;

namespace LorlaNor.Primitives
{
    /// <summary>
    /// Base of the LorlaNor selecting item controls (ListBox, TabControl): WPF's Selector with its
    /// internal selection machinery opened to the subclasses.
    /// </summary>
    public abstract class Selector : System.Windows.Controls.Primitives.Selector
    {
        const BindingFlags InternalProperty = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty;

        SelectionChanger selectionChange;

        /// <summary>The input that asks for a selection: the device and the modifier keys held.</summary>
        internal sealed class SelectionEventArgs : EventArgs
        {
            internal static readonly new SelectionEventArgs Empty = new SelectionEventArgs(null, ModifierKeys.None);

            internal SelectionEventArgs(InputDevice device, ModifierKeys modifiers)
            {
                Device = device;
                Modifiers = modifiers;
            }

            internal InputDevice Device { get; private set; }

            internal ModifierKeys Modifiers { get; private set; }
        }

        /// <summary>Batches selection changes through WPF's own selection changer.</summary>
        internal sealed class SelectionChanger
        {
            readonly Selector owner;

            internal SelectionChanger(Selector owner) { this.owner = owner; }

            object Changer { get { return owner.GetSelectionChange(); } }

            internal bool IsActive
            {
                get { object changer = Changer; return (bool)changer.GetType().InvokeMember("IsActive", InternalProperty, null, changer, AutomationNotifier.NO_PARAMS); }
            }

            internal void BeginSelectionChange() { SelectorInternals.BeginSelectionChange(Changer); }

            internal void EndSelectionChange() { SelectorInternals.EndSelectionChange(Changer); }

            internal bool UnselectItem(object item) { return SelectorInternals.UnselectItem(Changer, item); }

            internal void SelectItem(object item, bool assumeInItemsCollection) { SelectorInternals.SelectItem(Changer, item, assumeInItemsCollection); }

            internal void SelectOnlyItem(object item, bool assumeInItemsCollection) { SelectorInternals.SelectOnlyItem(Changer, item, assumeInItemsCollection); }
        }

        internal SelectionChanger SelectionChange
        {
            get { return selectionChange ?? (selectionChange = new SelectionChanger(this)); }
        }

        internal bool _isMultiSelect
        {
            get { return this.GetCanSelectMultiple(); }
            set { this.SetCanSelectMultiple(value); }
        }

        internal IList _selectedItemsInternal { get { return this.GetSelectedItemsList(); } }

        internal IList _contSelectedItems { get { return this.GetSelectedItemsList(); } }

        internal IList SelectedItemsInternal { get { return this.GetSelectedItemsList(); } }

        internal object FocusedItem { get { return this.GetFocusedItem(); } }

        internal Panel ItemsHost { get { return (Panel)GetInternal("ItemsHost"); } }

        internal ScrollViewer _scrollInfoViewer { get { return (ScrollViewer)GetInternal("ScrollHost"); } }

        internal bool IsLogicalVertical { get { return (bool)GetInternal("IsLogicalVertical"); } }

        internal bool IsLogicalHorizontal { get { return (bool)GetInternal("IsLogicalHorizontal"); } }

        object GetInternal(string name)
        {
            return typeof(ItemsControl).InvokeMember(name, InternalProperty, null, this, AutomationNotifier.NO_PARAMS);
        }

        /// <summary>Lets a subclass update its selection for an item the input moved to.</summary>
        internal virtual void PrepareItemSelection(object item, SelectionEventArgs info)
        {
        }

        /// <summary>Moves focus to the item, brings it into view and selects it.</summary>
        internal void _NavigateToItem(object item, SelectionEventArgs info)
        {
            FrameworkElement container = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            if (container == null)
                return;
            container.BringIntoView();
            container.Focus();
            PrepareItemSelection(item, info);
        }

        internal void _RaiseSelectionChangeWithKeyboard(FocusNavigationDirection direction, SelectionEventArgs info)
        {
            if (Items.Count == 0)
                return;
            object focused = FocusedItem;
            int index = focused != null ? Items.IndexOf(focused) : SelectedIndex;
            index += (direction == FocusNavigationDirection.Up || direction == FocusNavigationDirection.Left || direction == FocusNavigationDirection.Previous) ? -1 : 1;
            index = Math.Max(0, Math.Min(Items.Count - 1, index));
            _NavigateToItem(Items[index], info);
        }

        internal void _MakeSureFirstItemSelected(SelectionEventArgs info)
        {
            if (Items.Count > 0)
                _NavigateToItem(Items[0], info);
        }

        internal void _MakeSureLastItemSelected(SelectionEventArgs info)
        {
            if (Items.Count > 0)
                _NavigateToItem(Items[Items.Count - 1], info);
        }
    }
}

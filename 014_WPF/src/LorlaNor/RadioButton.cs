using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections;
using Controls.Internal;
using System.Collections.Generic;
using System.Threading;

namespace LorlaNor
{
    /// <summary>
    /// Represents a control that lets the user select a single option from a group of options.
    /// </summary>
    [Localizability(LocalizationCategory.RadioButton)]
	public class RadioButton : ToggleButton, IThemedControl
    {
        #region Constructors
        static RadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButton), new FrameworkPropertyMetadata(typeof(RadioButton)));
            KeyboardNavigation.AcceptsReturnProperty.OverrideMetadata(typeof(RadioButton), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
        }
        #endregion

        #region Overrides
        /// <summary>
        ///     Called when initialization of the current element is completed. This signals that attribute
        ///     settings are complete other than those that are affected by the defining properties.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        /// <summary>
        /// Called when an access key is pressed.
        /// </summary>
        protected override void OnAccessKey(AccessKeyEventArgs e)
        {
            if (!this.IsKeyboardFocused)
            {
                this.Focus();
            }
            base.OnAccessKey(e);
        }

        /// <summary>
        /// Called when the <see cref="E:System.Windows.Controls.Primitives.ToggleButton.Checked"/> event occurs.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            OnSelected();
            base.OnChecked(e);
        }

        /// <summary>
        /// Called when a DependencyProperty is invalidated.
        /// </summary>
        private static void OnGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadioButton radio = (RadioButton) d;
            string newName = e.NewValue as string;
            string oldName = s_Selector.Get(radio);
            if (newName == oldName)
            {
                return;
            }

            if (!String.IsNullOrEmpty(oldName))
            {
                RemoveFromGroup(oldName, radio);
            }

            if (!String.IsNullOrEmpty(newName))
            {
                AddToGroup(newName, radio);
            }
        }

        /// <summary>
        /// Called when this element is toggled from the "off" state to the "on" state.
        /// </summary>
        protected override void OnToggle()
        {
            IsChecked = true;
        }

        //
        // Remove element from SparseWeakDictionary, but also keeping the dictionary sparse
        //
        private static void SparingWeakDictionaryRemove(ArrayList dependents, object elm)
        {
            // clean up the dependent list - clear dead ones and
            // see if it is in the list
            for (int i = 0; i < dependents.Count; )
            {
                object obj = ((WeakReference)dependents[i]).Target;
                if (obj == null || obj == elm)
                {
                    // this one is dead or the element we are looking to remove
                    // remove it from the list
                    dependents.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private static void AddToGroup(string groupName, RadioButton radioButton)
        {
            if (s_GroupNameMapping == null)
            {
                s_GroupNameMapping = new Hashtable(1);
            }
            var hashtable = s_GroupNameMapping;
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(hashtable, ref lockWasTaken);
                ArrayList arrayList = (ArrayList)s_GroupNameMapping[groupName];
                if (arrayList == null)
                {
                    arrayList = new ArrayList(1);
                    s_GroupNameMapping[groupName] = arrayList;
                }
                else
                    SparingWeakDictionaryRemove(arrayList, null);
                arrayList.Add(new WeakReference(radioButton));
            }
            finally
            {
                if (lockWasTaken)
                    Monitor.Exit(hashtable);
            }
            s_Selector.Set(radioButton, groupName);
        }

        /// <summary>
        /// Sets its IsChecked property to "false".
        /// </summary>
        private void ResetIsChecked()
        {
            // Set the current value to false - this keeps any binding and updates its source
            SetCurrentValue(IsCheckedProperty, false);

            // If it is still true and its value source allows it, set it explicitly to false
            if (IsChecked == true)
            {
                bool isSet;
                switch (AutomationNotifier.DeterminePropertyBaseValueSource(this, IsCheckedProperty, null, out isSet))
                {
                    case BaseValueSourceInternal.Local:
                    case BaseValueSourceInternal.Source6:
                    case BaseValueSourceInternal.Source10:
                        break;
                    default:
                        IsChecked = false;
                        break;
                }
            }
        }

        private static void RemoveFromGroup(string groupName, RadioButton radioButton)
        {
            if (s_GroupNameMapping != null)
            {
                var hashtable = s_GroupNameMapping;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(hashtable, ref lockWasTaken);
                    ArrayList arrayList = (ArrayList)s_GroupNameMapping[groupName];
                    if (arrayList != null)
                    {
                        SparingWeakDictionaryRemove(arrayList, radioButton);
                        if (arrayList.Count == 0)
                            s_GroupNameMapping.Remove(groupName);
                    }
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(hashtable);
                }
                s_Selector.Set(radioButton, null);
            }
        }

        private void OnSelected()
        {
            string groupName = GroupName;

            if (!String.IsNullOrEmpty(groupName))
            {
                // If GroupName is set, look it up in the table and enforce the group constraint
                Visual root = KeyboardNavigationInternals.GetVisualRoot(this);

                if (s_GroupNameMapping == null)
                {
                    s_GroupNameMapping = new Hashtable(1);
                }
                Hashtable ht = s_GroupNameMapping;
                var hashtable = ht;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(ht, ref lockWasTaken);
                    ArrayList arrayList = (ArrayList)ht[groupName];
                    for (int i = 0; i < arrayList.Count; )
                    {
                        RadioButton radioButton = ((WeakReference)arrayList[i]).Target as RadioButton;
                        if (radioButton == null)
                        {
                            arrayList.RemoveAt(i);
                        }
                        else
                        {
                            if (radioButton != this)
                            {
                                // Make sure the element is attached to the same tree
                                if (radioButton.IsChecked == true && root == KeyboardNavigationInternals.GetVisualRoot(radioButton))
                                {
                                    radioButton.ResetIsChecked();
                                }
                            }
                            ++i;
                        }
                    }
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(hashtable);
                }
            }
            else
            {
                // Otherwise enumerate only logical siblings and enforce the constraint
                // (and ignore any controls with a non-empty GroupName)

                DependencyObject parent = LogicalTreeHelper.GetParent(this);
                if (parent != null)
                {
                    IEnumerator logicalChildren = LogicalTreeHelper.GetChildren(parent).GetEnumerator();
                    while (logicalChildren.MoveNext())
                    {
                        RadioButton sibling = logicalChildren.Current as RadioButton;
                        if (sibling != null && sibling != this)
                        {
                            if (String.IsNullOrEmpty(sibling.GroupName))
                            {
                                if (sibling.IsChecked == true)
                                {
                                    sibling.ResetIsChecked();
                                }
                            }
                        }
                    }
                }
            }
        }

        #region GroupName DependencyProperty

        /// <summary>
        /// Identifies the GroupName dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register(
                        "GroupName",
                        typeof(string),
                        typeof(RadioButton),
                        new FrameworkPropertyMetadata(
                                string.Empty,
                                new PropertyChangedCallback(OnGroupNameChanged)));

        /// <summary>
        /// GroupName (default is empty string).
        /// </summary>
        [DefaultValue("")]
        [Localizability(LocalizationCategory.NeverLocalize)]
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }
        #endregion
        #endregion

        #region Private Fields

        static readonly AttachedValueStore<string> s_Selector = new AttachedValueStore<string>();

        [ThreadStatic]
        private static Hashtable s_GroupNameMapping;
        #endregion
    }
}

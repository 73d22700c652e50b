/*
 * A check box that mirrors ToggleButton.IsChecked into a CheckState enum property and raises a
 * bubbling CheckStateChanged event. OnPropertyChanged copies IsChecked into CheckState, and the
 * CheckState callback copies the other way. isUpdatingCheckState stops the two from looping.
 * Coercion turns Indeterminate into Unchecked while IsThreeState is off, and ToggleThreeState
 * decides whether a click cycles through indeterminate.
 */
namespace LorlaNor
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Controls.Internal;

    [DefaultEvent("CheckStateChanged"), Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class CheckBox : ToggleButton, IThemedControl
    {
        /// <summary>
        /// True only while IsChecked is being copied into CheckState, so the CheckState callback
        /// does not write IsChecked back.
        /// </summary>
        private bool isUpdatingCheckState;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty CheckStateProperty;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ToggleThreeStateProperty;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent CheckStateChangedEvent;

        static CheckBox()
        {
            CheckStateProperty = DependencyProperty.Register("CheckState", typeof(LorlaNor.CheckState), typeof(CheckBox), new FrameworkPropertyMetadata(LorlaNor.CheckState.Unchecked, new PropertyChangedCallback(CheckBox.CheckStateCallbacks.Instance.HandleCheckStateChanged), new CoerceValueCallback(CheckBox.CheckStateCallbacks.Instance.CoerceCheckState)));
            // The default of true keeps the base class's click cycle.
            ToggleThreeStateProperty = DependencyProperty.Register("ToggleThreeState", typeof(bool), typeof(CheckBox), new FrameworkPropertyMetadata(true));
            CheckStateChangedEvent = EventManager.RegisterRoutedEvent("CheckStateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckBox));
            KeyboardNavigation.AcceptsReturnProperty.OverrideMetadata(typeof(CheckBox), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public LorlaNor.CheckState CheckState
        {
            get
            {
                return (LorlaNor.CheckState)this.GetValue(CheckStateProperty);
            }
            set
            {
                this.SetValue(CheckStateProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool ToggleThreeState
        {
            get
            {
                return (bool)this.GetValue(ToggleThreeStateProperty);
            }
            set
            {
                this.SetValue(ToggleThreeStateProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler CheckStateChanged
        {
            add
            {
                this.AddHandler(CheckStateChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CheckStateChangedEvent, value);
            }
        }

        protected virtual void OnCheckStateChanged()
        {
            RoutedEventArgs args = new RoutedEventArgs(CheckStateChangedEvent, this);
            this.RaiseEvent(args);
        }

        protected override void OnToggle()
        {
            if (this.ToggleThreeState)
            {
                base.OnToggle();
                return;
            }
            // With ToggleThreeState off, true goes to false and anything else goes to true,
            // including indeterminate. Clicking therefore never enters indeterminate, even when
            // IsThreeState is on.
            if (this.IsChecked.HasValue)
            {
                if (this.IsChecked.Value)
                {
                    this.IsChecked = false;
                    return;
                }
            }
            this.IsChecked = true;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ToggleButton.IsCheckedProperty)
            {
                // The returns inside try still run finally, so the flag is cleared on every path.
                try
                {
                    this.isUpdatingCheckState = true;
                    if (!this.IsChecked.HasValue)
                    {
                        this.CheckState = LorlaNor.CheckState.Indeterminate;
                        return;
                    }
                    if (this.IsChecked.Value)
                    {
                        this.CheckState = LorlaNor.CheckState.Checked;
                        return;
                    }
                    this.CheckState = LorlaNor.CheckState.Unchecked;
                    return;
                }
                finally
                {
                    this.isUpdatingCheckState = false;
                }
            }
            if (e.Property == ToggleButton.IsThreeStateProperty)
            {
                // Re-coercing after IsThreeState is switched off turns an existing Indeterminate
                // into Unchecked. The change callback then sets IsChecked to false.
                this.CoerceValue(CheckStateProperty);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            // This runs before base.OnInitialized raises Initialized, so theme registration
            // happens before Initialized handlers.
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        protected override void OnAccessKey(AccessKeyEventArgs e)
        {
            if (!this.IsKeyboardFocused)
            {
                this.Focus();
            }
            base.OnAccessKey(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Plus and minus keys set the state directly, but only when IsThreeState is off. The
            // key is marked handled, and the value under ButtonBaseKeys.IsPressedKey is cleared
            // first.
            if (!this.IsThreeState)
            {
                if ((e.Key == Key.OemPlus) || (e.Key == Key.Add))
                {
                    e.Handled = true;
                    this.ClearValue(ButtonBaseKeys.IsPressedKey);
                    this.IsChecked = true;
                    return;
                }
                if ((e.Key == Key.OemMinus) || (e.Key == Key.Subtract))
                {
                    e.Handled = true;
                    this.ClearValue(ButtonBaseKeys.IsPressedKey);
                    this.IsChecked = false;
                }
            }
        }

        [Serializable]
        private sealed class CheckStateCallbacks
        {
            public static readonly CheckBox.CheckStateCallbacks Instance = new CheckBox.CheckStateCallbacks();

            /// <summary>
            /// Pushes an outside CheckState change into IsChecked; a change coming from the
            /// IsChecked mirror only raises the event. Either path raises CheckStateChanged once.
            /// For example, a click from unchecked sets IsChecked true, then CheckState Checked,
            /// and produces one event.
            /// </summary>
            internal void HandleCheckStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                CheckBox checkBox = (CheckBox)d;
                if (!checkBox.isUpdatingCheckState)
                {
                    switch ((LorlaNor.CheckState)e.NewValue)
                    {
                    case LorlaNor.CheckState.Unchecked:
                        checkBox.IsChecked = false;
                        break;

                    case LorlaNor.CheckState.Checked:
                        checkBox.IsChecked = true;
                        break;

                    case LorlaNor.CheckState.Indeterminate:
                        checkBox.IsChecked = null;
                        break;
                    }
                }
                checkBox.OnCheckStateChanged();
            }

            /// <summary>
            /// Indeterminate becomes Unchecked while IsThreeState is false; other values pass
            /// through unchanged.
            /// </summary>
            internal object CoerceCheckState(DependencyObject d, object value)
            {
                CheckBox checkBox = (CheckBox)d;
                LorlaNor.CheckState checkState = (LorlaNor.CheckState)value;
                if (!checkBox.IsThreeState)
                {
                    if (checkState == LorlaNor.CheckState.Indeterminate)
                    {
                        checkState = LorlaNor.CheckState.Unchecked;
                    }
                }
                return checkState;
            }
        }
    }
}

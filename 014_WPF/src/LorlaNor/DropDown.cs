/*
 * Turns any FrameworkElement assigned to Target into a drop-down trigger: pressing or clicking the
 * target toggles IsOpen, and the template's popup part shows the content. The static constructor
 * registers the dependency properties, and most of them coerce through
 * DropDownService.ResolveInheritedValue with a matching DropDownService property, which is why a
 * Target change re-coerces them. IsOpen is forced to false in design mode and before the control
 * is loaded; in the second case the request is remembered and replayed after Loaded through the
 * dispatcher. OnApplyTemplate forwards the popup's CLR Opened and Closed events as routed events.
 * Once the target has loaded, a DropDownAttachment hosts this control under the target if it has
 * no visual parent.
 */
using VELTELIX;
using LorlaNor;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System;
using System.Windows.Media;
using Controls.Internal;
using LorlaNor.Primitives;

namespace LorlaNor {
    /// <summary>
    /// A control that shows a drop down when users click on its target element.
    /// </summary>
    [System.Windows.TemplatePart(Name = "PART_Popup", Type = typeof(Primitives.Popup))]
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class DropDown : System.Windows.Controls.ContentControl , IThemedControl {
    

        /// <summary>
        /// Looked up by OnApplyTemplate and must match the name in the TemplatePart attribute on
        /// the class, or no popup is wired.
        /// </summary>
        internal const string PopupPartName = "PART_Popup";
      
        /// <summary>
        /// The element whose handlers ApplyTarget currently holds; it is compared with each new
        /// Target value so that handlers are never attached twice to the same element.
        /// </summary>
        FrameworkElement _target;
        /// <summary>
        /// Filled from the template's PART_Root; the popup is handed the owner only when this part
        /// and the popup part are both found.
        /// </summary>
        UIElement _targetAsUIElement;
        /// <summary>
        /// Current popup template part; OnApplyTemplate unhooks the previous one before replacing
        /// it.
        /// </summary>
        Primitives.Popup _popup;
        /// <summary>
        /// Set by the IsOpen coercion when opening is requested before the control is loaded;
        /// DropDown_Loaded consumes it and clears it.
        /// </summary>
        bool _deferredPopupInitialize;

        /// <summary>
        /// Initializes the <see cref="DropDown" /> class.
        /// </summary>
        static DropDown() {
            // When Target changes, handlers move to the new element first, and then the properties
            // whose coerced values can depend on the target are re-coerced. PlacementTarget, for
            // example, falls back to Target itself when nothing else resolves.
            TargetProperty = DependencyProperty.Register("Target", typeof(FrameworkElement), typeof(DropDown),
                new FrameworkPropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                    DropDown ctrl = (DropDown)d;
                    ctrl.ApplyTarget(e.NewValue as FrameworkElement);
                    ctrl.CoerceValue(DropDown.PlacementProperty);
                    ctrl.CoerceValue(DropDown.PlacementTargetProperty);
                    ctrl.CoerceValue(DropDown.StaysOpenProperty);
                    ctrl.CoerceValue(DropDown.MaxDropDownHeightProperty);
                    // Content is re-coerced too, because its metadata override below also resolves
                    // through DropDownService.
                    ctrl.CoerceValue(ContentProperty);
                }));

            StaysOpenProperty = DependencyProperty.Register("StaysOpen", typeof(bool), typeof(DropDown),
                new FrameworkPropertyMetadata(false, null, delegate(DependencyObject d, object baseValue) {
                    // The local or default value, false, is passed with
                    // DropDownService.StaysOpenProperty to ResolveInheritedValue, and whatever
                    // that returns becomes the effective value.
                    return DropDownService.ResolveInheritedValue(d, baseValue, DropDownService.StaysOpenProperty);
                }));

            // The change callback mirrors the state onto the target; the coercion callback decides
            // whether a request to open may take effect yet.
            IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(DropDown),
                new FrameworkPropertyMetadata(false,
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                        DropDown dropDown = (DropDown)d;

                        bool value = (bool)e.NewValue;

                        FrameworkElement target = dropDown.Target;
                        if (target != null) {
                            // Copies the new state into the target's
                            // DropDownService.IsOpenProperty; with no target, nothing is mirrored.
                            target.SetValue(DropDownService.IsOpenProperty, e.NewValue);
                        }
                    },
                    delegate(DependencyObject d, object baseValue) {
                        DropDown dropDown = (DropDown)d;

                        if (DesignerProperties.GetIsInDesignMode(d)) {
                            // In the designer the drop down is always reported closed, whatever
                            // the base value is.
                            return false;
                        }

                        bool value = (bool)baseValue;
                        // Example: IsOpen="True" set in markup before load is coerced to false and
                        // the flag is set. WPF keeps the base value true, so the later CoerceValue
                        // from DeferedCoerceIsOpen yields true once IsLoaded holds.
                        if (value && !dropDown.IsLoaded) {

                            // we can't display a drop down if we are not loaded
                            dropDown._deferredPopupInitialize = true;
                            return false;
                        }

                        // Closing requests, and opening requests after load, pass through
                        // unchanged.
                        return baseValue;
                    }));

            PlacementTargetProperty = DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(DropDown),
                new FrameworkPropertyMetadata(null, null, delegate(DependencyObject d, object baseValue) {
                    DropDown ctrl = (DropDown)d;

                    // Resolution is tried first; only a null result falls back to Target. Example:
                    // with no PlacementTarget set anywhere that resolves, the popup is placed
                    // against Target, and if Target is also null the result is null.
                    baseValue = DropDownService.ResolveInheritedValue(d, baseValue, DropDownService.PlacementTargetProperty);
                    if (baseValue == null) {
                        return ctrl.Target;
                    }

                    return baseValue;
                }));

            // Defaults to Bottom, and the default is still subject to the same inherited
            // resolution.
            PlacementProperty = DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(DropDown),
                new FrameworkPropertyMetadata(PlacementMode.Bottom, null, delegate(DependencyObject d, object baseValue) {
                    return DropDownService.ResolveInheritedValue(d, baseValue, DropDownService.PlacementProperty);
                }));
            // The default is a third of the primary screen height, read once when the static
            // constructor runs: a 1080-pixel screen gives 360.
            MaxDropDownHeightProperty = DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(DropDown),
                new FrameworkPropertyMetadata(SystemParameters.PrimaryScreenHeight / 3, null, delegate(DependencyObject d, object baseValue) {
                    return DropDownService.ResolveInheritedValue(d, baseValue, DropDownService.MaxHeightProperty);
                }));
            // Both offsets default to 0.0 and resolve through their DropDownService counterparts
            // in the same way.
            HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(DropDown),
                new FrameworkPropertyMetadata(0.0, null, delegate(DependencyObject d, object baseValue) {
                    return DropDownService.ResolveInheritedValue(d, baseValue, DropDownService.HorizontalOffsetProperty);
                }));
            VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(DropDown),
                new FrameworkPropertyMetadata(0.0, null, delegate(DependencyObject d, object baseValue) {
                    return DropDownService.ResolveInheritedValue(d, baseValue, DropDownService.VerticalOffsetProperty);
                }));
            // Expand and collapse effects share one default, built by
            // AutomationNotifier.ToDefaultValue from Effect.DefaultDropDownEffect, and have no
            // coercion.
            ExpandEffectProperty = DependencyProperty.Register("ExpandEffect", typeof(Effect), typeof(DropDown),
                new FrameworkPropertyMetadata(AutomationNotifier.ToDefaultValue(LorlaNor.Effect.DefaultDropDownEffect)));
            CollapseEffectProperty = DependencyProperty.Register("CollapseEffect", typeof(Effect), typeof(DropDown),
                new FrameworkPropertyMetadata(AutomationNotifier.ToDefaultValue(LorlaNor.Effect.DefaultDropDownEffect)));

            // Both events bubble and are raised only from the popup handlers below, so they fire
            // only while a popup template part is wired.
            OpenedEvent = EventManager.RegisterRoutedEvent("Opened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDown));
            ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDown));

            // ContentControl's Content gets a null default for this type and the same
            // DropDownService-based coercion as the other properties.
            ContentProperty.OverrideMetadata(typeof(DropDown),
              new FrameworkPropertyMetadata(null, null, delegate (
                  DependencyObject d, object baseValue) {
                      return DropDownService.ResolveInheritedValue(d, baseValue, DropDownService.ContentProperty);
                  }));
        }
        PlaceholderHelper _fixer = new PlaceholderHelper();

        /// <summary>
        /// Always this control; it is what OnApplyTemplate passes to the popup.
        /// </summary>
        UIElement _owner;
        /// <summary>
        /// Initializes a new instance of the <see cref="DropDown"/> class.
        /// </summary>
        public DropDown() {
            _owner = this;
            // Loaded is hooked so that an open request made before load can be replayed.
            this.Loaded += new System.Windows.RoutedEventHandler(this.DropDown_Loaded);
        }

        private void DropDown_Loaded(object sender, RoutedEventArgs e) {
            // The handler removes itself, so only the first Loaded event checks the deferred flag.
            Loaded -= new System.Windows.RoutedEventHandler(this.DropDown_Loaded);

            if (_deferredPopupInitialize) {
                _deferredPopupInitialize = false;

                // we must use dispatcher as other setters may be called after this one
                // but before the end of the eventing chain
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new ParameterizedThreadStart(DeferedCoerceIsOpen), null);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e) {
            // Runs before base.OnInitialized so the theme is in place before initialization
            // completes.
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        /// <summary>
        /// Gets/sets the target element where a drop down will be displayed above. 
        /// The target can be any <see cref="FrameworkElement" />.
        /// </summary>
        /// <value>The target.</value>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public FrameworkElement Target {
            get { return (FrameworkElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        /// <summary>
        /// Identifies the Target dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TargetProperty;

        /// <summary>
        /// Gets/sets whether the drop down stays open.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public bool StaysOpen {
            get { return (bool)GetValue(StaysOpenProperty); }
            set { SetValue(StaysOpenProperty, value); }
        }

        /// <summary>
        /// Identifies the StaysOpen dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StaysOpenProperty;

        /// <summary>
        /// Gets or sets whether or not the drop down is currently displayed.
        /// </summary>
        /// <value>true to indicate the drop down is currently displayed; otherwise false.</value>
        /// <remarks>Setting IsOpen to true results in the drop down becoming visible.</remarks>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public bool IsOpen {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        /// <summary>
        /// Identifies the IsOpen dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsOpenProperty;

        /// <summary>
        /// Gets/sets the placment mode.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public PlacementMode Placement {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }
        /// <summary>
        /// Identifies the Placement dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty PlacementProperty;

        /// <summary>
        /// Gets/sets the PlacementTarget.
        /// </summary>
        /// <value>The element that is used to determine the position of the drop down.</value>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public UIElement PlacementTarget {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

    

        /// <summary>
        /// Identifies the PlacementTarget dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty PlacementTargetProperty;

        /// <summary>
        /// Gets/sets the max height of the drop down display.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public double MaxDropDownHeight {
            get { return (double)GetValue(MaxDropDownHeightProperty); }
            set { SetValue(MaxDropDownHeightProperty, value); }
        }
        /// <summary>
        /// Identifies the MaxDropDownHeight dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MaxDropDownHeightProperty;

        /// <summary>
        /// Gets/sets the horizontal offset.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public double HorizontalOffset {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }
        /// <summary>
        /// Identifies the HorizontalOffset dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty HorizontalOffsetProperty;

        /// <summary>
        /// Gets/sets the vertical offset.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public double VerticalOffset {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }
        /// <summary>
        /// Identifies the VerticalOffset dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty VerticalOffsetProperty;

        /// <summary>
        /// Gets/sets the effect when expanding.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public Effect ExpandEffect {
            get { return (Effect)GetValue(ExpandEffectProperty); }
            set { SetValue(ExpandEffectProperty, value); }
        }
        /// <summary>
        /// Identifies the ExpandEffect dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ExpandEffectProperty;

        /// <summary>
        /// Gets/sets the effect when collapsing.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public Effect CollapseEffect {
            get { return (Effect)GetValue(CollapseEffectProperty); }
            set { SetValue(CollapseEffectProperty, value); }
        }
        /// <summary>
        /// Identifies the CollapseEffect dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty CollapseEffectProperty;

        /// <summary>
        /// Occurs when the drop down is opened.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler Opened {
            add { AddHandler(OpenedEvent, value); }
            remove { RemoveHandler(OpenedEvent, value); }
        }


        /// <summary>
        /// Occurs when the drop down is closed.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler Closed {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        /// <summary>
        /// Identifies the Opened routed event,
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent OpenedEvent;

        /// <summary>
        /// Identifies the Closed routed event.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent ClosedEvent;

        /// <summary>
        /// Builds the visual tree for the <see cref="DropDown"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            if (_popup != null) {
                // The old popup is released and its handlers removed before the template parts are
                // fetched again, so a reapplied template does not leave a stale popup raising this
                // control's events.
                _popup.DropDown(null);
                _popup.Opened -= new System.EventHandler(this.OnDropDownOpened);
                _popup.Closed -= new System.EventHandler(this.OnDropDownClosed);
            }

            _targetAsUIElement = GetTemplateChild("PART_Root") as UIElement;
            _popup = GetTemplateChild(PopupPartName) as Primitives.Popup;
            // The owner is handed over only when both PART_Root and the popup exist; with a popup
            // but no root, events are still forwarded.
            if (_targetAsUIElement != null && _popup != null) {
                _popup.DropDown(_owner);
            }
            if (_popup != null) {
                _popup.Opened += new System.EventHandler(this.OnDropDownOpened);
                _popup.Closed += new System.EventHandler(this.OnDropDownClosed);
            }
        }

        private void ApplyTarget(FrameworkElement newValue) {
            // The same target assigned again does nothing, which keeps handler subscriptions
            // single.
            if (_target != newValue) {
                if (_target != null) {
                    _target.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(this.DropDown_PreviewMouseLeftButtonDown);
                    _target.Unloaded -= new System.Windows.RoutedEventHandler(this.OnTargetUnloaded);
                    if (_target is ButtonBase) {
                        ((ButtonBase)_target).Click -= new RoutedEventHandler(DropDown_Click);
                    }
                    // Undoes any hosting under the old target before moving on, so the control is
                    // never a child of two targets.
                    if (_styleApplicator != null) {
                        _styleApplicator.Detach();
                        _styleApplicator = null;
                    }
                }
                _target = newValue;
                if (newValue != null) {
                    newValue.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.DropDown_PreviewMouseLeftButtonDown);
                    // Losing the target from the tree closes the drop down; see OnTargetUnloaded.
                    _target.Unloaded += new System.Windows.RoutedEventHandler(this.OnTargetUnloaded);
                    // Button targets also toggle through Click, which DropDown_Click filters by
                    // original source.
                    if (newValue is ButtonBase) {
                        ((ButtonBase)newValue).Click += new RoutedEventHandler(DropDown_Click);
                    }
                    // Hosting waits until the target is loaded. A DropDown that already has a
                    // visual parent stays where it is; otherwise it is attached under the current
                    // _target.
                    ThemeHelper.WhenLoaded(newValue, ()=> {
                        if (VisualTreeHelper.GetParent(this) == null) {
                            _styleApplicator = new DropDownAttachment(_target, this);
                        }
                    });
                }
            }
        }

       DropDownAttachment _styleApplicator = null;

        private void DropDown_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (_target == null) {
                return;
            }
            // Only a press that ScreenHelper reports as over the target toggles the state; the
            // event is then marked handled.
            if (ScreenHelper.IsPointerOver(_target)) {
                IsOpen = !IsOpen;
                e.Handled = true;
            }
        }

        void OnTargetUnloaded(object sender, System.Windows.RoutedEventArgs e) {
            // Always closes, which also clears the target's mirrored DropDownService state through
            // the IsOpen change callback.
            IsOpen = false;
        }

        private void DropDown_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Clicks that bubble up from elements inside the target are ignored; only a click
            // whose original source is the target itself toggles.
            if (e.OriginalSource == _target) {
                IsOpen = !IsOpen;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns the popup's plain CLR events into this control's bubbling routed events, with this
        /// control as the source.
        /// </summary>
        private void OnDropDownOpened(object sender, EventArgs e) {
            this.RaiseEvent(new RoutedEventArgs(DropDown.OpenedEvent));
        }

        private void OnDropDownClosed(object sender, EventArgs e) {
            this.RaiseEvent(new RoutedEventArgs(DropDown.ClosedEvent));
        }

        private void DeferedCoerceIsOpen(object state) {
            // Runs coercion again on the stored base value; after load it no longer returns false,
            // so a deferred true takes effect.
            CoerceValue(IsOpenProperty);
        }

        /// <summary>
        /// Makes the DropDown a logical child and a raw visual child of the target, so it can
        /// template and lay out without another parent; Detach reverses both links.
        /// </summary>
        private class DropDownAttachment {
            DropDown _dropDown;
            FrameworkElement _target;

            public DropDownAttachment(FrameworkElement target, DropDown dropDown) {
                _dropDown = dropDown;
                _target = target;
                FrameworkElementAccess.AttachLogicalChild(_target, dropDown);
                VisualChildAccess.AddRawVisualChild(_target, dropDown);
                // The template is applied before UpdateLayout, so OnApplyTemplate has wired the
                // popup parts before the layout pass runs.
                dropDown.ApplyTemplate();
                dropDown.UpdateLayout();
            }

            public void Detach() {
                // After the first call the reference is null, so calling Detach again does
                // nothing.
                if (_dropDown != null) {
                    FrameworkElementAccess.DetachLogicalChild(_target, _dropDown);
                    VisualChildAccess.RemoveRawVisualChild(_target, _dropDown);
                    _dropDown = null;
                }
            }
        }
    }
}

/*
 * A WPF headered content control whose IsExpanded dependency property drives its behavior: each
 * change of that value first notifies the control's automation peer, when one exists, and then
 * raises the bubbling Expanded or Collapsed routed event through the virtual OnExpanded or
 * OnCollapsed hooks. The static constructor registers every property and event before any instance
 * exists, so the public wrappers and event accessors only forward to GetValue, SetValue,
 * AddHandler and RemoveHandler. ExpandDirection is limited to four values by a validation
 * callback. The control itself never reads the two Effect properties. Theme registration happens
 * during initialization.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Controls.Internal;

namespace LorlaNor
{
    /// <summary>
    /// A content control with a header bar to expand or collapse the content.
    /// </summary>
    [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
    [ObfuscationAttribute(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class Expander : HeaderedContentControl, IThemedControl
    {
        /// <summary>
        /// Identifies the ExpandDirection dependency property.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ExpandDirectionProperty;

        /// <summary>
        /// Identifies the IsExpanded dependency property.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsExpandedProperty;

        /// <summary>
        /// Identifies the Collapsed event.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent CollapsedEvent;

        /// <summary>
        /// Identifies the Expanded event.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly RoutedEvent ExpandedEvent;

        /// <summary>
        /// Identifies the ExpandEffect dependnecy property.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ExpandEffectProperty;

        /// <summary>
        /// Identifies the CollapseEffect dependnecy property.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty CollapseEffectProperty;

        static Expander()
        {
            // Defaults to Down and binds two-way by default, so a binding on ExpandDirection
            // writes back to its source without an explicit TwoWay mode.
            ExpandDirectionProperty =
                DependencyProperty.Register(
                    "ExpandDirection", typeof(ExpandDirection), typeof(Expander),
                    new FrameworkPropertyMetadata(ExpandDirection.Down,
                                                  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault),
                    delegate(object o)
                        {
                            // WPF calls this validation callback for every value, the default
                            // included, and a false result makes SetValue throw an
                            // ArgumentException; for example, (ExpandDirection)7 matches none of
                            // the four comparisons and is rejected.
                            ExpandDirection d = (ExpandDirection)o;
                            return d == ExpandDirection.Down
                                   || d == ExpandDirection.Left
                                   || d == ExpandDirection.Right
                                   || d == ExpandDirection.Up;
                        }
                );
            // Defaults to false, binds two-way by default, and carries the Journal option so that
            // journal navigation can keep the expanded state.
            IsExpandedProperty =
                DependencyProperty.Register(
                    "IsExpanded", typeof(bool), typeof(Expander),
                    new FrameworkPropertyMetadata(BoxedBooleans.FalseValue,
                                                  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                                                  FrameworkPropertyMetadataOptions.Journal,
                                                  (d, e) =>
                                                      {
                                                          // WPF runs this changed callback only when the
                                                          // effective value really changes, so setting
                                                          // IsExpanded to true twice raises Expanded only
                                                          // once.
                                                          var that = (Expander)d;
                                                          bool newValue = (bool)e.NewValue;
                                                          // FromElement returns only a peer that already
                                                          // exists and does not create one, so the result is
                                                          // null when no peer has been created for this
                                                          // control, and the automation notification is then
                                                          // skipped.
                                                          LorlaNor.Automation.Peers.ExpanderAutomationPeer peer = UIElementAutomationPeer.FromElement(that) as LorlaNor.Automation.Peers.ExpanderAutomationPeer;
                                                          if (peer != null)
                                                          {
                                                              // The arguments are the old and new expanded states;
                                                              // a change to true passes (false, true).
                                                              peer.NotifyExpandingCollapsingEvent(!newValue, newValue);
                                                          }
                                                          // The new value is already stored when this runs, so
                                                          // Expanded and Collapsed handlers that read
                                                          // IsExpanded see the state after the change.
                                                          if (newValue)
                                                          {
                                                              that.OnExpanded();
                                                          }
                                                          else
                                                          {
                                                              that.OnCollapsed();
                                                          }
                                                      }));
            // Both events bubble, so an ancestor also receives the events of any nested Expander
            // and can tell which one raised an event from the event's Source.
            CollapsedEvent = EventManager.RegisterRoutedEvent(
                "Collapsed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Expander));
            ExpandedEvent = EventManager.RegisterRoutedEvent(
                "Expanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Expander));
            // Registered without metadata, so both Effect properties default to null and have no
            // changed or validation callbacks.
            ExpandEffectProperty = DependencyProperty.Register(
                "ExpandEffect", typeof(Effect), typeof(Expander));
            CollapseEffectProperty = DependencyProperty.Register(
                "CollapseEffect", typeof(Effect), typeof(Expander));
            // Makes WPF look up the default style by the Expander type, so the theme's Expander
            // style applies instead of the style of the base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Expander),
                new FrameworkPropertyMetadata(typeof(Expander)));
            // The Expander itself is skipped in Tab navigation unless a style or a local value
            // sets IsTabStop back to true.
            IsTabStopProperty.OverrideMetadata(typeof(Expander), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
        }

        /// <summary>
        /// Raised when the Expander begins to collapse.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler Collapsed
        {
            // Handlers go into the element's routed-event handler store, the same list that XAML
            // attributes and direct AddHandler calls with CollapsedEvent use.
            add { AddHandler(CollapsedEvent, value); }
            remove { RemoveHandler(CollapsedEvent, value); }
        }

        /// <summary>
        /// Raised when the Expander begins to expand.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public event RoutedEventHandler Expanded
        {
            // Removing a handler that was never added does nothing, following RemoveHandler's
            // behavior.
            add { AddHandler(ExpandedEvent, value); }
            remove { RemoveHandler(ExpandedEvent, value); }
        }

        /// <summary>
        /// Identifies the direction that the sub-content of the Expander
        /// will expand.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public ExpandDirection ExpandDirection
        {
            // Returns the effective value, which may come from a local set, a binding, a style or
            // the registered default.
            get { return (ExpandDirection)GetValue(ExpandDirectionProperty); }
            set { SetValue(ExpandDirectionProperty, value); }
        }

        /// <summary>
        /// Set or reset the visibility of the sub-content.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, BoxedBooleans.GetBoxed(value)); }
        }

        /// <summary>
        /// Effect to use when expanded via animation.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public Effect ExpandEffect
        {
            get { return (Effect)GetValue(ExpandEffectProperty); }
            set { SetValue(ExpandEffectProperty, value); }
        }

        /// <summary>
        /// Effect to use when collapsed via animation.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public Effect CollapseEffect
        {
            get { return (Effect)GetValue(CollapseEffectProperty); }
            set { SetValue(CollapseEffectProperty, value); }
        }

        /// <inheritdoc />
        protected override void OnInitialized(EventArgs e)
        {
            // Runs before base.OnInitialized so that the theme is registered before the
            // Initialized event reaches any handlers.
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        /// <summary>
        /// Raises the Collapsed routed event.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        protected virtual void OnCollapsed()
        {
            // The source is this control; an override that does not call the base method stops the
            // Collapsed event from being raised.
            RaiseEvent(new RoutedEventArgs(CollapsedEvent, this));
        }

        /// <summary>
        /// Raises the Expanded routed event.
        /// </summary>
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        protected virtual void OnExpanded()
        {
            // Called from the IsExpanded changed callback after the automation notification, so
            // the peer is notified before any Expanded handler runs.
            RaiseEvent(new RoutedEventArgs(ExpandedEvent, this));
        }
    }
}

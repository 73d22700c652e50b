/*
 * Defines an abstract WPF range control that holds the state shared by sliders: dependency
 * properties for styles and tick templates, tick settings, keyboard commands and an optional value
 * tooltip shown while the thumb is dragged. Tick state flows one way. Changes to Minimum, Maximum,
 * TickFrequency, Ticks, EnableSideTicks or TickPlacement call UpdateTicks, which writes the
 * internal UiTicks collection that a template can bind to. Keyboard commands and thumb drag events
 * are wired once per type by class handlers registered in the static constructor, and they forward
 * to protected virtual methods that derived sliders override to change Value. SnapToTick rounds a
 * candidate value to the nearest tick, using the same Ticks-over-TickFrequency precedence as
 * UpdateTicks, while the drag tooltip replaces the thumb's own tooltip from drag start to drag
 * completion.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using VELTELIX;
using Controls.Internal;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace LorlaNor
{
    /// <summary>
    /// SliderBase is the base class that all slider derives from
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [StyleTypedPropertyAttribute(
        Property = "TrackBackgroundStyle",
        StyleTargetType = typeof(Border))]
    [StyleTypedPropertyAttribute(
        Property = "DecreaseButtonStyle",
        StyleTargetType = typeof(LorlaNor.Primitives.RepeatButton))]
    [StyleTypedPropertyAttribute(
        Property = "IncreaseButtonStyle",
        StyleTargetType = typeof(LorlaNor.Primitives.RepeatButton))]
    [StyleTypedPropertyAttribute(
        Property = "ThumbStyle",
        StyleTargetType = typeof(System.Windows.Controls.Primitives.Thumb))]
    public abstract class SliderBase : System.Windows.Controls.Primitives.RangeBase
    {
        #region Constructors

        /// <summary>
        /// Registers every dependency property first, then creates the four routed commands, then
        /// registers the command and event class handlers. The commands must exist before
        /// RegisterCommands runs, because it reads those static fields and would otherwise see
        /// null.
        /// </summary>
        static SliderBase()
        {
            // The style, template and selector properties have no callbacks or validation here,
            // and each defaults to null.
            TrackBackgroundStyleProperty = DependencyProperty.Register(
                                               "TrackBackgroundStyle",
                                               typeof(Style),
                                               typeof(SliderBase),
                                               new FrameworkPropertyMetadata(null));

            DecreaseButtonStyleProperty = DependencyProperty.Register(
                                              "DecreaseButtonStyle",
                                              typeof(Style),
                                              typeof(SliderBase),
                                              new FrameworkPropertyMetadata(null));

            IncreaseButtonStyleProperty = DependencyProperty.Register(
                                              "IncreaseButtonStyle",
                                              typeof(Style),
                                              typeof(SliderBase),
                                              new FrameworkPropertyMetadata(null));

            TopLeftTickTemplateProperty = DependencyProperty.Register(
                                              "TopLeftTickTemplate",
                                              typeof(DataTemplate),
                                              typeof(SliderBase),
                                              new FrameworkPropertyMetadata(null));

            // The selector and the plain template for the same side are separate properties, and
            // nothing in this class chooses between them.
            TopLeftTickTemplateSelectorProperty = DependencyProperty.Register(
                    "TopLeftTickTemplateSelector",
                    typeof(DataTemplateSelector),
                    typeof(SliderBase),
                    new FrameworkPropertyMetadata(null));

            BottomRightTickTemplateProperty = DependencyProperty.Register(
                                                  "BottomRightTickTemplate",
                                                  typeof(DataTemplate),
                                                  typeof(SliderBase),
                                                  new FrameworkPropertyMetadata(null));

            BottomRightTickTemplateSelectorProperty = DependencyProperty.Register(
                        "BottomRightTickTemplateSelector",
                        typeof(DataTemplateSelector),
                        typeof(SliderBase),
                        new FrameworkPropertyMetadata(null));

            ThumbStyleProperty = DependencyProperty.Register(
                                     "ThumbStyle",
                                     typeof(Style),
                                     typeof(SliderBase),
                                     new FrameworkPropertyMetadata(null));

            // Orientation defaults to Horizontal and is validated by
            // OrientationHelper.IsValidOrientation. PlaceToolTip reads it to decide whether the
            // drag tooltip goes above and below the thumb or beside it.
            OrientationProperty = DependencyProperty.Register(
                                      "Orientation",
                                      typeof(Orientation),
                                      typeof(SliderBase),
                                      new FrameworkPropertyMetadata(Orientation.Horizontal),
                                      OrientationHelper.IsValidOrientation);

            IsDirectionReversedProperty = DependencyProperty.Register(
                                              "IsDirectionReversed",
                                              typeof(bool),
                                              typeof(SliderBase),
                                              new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));

            IsMoveToPointEnabledProperty = DependencyProperty.Register(
                                               "IsMoveToPointEnabled",
                                               typeof(bool),
                                               typeof(SliderBase),
                                               new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));

            // TickFrequency defaults to 1.0. IsValidTickFrequency rejects NaN and infinities, but
            // zero and negative values pass and turn off the generated ticks in UpdateTicks.
            TickFrequencyProperty = DependencyProperty.Register(
                                        "TickFrequency",
                                        typeof(double),
                                        typeof(SliderBase),
                                        new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.None,
                                                                      new PropertyChangedCallback(OnTickFrequencyChanged)),
                                        IsValidTickFrequency);

            IsSnapToTickEnabledProperty = DependencyProperty.Register(
                                              "IsSnapToTickEnabled",
                                              typeof(bool),
                                              typeof(SliderBase),
                                              new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));

            // Interval and Delay reuse RepeatButton's properties through AddOwner, so the property
            // identifiers are shared. Their defaults come from KeyboardTiming calls that run once,
            // when the type is initialized.
            IntervalProperty = System.Windows.Controls.Primitives.RepeatButton.IntervalProperty.AddOwner(
                                   typeof(SliderBase),
                                   new FrameworkPropertyMetadata(KeyboardTiming.GetKeyboardRepeatRate()));

            DelayProperty = System.Windows.Controls.Primitives.RepeatButton.DelayProperty.AddOwner(
                                typeof(SliderBase),
                                new FrameworkPropertyMetadata(KeyboardTiming.GetKeyboardDelay()));

            // The TickPlacement callback reacts only to changes into or out of None. Switching
            // between two visible placements leaves UiTicks as it is.
            TickPlacementProperty = DependencyProperty.Register(
                                        "TickPlacement",
                                        typeof(TickPlacement),
                                        typeof(SliderBase),
                                        new FrameworkPropertyMetadata(TickPlacement.None,
                                                                      delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                SliderBase slider = (SliderBase)d;
                // Leaving None rebuilds the ticks, which may have been cleared earlier. The return
                // skips the second test, which could not match because the new value cannot also
                // be None.
                if ((TickPlacement)e.OldValue == TickPlacement.None)
                {
                    slider.UpdateTicks();
                    return;
                }
                // Entering None clears UiTicks, but ClearUiTicks does so only while Ticks still
                // holds its default.
                if ((TickPlacement)e.NewValue == TickPlacement.None)
                {
                    slider.ClearUiTicks();
                }
            }));

            ShowIncreaseDecreaseButtonProperty = DependencyProperty.Register(
                                                     "ShowIncreaseDecreaseButton",
                                                     typeof(bool),
                                                     typeof(SliderBase),
                                                     new FrameworkPropertyMetadata(false));

            // EnableSideTicks defaults to Both, and every change rebuilds UiTicks directly through
            // UpdateTicks. It has no effect while Ticks is set explicitly, because UpdateTicks
            // then copies Ticks as given.
            EnableSideTicksProperty = DependencyProperty.Register(
                                          "EnableSideTicks",
                                          typeof(SideTickVisibility),
                                          typeof(SliderBase),
                                          new FrameworkPropertyMetadata(SideTickVisibility.Both,
                                                                        delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ((SliderBase)d).UpdateTicks();
            }));

            // The precision must be zero or more. A negative value fails validation, so SetValue
            // throws ArgumentException and the old value stays. FormatThumbValue uses the
            // precision as the number of decimals.
            AutoToolTipPrecisionProperty = DependencyProperty.Register(
                                               "AutoToolTipPrecision",
                                               typeof(int),
                                               typeof(SliderBase),
                                               new FrameworkPropertyMetadata(0),
                                               delegate(object value) { return (int)value >= 0; }
                                           );

            // Only None, TopLeft and BottomRight pass validation. None disables the drag tooltip
            // in both OnThumbDragStarted and OnThumbDragCompleted.
            AutoTooltipPlacementProperty = DependencyProperty.Register(
                                               "AutoTooltipPlacement",
                                               typeof(AutoToolTipPlacement),
                                               typeof(SliderBase),
                                               new FrameworkPropertyMetadata(AutoToolTipPlacement.None),
                                               delegate(object value)
            {
                AutoToolTipPlacement placement = (AutoToolTipPlacement)value;
                return placement == AutoToolTipPlacement.None
                       || placement == AutoToolTipPlacement.TopLeft
                       || placement == AutoToolTipPlacement.BottomRight;
            }

                                           );

            // Ticks gets its default from a FreezableDefaults factory. UpdateTicks and SnapToTick
            // tell an explicitly set collection apart from this default by its value source, not
            // by whether it is empty.
            TicksProperty = DependencyProperty.Register("Ticks",
                            typeof(DoubleCollection),
                            typeof(SliderBase),
                            new FrameworkPropertyMetadata(
                                FreezableDefaults.CreateDefaultValueFactory(),
                                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                SliderBase slider = (SliderBase)d;
                // The old value comes from the event args, while the new one is read back through
                // the Ticks getter, so the effective value after the change is what gets passed
                // on.
                slider.OnTicksChanged((DoubleCollection)e.OldValue, slider.Ticks);
            }));

            // UiTicks holds the positions actually displayed, as computed by UpdateTicks. It is
            // internal and has no callback, so setting it never feeds back into Ticks.
            UiTicksProperty = DependencyProperty.Register("UiTicks",
                                               typeof(DoubleCollection),
                                               typeof(SliderBase),
                                               new FrameworkPropertyMetadata(FreezableDefaults.CreateDefaultValueFactory()));

            // Overrides Minimum for this type with a default of 0 and AffectsMeasure, so a new
            // minimum triggers a measure pass. Changes are routed through OnMinimumPropertyChanged
            // to keep UiTicks current.
            RangeBase.MinimumProperty.OverrideMetadata(
                typeof(SliderBase),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback(OnMinimumPropertyChanged)));

            // Does the same for Maximum with a default of 10. With the default TickFrequency of 1
            // and EnableSideTicks of Both, UpdateTicks produces the eleven ticks 0, 1, through 10.
            RangeBase.MaximumProperty.OverrideMetadata(
                typeof(SliderBase),
                new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback(OnMaximumPropertyChanged)));

            // The static readonly fields keep one instance of each command, owned by SliderBase
            // and shared by all sliders.
            decreaseLargeCommand = new RoutedCommand("DecreaseLarge", typeof(SliderBase));
            decreaseSmallCommand = new RoutedCommand("DecreaseSmall", typeof(SliderBase));
            increaseLargeCommand = new RoutedCommand("IncreaseLarge", typeof(SliderBase));
            increaseSmallCommand = new RoutedCommand("IncreaseSmall", typeof(SliderBase));
            // The handlers are class handlers, registered once for the type rather than once per
            // instance.
            RegisterCommands();
            RegisterEventHandlers();
        }
        #endregion

        #region Properties
        // IsDirectionReversed

        /// <summary>
        /// IsDirectionReversed specifies whether or not if the
        /// value of the Slider is decreased to the right or to the left
        /// when IsDirectionReversed is false or true respectively.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public bool IsDirectionReversed
        {
            get
            {
                return (bool)GetValue(IsDirectionReversedProperty);
            }
            set
            {
                SetValue(IsDirectionReversedProperty, value);
            }
        }

        // Orientation

        /// <summary>
        /// Orientation specifies whether the Slider is positioned
        /// Vertically or Horizontally.  The default is Horizontal.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        // ShowIncreaseDecreaseButton

        /// <summary>
        /// ShowIncreaseDecreaseButton specifies whether to show the increase and decrease button
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public bool ShowIncreaseDecreaseButton
        {
            get
            {
                return (bool)GetValue(ShowIncreaseDecreaseButtonProperty);
            }
            set
            {
                SetValue(ShowIncreaseDecreaseButtonProperty, value);
            }
        }

        // EnableSideTicks

        /// <summary>
        /// EnableSideTicks specifies whether to show ticks at both sides. Effective only TickPlacement is not None
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public SideTickVisibility EnableSideTicks
        {
            get
            {
                return (SideTickVisibility)GetValue(EnableSideTicksProperty);
            }
            set
            {
                // Setting this rebuilds UiTicks at once through the property callback, even while
                // TickPlacement is None.
                SetValue(EnableSideTicksProperty, value);
            }
        }


        // AutoTooltipPlacement

        /// <summary>
        /// AutoTooltipPlacement specifies where to show the Current Value Tooltip during thumb dragging
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public AutoToolTipPlacement AutoToolTipPlacement
        {
            get
            {
                return (AutoToolTipPlacement)GetValue(AutoTooltipPlacementProperty);
            }
            set
            {
                // Any value other than None, TopLeft or BottomRight is rejected by validation and
                // throws.
                SetValue(AutoTooltipPlacementProperty, value);
            }
        }

        // AutoToolTipPrecision

        /// <summary>
        /// AutoToolTipPrecision specifies the display precision of the current value in AutoToolTip
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public int AutoToolTipPrecision
        {
            get
            {
                return (int)GetValue(AutoToolTipPrecisionProperty);
            }
            set
            {
                // A negative value throws here, because validation requires zero or more.
                SetValue(AutoToolTipPrecisionProperty, value);
            }
        }

        // IsMoveToPointEnabled

        /// <summary>
        /// IsMoveToPointEnabled specifies whether or not the thumb
        /// should move to the position of the mouse on click and
        /// whether or not clicking in the track should cause the
        /// thumb to move to the mouse position
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public bool IsMoveToPointEnabled
        {
            get
            {
                return (bool)GetValue(IsMoveToPointEnabledProperty);
            }
            set
            {
                SetValue(IsMoveToPointEnabledProperty, value);
            }
        }

        // IsSnapToTickEnabled

        /// <summary>
        /// If IsSnapToTickEnabled is true and TickFrequency
        /// is greater than 0.0 the value of the Slider will
        /// always be snapped to a multiple of the TickFrequency.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public bool IsSnapToTickEnabled
        {
            get
            {
                return (bool)GetValue(IsSnapToTickEnabledProperty);
            }
            set
            {
                SetValue(IsSnapToTickEnabledProperty, value);
            }
        }

        // TickFrequency

        /// <summary>
        /// The TickFrequency property is used to calculate the
        /// number of ticks displayed.  It is also used to set
        /// the value property if IsSnapToTickEnabled is set to
        /// true.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public double TickFrequency
        {
            get
            {
                return (double)GetValue(TickFrequencyProperty);
            }
            set
            {
                // NaN or an infinity throws here. Any accepted change reruns UpdateTicks through
                // OnTickFrequencyChanged.
                SetValue(TickFrequencyProperty, value);
            }
        }

        // TickPlacement

        /// <summary>
        /// TickPlacement specifies how the ticks are displayed.
        /// See Also <see cref="LorlaNor.SideTickVisibility"/>
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public TickPlacement TickPlacement
        {
            get
            {
                return (TickPlacement)GetValue(TickPlacementProperty);
            }
            set
            {
                // Moving away from None rebuilds UiTicks, and moving to None may clear it, as
                // handled by the callback in the static constructor.
                SetValue(TickPlacementProperty, value);
            }
        }

        // Ticks

        /// <summary>
        /// Allows a user to set ticklines at specific values.
        /// Takes precidence over the TickFrequency property.  If
        /// IsSnapToTickEnabled is true and Ticks is not empty, the
        /// nearest tick to the actual value will be used to
        /// set the value property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public DoubleCollection Ticks
        {
            get
            {
                // Returns the default collection when nothing was set. Code that needs to know
                // whether Ticks was set explicitly must check its value source, as UpdateTicks
                // does.
                return (DoubleCollection)GetValue(TicksProperty);
            }
            set
            {
                // Assigning a collection makes it take precedence over TickFrequency in both
                // UpdateTicks and SnapToTick, and rebuilds UiTicks as a copy of it.
                SetValue(TicksProperty, value);
            }
        }

        // IncreaseButtonStyle

        /// <summary>
        /// IncreaseButtonStyle specifies the Style of the increase button.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public Style IncreaseButtonStyle
        {
            get
            {
                return (Style)GetValue(IncreaseButtonStyleProperty);
            }
            set
            {
                SetValue(IncreaseButtonStyleProperty, value);
            }
        }

        // DecreaseButtonStyle

        /// <summary>
        /// DecreaseButtonStyle specifies the Style of the decrease button.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public Style DecreaseButtonStyle
        {
            get
            {
                return (Style)GetValue(DecreaseButtonStyleProperty);
            }
            set
            {
                SetValue(DecreaseButtonStyleProperty, value);
            }
        }

        // ThumbStyle

        /// <summary>
        /// ThumbStyle specifies the Style of the thumb.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public Style ThumbStyle
        {
            get
            {
                return (Style)GetValue(ThumbStyleProperty);
            }
            set
            {
                SetValue(ThumbStyleProperty, value);
            }
        }


        /// <summary>
        /// Specifies DataTemplate for TopLeftTick TickBar, overridden by TopLeftTickTemplateSelector if specified
        /// See Also <see cref="LorlaNor.SideTickVisibility"/>
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public DataTemplate TopLeftTickTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TopLeftTickTemplateProperty);
            }
            set
            {
                SetValue(TopLeftTickTemplateProperty, value);
            }
        }


        /// <summary>
        /// TopLeftTickTemplateSelector specifies a selector that is used to select DataTemplate for TopLeftTick TickBar
        /// See Also <see cref="LorlaNor.SideTickVisibility"/>
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public DataTemplateSelector TopLeftTickTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(TopLeftTickTemplateSelectorProperty);
            }
            set
            {
                SetValue(TopLeftTickTemplateSelectorProperty, value);
            }
        }


        /// <summary>
        /// Specifies DataTemplate for BottomRightTick TickBar, overridden by BottomRightTickTemplateSelector if specified
        /// See Also <see cref="LorlaNor.SideTickVisibility"/>
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public DataTemplate BottomRightTickTemplate
        {
            get
            {
                return (DataTemplate)GetValue(BottomRightTickTemplateProperty);
            }
            set
            {
                SetValue(BottomRightTickTemplateProperty, value);
            }
        }


        /// <summary>
        /// BottomRightTickTemplateSelector specifies a selector that is used to select DataTemplate for BottomRightTick TickBar
        /// See Also <see cref="LorlaNor.SideTickVisibility"/>
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public DataTemplateSelector BottomRightTickTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(BottomRightTickTemplateSelectorProperty);
            }
            set
            {
                SetValue(BottomRightTickTemplateSelectorProperty, value);
            }
        }


        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        internal DoubleCollection UiTicks
        {
            get
            {
                // Can be null after ClearUiTicks, so readers must allow for that.
                return (DoubleCollection)GetValue(UiTicksProperty);
            }
            set
            {
                SetValue(UiTicksProperty, value);
            }
        }

        /// <summary>
        /// Typed as int to match the RepeatButton property it shares, which is measured in
        /// milliseconds.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public int Delay
        {
            get
            {
                return (int)GetValue(DelayProperty);
            }
            set
            {
                SetValue(DelayProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public int Interval
        {
            get
            {
                return (int)GetValue(IntervalProperty);
            }
            set
            {
                SetValue(IntervalProperty, value);
            }
        }

        /// <summary>
        /// TrackBackgroundStyle specifies the Style of track background, e.g. border
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        [Bindable(true)]
        public Style TrackBackgroundStyle
        {
            get
            {
                return (Style)GetValue(TrackBackgroundStyleProperty);
            }

            set
            {
                SetValue(TrackBackgroundStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TrackBackgroundStyle dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TrackBackgroundStyleProperty;

        /// <summary>
        /// Identifies the DecreaseButtonStyle dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DecreaseButtonStyleProperty;

        /// <summary>
        /// Identifies the IncreaseButtonStyle dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IncreaseButtonStyleProperty;

        /// <summary>
        /// Identifies the TopLeftTickTemplate dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TopLeftTickTemplateProperty;

        /// <summary>
        /// Identifies the TopLeftTickTemplateSelector dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TopLeftTickTemplateSelectorProperty;

        /// <summary>
        /// Identifies the BottomRightTickTemplate dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty BottomRightTickTemplateProperty;

        /// <summary>
        /// Identifies the BottomRightTickTemplateSelector dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty BottomRightTickTemplateSelectorProperty;

        /// <summary>
        /// Identifies the ThumbStyle dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ThumbStyleProperty;

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty OrientationProperty;

        /// <summary>
        /// Identifies the IsDirectionReversed dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsDirectionReversedProperty;

        /// <summary>
        /// Identifies the IsMoveToPointEnabled dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsMoveToPointEnabledProperty;

        /// <summary>
        /// Identifies the TickFrequency dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TickFrequencyProperty;

        /// <summary>
        /// Identifies the IsSnapToTickEnabled dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsSnapToTickEnabledProperty;

        /// <summary>
        /// Identifies the Delay dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DelayProperty;

        /// <summary>
        /// Identifies the Interval dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IntervalProperty;

        /// <summary>
        /// Identifies the TickPlacement dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TickPlacementProperty;

        /// <summary>
        /// Identifies the ShowIncreaseDecreaseButton dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowIncreaseDecreaseButtonProperty;

        /// <summary>
        /// Identifies the EnableSideTicks dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EnableSideTicksProperty;
        /// <summary>
        /// Identifies the AutoToolTipPrecision dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty AutoToolTipPrecisionProperty;

        /// <summary>
        /// Identifies the AutoTooltipPlacement dependency property
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty AutoTooltipPlacementProperty;

        /// <summary>
        /// Identifies the Ticks dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TicksProperty;

        /// <summary>
        /// Identifies the UiTicks dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        internal static readonly DependencyProperty UiTicksProperty;

        /// <summary>
        /// These are assigned only in the static constructor and exposed through the read-only
        /// static properties below.
        /// </summary>
        private static readonly RoutedCommand decreaseLargeCommand;
        private static readonly RoutedCommand decreaseSmallCommand;
        private static readonly RoutedCommand increaseLargeCommand;
        private static readonly RoutedCommand increaseSmallCommand;

        /// <summary>
        /// DecreaseLarge is a routed command that decreases a slider's value by LargeChange.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand DecreaseLarge
        {
            get
            {
                return decreaseLargeCommand;
            }
        }

        /// <summary>
        /// DecreaseSmall is a [command](https://msdn.microsoft.com/en-us/library/system.windows.input.routedcommand(v=vs.110).aspx) that decreases a slider's value by
        /// [SmallChange ](https://msdn.microsoft.com/en-us/library/system.windows.controls.primitives.rangebase.smallchange(v=vs.110).aspx).
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand DecreaseSmall
        {
            get
            {
                return decreaseSmallCommand;
            }
        }

        /// <summary>
        ///IncreaseLarge is a [command](https://msdn.microsoft.com/en-us/library/system.windows.input.routedcommand(v=vs.110).aspx) that increases a slider's value by
        ///[LargeChange](https://msdn.microsoft.com/en-us/library/system.windows.controls.primitives.rangebase.largechange(v=vs.110).aspx).
        ///</summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand IncreaseLarge
        {
            get
            {
                return increaseLargeCommand;
            }
        }

        /// <summary>
        ///IncreaseSmall is a [command](https://msdn.microsoft.com/en-us/library/system.windows.input.routedcommand(v=vs.110).aspx) that increases a slider's value by
        ///[SmallChange](https://msdn.microsoft.com/en-us/library/system.windows.controls.primitives.rangebase.smallchange(v=vs.110).aspx).
        ///</summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RoutedCommand IncreaseSmall
        {
            get
            {
                return increaseSmallCommand;
            }
        }


        /// <summary>
        /// Internal access to the tooltip created in OnThumbDragStarted. It becomes non-null at
        /// drag start and is reset to null at drag completion, in both cases only while
        /// AutoToolTipPlacement is not None.
        /// </summary>
        internal ToolTip DragToolTip
        {
            get
            {
                return dragToolTip;
            }
            set
            {
                dragToolTip = value;
            }
        }

        /// <summary>
        /// Holds whatever the thumb's ToolTip was before a drag, including null, so that
        /// OnThumbDragCompleted can put it back.
        /// </summary>
        internal Object SavedToolTip
        {
            get
            {
                return savedToolTip;
            }
            set
            {
                savedToolTip = value;
            }
        }

        #endregion

        /// <summary>
        /// OnTickFrequencyChanged is called when TickFrequency is changed
        /// and updates the displayed ticks.
        /// </summary>
        protected static void OnTickFrequencyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Called through the TickFrequency metadata with the slider whose property changed,
            // and rebuilds that slider's UiTicks.
            SliderBase s = (SliderBase)sender;
            if (s != null)
            {
                s.UpdateTicks();
            }
        }


        /// <summary>
        /// This is the validate callback for TickFrequency. It returns true for any finite number,
        /// including 0 and negatives. It returns false for NaN, tested through DoubleComparer, and
        /// for positive or negative infinity.
        /// </summary>
        internal static bool IsValidTickFrequency(object value)
        {
            double d = (double)value;
            return !DoubleComparer.IsNaN(d) && !double.IsInfinity(d);
        }

        /// <summary>
        /// Runs the RangeBase OnMinimumChanged hook first, so derived overrides see the new range,
        /// then recomputes UiTicks, whose generated ticks start from the new Minimum.
        /// </summary>
        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderBase sliderBase = (SliderBase)d;
            sliderBase.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
            sliderBase.UpdateTicks();

        }


        /// <summary>
        /// Mirrors OnMinimumPropertyChanged for Maximum. The last generated tick and the Both or
        /// Max end tick follow the new Maximum.
        /// </summary>
        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderBase sliderBase = (SliderBase)d;
            sliderBase.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
            sliderBase.UpdateTicks();

        }

        #region Builtin Events
        /// <summary>
        /// Class handlers for the three Thumb drag events forward to instance virtuals. Any Thumb
        /// inside the slider's template therefore reaches them as its events bubble up.
        /// </summary>
        private static void RegisterEventHandlers()
        {
            EventManager.RegisterClassHandler(typeof(SliderBase), Thumb.DragStartedEvent, new DragStartedEventHandler(HandleThumbDragStarted));

            EventManager.RegisterClassHandler(typeof(SliderBase), Thumb.DragCompletedEvent, new DragCompletedEventHandler(HandleThumbDragCompleted));

            EventManager.RegisterClassHandler(typeof(SliderBase), Thumb.DragDeltaEvent, new DragDeltaEventHandler(HandleThumbDragDelta));

            // The final true registers for handled events too. A click that the thumb or a repeat
            // button already handled still reaches HandleMouseDown and can move focus.
            EventManager.RegisterClassHandler(typeof(SliderBase), Mouse.MouseDownEvent, new MouseButtonEventHandler(HandleMouseDown), true);
        }


        /// <summary>
        /// Gives the slider keyboard focus on a left click when focus is not already inside it, so
        /// the page and arrow keys bound in RegisterCommands work after a click.
        /// </summary>
        private static void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SliderBase slider = (SliderBase)sender;
                if (!slider.IsKeyboardFocusWithin)
                {
                    // Marks the event handled if Focus succeeded or it was already handled. An
                    // existing handled flag is never cleared.
                    e.Handled = slider.Focus() || e.Handled;
                }
            }

        }

        /// <summary>
        /// These three thin forwarders cast the sender, which is the slider the class handler fired
        /// for, and call the matching protected virtual.
        /// </summary>
        private static void HandleThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            ((SliderBase)sender).OnThumbDragStarted(e);
        }


        private static void HandleThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            ((SliderBase)sender).OnThumbDragDelta(e);
        }


        private static void HandleThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            ((SliderBase)sender).OnThumbDragCompleted(e);
        }

        #endregion

        #region Built-in Commands

        /// <summary>
        /// Binds each command to a handler and its key gestures through CommandHelper. Each
        /// Increase and Decrease pair uses the same keys in swapped order: PageUp and PageDown
        /// (Key.Prior and Key.Next) for the large steps, and Up, Down, Right and Left for the small
        /// ones. The final SliderArrowKeyGesture argument is false for the vertical arrow pair and
        /// true for the horizontal one.
        /// </summary>
        private static void RegisterCommands()
        {
            // IncreaseLarge Command
            CommandHelper.RegisterCommandHandler(typeof(SliderBase), increaseLargeCommand, new ExecutedRoutedEventHandler(HandleIncreaseLarge), new SliderArrowKeyGesture(Key.Prior, Key.Next, false));

            // DecreaseLarge Command
            CommandHelper.RegisterCommandHandler(typeof(SliderBase), decreaseLargeCommand, new ExecutedRoutedEventHandler(HandleDecreaseLarge), new SliderArrowKeyGesture(Key.Next, Key.Prior, false));

            // IncreaseSmall Command
            CommandHelper.RegisterCommandHandler(typeof(SliderBase), increaseSmallCommand, new ExecutedRoutedEventHandler(HandleIncreaseSmall), new SliderArrowKeyGesture(Key.Up, Key.Down, false), new SliderArrowKeyGesture(Key.Right, Key.Left, true));

            // DecreaseSmall Command
            CommandHelper.RegisterCommandHandler(typeof(SliderBase), decreaseSmallCommand, new ExecutedRoutedEventHandler(HandleDecreaseSmall), new SliderArrowKeyGesture(Key.Down, Key.Up, false), new SliderArrowKeyGesture(Key.Left, Key.Right, true));

        }
        /// <summary>
        /// The handlers use as-casts and ignore senders that are not sliders, then call the
        /// virtual, which is empty here. A derived slider must override OnIncreaseLarge and its
        /// siblings for the keys to change Value.
        /// </summary>
        private static void HandleIncreaseLarge(object sender, ExecutedRoutedEventArgs e)
        {
            SliderBase slider = sender as SliderBase;
            if (slider != null)
            {
                slider.OnIncreaseLarge();
            }
        }

        /// <summary>
        /// Increase Large
        /// </summary>
        protected virtual void OnIncreaseLarge()
        {
        }

        /// <summary>
        /// Follows the same pattern as HandleIncreaseLarge, forwarding to OnDecreaseLarge.
        /// </summary>
        private static void HandleDecreaseLarge(object sender, ExecutedRoutedEventArgs e)
        {
            SliderBase slider = sender as SliderBase;
            if (slider != null)
            {
                slider.OnDecreaseLarge();
            }
        }

        /// <summary>
        /// Decrease large
        /// </summary>
        protected virtual void OnDecreaseLarge()
        {
        }
        /// <summary>
        /// Follows the same pattern, forwarding to OnIncreaseSmall.
        /// </summary>
        private static void HandleIncreaseSmall(object sender, ExecutedRoutedEventArgs e)
        {
            SliderBase slider = sender as SliderBase;
            if (slider != null)
            {
                slider.OnIncreaseSmall();
            }
        }

        /// <summary>
        /// Increase Small
        /// </summary>
        protected virtual void OnIncreaseSmall()
        {
        }

        /// <summary>
        /// EnableSideTicksChanged
        /// </summary>
        protected virtual void OnEnableSideTicksChanged(bool oldEnableSideTicks, bool newEnableSideTicks)
        {
            // Rebuilds UiTicks from the current EnableSideTicks property, whatever the two passed
            // flags are.
            UpdateTicks();
        }

        /// <summary>
        /// Follows the same pattern, forwarding to OnDecreaseSmall.
        /// </summary>
        private static void HandleDecreaseSmall(object sender, ExecutedRoutedEventArgs e)
        {
            SliderBase slider = sender as SliderBase;
            if (slider != null)
            {
                slider.OnDecreaseSmall();
            }
        }

        /// <summary>
        /// TicksChanged
        /// </summary>
        protected virtual void OnTicksChanged(DoubleCollection oldTicks, DoubleCollection newTicks)
        {
            // Both collections are ignored, because UpdateTicks re-reads Ticks and its value
            // source. An override should call the base to keep UiTicks in step.
            UpdateTicks();
        }

        /// <summary>
        /// Decrease Small
        /// </summary>
        protected virtual void OnDecreaseSmall()
        {

        }
        #endregion

        #region Private Methods

        // Snaps a value to the closest tick.
        internal double SnapToTick(double value)
        {
            // Snapping the thumb to ticks should only occur when isSnapToTickEnabled is set
            if (IsSnapToTickEnabled)
            {
                // minimum and maximum start as the range ends and are narrowed to the nearest
                // ticks on either side of value. If no tick lies on one side, the range end on
                // that side acts as a tick.
                double minimum = base.Minimum;
                double maximum = base.Maximum;

                DoubleCollection ticks = null;
                // Only a Ticks value that was set, bound, styled or coerced counts. The default
                // collection is ignored so that TickFrequency applies instead.
                ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this, TicksProperty);
                if (valueSource.BaseValueSource != BaseValueSource.Default || valueSource.IsCoerced)
                {
                    ticks = Ticks;
                }
                if (ticks != null && ticks.Count > 0)
                {
                    for (int i = 0; i < ticks.Count; i++)
                    {
                        double tick = ticks[i];
                        // A tick equal to value within DoubleComparer tolerance returns value
                        // unchanged, skipping the midpoint choice.
                        if (DoubleComparer.AreClose(tick, value))
                        {
                            // Break; we don't need to do any snapping
                            return value;
                        }
                        // Closest tick below the value
                        if (DoubleComparer.LessThan(tick, value) && DoubleComparer.GreaterThan(tick, minimum))
                        {
                            // A tick below Minimum never lowers the bound, and one above Maximum
                            // never raises it. Example: Ticks {2, 5, 8}, range 0 to 10, value 6.
                            // Ticks 2 then 5 raise minimum, 8 lowers maximum, the midpoint is 6.5,
                            // and so 6 snaps to 5.
                            minimum = tick;
                        }
                        else if (DoubleComparer.GreaterThan(tick, value))
                        {
                            if (DoubleComparer.LessThan(tick, maximum))
                            {
                                maximum = tick;
                            }
                        }
                    }
                }
                else if (DoubleComparer.GreaterThan(TickFrequency, 0.0))
                {
                    // Find the two ticks that the value lines up between
                    minimum = Minimum + Math.Round((value - Minimum) / TickFrequency) * TickFrequency;
                    // With TickFrequency, minimum becomes the tick nearest value by Math.Round,
                    // which rounds halves to even, and maximum becomes the next tick, capped at
                    // Maximum. Example with range 0 to 10 and frequency 3: value 4.4 gives 3 and 6
                    // and snaps to 3; value 4.6 gives 6 and 9 and snaps to 6; value 10 gives 9 and
                    // 10 and stays 10. With no explicit Ticks and a frequency of zero or less, the
                    // result is whichever of Minimum or Maximum is nearer.
                    maximum = Math.Min(Maximum, minimum + TickFrequency);
                }

                // Find closest tick and set value to that tick
                value = DoubleComparer.GreaterThanOrClose(value, (minimum + maximum) * 0.5) ? maximum : minimum;
            }
            // Returns value untouched when IsSnapToTickEnabled is false. A value exactly at the
            // midpoint goes to the upper tick.
            return value;
        }

        /// <summary>
        /// OnThumbDragCompleted
        /// </summary>
        protected virtual void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // Only drags whose original source is a Thumb are handled here.
            Thumb thumb = e.OriginalSource as Thumb;
            if (thumb != null)
            {
                if (AutoToolTipPlacement != AutoToolTipPlacement.None)
                {
                    // Closes and discards the tooltip, so the next drag start creates a new one
                    // targeted at that drag's thumb.
                    if (this.dragToolTip != null)
                    {
                        this.dragToolTip.IsOpen = false;
                        this.dragToolTip = null;
                    }
                    // Restores the thumb's pre-drag tooltip saved in OnThumbDragStarted.
                    thumb.ToolTip = savedToolTip;
                }
            }
        }

        /// <summary>
        /// OnThumbDragStarted
        /// </summary>
        protected virtual void OnThumbDragStarted(DragStartedEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            if (thumb != null)
            {
                if (AutoToolTipPlacement != AutoToolTipPlacement.None)
                {
                    // Save the current tooltip
                    SavedToolTip = thumb.ToolTip;

                    // The tooltip is created lazily with Custom placement, so PlaceToolTip
                    // positions it relative to the thumb. An existing one is reused and keeps its
                    // PlacementTarget.
                    if (DragToolTip == null)
                    {
                        DragToolTip = new ToolTip { Placement = System.Windows.Controls.Primitives.PlacementMode.Custom, PlacementTarget = thumb, CustomPopupPlacementCallback = PlaceToolTip };
                    }

                    // Replaces the thumb's own tooltip for the length of the drag. The previous
                    // value was saved just above.
                    thumb.ToolTip = DragToolTip;

                    // The content is the formatted Value at drag start. OnThumbDragDelta does
                    // nothing here, so refreshing it during the drag is up to derived classes.
                    DragToolTip.Content = FormatThumbValue(thumb);
                    DragToolTip.IsOpen = true;

                    // Casts the tooltip's Parent to Popup after opening it, which relies on the
                    // open ToolTip being hosted in a Popup, then asks PopupAccess to reposition
                    // that popup.
                    PopupAccess.RepositionPopup((Popup)this.DragToolTip.Parent);
                }
            }
        }

        /// <summary>
        /// OnThumbDragDelta
        /// </summary>
        protected virtual void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            //do nothing
        }


        /// <summary>
        /// This is the custom popup placement callback. Offsets are relative to the thumb, and the
        /// result holds one placement or none, depending on AutoToolTipPlacement and Orientation.
        /// </summary>
        private CustomPopupPlacement[] PlaceToolTip(Size popupSize, Size targetSize, Point offset)
        {
            switch (AutoToolTipPlacement)
            {
            case AutoToolTipPlacement.TopLeft:
                if (Orientation == Orientation.Horizontal)
                {
                    // Horizontal TopLeft centres the tooltip over the thumb and lifts it by its
                    // own height. For example, a thumb 11 wide and a tooltip 40 by 20 give the
                    // offset (-14.5, -20).
                    return new CustomPopupPlacement[] { new CustomPopupPlacement(new Point((targetSize.Width - popupSize.Width) * 0.5, -popupSize.Height), PopupPrimaryAxis.Horizontal) };
                }
                // Vertical TopLeft moves the tooltip one popup width to the left, centred on the
                // thumb's height.
                return new CustomPopupPlacement[] { new CustomPopupPlacement(new Point(-popupSize.Width, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Vertical) };
            case AutoToolTipPlacement.BottomRight:
                if (Orientation == Orientation.Horizontal)
                {
                    // Horizontal BottomRight uses the same horizontal centring, with the tooltip's
                    // top edge at the thumb's bottom.
                    return new CustomPopupPlacement[] { new CustomPopupPlacement(new Point((targetSize.Width - popupSize.Width) * 0.5, targetSize.Height), PopupPrimaryAxis.Horizontal) };
                }
                // Vertical BottomRight puts the tooltip's left edge at the thumb's right side,
                // centred vertically.
                return new CustomPopupPlacement[] { new CustomPopupPlacement(new Point(targetSize.Width, (targetSize.Height - popupSize.Height) * 0.5), PopupPrimaryAxis.Vertical) };
            default:
                // Returned for None and for any other value.
                return new CustomPopupPlacement[0];
            }
        }


        /// <summary>
        /// Formats the slider's Value, not anything read from the thumb, as a culture-aware number
        /// with AutoToolTipPrecision decimals.
        /// </summary>
        internal virtual string FormatThumbValue(Thumb thumb)
        {
            // CurrentInfo is read-only, so a clone is taken before NumberDecimalDigits can change,
            // and the current culture's separators are kept.
            NumberFormatInfo numberFormatInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            // NumberDecimalDigits accepts only 0 to 99, so a precision above 99 throws here.
            numberFormatInfo.NumberDecimalDigits = AutoToolTipPrecision;
            // The "N" format adds group separators. For example, Value 1234.567 with precision 2
            // gives "1,234.57" under an English culture.
            return Value.ToString("N", numberFormatInfo);
        }


        /// <summary>
        /// Recomputes UiTicks. An explicitly set Ticks collection is copied as given; otherwise a
        /// positive TickFrequency generates evenly spaced ticks plus the end ticks that
        /// EnableSideTicks selects. TickPlacement is not consulted.
        /// </summary>
        internal void UpdateTicks()
        {
            // num is the range length, so the loop bound Minimum + num equals Maximum.
            double num = Maximum - Minimum;
            // Uses the same value-source test as SnapToTick, so both treat Ticks as explicit in
            // the same cases.
            ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this, TicksProperty);
            if (valueSource.BaseValueSource != BaseValueSource.Default || valueSource.IsCoerced)
            {
                // Makes a new DoubleCollection copy, so clearing UiTicks later does not touch
                // Ticks. EnableSideTicks is not applied to explicit ticks.
                this.UiTicks = new DoubleCollection(Ticks);
                return;
            }
            // For a frequency of zero or less, UiTicks keeps whatever it held before.
            if (TickFrequency > 0.0)
            {
                DoubleCollection doubleCollection = new DoubleCollection();
                // Adds interior ticks only, starting one step above Minimum and stopping before
                // Maximum. For example, range 0 to 10 with frequency 3 gives 3, 6, 9. If Maximum
                // is not above Minimum, nothing is added.
                for (double num2 = Minimum + TickFrequency; num2 < Minimum + num; num2 += TickFrequency)
                {
                    doubleCollection.Add(num2);
                }
                // Adds the end ticks as requested. With Both, the example becomes 0, 3, 6, 9, 10,
                // so Maximum appears even when it is not a multiple of the frequency. Any other
                // EnableSideTicks value adds neither end.
                switch (EnableSideTicks)
                {
                case SideTickVisibility.Both:
                    doubleCollection.Insert(0, Minimum);
                    doubleCollection.Add(Maximum);
                    break;
                case SideTickVisibility.Min:
                    doubleCollection.Insert(0, Minimum);
                    break;
                case SideTickVisibility.Max:
                    doubleCollection.Add(Maximum);
                    break;
                }
                // Assigns a new collection rather than editing the old one, so bindings to UiTicks
                // see a property change.
                this.UiTicks = doubleCollection;
            }
        }


        /// <summary>
        /// Called when TickPlacement becomes None. Explicit Ticks are left displayed, since only
        /// the default case clears.
        /// </summary>
        private void ClearUiTicks()
        {
            if (PropertyValueChecks.IsDefaultValue(this, TicksProperty))
            {
                // Empties the current collection before dropping it, so anything still holding
                // that instance sees it empty. UiTicks then stays null until UpdateTicks assigns a
                // new one.
                this.UiTicks.Clear();
                this.UiTicks = null;
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// Holds the thumb's ToolTip from before the latest drag start, which is restored on drag
        /// completion.
        /// </summary>
        private object savedToolTip;
        /// <summary>
        /// Created lazily on the first drag start while a placement is set, and set back to null on
        /// completion.
        /// </summary>
        private System.Windows.Controls.ToolTip dragToolTip;
        #endregion
    }
}

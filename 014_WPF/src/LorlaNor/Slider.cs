using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Reflection;
using System.Collections.Generic;
using Controls.Internal;
using LorlaNor.Automation.Peers;
using LorlaNor.Gauge;
using LorlaNor.Primitives;

namespace LorlaNor
{
    /// <summary>
    /// Represents a control that lets the user select from a range of values by moving
    /// a System.Windows.Controls.Primitives.Thumb control along a System.Windows.Controls.Primitives.Track.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=false, Feature="rename")]
    [DefaultProperty("Value")]
    [DefaultEvent("ValueChanged")]
    [TemplatePart(Name = PartTrack, Type = typeof(Track))]
    [StyleTypedProperty(Property = "RangeBarStyle", StyleTargetType = typeof(LinearRangeBar))]
    public class Slider : 
        SliderBase,
        IThemedControl
    {
        /// <summary>
        /// Identifies the RangeBarStyle dependency property
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        public static readonly DependencyProperty RangeBarStyleProperty = DependencyProperty.Register("RangeBarStyle", typeof(Style), typeof(Slider), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Gets the collection of ranges displayed in the slider.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        public RangeCollection Ranges
        {
            get
            {
                RangeCollection ret = ranges;
                if (ret == null)
                {
                    ret = ranges = new RangeCollection();
                }
                return ret;
            }
        }
        /// <summary>
        /// Gets or sets the style used for the range bar in the slider.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true, Feature="rename")]
        [Bindable(true)]
        public Style RangeBarStyle
        {
            get { return (Style)GetValue(RangeBarStyleProperty); }
            set { SetValue(RangeBarStyleProperty, value); }
        }
        const string PartTrack = "PART_Track";
        static readonly RoutedCommand minimizeValue;
        static readonly RoutedCommand maximizeValue;
        FrameworkElement trackContainer;
        RangeCollection ranges;
        Track track;
        static Slider()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Slider), new FrameworkPropertyMetadata(typeof(Slider)));

            RangeBase.MinimumProperty.OverrideMetadata(typeof(Slider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            RangeBase.MaximumProperty.OverrideMetadata(typeof(Slider), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            RangeBase.ValueProperty.OverrideMetadata(typeof(Slider), new FrameworkPropertyMetadata(0.0 , FrameworkPropertyMetadataOptions.AffectsMeasure));
            SliderBase.IsDirectionReversedProperty.OverrideMetadata(typeof(Slider), new FrameworkPropertyMetadata(
                delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                Slider slider = (Slider)d;
                if (slider.track == null)
                {
                    return;
                }
                slider.track.InvalidateArrange();
            }));
            maximizeValue = new RoutedCommand("MaximizeValue", typeof (Slider));
            minimizeValue = new RoutedCommand("MinimizeValue", typeof(Slider));
            RegisterCommandHandlers();
        }
        /// <summary>
        /// Identifies the RoutedCommand MinimizeValue.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "rename")]
        public static RoutedCommand MinimizeValue
        {
            get
            {
                return minimizeValue;
            }
        }
        /// <summary>
        /// Identifies the RoutedCommand MaximizeValue.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, Feature = "rename")]
        public static RoutedCommand MaximizeValue
        {
            get
            {
                return maximizeValue;
            }
        }
        internal FrameworkElement TrackContainer
        {
            get { return trackContainer; }
            set { trackContainer = value; }
        }

        internal Track Track
        {
            get { return track; }
            set { track = value; }
        }
        private static void RegisterCommandHandlers()
        {
            CommandHelper.AddInputBinding(typeof(Slider), minimizeValue, new ExecutedRoutedEventHandler(OnMinimizeValue), Key.Home);
            CommandHelper.AddInputBinding(typeof(Slider), maximizeValue, new ExecutedRoutedEventHandler(OnMaximizeValue), Key.End);
        }
        private static void OnMaximizeValue(object target, ExecutedRoutedEventArgs e)
        {
            Slider slider = target as Slider;
            if (slider != null)
            {
                slider.OnMaximizeValue();
            }
        }
        private static void OnMinimizeValue(object target, ExecutedRoutedEventArgs e)
        {
            Slider slider = target as Slider;
            if (slider != null)
            {
                slider.OnMinimizeValue();
            }
        }

        private void MoveToNextTick(double direction)
        {

            if (direction != 0)
            {
                double value = Value;
                double newValue = this.SnapToTick(Math.Max(Minimum, Math.Min(Maximum, value + direction)));
                bool increase = direction > 0;

                // After SnapToTick, we may get rounding here and there, esp with float or decimal type.                                            
                // if move towards max and new value (after conversion) is smaller than old value or equal (aka no change)                 
                // set value to old value + 1 (aka next tick).                                                                             
                // and vice versa.
                if (newValue == value && ((increase && value != Maximum) || (!increase && value != Minimum)))
                {
                    DoubleCollection ticks = null;
                    ValueSource ts = DependencyPropertyHelper.GetValueSource(this, TicksProperty);
                    if ((ts.BaseValueSource != BaseValueSource.Default) || ts.IsCoerced)
                        ticks = Ticks;
                    if (ticks != null && ticks.Count > 0)
                    {
                        for (int index = 0; index < ticks.Count; index++)
                        {
                            // Look for the nearest tick beyond our Value in the direction of movement
                            double tick = ticks[index];

                            if ((increase && DoubleComparer.GreaterThan(tick, value) && (DoubleComparer.LessThan(tick, newValue) || newValue == value))
                                || (!increase && DoubleComparer.LessThan(tick, value) && (DoubleComparer.GreaterThan(tick, newValue) || newValue == value)))
                                newValue = tick;
                        }
                    }
                    else if (DoubleComparer.GreaterThan(TickFrequency, 0.0))
                    {
                        // if there is no Ticks specified, we will use TickFrequency to determine how much to slide
                        double nextInterval = Math.Round((value - Minimum) / TickFrequency);
                        if (increase)
                            nextInterval++;
                        else
                            nextInterval--;
                        newValue = Minimum + nextInterval * TickFrequency;
                    }
                }

                if (newValue != value)
                    Value = newValue;
            }
        }
        /// <summary>
        /// Builds the visual tree for the System.Windows.Controls.Slider control when
        /// a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            track = this.GetTemplateChild(PartTrack) as Track;
            if (track != null)
            {
                BindingHelper.BindTwoWay(this, DelayProperty, track.DecreaseRepeatButton, System.Windows.Controls.Primitives.RepeatButton.DelayProperty);
                BindingHelper.BindTwoWay(this, IntervalProperty, track.DecreaseRepeatButton, System.Windows.Controls.Primitives.RepeatButton.IntervalProperty);
                BindingHelper.BindTwoWay(this, DelayProperty, track.IncreaseRepeatButton, System.Windows.Controls.Primitives.RepeatButton.DelayProperty);
                BindingHelper.BindTwoWay(this, IntervalProperty, track.IncreaseRepeatButton, System.Windows.Controls.Primitives.RepeatButton.IntervalProperty);
                BindingHelper.BindTwoWay(this, RangeBase.MinimumProperty, track, Track.MinimumProperty);
                BindingHelper.BindTwoWay(this, RangeBase.MaximumProperty, track, Track.MaximumProperty);
                BindingHelper.BindTwoWay(this, RangeBase.ValueProperty, track, Track.ValueProperty);
                BindingHelper.BindTwoWay(this, SliderBase.OrientationProperty, track, Track.OrientationProperty);
                BindingHelper.BindTwoWay(this, SliderBase.IsDirectionReversedProperty, track, Track.IsDirectionReversedProperty);
            }
            Visual visual = this.GetVisualChild(0);
            if(visual != null)
            {
                IList<SliderTickBar> tickBars = new List<SliderTickBar>();
                VisualTreeFinder.CollectDescendants<SliderTickBar>(visual, tickBars);
                foreach(SliderTickBar bar in tickBars)
                {
                    BindingHelper.BindTwoWay(this, RangeBase.MinimumProperty, bar, SliderTickBar.MinimumProperty);
                    BindingHelper.BindTwoWay(this, RangeBase.MaximumProperty, bar, SliderTickBar.MaximumProperty);
                    BindingHelper.BindTwoWay(this, SliderBase.UiTicksProperty, bar, ItemsControl.ItemsSourceProperty);
                    BindingHelper.BindTwoWay(this, SliderBase.OrientationProperty, bar, SliderTickBar.OrientationProperty);
                    BindingHelper.BindTwoWay(this, SliderBase.IsDirectionReversedProperty, bar, SliderTickBar.IsDirectionReversedProperty);

                    if (track != null)
                    {
                        if (DependencyPropertyHelper.GetValueSource(bar, SliderTickBar.ReservedSpaceProperty).BaseValueSource == BaseValueSource.Default)
                        {
                            bar.SetBinding(LorlaNor.Primitives.SliderTickBar.ReservedSpaceProperty, new Binding
                            {
                                Source = track.Thumb,
                                Path = (this.Orientation == Orientation.Horizontal) ? new PropertyPath(Slider.ActualWidthProperty) : new PropertyPath(Slider.ActualHeightProperty)
                            });
                        }
                    }
                }
            }
            if (DragToolTip != null)
            {
                DragToolTip.PlacementTarget = (track != null) ? track.Thumb as UIElement : null;
            }
            base.OnApplyTemplate();
        }
        /// <summary>
        /// Occurred when the element is being initialized.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ThemeHelper.EnsureThemeRegistered(this);
        }
        /// <summary>
        /// Creates a System.Windows.Automation.Peers.AutomationPeer for this System.Windows.Controls.Slider.
        /// </summary>
        /// <returns>
        /// The System.Windows.Automation.Peers.AutomationPeer for this System.Windows.Controls.Slider.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SliderAutomationPeer(this);
        }
        /// <summary>
        /// Occurs when shortcut keys that decrease the System.Windows.Controls.Slider are
        /// pressed. Decreases the value of a System.Windows.Controls.Slider control by
        /// an amount equal to the largest tick mark delta.
        /// </summary>
        protected override void OnDecreaseLarge()
        {
            MoveToNextTick(-LargeChange);
        }
        /// <summary>
        /// Occurs when shortcut keys that decrease the System.Windows.Controls.Slider are
        /// pressed. Decreases the value of a System.Windows.Controls.Slider control by
        /// the value of System.Windows.Controls.Slider.SmallChange.
        /// </summary>
        protected override void OnDecreaseSmall()
        {
            MoveToNextTick(-SmallChange);
        }
        /// <summary>
        /// Occurs when shortcut keys that increase the System.Windows.Controls.Slider are
        /// pressed. Increases the value of a System.Windows.Controls.Slider control by
        /// an amount equal to the largest tick mark delta.
        /// </summary>
        protected override void OnIncreaseLarge()
        {
            MoveToNextTick(LargeChange);
        }
        /// <summary>
        /// Occurs when shortcut keys that increase the System.Windows.Controls.Slider are
        /// pressed. Increases the value of a System.Windows.Controls.Slider control by
        /// the value of System.Windows.Controls.Slider.SmallChange.
        /// </summary>
        protected override void OnIncreaseSmall()
        {
            MoveToNextTick(SmallChange);
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
        }

        /// <summary>
        /// Called when the MaximizeValue command is received.
        /// </summary>
        protected virtual void OnMaximizeValue()
        {
            Value = Maximum;
        }
        /// <summary>
        /// Called when the MinimizeValue command is received.
        /// </summary>
        protected virtual void OnMinimizeValue()
        {
            Value = Minimum;
        }
        /// <summary>
        /// Occurs before the System.Windows.UIElement.MouseLeftButtonDown event that occurs
        /// when the left mouse button is pressed while the mouse pointer is over a System.Windows.Controls.Slider
        /// control.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (this.IsMoveToPointEnabled)
            {
                if (track != null)
                {
                    if (track.Thumb != null)
                    {
                        if (!track.Thumb.IsMouseOver)
                        {
                            Point ptMouse = e.MouseDevice.GetPosition(track);
                            double value = track.ValueFromPoint(ptMouse);
                            if (DoubleComparer.IsFinite(value))
                            {
                                UpdateValueBasedOnPoint(value);
                            }
                            e.Handled = true;
                        }
                    }
                }
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
        /// <summary>
        /// Invoked when the System.Windows.Controls.Primitives.Thumb of a System.Windows.Controls.Slider
        /// control is dragged.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            if (track != null)
            {
                if (thumb == track.Thumb)
                {
                    double value = Value + track.ValueFromDistance(e.HorizontalChange, e.VerticalChange);
                    if (DoubleComparer.IsFinite(value))
                    {
                        UpdateValueBasedOnPoint(value);
                    }
                    if(AutoToolTipPlacement != AutoToolTipPlacement.None)
                    {
                        if (DragToolTip == null)
                        {
                            DragToolTip = new System.Windows.Controls.ToolTip();
                        }
                        DragToolTip.Content = FormatThumbValue(thumb);
                        if (thumb.ToolTip != DragToolTip)
                        {
                            thumb.ToolTip = DragToolTip;
                        }
                        if (!DragToolTip.IsOpen)
                        {
                            DragToolTip.IsOpen = true;
                        }
                        PopupAccess.RepositionPopup(DragToolTip.Parent as System.Windows.Controls.Primitives.Popup);
                    }
                }
            }
        }
        void UpdateValueBasedOnPoint(double value)
        {
            double d = SnapToTick(value);
            if (d != this.Value)
            {
                this.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, d));
            }
        }
    }
}

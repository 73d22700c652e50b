/*
 * A slider with two bounds, RangeStart and RangeEnd, which coercion callbacks keep inside
 * Minimum..Maximum and in order. Each change re-coerces the other bound and then raises a bubbling
 * routed event with the old and new values. Pointer input comes through the template's RangeTrack:
 * dragging its left or right thumb moves one bound, and the middle thumb shifts both. A click in a
 * repeat-button area can jump a bound to the clicked point. Keyboard and repeat steps from
 * SliderBase go through MoveRangeStart and MoveRangeEnd, which step on to the next tick when
 * snapping would cancel the move.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Controls.Internal;
using LorlaNor.Automation.Peers;

namespace LorlaNor
{
    [StyleTypedProperty(Property = "MiddleThumbStyle", StyleTargetType = typeof(Thumb))]
    [TemplatePart(Name = "PART_Track", Type = typeof(RangeSlider))]
    public class RangeSlider : SliderBase, IThemedControl
    {
        /// <summary>
        /// Set only in OnApplyTemplate and null until then, or when the template has no PART_Track
        /// of this type. FormatThumbValue and the drag and delta helpers dereference it directly.
        /// </summary>
        private LorlaNor.Primitives.RangeTrack track;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty RangeStartProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty RangeEndProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly RoutedEvent RangeStartChangedEvent;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly RoutedEvent RangeEndChangedEvent;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty MiddleThumbStyleProperty;

        static RangeSlider()
        {
            MiddleThumbStyleProperty = DependencyProperty.Register("MiddleThumbStyle", typeof(Style), typeof(RangeSlider), new FrameworkPropertyMetadata(null));
            // RangeEnd binds two-way by default, so user drags flow back to bound sources. Its
            // value is validated by SliderBase.IsValidTickFrequency, and then coerced by the
            // second delegate below.
            RangeEndProperty = DependencyProperty.Register("RangeEnd", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                RangeSlider rs = (RangeSlider)d;
                double oldValue = (double)e.OldValue;
                double rangeEnd = rs.RangeEnd;
                // Re-coercing RangeStart lets a start that was held back by the old end reach its
                // requested base value. Example: start set to 9 while end is 8 gives start 8; when
                // end moves to 10, start becomes 9.
                rs.CoerceValue(RangeSlider.RangeStartProperty);
                rs.OnRangeEndChanged(oldValue, rangeEnd);
            }, delegate (DependencyObject d, object value)
            {
                // Maximum is checked first, and only a value already within Maximum is raised to
                // RangeStart. Example: with Maximum 10 and RangeStart 3, 12 becomes 10, 1 becomes
                // 3, and 5 stays 5.
                RangeSlider rs = (RangeSlider)d;
                double num = (double)value;
                if (num > rs.Maximum)
                {
                    num = rs.Maximum;
                }
                else if (num < rs.RangeStart)
                {
                    num = rs.RangeStart;
                }
                return num;
            }), new ValidateValueCallback(SliderBase.IsValidTickFrequency));
            RangeStartProperty = DependencyProperty.Register("RangeStart", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                RangeSlider rs = (RangeSlider)d;
                double oldValue = (double)e.OldValue;
                double rangeStart = rs.RangeStart;
                // Mirror of the RangeEnd callback: RangeEnd is re-coerced before the event is
                // raised, so handlers see both bounds already settled.
                rs.CoerceValue(RangeSlider.RangeEndProperty);
                rs.OnRangeStartChanged(oldValue, rangeStart);
            }, delegate (DependencyObject d, object value)
            {
                // Minimum is checked first, and then the value is capped at RangeEnd. Example:
                // with Minimum 0 and RangeEnd 7, -2 becomes 0 and 9 becomes 7.
                RangeSlider rs = (RangeSlider)d;
                double num = (double)value;
                if (num < rs.Minimum)
                {
                    num = rs.Minimum;
                }
                else if (num > rs.RangeEnd)
                {
                    num = rs.RangeEnd;
                }
                return num;
            }), new ValidateValueCallback(SliderBase.IsValidTickFrequency));
            // Points the default style key at RangeSlider, so the theme's RangeSlider style is
            // used instead of the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(typeof(RangeSlider)));
            RangeStartChangedEvent = EventManager.RegisterRoutedEvent("RangeStartChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(RangeSlider));
            RangeEndChangedEvent = EventManager.RegisterRoutedEvent("RangeEndChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(RangeSlider));
        }

        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public double RangeStart { get { return (double)GetValue(RangeStartProperty); } set { SetValue(RangeStartProperty, value); } }

        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public double RangeEnd { get { return (double)GetValue(RangeEndProperty); } set { SetValue(RangeEndProperty, value); } }

        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public Style MiddleThumbStyle { get { return (Style)GetValue(MiddleThumbStyleProperty); } set { SetValue(MiddleThumbStyleProperty, value); } }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public event RoutedPropertyChangedEventHandler<double> RangeStartChanged { add { AddHandler(RangeStartChangedEvent, value); } remove { RemoveHandler(RangeStartChangedEvent, value); } }

        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public event RoutedPropertyChangedEventHandler<double> RangeEndChanged { add { AddHandler(RangeEndChangedEvent, value); } remove { RemoveHandler(RangeEndChangedEvent, value); } }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RangeSliderAutomationPeer(this);
        }

        internal override string FormatThumbValue(Thumb thumb)
        {
            // The current format info is cloned before NumberDecimalDigits is changed, because the
            // culture's own instance may be read-only.
            NumberFormatInfo numberFormatInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormatInfo.NumberDecimalDigits = AutoToolTipPrecision;
            // A left thumb shows RangeStart and a right thumb shows RangeEnd. Any other thumb,
            // such as the middle one, shows both. Example: with precision 1, bounds 2 and 7.5 give
            // "2.0..7.5" under a culture using a period as the decimal point.
            if (thumb == track.LeftThumb)
            {
                return RangeStart.ToString("N", numberFormatInfo);
            }
            if (thumb == track.RightThumb)
            {
                return RangeEnd.ToString("N", numberFormatInfo);
            }
            return string.Format("{0}..{1}",
                RangeStart.ToString("N", numberFormatInfo),
                RangeEnd.ToString("N", numberFormatInfo));
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            // The thumb that raised the drag decides which bound or bounds move.
            Thumb thumb = (Thumb)e.OriginalSource;
            if (thumb != null && track != null)
            {
                if (thumb == track.RightThumb)
                {
                    OnRightThumbDragDelta(e);
                }
                else if (thumb == track.LeftThumb)
                {
                    OnLeftThumbDragDelta(e);
                }
                else if (thumb == track.MiddleThumb)
                {
                    OnMiddleThumbDragDelta(e);
                }
                // Tooltips are shown only for the track's own thumbs, not for other thumbs whose
                // drag events bubble up here.
                if (thumb == track.LeftThumb || thumb == track.RightThumb || thumb == track.MiddleThumb)
                {
                    if (AutoToolTipPlacement != AutoToolTipPlacement.None)
                    {
                        // One ToolTip is created lazily and reused. It is attached to whichever
                        // thumb is currently dragged, and its text is refreshed on every delta.
                        if (DragToolTip == null)
                        {
                            DragToolTip = new ToolTip();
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
                        // The popup is repositioned on each delta, because the thumb it belongs to
                        // has moved.
                        PopupAccess.RepositionPopup((Popup)DragToolTip.Parent);
                    }
                }
            }
        }

        protected virtual void OnRightThumbDragDelta(DragDeltaEventArgs e)
        {
            // The track converts the pixel movement into a value change that is added to the
            // current end. A non-finite sum is dropped, and the end is left as it was.
            double num = RangeEnd + track.DeltaToValue(e.HorizontalChange, e.VerticalChange);
            if (DoubleComparer.IsFinite(num))
            {
                UpdateRangeEnd(num);
            }
        }

        protected virtual void OnLeftThumbDragDelta(DragDeltaEventArgs e)
        {
            double num = RangeStart + track.DeltaToValue(e.HorizontalChange, e.VerticalChange);
            if (DoubleComparer.IsFinite(num))
            {
                UpdateRangeStart(num);
            }
        }

        protected virtual void OnMiddleThumbDragDelta(DragDeltaEventArgs e)
        {
            // Both bounds are shifted by one value delta, so the range keeps its width unless a
            // limit or tick snapping alters it.
            double num = track.DeltaToValue(e.HorizontalChange, e.VerticalChange);
            double num2 = RangeStart + num;
            double num3 = RangeEnd + num;
            // When start would pass Minimum, start is pinned at Minimum and end moves by the same
            // amount. Example: with Minimum 0, start 2, end 5 and delta -4, the result is start 0
            // and end 3.
            if (num2 < Minimum)
            {
                double num4 = RangeStart - Minimum;
                num2 = RangeStart - num4;
                num3 = RangeEnd - num4;
            }
            // This uses the current bounds rather than the candidates from the previous branch.
            // Example: with Maximum 10, start 6, end 9 and delta +3, the result is end 10 and
            // start 7.
            if (num3 > Maximum)
            {
                double num5 = RangeEnd - Maximum;
                num3 = RangeEnd - num5;
                num2 = RangeStart - num5;
            }
            if (DoubleComparer.IsFinite(num) && num2 >= Minimum && num3 <= Maximum)
            {
                // When moving up, end is raised first so that UpdateRangeStart and coercion do not
                // clamp the new start to the old end. When moving down, start is lowered first for
                // the same reason. The final end update then catches any remaining change.
                if (num > 0.0)
                {
                    UpdateRangeEnd(num3);
                }
                UpdateRangeStart(num2);
                UpdateRangeEnd(num3);
            }
        }

        private void UpdateRangeEnd(double value)
        {
            // Snapping happens before the comparison, so a move that snaps back to the current end
            // sets nothing. The value is then clamped to RangeStart..Maximum.
            double num = SnapToTick(value);
            if (num != RangeEnd)
            {
                RangeEnd = Math.Max(RangeStart, Math.Min(Maximum, num));
            }
        }

        private void UpdateRangeStart(double value)
        {
            // Snaps, then clamps to Minimum..RangeEnd. A value that snaps to the current start
            // sets nothing and raises no event.
            double num = SnapToTick(value);
            if (num != RangeStart)
            {
                RangeStart = Math.Max(Minimum, Math.Min(RangeEnd, num));
            }
        }

        protected override void OnDecreaseLarge()
        {
            // A large decrease moves only RangeStart down, so the range widens toward Minimum.
            // OnIncreaseLarge widens it toward Maximum.
            MoveRangeStart(0.0 - LargeChange);
        }

        protected override void OnIncreaseSmall()
        {
            // Which thumb counts as focused is read from the track through FocusManager. This
            // decides whether one bound moves or the whole range shifts.
            IInputElement focusedElement = FocusManager.GetFocusedElement(track);
            if (track != null && track.RightThumb != null && focusedElement == track.RightThumb)
            {
                MoveRangeEnd(SmallChange);
                return;
            }
            if (track != null && track.LeftThumb != null && focusedElement == track.LeftThumb)
            {
                MoveRangeStart(SmallChange);
                return;
            }
            // With neither thumb focused, both bounds shift. The step is cut so that end stops at
            // Maximum: with Maximum 10, end 9.5 and SmallChange 1, both bounds move by 0.5. End
            // moves first so start is not clamped by the old end.
            double num = SmallChange;
            if (RangeEnd + SmallChange > Maximum)
            {
                num = Maximum - RangeEnd;
            }
            MoveRangeEnd(num);
            MoveRangeStart(num);
        }

        protected override void OnDecreaseSmall()
        {
            IInputElement focusedElement = FocusManager.GetFocusedElement(track);
            if (track != null && track.RightThumb != null && focusedElement == track.RightThumb)
            {
                MoveRangeEnd(0.0 - SmallChange);
                return;
            }
            if (track != null && track.LeftThumb != null && focusedElement == track.LeftThumb)
            {
                MoveRangeStart(0.0 - SmallChange);
                return;
            }
            // Mirror of the increase case. With Minimum 0, start 0.3 and SmallChange 1, both
            // bounds move down by 0.3, start first.
            double num = SmallChange;
            if (RangeStart - SmallChange < Minimum)
            {
                num = RangeStart - Minimum;
            }
            MoveRangeStart(0.0 - num);
            MoveRangeEnd(0.0 - num);
        }

        protected override void OnIncreaseLarge()
        {
            MoveRangeEnd(LargeChange);
        }

        private void MoveRangeEnd(double delta)
        {
            if (delta != 0.0)
            {
                double rangeEnd = RangeEnd;
                // Clamped to RangeStart..Maximum and then snapped. The result is not clamped again
                // here, but RangeEnd coercion still keeps it in range.
                double num = Math.Max(RangeStart, Math.Min(Maximum, rangeEnd + delta));
                num = SnapToTick(num);
                bool flag = delta > 0.0;
                // The fallback runs only when snapping cancelled the move and end is not already
                // at the limit it is heading for: Maximum when moving up, RangeStart when moving
                // down.
                if (num == rangeEnd && (!flag || rangeEnd != Maximum) && (flag || rangeEnd != RangeStart))
                {
                    DoubleCollection doubleCollection = null;
                    ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this, TicksProperty);
                    // An explicit Ticks collection is used only when it has a non-default value
                    // source or is coerced. Otherwise TickFrequency decides the step.
                    if (valueSource.BaseValueSource != BaseValueSource.Default || valueSource.IsCoerced)
                    {
                        doubleCollection = Ticks;
                    }
                    if (doubleCollection != null && doubleCollection.Count > 0)
                    {
                        for (int num2 = 0; num2 < doubleCollection.Count; num2++)
                        {
                            double num3 = doubleCollection[num2];
                            // The loop finds the nearest tick beyond the old end in the direction
                            // of travel, whatever the list order. Example: with ticks {1, 5, 3},
                            // end 2 and moving up, 1 is skipped, 5 is taken, then 3 replaces it,
                            // giving 3.
                            if ((flag && DoubleComparer.GreaterThan(num3, rangeEnd) && (DoubleComparer.LessThan(num3, num) || num == rangeEnd)) || (!flag && DoubleComparer.LessThan(num3, rangeEnd) && (DoubleComparer.GreaterThan(num3, num) || num == rangeEnd)))
                            {
                                num = num3;
                            }
                        }
                    }
                    else if (DoubleComparer.GreaterThan(TickFrequency, 0.0))
                    {
                        // Ticks are counted from RangeStart. Example: with start 0, end 4,
                        // frequency 2 and delta +0.5 snapped back to 4, the index is round(4/2) =
                        // 2, becomes 3, and end is set to 6.
                        double num4 = Math.Round((rangeEnd - RangeStart) / TickFrequency);
                        num4 = (flag ? (num4 + 1.0) : (num4 - 1.0));
                        num = RangeStart + num4 * TickFrequency;
                    }
                }
                // Assigning only on a real change avoids an extra coercion pass and a
                // RangeEndChanged event.
                if (num != rangeEnd)
                {
                    RangeEnd = num;
                }
            }
        }

        private void MoveRangeStart(double delta)
        {
            if (delta != 0.0)
            {
                double rangeStart = RangeStart;
                double num = Math.Max(Minimum, Math.Min(RangeEnd, rangeStart + delta));
                num = SnapToTick(num);
                bool flag = delta > 0.0;
                // Same fallback as MoveRangeEnd, with the limits Minimum when moving down and
                // RangeEnd when moving up.
                if (num == rangeStart && (!flag || rangeStart != RangeEnd) && (flag || rangeStart != Minimum))
                {
                    DoubleCollection doubleCollection = null;
                    ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this, TicksProperty);
                    if (valueSource.BaseValueSource != BaseValueSource.Default || valueSource.IsCoerced)
                    {
                        doubleCollection = Ticks;
                    }
                    if (doubleCollection != null && doubleCollection.Count > 0)
                    {
                        for (int num2 = 0; num2 < doubleCollection.Count; num2++)
                        {
                            double num3 = doubleCollection[num2];
                            if ((flag && DoubleComparer.GreaterThan(num3, rangeStart) && (DoubleComparer.LessThan(num3, num) || num == rangeStart)) || (!flag && DoubleComparer.LessThan(num3, rangeStart) && (DoubleComparer.GreaterThan(num3, num) || num == rangeStart)))
                            {
                                num = num3;
                            }
                        }
                    }
                    else if (DoubleComparer.GreaterThan(TickFrequency, 0.0))
                    {
                        // Ticks are counted from Minimum. Example: with Minimum 0, start 4,
                        // frequency 2 and delta -0.5 snapped back to 4, the index 2 becomes 1, and
                        // start is set to 2.
                        double num4 = Math.Round((rangeStart - Minimum) / TickFrequency);
                        num4 = (flag ? (num4 + 1.0) : (num4 - 1.0));
                        num = Minimum + num4 * TickFrequency;
                    }
                }
                if (num != rangeStart)
                {
                    RangeStart = num;
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The theme is registered before the base class raises Initialized, so style lookup
            // can find it.
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (IsMoveToPointEnabled && track != null)
            {
                // The click position and the repeat buttons' layout slots are compared in the
                // track's coordinate space.
                Point position = e.MouseDevice.GetPosition(track);
                if (track.DecreaseRepeatButton != null)
                {
                    Rect layoutSlot = LayoutInformation.GetLayoutSlot(track.DecreaseRepeatButton);
                    // A press in the area below the range moves RangeStart to the clicked value.
                    // Marking it handled also marks the paired bubbling press, so the repeat
                    // button there does not also step.
                    if (layoutSlot.Contains(position))
                    {
                        double num = track.PointToValue(position);
                        if (DoubleComparer.IsFinite(num))
                        {
                            UpdateRangeStart(num);
                        }
                        e.Handled = true;
                    }
                }
                // The increase area is checked only when the decrease area did not take the press,
                // so at most one bound moves per click.
                if (!e.Handled && track.IncreaseRepeatButton != null)
                {
                    Rect layoutSlot2 = LayoutInformation.GetLayoutSlot(track.IncreaseRepeatButton);
                    if (layoutSlot2.Contains(position))
                    {
                        double num2 = track.PointToValue(position);
                        if (DoubleComparer.IsFinite(num2))
                        {
                            UpdateRangeEnd(num2);
                        }
                        e.Handled = true;
                    }
                }
            }
            // The base handler still runs, even when a bound was moved here.
            base.OnPreviewMouseLeftButtonDown(e);
        }

        public override void OnApplyTemplate()
        {
            track = (GetTemplateChild("PART_Track") as LorlaNor.Primitives.RangeTrack);
            if (track != null)
            {
                // Two-way bindings make the track's bounds and layout properties follow the
                // slider, and let track-side changes flow back.
                BindingHelper.BindTwoWay(this, System.Windows.Controls.Primitives.RangeBase.MinimumProperty, track, LorlaNor.Primitives.RangeTrack.MinimumProperty);
                BindingHelper.BindTwoWay(this, System.Windows.Controls.Primitives.RangeBase.MaximumProperty, track, LorlaNor.Primitives.RangeTrack.MaximumProperty);
                BindingHelper.BindTwoWay(this, RangeStartProperty, track, LorlaNor.Primitives.RangeTrack.RangeStartProperty);
                BindingHelper.BindTwoWay(this, RangeEndProperty, track, LorlaNor.Primitives.RangeTrack.RangeEndProperty);
                BindingHelper.BindTwoWay(this, OrientationProperty, track, LorlaNor.Primitives.RangeTrack.OrientationProperty);
                BindingHelper.BindTwoWay(this, IsDirectionReversedProperty, track, LorlaNor.Primitives.RangeTrack.IsDirectionReversedProperty);
                BindingHelper.BindTwoWay(this, SliderBase.DelayProperty, track.DecreaseRepeatButton, RepeatButton.DelayProperty);
                BindingHelper.BindTwoWay(this, SliderBase.IntervalProperty, track.DecreaseRepeatButton, RepeatButton.IntervalProperty);
                BindingHelper.BindTwoWay(this, SliderBase.DelayProperty, track.IncreaseRepeatButton, RepeatButton.DelayProperty);
                BindingHelper.BindTwoWay(this, SliderBase.IntervalProperty, track.IncreaseRepeatButton, RepeatButton.IntervalProperty);
            }
            // Every SliderTickBar anywhere under the template root is bound to the slider's range,
            // tick list, orientation and direction.
            Visual visualChild = GetVisualChild(0);
            if (visualChild != null)
            {
                IList<LorlaNor.Primitives.SliderTickBar> list = new List<LorlaNor.Primitives.SliderTickBar>();
                VisualTreeFinder.CollectDescendants<LorlaNor.Primitives.SliderTickBar>(visualChild, list);
                using (IEnumerator<LorlaNor.Primitives.SliderTickBar> enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        LorlaNor.Primitives.SliderTickBar current = enumerator.Current;
                        BindingHelper.BindTwoWay(this, System.Windows.Controls.Primitives.RangeBase.MinimumProperty, current, LorlaNor.Primitives.SliderTickBar.MinimumProperty);
                        BindingHelper.BindTwoWay(this, System.Windows.Controls.Primitives.RangeBase.MaximumProperty, current, LorlaNor.Primitives.SliderTickBar.MaximumProperty);
                        BindingHelper.BindTwoWay(this, SliderBase.UiTicksProperty, current, ItemsControl.ItemsSourceProperty);
                        BindingHelper.BindTwoWay(this, SliderBase.OrientationProperty, current, LorlaNor.Primitives.SliderTickBar.OrientationProperty);
                        BindingHelper.BindTwoWay(this, SliderBase.IsDirectionReversedProperty, current, LorlaNor.Primitives.SliderTickBar.IsDirectionReversedProperty);
                        // Only when the template left ReservedSpace unset, it is bound to the left
                        // thumb's width or height. Orientation is read once here, so the chosen
                        // path matches the orientation at the time the template is applied.
                        if (DependencyPropertyHelper.GetValueSource(current, LorlaNor.Primitives.SliderTickBar.ReservedSpaceProperty).BaseValueSource == BaseValueSource.Default && track != null)
                        {
                            Binding binding = new Binding();
                            binding.Source = track.LeftThumb;
                            binding.Path = ((Orientation == Orientation.Horizontal) ? new PropertyPath(FrameworkElement.ActualWidthProperty) : new PropertyPath(FrameworkElement.ActualHeightProperty));
                            Binding binding2 = binding;
                            current.SetBinding(LorlaNor.Primitives.SliderTickBar.ReservedSpaceProperty, binding2);
                        }
                    }
                }
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// This is called from the RangeStart change callback after RangeEnd has been re-coerced.
        /// Overrides that skip the base call stop the routed event.
        /// </summary>
        protected virtual void OnRangeStartChanged(double oldRangeStart, double newRangeStart)
        {
            RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs = new RoutedPropertyChangedEventArgs<double>(oldRangeStart, newRangeStart);
            routedPropertyChangedEventArgs.RoutedEvent = RangeStartChangedEvent;
            RaiseEvent(routedPropertyChangedEventArgs);
        }

        /// <summary>
        /// Raised after RangeStart has been re-coerced, with the old value taken from the property
        /// change and the new one read from the property.
        /// </summary>
        protected virtual void OnRangeEndChanged(double oldRangeEnd, double newRangeEnd)
        {
            RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs = new RoutedPropertyChangedEventArgs<double>(oldRangeEnd, newRangeEnd);
            routedPropertyChangedEventArgs.RoutedEvent = RangeEndChangedEvent;
            RaiseEvent(routedPropertyChangedEventArgs);
        }
    }
}

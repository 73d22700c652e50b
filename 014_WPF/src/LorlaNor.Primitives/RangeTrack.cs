/*
 * Lays out a slider track with two end thumbs, a draggable middle thumb between them and two
 * repeat buttons filling the space outside the selected range, and converts pointer positions back
 * into values. Measuring sizes the track from the end thumbs. Arranging first computes five
 * lengths along the track from Minimum, Maximum, RangeStart, RangeEnd and the left thumb's desired
 * size, clamps them, then places each part for the orientation and direction. Arranging also
 * stores the value-per-pixel ratio and one thumb's center, which DeltaToValue and PointToValue
 * read afterwards, so those conversions reflect the most recent arrange pass. The five parts are
 * held in a compacted visual-child array maintained by the part setters.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Controls.Internal;

namespace LorlaNor.Primitives
{
    /// <summary>
    /// Presents page tracking and controls for the RangeSlider control.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class RangeTrack : FrameworkElement
    {

        /// <summary>
        /// Registers every dependency property of the track; value changes on all of them except
        /// Orientation trigger a new arrange pass, so the parts are repositioned without being
        /// measured again.
        /// </summary>
        static RangeTrack()
        {
            IsDirectionReversedProperty = DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(RangeTrack), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));
            // Minimum and Maximum reuse the RangeBase property identifiers through AddOwner rather
            // than registering new ones, with track-specific defaults of 0 and 1.
            MinimumProperty = RangeBase.MinimumProperty.AddOwner(typeof(RangeTrack), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));
            MaximumProperty = RangeBase.MaximumProperty.AddOwner(typeof(RangeTrack), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange));
            // Orientation changes the axis the thumbs are measured along, so it invalidates
            // measure, not only arrange; IsValidOrientation rejects values outside the two defined
            // members.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RangeTrack), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure), new ValidateValueCallback(IsValidOrientation));
            // RangeStart and RangeEnd bind two-way by default, so a binding to them writes back
            // without an explicit Mode.
            RangeStartProperty = DependencyProperty.Register("RangeStart", typeof(Double), typeof(RangeTrack), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            RangeEndProperty = DependencyProperty.Register("RangeEnd", typeof(Double), typeof(RangeTrack), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            // Adds a change callback for IsEnabled on this type only, keeping the inherited
            // default value.
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(RangeTrack), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnIsEnabledChanged)));
        }


        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsDirectionReversedProperty;

        /// <summary>
        /// Gets or sets a Boolean value that indicates whether to reverse the track and the value change direction.
        /// </summary>
        /// <returns>
        /// true to reverse the track; false to display the track normally. The default value is false.
        /// </returns>
        [Bindable(true)]
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool IsDirectionReversed
        {
            get { return (bool)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, value); }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MinimumProperty;

        /// <summary>
        /// Gets or sets the minimum Slider value.
        /// </summary>
        /// <returns>
        /// The minimum Slider value. The default value is 0.
        /// </returns>
        [Bindable(true)]
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MaximumProperty;

        /// <summary>
        /// Gets or sets the maximum Slider value.
        /// </summary>
        /// <returns>
        /// The maximum Slider value. The default value is 1.
        /// </returns>
        [Bindable(true)]
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty OrientationProperty;

        /// <summary>
        /// Gets or sets a value that indicates the orientation of Slider.
        /// </summary>
        /// <returns>
        /// One of the enumeration values that specifies the orientation of Slider. The default value is Horizontal.
        /// </returns>
        [Bindable(true)]
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Read by GetPositionSizeAndRemainingSpace to size the decrease region and by PointToValue
        /// as the base value for horizontal drags.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RangeStartProperty;

        /// <summary>
        /// Gets or sets a value that indicates the value at the start of range.
        /// </summary>
        /// <returns>
        /// The value of the thumb of the Slider control. The default value is 0.
        /// </returns>
        [Bindable(true)]
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double RangeStart
        {
            get { return (double)GetValue(RangeStartProperty); }
            set { SetValue(RangeStartProperty, value); }
        }

        /// <summary>
        /// Read by GetPositionSizeAndRemainingSpace to size the increase region and by PointToValue
        /// as the base value for vertical drags.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RangeEndProperty;

        /// <summary>
        /// Gets or sets a value that indicates the value at the end of range.
        /// </summary>
        /// <returns>
        /// The value of the thumb of the Slider control. The default value is 1.
        /// </returns>
        [Bindable(true)]
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double RangeEnd
        {
            get { return (double)GetValue(RangeEndProperty); }
            set { SetValue(RangeEndProperty, value); }
        }

        /// <summary>
        /// Value units per pixel of free track length, written on every arrange pass and used by
        /// DeltaToValue; e.g. a range of 100 over 190 free pixels gives about 0.526.
        /// </summary>
        double _valueToPositionRatio;
        /// <summary>
        /// Pixel coordinate along the track of the reference thumb's center: the LeftThumb when
        /// horizontal, the RightThumb when vertical. PointToValue measures drag distance from it.
        /// </summary>
        double _thumbCenterOffsetEnd;

        /// <summary>
        /// Backing fields for DecreaseRepeatButton (lower) and IncreaseRepeatButton (upper).
        /// </summary>
        RepeatButton _lowerRepeatButton;
        RepeatButton _upperRepeatButton;
        /// <summary>
        /// Backing fields for the three thumb properties; their setters keep the three instances
        /// distinct.
        /// </summary>
        Thumb _leftThumb;
        Thumb _middleThumb;
        Thumb _rightThumb;
        /// <summary>
        /// Accepts only Horizontal and Vertical, so a cast integer such as (Orientation)5 fails
        /// validation when set.
        /// </summary>
        internal static bool IsValidOrientation(object o)
        {
            Orientation orientation = (Orientation)o;
            return orientation == Orientation.Horizontal || orientation == Orientation.Vertical;
        }

        /// <summary>
        /// When the track becomes enabled again, Mouse.Synchronize makes WPF re-evaluate which
        /// element is under the mouse, so hover state on the parts refreshes without waiting for
        /// the mouse to move.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Mouse.Synchronize();
            }
        }

        /// <summary>
        /// Computes the five lengths, clamps each to the track length along the active axis and
        /// hands them to the orientation-specific arrange method, which positions the parts and
        /// updates _thumbCenterOffsetEnd. Always reports the full finalSize as used.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double decreaseSize;
            double leftThumbSize;
            double middleThumbSize;
            double rightThumbSize;
            double increaseSize;
            bool isVertical = (Orientation == Orientation.Vertical);
            GetPositionSizeAndRemainingSpace(finalSize, isVertical, out decreaseSize, out leftThumbSize, out middleThumbSize, out rightThumbSize, out increaseSize);

            Size trackSize = finalSize;
            if (isVertical)
            {
                // A second clamp against the whole track height; values larger than the height or
                // NaN become the height, negatives become 0.
                EnsurePositionBounding(ref decreaseSize, finalSize.Height);
                EnsurePositionBounding(ref leftThumbSize, finalSize.Height);
                EnsurePositionBounding(ref middleThumbSize, finalSize.Height);
                EnsurePositionBounding(ref rightThumbSize, finalSize.Height);
                EnsurePositionBounding(ref increaseSize, finalSize.Height);
                VerticalArrange(decreaseSize, leftThumbSize, middleThumbSize, rightThumbSize, increaseSize, trackSize);
            }
            else
            {
                EnsurePositionBounding(ref decreaseSize, finalSize.Width);
                EnsurePositionBounding(ref leftThumbSize, finalSize.Width);
                EnsurePositionBounding(ref middleThumbSize, finalSize.Width);
                EnsurePositionBounding(ref rightThumbSize, finalSize.Width);
                EnsurePositionBounding(ref increaseSize, finalSize.Width);
                HorizontalArrange(decreaseSize, leftThumbSize, middleThumbSize, rightThumbSize, increaseSize, trackSize);
            }
            return finalSize;
        }

        /// <summary>
        /// Stacks the parts top to bottom. Unreversed, the maximum end is at the top:
        /// IncreaseRepeatButton, RightThumb, MiddleThumb, LeftThumb, then DecreaseRepeatButton at
        /// the bottom. Reversed, the order flips so DecreaseRepeatButton starts at Y 0. Each part
        /// spans the full width; only trackSize.Height changes from part to part.
        /// </summary>
        private void VerticalArrange(double decreaseSize, double leftThumbSize, double middleThumbSize, double rightThumbSize, double increaseSize, Size trackSize)
        {
            Point offset = new Point();
            double trackHeight = trackSize.Height;

            // An empty range is exact equality; both thumbs are then placed at the same offset,
            // overlapping, and the middle thumb receives zero height from the size calculation.
            bool isRangeEmpty = RangeEnd == RangeStart;
            if (isRangeEmpty)
            {
                offset.Y = IsDirectionReversed ? decreaseSize + leftThumbSize : 0;
            }
            else
            {
                offset.Y = IsDirectionReversed ? decreaseSize + leftThumbSize + middleThumbSize + rightThumbSize : 0;
            }
            // trackSize is reused as the size of each part in turn, so it must be set before each
            // Arrange call.
            trackSize.Height = increaseSize;
            if (this.IncreaseRepeatButton != null)
            {
                this.IncreaseRepeatButton.Arrange(new Rect(offset, trackSize));
            }


            if (isRangeEmpty)
            {
                offset.Y = IsDirectionReversed ? decreaseSize : increaseSize;
            }
            else
            {
                offset.Y = IsDirectionReversed ? decreaseSize + rightThumbSize + middleThumbSize : increaseSize;
            }
            trackSize.Height = leftThumbSize;
            if (this.RightThumb != null)
            {
                this.RightThumb.Arrange(new Rect(offset, trackSize));
            }
            // In vertical layout the reference center comes from the RightThumb, which sits above
            // the LeftThumb unreversed; PointToValue pairs it with RangeEnd.
            _thumbCenterOffsetEnd = offset.Y + leftThumbSize * 0.5;

            // MiddleThumb starts directly after the first thumb in layout order, whichever
            // direction is active.
            offset.Y = IsDirectionReversed ? decreaseSize + rightThumbSize : increaseSize + leftThumbSize;
            trackSize.Height = middleThumbSize;

            if (this.MiddleThumb != null)
            {
                this.MiddleThumb.Arrange(new Rect(offset, trackSize));
            }

            if (isRangeEmpty)
            {
                offset.Y = IsDirectionReversed ? decreaseSize : increaseSize;
            }
            else
            {
                // When DoubleComparer.EpsilonEquals holds for middleThumbSize, the thumbs touch or
                // overlap, because GetPositionSizeAndRemainingSpace clamps a negative gap to 0.
                // The LeftThumb is then moved back by the absolute overshoot of the summed lengths
                // against the track height.
                if (DoubleComparer.EpsilonEquals(middleThumbSize))
                {
                    double diff = Math.Abs(trackHeight - (decreaseSize + leftThumbSize + increaseSize + rightThumbSize));
                    offset.Y = IsDirectionReversed ? decreaseSize : increaseSize + leftThumbSize - diff;
                }
                else
                {
                    offset.Y = IsDirectionReversed ? decreaseSize : increaseSize + leftThumbSize + middleThumbSize;
                }
            }
            trackSize.Height = rightThumbSize;
            if (this.LeftThumb != null)
            {
                this.LeftThumb.Arrange(new Rect(offset, trackSize));
            }

            // DecreaseRepeatButton fills the remaining space, at the bottom unreversed or from Y 0
            // reversed.
            if (isRangeEmpty)
            {
                offset.Y = IsDirectionReversed ? 0 : increaseSize + leftThumbSize;
            }
            else
            {
                if (DoubleComparer.EpsilonEquals(middleThumbSize))
                {
                    double diff = Math.Abs(trackHeight - (decreaseSize + increaseSize + rightThumbSize));
                    offset.Y = IsDirectionReversed ? 0 : increaseSize + leftThumbSize + diff;
                }
                else
                {
                    offset.Y = IsDirectionReversed ? 0 : increaseSize + leftThumbSize + middleThumbSize + rightThumbSize;
                }
            }
            trackSize.Height = decreaseSize;
            if (this.DecreaseRepeatButton != null)
            {
                this.DecreaseRepeatButton.Arrange(new Rect(offset, trackSize));
            }
        }

        /// <summary>
        /// Places the parts left to right. Unreversed: DecreaseRepeatButton at X 0, LeftThumb,
        /// MiddleThumb, RightThumb, then IncreaseRepeatButton at the right end. Reversed,
        /// IncreaseRepeatButton starts at X 0 and the order mirrors. Example with lengths 38, 10,
        /// 85, 10, 57 on a 200-pixel track: LeftThumb at 38, MiddleThumb at 48, RightThumb at 133,
        /// IncreaseRepeatButton at 143.
        /// </summary>
        private void HorizontalArrange(double decreaseSize, double leftThumbSize, double middleThumbSize, double rightThumbSize, double increaseSize, Size trackSize)
        {
            Point offset = new Point();
            double trackWidth = trackSize.Width;

            // Exact equality of the two range values selects the overlapping-thumb layout used
            // throughout this method.
            bool isRangeEmpty = (RangeEnd == RangeStart);
            if (isRangeEmpty)
            {
                offset.X = IsDirectionReversed ? leftThumbSize + increaseSize : 0;
            }
            else
            {
                // Reversed with no gap between the thumbs: the decrease button is pushed right by
                // the absolute difference between the track width and the summed lengths.
                if (DoubleComparer.EpsilonEquals(middleThumbSize) && IsDirectionReversed)
                {
                    double diff = Math.Abs(trackWidth - (decreaseSize + increaseSize + rightThumbSize));
                    offset.X = increaseSize + rightThumbSize + diff;
                }
                else
                {
                    offset.X = IsDirectionReversed ? leftThumbSize + middleThumbSize + rightThumbSize + increaseSize : 0;
                }
            }
            // Each part spans the full height; only the width is changed per part.
            trackSize.Width = decreaseSize;
            if (this.DecreaseRepeatButton != null)
            {
                this.DecreaseRepeatButton.Arrange(new Rect(offset, trackSize));
            }

            if (isRangeEmpty)
            {
                // With an empty range LeftThumb and RightThumb receive the same X, so they are
                // drawn on top of each other.
                offset.X = IsDirectionReversed ? increaseSize : decreaseSize;
            }
            else
            {
                if (DoubleComparer.EpsilonEquals(middleThumbSize) && IsDirectionReversed)
                {
                    double diff = Math.Abs(trackWidth - (decreaseSize + increaseSize + rightThumbSize));
                    offset.X = increaseSize + diff;
                }
                else
                {
                    offset.X = IsDirectionReversed ? increaseSize + rightThumbSize + middleThumbSize : decreaseSize;
                }
            }
            trackSize.Width = leftThumbSize;
            if (this.LeftThumb != null)
            {
                this.LeftThumb.Arrange(new Rect(offset, trackSize));
            }

            // The horizontal reference center is the LeftThumb's; PointToValue pairs it with
            // RangeStart.
            _thumbCenterOffsetEnd = offset.X + leftThumbSize * 0.5;

            if (isRangeEmpty)
            {
                offset.X = IsDirectionReversed ? increaseSize : decreaseSize;
            }
            else
            {
                // When the gap is treated as zero, the unreversed RightThumb is shifted left by
                // the overshoot so it abuts or overlaps the LeftThumb instead of extending past
                // the track.
                if (DoubleComparer.EpsilonEquals(middleThumbSize))
                {
                    double diff = Math.Abs(trackWidth - (decreaseSize + leftThumbSize + increaseSize + rightThumbSize));
                    offset.X = IsDirectionReversed ? increaseSize : decreaseSize + leftThumbSize - diff;
                }
                else
                {
                    offset.X = IsDirectionReversed ? increaseSize : decreaseSize + leftThumbSize + middleThumbSize;
                }
            }
            trackSize.Width = rightThumbSize;
            if (this.RightThumb != null)
            {
                this.RightThumb.Arrange(new Rect(offset, trackSize));
            }

            // MiddleThumb always starts where the first thumb in layout order ends; its width is
            // the gap computed by GetPositionSizeAndRemainingSpace.
            offset.X = IsDirectionReversed ? increaseSize + rightThumbSize : decreaseSize + leftThumbSize;
            trackSize.Width = middleThumbSize;
            if (this.MiddleThumb != null)
            {
                this.MiddleThumb.Arrange(new Rect(offset, trackSize));
            }

            // IncreaseRepeatButton fills the far end: after the thumbs unreversed, at X 0
            // reversed.
            if (RangeStart == RangeEnd)
            {
                offset.X = IsDirectionReversed ? 0 : decreaseSize + leftThumbSize;
            }
            else
            {
                // This branch tests for an exactly zero middle length with ==, unlike the earlier
                // branches that use DoubleComparer.EpsilonEquals.
                if (middleThumbSize == 0.0)
                {
                    double diff = Math.Abs(trackWidth - (decreaseSize + increaseSize + rightThumbSize));
                    offset.X = IsDirectionReversed ? 0 : decreaseSize + diff + rightThumbSize;
                }
                else
                {
                    offset.X = IsDirectionReversed ? 0 : decreaseSize + leftThumbSize + middleThumbSize + rightThumbSize;
                }
            }
            trackSize.Width = increaseSize;
            if (this.IncreaseRepeatButton != null)
            {
                this.IncreaseRepeatButton.Arrange(new Rect(offset, trackSize));
            }
        }

        /// <summary>
        /// Returns the part at the given slot of the compacted child array; an empty slot or an
        /// unallocated array raises ArgumentOutOfRangeException.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (_children == null || _children[index] == null)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return _children[index];
        }

        /// <summary>
        /// Creates the track with no parts; they are attached later through the thumb and
        /// repeat-button properties.
        /// </summary>
        public RangeTrack()
        {
            
        }

        /// <summary>
        /// Up to five visual children, kept packed at the front by UpdateVisualChild so the first
        /// null marks the end of the used slots.
        /// </summary>
        Visual[] _children;

		/// <summary>
		/// Must set LeftThumb, RightThumb and MiddleThumb properties of RangeTrack to different Thumb instances.
		/// </summary>
	const string ThumbsMustDifferMessage = "Must set LeftThumb, RightThumb and MiddleThumb properties of RangeTrack to different Thumb instances.";

		/// <summary>
		/// Must set IncreaseRepeatButton and DecreaseRepeatButton properties of RangeTrack to different RepeatButton instances.
		/// </summary>
	const string RepeatButtonsMustDifferMessage = "Must set IncreaseRepeatButton and DecreaseRepeatButton properties of RangeTrack to different RepeatButton instances.";


        /// <summary>
        /// Counts the leading non-null slots. Example: [a, b, c, null, null] returns 3; a full
        /// array returns 5; a null first slot or no array returns 0.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (_children == null || _children[0] == null)
                {
                    return 0;
                }
                int nonnullChildren = 0;
                // Starts at slot 1 because slot 0 was already checked; the first null index equals
                // the number of children before it.
                for (int i = 1; i < _children.Length; i++)
                {
                    if (_children[i] == null)
                    {
                        nonnullChildren = i;
                        break;
                    }
                }
                if (nonnullChildren != 0)
                {
                    return nonnullChildren;
                }
                return _children.Length;
            }
        }

        /// <summary>
        /// Desired size comes only from the two end thumbs, taking the one with the greater desired
        /// height; repeat buttons and the middle thumb are not measured here and receive their
        /// sizes only at arrange.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size desiredSize = new Size();
            if (this.LeftThumb != null)
            {
                LeftThumb.Measure(availableSize);
                desiredSize = LeftThumb.DesiredSize;
            }
            if (this.RightThumb != null)
            {
                this.RightThumb.Measure(availableSize);
                // The comparison uses heights even in horizontal orientation, and the whole Size
                // of the taller thumb is taken.
                desiredSize = (desiredSize.Height < RightThumb.DesiredSize.Height) ? RightThumb.DesiredSize : desiredSize;
            }
            return desiredSize;
        }

        /// <summary>
        /// Clamps position into [0, bounding]; NaN becomes bounding. Examples with bounding 190: -3
        /// gives 0, 250 gives 190, NaN gives 190.
        /// </summary>
        private static void EnsurePositionBounding(ref double position, double bounding)
        {
            if (position < 0)
            {
                position = 0.0;
            }
            if (position > bounding || double.IsNaN(position))
            {
                position = bounding;
            }
        }

        /// <summary>
        /// Swaps one part in the visual tree: detaches the old control, removes it from the child
        /// array by shifting later entries left, then appends the new one at the first free slot
        /// and requests a new layout pass. Setting the same instance again does nothing.
        /// </summary>
        private void UpdateVisualChild(Control oldValue, Control newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }
            // Allocated on first use with five slots, one for each part the setters can attach.
            if (_children == null)
            {
                _children = new Visual[5];
            }
            if (oldValue != null)
            {
                // Detaching before changing the array keeps the visual tree and _children in step.
                this.RemoveVisualChild(oldValue);
            }
            // Walks the packed entries; when the old control is found, every later entry shifts
            // one slot left and the former last slot is cleared, which keeps VisualChildrenCount's
            // first-null counting valid.
            int i = 0;
            while (i < _children.Length)
            {
                if (_children[i] == null)
                {
                    break;
                }
                if (_children[i] == oldValue)
                {
                    while (i + 1 < _children.Length && _children[i + 1] != null)
                    {
                        _children[i] = _children[i + 1];
                        i++;
                    }
                    _children[i] = null;
                }
                else
                {
                    i++;
                }
            }
            // After the loop i is the first free slot, so the new part is appended after all
            // remaining parts.
            _children[i] = newValue;
            this.AddVisualChild(newValue);
            // Both measure and arrange are invalidated because a new thumb can change the desired
            // size.
            this.InvalidateMeasure();
            InvalidateArrange();
        }

        /// <summary>
        /// Splits the track length into decrease, left thumb, middle, right thumb and increase
        /// lengths. Both end thumbs use the LeftThumb's desired size, and the free length deducts
        /// one thumb. Example: width 200, thumb 10, Minimum 0, Maximum 100, RangeStart 20, RangeEnd
        /// 70. Free length is 190, decrease 190*20/100 = 38, increase 190*30/100 = 57, middle
        /// 190-10-95 = 85, and the parts sum to 200.
        /// </summary>
        private void GetPositionSizeAndRemainingSpace(Size arrangeSize, bool isVertical, out double decreaseSize, out double leftThumbSize, out double middleThumbSize, out double rightThumbSize, out double increaseSize)
        {
            double trackLength;
            if (isVertical)
            {
                trackLength = arrangeSize.Height;
                leftThumbSize = (this.LeftThumb == null) ? 0.0 : LeftThumb.DesiredSize.Height;
                // RightThumb's own desired size is not consulted here; both end thumbs get the
                // same length.
                rightThumbSize = leftThumbSize;
            }
            else
            {
                trackLength = arrangeSize.Width;
                leftThumbSize = (this.LeftThumb == null) ? 0.0 : LeftThumb.DesiredSize.Width;
                rightThumbSize = leftThumbSize;
            }
            EnsurePositionBounding(ref leftThumbSize, trackLength);
            EnsurePositionBounding(ref rightThumbSize, trackLength);

            // Free length excludes one thumb; the second is subtracted only when computing the
            // middle length.
            double availableLength = trackLength - leftThumbSize;
            double range = Math.Max(0.0, Maximum - Minimum);
            // A RangeStart above Maximum is capped at the full range, giving a decrease length
            // equal to the free length.
            double startOffset = Math.Min(range, RangeStart - Minimum);
            // When Maximum equals Minimum the range is 0 and 0/0 yields NaN, which the next clamp
            // turns into the full free length.
            decreaseSize = availableLength * startOffset / range;
            EnsurePositionBounding(ref decreaseSize, availableLength);

            // Distance from RangeEnd up to Maximum, capped so it is never larger than the range;
            // RangeEnd at Maximum gives 0 and an empty increase region.
            double endOffset = range - Math.Min(range, RangeEnd - Minimum);
            increaseSize = availableLength * endOffset / range;
            EnsurePositionBounding(ref increaseSize, availableLength);

            // A negative gap, for example when the thumbs would overlap, is reported as 0; the
            // arrange methods detect that case and shift a thumb.
            middleThumbSize = Math.Max(0.0, availableLength - leftThumbSize - (increaseSize + decreaseSize));
            // Stores value units per pixel for DeltaToValue; with the example above, 100 / 190.
            ValueToPositionRatio = range / availableLength;
        }

        /// <summary>
        /// Setting an instance already used as RightThumb or MiddleThumb throws
        /// NotSupportedException, since one element cannot occupy two slots in the tree; null is
        /// allowed and removes the part.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Thumb LeftThumb
        {
            get
            {
                return this._leftThumb;
            }
            set
            {
                if (value != null && (value == this._rightThumb || value == this._middleThumb))
                {
                    throw new NotSupportedException(ThumbsMustDifferMessage);
                }
                // UpdateVisualChild runs before the field is replaced so it receives the outgoing
                // instance to detach.
                UpdateVisualChild(this._leftThumb, value);
                this._leftThumb = value;
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Thumb RightThumb
        {
            get
            {
                return this._rightThumb;
            }
            set
            {
                if (value != null && (value == this._leftThumb || value == this._middleThumb))
                {
                    throw new NotSupportedException(ThumbsMustDifferMessage);
                }
                UpdateVisualChild(this._rightThumb, value);
                this._rightThumb = value;
            }
        }

        /// <summary>
        /// Assigning the instance already used as DecreaseRepeatButton throws; after a non-null
        /// assignment, CommandManager.InvalidateRequerySuggested asks WPF to re-query command
        /// CanExecute state, so the new button's enabled state refreshes.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public RepeatButton IncreaseRepeatButton
        {
            get
            {
                return this._upperRepeatButton;
            }
            set
            {
                if (value != null && value == this._lowerRepeatButton)
                {
                    throw new NotSupportedException(RepeatButtonsMustDifferMessage);
                }
                UpdateVisualChild(this._upperRepeatButton, value);
                this._upperRepeatButton = value;
                if (this._upperRepeatButton != null)
                {
                    // Only a non-null assignment triggers the requery; clearing the part does not.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public RepeatButton DecreaseRepeatButton
        {
            get
            {
                return this._lowerRepeatButton;
            }
            // Mirrors IncreaseRepeatButton: rejects the instance already used as the increase
            // button and triggers a command requery after a non-null assignment.
            set
            {
                if (value != null && value == this._upperRepeatButton)
                {
                    throw new NotSupportedException(RepeatButtonsMustDifferMessage);
                }
                UpdateVisualChild(this._lowerRepeatButton, value);
                this._lowerRepeatButton = value;
                if (this._lowerRepeatButton != null)
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Rejects an instance already used as LeftThumb or RightThumb, then swaps the visual child
        /// before storing the field.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Thumb MiddleThumb
        {
            get
            {
                return this._middleThumb;
            }
            set
            {
                if (value != null && (value == this._leftThumb || value == this._rightThumb))
                {
                    throw new NotSupportedException(ThumbsMustDifferMessage);
                }
                UpdateVisualChild(this._middleThumb, value);
                this._middleThumb = value;
            }
        }

        /// <summary>
        /// Private wrapper over _valueToPositionRatio; the value is written only by
        /// GetPositionSizeAndRemainingSpace.
        /// </summary>
        double ValueToPositionRatio
        {
            get
            {
                return _valueToPositionRatio;
            }
            set
            {
                _valueToPositionRatio = value;
            }
        }

        /// <summary>
        /// Converts a pixel drag delta into a value delta using only the component along the track.
        /// Horizontal: positive X increases the value, negated when reversed. Example: ratio
        /// 100/190 and a 19-pixel move right gives +10.
        /// </summary>
        internal double DeltaToValue(double horizontal, double vertical)
        {
            double direction = IsDirectionReversed ? -1.0 : 1.0;
            if (Orientation == Orientation.Horizontal)
            {
                return direction * horizontal * ValueToPositionRatio;
            }
            // Vertical deltas are negated because screen Y grows downward while the unreversed
            // vertical track puts the maximum at the top; an upward move (negative Y) therefore
            // increases the value.
            return -1.0 * direction * vertical * ValueToPositionRatio;
        }

        /// <summary>
        /// Maps a point in track coordinates to a value clamped to [Minimum, Maximum] by measuring
        /// its distance from the reference thumb center stored at arrange time and adding the
        /// converted delta to a range end.
        /// </summary>
        internal double PointToValue(Point thumbPoint)
        {
            double value;
            if (Orientation == Orientation.Horizontal)
            {
                // Horizontal uses RangeStart as the base, matching the LeftThumb center stored in
                // _thumbCenterOffsetEnd. Example: center 43, point X 62, ratio 100/190, RangeStart
                // 20 gives 20 + 10 = 30.
                value = RangeStart + DeltaToValue(thumbPoint.X - _thumbCenterOffsetEnd, thumbPoint.Y - RenderSize.Height * 0.5);
            }
            else
            {
                // Vertical uses the RightThumb center and RangeEnd as the base; the X component
                // passed in is ignored by DeltaToValue for this orientation.
                double diff = DeltaToValue(thumbPoint.X - RenderSize.Width * 0.5, thumbPoint.Y - _thumbCenterOffsetEnd);
                value = RangeEnd + diff;
            }
            // Clamping keeps a point dragged beyond either end of the track from producing a value
            // outside the slider's range.
            return Math.Max(Minimum, Math.Min(Maximum, value));
        }

    }
}

/*
 * Supplies the building blocks of a gauge: a freezable value range with a fill brush, an abstract
 * range bar whose Minimum, Maximum and direction properties share their identity with ScaleBase, a
 * tick bar whose items are tick values, and two panels that turn those values into pixel
 * positions. LinearTickBar binds its ItemsSource to its own Ticks, uses LinearTicksPanel as its
 * items panel, and in OnApplyTemplate hands the panel a back reference plus links to its
 * Orientation and IsDirectionReversed. Until that link exists the linear panel arranges nothing,
 * because it reads the scale limits and the item generator from the tick bar. Both panels map each
 * container back to its tick value, scale that value into pixels and center the tick on the
 * result. RollingTicksPanel does the same inside a window of values centered on Value, and
 * collapses ticks outside that window to an empty rectangle.
 */
using Controls.Internal;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace LorlaNor.Gauge {
    #region Base Chart Classes

    /// <summary>
    /// Represents a value range drawn with a fill brush.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class Range : Freezable {
        #region Constructors

        /// <summary>
        /// Creates a new Range.
        /// </summary>
        public Range() { }

        /// <summary>
        /// Creates a new Range.
        /// </summary>
        public Range(double startValue, double endValue, Brush brush) {
            // The values go through dependency properties, so a range can be bound, animated,
            // cloned or frozen like any Freezable. Nothing here checks their order;
            // RangeBarBase.IsValidRange decides whether a range can be used.
            this.StartValue = startValue;
            this.EndValue = endValue;
            this.Fill = brush;
        }

        #endregion Constructors

        #region Properties

        #region StartValue

        /// <summary>
        /// Identifies the <see cref="StartValue"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register("StartValue", typeof(double), typeof(Range), new FrameworkPropertyMetadata(0.0));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public double StartValue {
            get { return (double)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }

        #endregion StartValue

        #region EndValue

        /// <summary>
        /// Identifies the <see cref="EndValue"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register("EndValue", typeof(double), typeof(Range), new FrameworkPropertyMetadata(0.0));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public double EndValue {
            get { return (double)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }

        #endregion EndValue

        #region Fill

        /// <summary>
        /// Identifies the <see cref="Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Range), new FrameworkPropertyMetadata(null));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Brush Fill {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        #endregion Fill

        #endregion Properties

        /// <summary>
        /// Freezable requires this override to create a blank instance of the concrete type, which
        /// Clone and frozen copies then fill with property values. Returning a base type here would
        /// lose the Range properties on copies.
        /// </summary>
        protected override Freezable CreateInstanceCore() {
            return new Range();
        }
    }

    /// <summary>
    /// Base class for all RangeBar based type gauge.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [ContentProperty("Ranges")]
    [DefaultProperty("Ranges")]
    internal abstract class RangeBarBase : FrameworkElement {

        #region Constructors

        /// <summary>
        /// Runs once before the first RangeBarBase is used. AddOwner reuses the ScaleBase property
        /// identities, so styles and bindings written against ScaleBase.MinimumProperty also apply
        /// here. This type still gets its own default of 0 and the AffectsRender flag, so changing
        /// Minimum triggers a redraw.
        /// </summary>
        static RangeBarBase() {
            MinimumProperty = ScaleBase.MinimumProperty.AddOwner(typeof(RangeBarBase), new FrameworkPropertyMetadata(0.0,
                                                                 FrameworkPropertyMetadataOptions.AffectsRender));

            // Maximum defaults to 100 here, so a bar with no settings spans 0 to 100. That gives
            // IsValidRange a usable interval out of the box.
            MaximumProperty = ScaleBase.MaximumProperty.AddOwner(typeof(RangeBarBase), new FrameworkPropertyMetadata(100.0,
                                                                 FrameworkPropertyMetadataOptions.AffectsRender));

            // The direction flag also affects render, so flipping it redraws the bar with the
            // reversed layout.
            IsDirectionReversedProperty = ScaleBase.IsDirectionReversedProperty.AddOwner(typeof(RangeBarBase), new FrameworkPropertyMetadata(false,
                                                                                         FrameworkPropertyMetadataOptions.AffectsRender));


            // The default Ranges value is one object created once in this static constructor and
            // shared by every instance that has no collection of its own, as with any dependency
            // property default. AffectsRender reacts when the property is given a different
            // collection object.
            RangesProperty = DependencyProperty.Register("Ranges", typeof(RangeCollection), typeof(RangeBarBase),
                                                          new FrameworkPropertyMetadata(AutomationNotifier.Prepare(RangeCollection.Empty), FrameworkPropertyMetadataOptions.AffectsRender));

            // Overriding the Focusable default to false keeps the bar out of keyboard focus unless
            // a style or caller sets it back to true.
            FocusableProperty.OverrideMetadata(typeof(RangeBarBase), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// A range is valid only when both ends lie inside [Minimum, Maximum], the start is
        /// strictly below the end, and DoubleComparer.AreClose does not treat the two ends as
        /// equal. With Minimum 0 and Maximum 100: (10, 20) passes, (20, 10) fails on order, (-5,
        /// 10) fails on the lower bound, and (50, 50) fails both the strict comparison and the
        /// closeness test.
        /// </summary>
        internal bool IsValidRange(Range range) {
            return (range.StartValue >= Minimum && range.EndValue <= Maximum &&
                    range.StartValue < range.EndValue && !DoubleComparer.AreClose(range.StartValue, range.EndValue));
        }

        #endregion Constructors

        #region Properties

        #region Minimum

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MinimumProperty;

        /// <summary>
        /// Gets/Sets the value of the <see cref="Minimum"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double Minimum {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        #endregion Minimum

        #region Maximum

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MaximumProperty;

        /// <summary>
        ///  Gets/Sets the value of the <see cref="Maximum"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double Maximum {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        #endregion Maximum

        #region IsDirectionReversed
        
        /// <summary>
        /// Identifies the <see cref="IsDirectionReversed"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsDirectionReversedProperty;

        /// <summary>
        /// Gets/Sets the value of the <see cref="IsDirectionReversed"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool IsDirectionReversed {
            get { return (bool)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, BoxedBooleans.GetBoxed(value)); }
        }

        #endregion IsDirectionReversed

        #region Ranges

        /// <summary>
        /// Identifies the <see cref="Ranges"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RangesProperty;

        /// <summary>
        /// Gets/Sets the value of the <see cref="Ranges"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public RangeCollection Ranges {
            // Returns the shared default collection until a caller or XAML content assigns a
            // collection of its own.
            get { return (RangeCollection)GetValue(RangesProperty); }
            set { SetValue(RangesProperty, value); }
        }

        #endregion Ranges

        #endregion Properties
    }

    #endregion Base Chart Classes



    #region Tick Classes

    /// <summary>
    /// Tick bar that places its ticks along a line according to their values.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class LinearTickBar : TickBarBase {
        #region Constructors

        /// <summary>
        /// Builds a template that creates a LinearTicksPanel and seals it, making it read-only so
        /// one instance can serve as the shared default. Overriding the ItemsPanel default means
        /// every LinearTickBar lays its ticks out with this panel unless a style supplies another.
        /// With another panel, OnApplyTemplate finds no LinearTicksPanel and no back link is made.
        /// </summary>
        static LinearTickBar() {
            ItemsPanelTemplate template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(LinearTicksPanel)));
            template.Seal();
            ItemsControl.ItemsPanelProperty.OverrideMetadata(typeof(LinearTickBar),
                                                             new FrameworkPropertyMetadata(template));
        }

        #endregion Constructors

        #region Overrides

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // The first visual child is the root of the applied template; it is null when no
            // template has been applied, and then the panel search is skipped.
            Visual child = GetVisualChild(0);

            if (child != null) {
                // Searches the template's visual tree for the items panel. When it is not there
                // yet or is a different panel type, the tick bar stays unlinked.
                var panel = VisualTreeFinder.FindDescendant<LinearTicksPanel>(child);
                if (panel != null) {
                    // The panel reads Minimum, Maximum, Orientation and ItemContainerGenerator
                    // through this reference. Until it is set, the panel's ArrangeOverride does
                    // nothing and MeasureOverride falls back to the panel's own Orientation.
                    panel.tickBar = this;

                    // Links the bar's Orientation to the panel's. The panel's Orientation metadata
                    // affects measure, so a change on the tick bar re-measures the ticks along the
                    // new axis.
                    BindingHelper.BindTwoWay(this, TickBarBase.OrientationProperty,
                                             panel, LinearTicksPanel.OrientationProperty);

                    // Links the direction flag in the same way. The panel's flag affects arrange,
                    // so reversing the tick bar repositions the ticks without re-measuring them.
                    BindingHelper.BindTwoWay(this, TickBarBase.IsDirectionReversedProperty,
                                             panel, LinearTicksPanel.IsDirectionReversedProperty);
                }
            }

            // Binds ItemsSource to this control's own Ticks property by path name, so each tick
            // value becomes an item. The panels unbox every item with a (double) cast, so the
            // values must be boxed doubles; a boxed int would throw InvalidCastException during
            // arrange.
            Binding ticksBinding = new Binding() {
                Source = this,
                Path = new PropertyPath("Ticks")
            };

            // This runs on every template application and replaces any ItemsSource binding set
            // before it, so the ticks always come from Ticks.
            this.SetBinding(ItemsSourceProperty, ticksBinding);
        }

        /// <summary>
        /// The base call prepares the container first. Only TickmarkPresenter containers are then
        /// linked to the bar's content alignments, so HorizontalContentAlignment and
        /// VerticalContentAlignment decide how each tick mark sits inside the slot the panel
        /// arranges for it. Other container types are left as the base made them.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
            base.PrepareContainerForItemOverride(element, item);

            if (element is TickmarkPresenter) {
                BindingHelper.BindTwoWay(this,
                                         HorizontalContentAlignmentProperty,
                                         element,
                                         HorizontalAlignmentProperty);

                BindingHelper.BindTwoWay(this,
                                         VerticalContentAlignmentProperty,
                                         element,
                                         VerticalAlignmentProperty);
            }
        }

        #endregion Overrides
    }

    /// <summary>
    /// LinearTicksPanel is the panel that is used to arrange ticks.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    internal class LinearTicksPanel : Panel {

        #region Constructors

        public LinearTicksPanel() {}

        #endregion Constructors

        #region Properties

        #region Orientation

        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LinearTicksPanel), new FrameworkPropertyMetadata(Orientation.Horizontal,
                                                                           FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets/Sets the value of the <see cref="Orientation"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Orientation Orientation {
            // Orientation affects measure because MeasureOverride picks which dimension to
            // accumulate from it.
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion Orientation

        #region IsDirectionReversed

        /// <summary>
        /// Identifies the <see cref="IsDirectionReversedProperty"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsDirectionReversedProperty = DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(LinearTicksPanel), new FrameworkPropertyMetadata(false,
                                                                                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Gets/Sets the value of the <see cref="IsDirectionReversed"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool IsDirectionReversed {
            // The direction flag affects arrange only, since it moves ticks within the same
            // measured size.
            get { return (bool)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, BoxedBooleans.GetBoxed(value)); }
        }

        #endregion IsDirectionReversed

        /// <summary>
        /// Back reference to the owning tick bar. It is assigned by LinearTickBar.OnApplyTemplate
        /// and stays null until then; both layout strategies read it without checking, which is why
        /// ArrangeOverride checks it before calling them.
        /// </summary>
        internal LinearTickBar tickBar;

        #region Implementations for ILayoutStrategy

        /// <summary>
        /// One implementation per axis; Arrange receives the panel's final size and arranges every
        /// child itself.
        /// </summary>
        private interface ILayoutStrategy {
            void Arrange(Size arrangeSize);
        }

        /// <summary>
        /// Both strategies are created lazily by GetArrange and then reused, so switching
        /// orientation back and forth does not allocate new objects.
        /// </summary>
        private ILayoutStrategy horizontalStrategy_ = null;
        private ILayoutStrategy verticalStrategy_ = null;

        #endregion Implementations for ILayoutStrategy

        private class VerticalLayoutStrategy : ILayoutStrategy {
            private readonly LinearTicksPanel panel_;

            public VerticalLayoutStrategy(LinearTicksPanel panel) {
                this.panel_ = panel;
            }

            /// <summary>
            /// scaleValue is pixels per value unit along the height. With height 200, Minimum 0 and
            /// Maximum 100 it is 2, so a tick at 25 lands 50 pixels along the axis. Each tick gets
            /// the full panel width and its own desired height.
            /// </summary>
            public void Arrange(Size size) {
                double scaleValue = size.Height / (panel_.tickBar.Maximum - panel_.tickBar.Minimum);

                foreach (UIElement item in panel_.InternalChildren) {
                    Size childActualSize = new Size(size.Width, item.DesiredSize.Height);
                    // ItemFromContainer maps the generated container back to its tick value, and
                    // the cast unboxes it. Subtracting Minimum makes the offset start at zero on
                    // the lower end of the scale.
                    double childPlaceByRatio = ((double)(panel_.tickBar.ItemContainerGenerator.ItemFromContainer(item)) - panel_.tickBar.Minimum) * scaleValue;
                    Point childActualPosition = CalcActualPosition(childActualSize.Height, size.Height, childPlaceByRatio);
                    item.Arrange(new Rect(childActualPosition, childActualSize));
                }
            }

            /// <summary>
            /// Calcurate position of ticks for arranging into final rect.
            /// </summary>
            /// <param name="childActualLength">Length of each ticks.</param>
            /// <param name="finalLength">Length of tick bar panel.</param>
            /// <param name="childPlaceByRatio">ratio calculate from each tick value.</param>
            /// <returns>Caluricated Point</returns>
            Point CalcActualPosition(double childActualLength, double finalLength, double childPlaceByRatio) {
                // When not reversed, offsets are measured up from the bottom: height 200, offset
                // 50 and a tick 10 high give 200 - (50 + 5) = 145, so the tick's center sits 50
                // pixels above the bottom edge. When reversed the same tick gives 50 - 5 = 45,
                // centered 50 pixels below the top edge.
                double elementPosition = (panel_.IsDirectionReversed) ?
                                         childPlaceByRatio - (childActualLength * 0.5) :
                                         finalLength - (childPlaceByRatio + (childActualLength * 0.5));

                return new Point(0.0, elementPosition);
            }
        }

        private class HorizontalLayoutStrategy : ILayoutStrategy {
            private readonly LinearTicksPanel panel_;

            public HorizontalLayoutStrategy(LinearTicksPanel panel) {
                this.panel_ = panel;
            }

            /// <summary>
            /// Same mapping along the width: with width 300 and a range of 0 to 100, scaleValue is
            /// 3, so a tick at 40 lands 120 pixels in. Each tick gets the full panel height and its
            /// own desired width.
            /// </summary>
            public void Arrange(Size size) {
                LinearTickBar tickBar = panel_.tickBar;
                double scaleValue = size.Width / (tickBar.Maximum - tickBar.Minimum);

                for (int itemCounter = 0; itemCounter < panel_.InternalChildren.Count; itemCounter++) {
                    UIElement item = panel_.InternalChildren[itemCounter];
                    Size childActualSize = new Size(item.DesiredSize.Width, size.Height);
                    double childPlaceByRatio = ((double)tickBar.ItemContainerGenerator.ItemFromContainer(item) - tickBar.Minimum) * scaleValue;
                    Point childActualPosition = CalcActualPosition(childActualSize.Width, size.Width, childPlaceByRatio);
                    item.Arrange(new Rect(childActualPosition, childActualSize));
                }
            }

            /// <summary>
            /// Calcurate position of ticks for arranging into final rect.
            /// </summary>
            /// <param name="childActualLength">Length of each ticks.</param>
            /// <param name="finalLength">Length of tick bar panel.</param>
            /// <param name="childPlaceByRatio">ratio calculate from each tick value.</param>
            /// <returns>Caluricated Point</returns>
            Point CalcActualPosition(double childActualLength, double finalLength, double childPlaceByRatio) {
                // Horizontal is the mirror of vertical: when not reversed, offsets run from the
                // left edge. A tick 6 wide at offset 120 gives 120 - 3 = 117. When reversed it
                // gives 300 - (120 + 3) = 177, measured from the right edge.
                double elementPosition = (panel_.IsDirectionReversed) ?
                                         finalLength - (childPlaceByRatio + (childActualLength * 0.5)) :
                                         childPlaceByRatio - (childActualLength * 0.5);

                return new Point(elementPosition, 0.0);
            }
        }

        #endregion Properties

        #region Methods

        #region Overrides

        /// <summary>
        /// Reports only the cross-axis extent. A horizontal bar asks for zero width and the height
        /// of its tallest tick; a vertical bar asks for the width of its widest tick and zero
        /// height. The length along the axis then comes from whatever final size the parent grants.
        /// The tick bar's Orientation wins once it is linked.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
            Size arrangeSize = new Size(0.0, 0.0);

            if ((tickBar != null ? tickBar.Orientation : Orientation) == Orientation.Horizontal) {
                foreach (UIElement item in this.InternalChildren) {
                    item.Measure(availableSize);

                    if (item.DesiredSize.Height > arrangeSize.Height) {
                        arrangeSize.Height = item.DesiredSize.Height;
                    }
                }
            } else {
                foreach (UIElement item in this.InternalChildren) {
                    item.Measure(availableSize);

                    if (item.DesiredSize.Width > arrangeSize.Width) {
                        arrangeSize.Width = item.DesiredSize.Width;
                    }
                }
            }

            return arrangeSize;
        }

        /// <summary>
        /// Arranging happens only after the tick bar link exists; before that the children get no
        /// arrangement in this pass. The panel always claims the whole final size, because the
        /// strategies spread ticks across it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) {
            if (tickBar != null) {
                GetArrange(tickBar.Orientation).Arrange(finalSize);
            }

            return finalSize;
        }

        /// <summary>
        /// Any orientation other than Vertical uses the horizontal strategy. Each strategy is
        /// created on first request and cached in its field.
        /// </summary>
        private ILayoutStrategy GetArrange(Orientation orientation) {
            if (orientation == Orientation.Vertical) {
                return verticalStrategy_ ?? (verticalStrategy_ = new VerticalLayoutStrategy(this));
            } else {
                return horizontalStrategy_ ?? (horizontalStrategy_ = new HorizontalLayoutStrategy(this));
            }
        }

        #endregion Overrides

        #endregion Methods
    }

    #endregion Tick Classes



    #region RangeBar Classes

    /// <summary>
    /// RollingTicksPanel arranges the ticks that fall within a viewport centered on the current value.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    internal class RollingTicksPanel : Panel {

        #region Properties

        #region IsDirectionReversed

        /// <summary>
        /// Identifies the <see cref="IsDirectionReversedProperty"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsDirectionReversedProperty = DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(RollingTicksPanel), new FrameworkPropertyMetadata(false,
                                                                                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Gets/Sets the value of the <see cref="IsDirectionReversed"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public bool IsDirectionReversed {
            get { return (bool)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, BoxedBooleans.GetBoxed(value)); }
        }
        #endregion IsDirectionReversed

        #region Orientation

        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RollingTicksPanel), new FrameworkPropertyMetadata(Orientation.Horizontal,
                                                                         FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Gets/Sets the value of the <see cref="Orientation"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Orientation Orientation {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion Orientation

        #region ViewPortSize

        /// <summary>
        /// Identifies the <see cref="ViewPortSize"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ViewPortSizeProperty = DependencyProperty.Register("ViewPortSize", typeof(double), typeof(RollingTicksPanel), new FrameworkPropertyMetadata(0.0,
            FrameworkPropertyMetadataOptions.AffectsArrange,
            null,
            (d, v) => ((double)v < 1.0) ? 1.0 : v));

        /// <summary>
        /// Gets/Sets the value of the <see cref="ViewPortSize"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double ViewPortSize {
            // The coerce callback raises any value below 1.0 to 1.0, so setting 0.25 reads back as
            // 1.0. ArrangeOverride divides the viewport's pixel length by this value.
            get { return (double)GetValue(ViewPortSizeProperty); }
            set { SetValue(ViewPortSizeProperty, value); }
        }

        #endregion ViewPortSize

        #region Value

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RollingTicksPanel), new FrameworkPropertyMetadata(0.0,
                                                                    FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Gets/Sets the value of the <see cref="Value"/> property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double Value {
            // Value is the center of the visible window of tick values. It affects arrange, so
            // changing it rolls the ticks across the panel without re-measuring them.
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion Value
        
        #endregion Properties

        #region Methods

        /// <summary>
        /// Like the linear panel, it reports only the cross-axis extent: zero along the axis, plus
        /// the tallest tick height for horizontal or the widest tick width for vertical. The
        /// parent's final size then supplies the length along the axis.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
            Size child = new Size();

            if (Orientation == Orientation.Horizontal) {
                foreach (UIElement element in this.InternalChildren) {
                    element.Measure(availableSize);
                    child.Width = 0.0;

                    if (element.DesiredSize.Height > child.Height) {
                        child.Height = element.DesiredSize.Height;
                    }
                }
            } else {
                foreach (UIElement element in this.InternalChildren) {
                    element.Measure(availableSize);
                    child.Height = 0.0;

                    if (element.DesiredSize.Width > child.Width) {
                        child.Width = element.DesiredSize.Width;
                    }
                }
            }

            return child;
        }

        protected override Size ArrangeOverride(Size finalSize) {
            // The generator comes from the ItemsControl that hosts this panel, so the panel has to
            // be that control's items host to map containers back to their tick values.
            var itemContainerGenerator = ItemsControl.GetItemsOwner(this).ItemContainerGenerator;
            var viewportsLength = (Orientation == Orientation.Horizontal) ? finalSize.Width : finalSize.Height;
            // The window is centered on Value: with Value 50 and ViewPortSize 20 it runs from 40
            // to 60.
            var viewportBegin = this.Value - ((this.ViewPortSize) / 2.0);
            var viewportFinish = viewportBegin + this.ViewPortSize;

            // A tick is visible when its value lies in the closed window, so both ends count.
            // Ticks at 40 and 60 are shown, while one at 39.9 is not.
            var visibleChildren = this.InternalChildren.Cast<UIElement>()
                .Select(e => new { element = e, position = (double)itemContainerGenerator.ItemFromContainer(e) })
                .Where(m => (m.position >= viewportBegin) && (m.position <= viewportFinish))
                .Select(m => m.element)
                .ToList();

            // Pixels per value unit across the window: a 200 pixel wide panel with ViewPortSize 20
            // gives 10.
            double scaleValue = viewportsLength / this.ViewPortSize;

            // Ticks outside the window are arranged into an empty rectangle at the origin with
            // zero size. This makes them take no space instead of keeping their last position.
            foreach (UIElement element in this.InternalChildren) {
                if (!visibleChildren.Contains(element)) {
                    element.Arrange(new Rect());
                    continue;
                }

                Size actualSize = (Orientation == Orientation.Horizontal) ?
                    new Size(element.DesiredSize.Width, finalSize.Height) :
                    new Size(finalSize.Width, element.DesiredSize.Height);

                // The offset is measured from the window start rather than from a scale minimum. A
                // tick at 45 in the 40 to 60 window gives (45 - 40) * 10 = 50 pixels.
                double childPlaceByRatio = ((double)itemContainerGenerator.ItemFromContainer(element) - viewportBegin) * scaleValue;
                Point actualPosition = CalcActualPosition((Orientation == Orientation.Horizontal) ? actualSize.Width : actualSize.Height,
                                                          viewportsLength, childPlaceByRatio);

                element.Arrange(new Rect(actualPosition, actualSize));
            }

            return finalSize;
        }

        /// <summary>
        /// Uses the same centering and direction rules as the linear strategies: horizontal runs
        /// from the left and vertical from the bottom unless reversed. For a horizontal panel 200
        /// wide, offset 50 and a tick 4 wide give 48, or 200 - (50 + 2) = 148 when reversed.
        /// </summary>
        Point CalcActualPosition(double childActualLength, double finalLength, double childPlaceByRatio) {
            if (this.Orientation == Orientation.Horizontal) {
                return new Point(this.IsDirectionReversed ? finalLength - (childPlaceByRatio + (childActualLength * 0.5)) : childPlaceByRatio - (childActualLength * 0.5), 0.0);
            } else {
                var elementPosition = (this.IsDirectionReversed) ? childPlaceByRatio - (childActualLength * 0.5) : finalLength - (childPlaceByRatio + (childActualLength * 0.5));
                return new Point(0.0, elementPosition);
            }
        }

        #endregion Methods
    }

    #endregion RangeBar Classes
}

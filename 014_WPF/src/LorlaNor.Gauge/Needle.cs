using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Reflection;
using Controls.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// A value indicator that rotates around a circular scale.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [TemplatePart(Name = "PART_Shape", Type = typeof(Path))]
    [StyleTypedProperty(Property = "CapStyle", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "TipStyle", StyleTargetType = typeof(ContentControl))]
    public class Needle : ValueIndicator, IThemedControl
    {
        private Path m_Shape;

        /// <summary>
        /// Identifies the <see cref="Needle.TipWidth"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TipWidthProperty = DependencyProperty.Register(
            "TipWidth", typeof(double), typeof(Needle),
            new FrameworkPropertyMetadata(0d, OnTipWidthChanged, CoerceTipWidth));
        /// <summary>
        /// Gets or sets the width of the needle's tip.
        /// The default value is 0.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double TipWidth
        {
            get { return (double)GetValue(TipWidthProperty); }
            set { SetValue(TipWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Needle.RearWidth"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RearWidthProperty = DependencyProperty.Register(
            "RearWidth", typeof(double), typeof(Needle),
            new FrameworkPropertyMetadata(double.NaN, OnRearWidthChanged, CoerceRearWidth));
        /// <summary>
        /// Gets or sets the width of the rear part of the needle.
        /// This is equal to the height of the entire needle if <see cref="Needle.RearWidth"/>
        /// is set to <see cref="Double.NaN"/> (the default).
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double RearWidth
        {
            get { return (double)GetValue(RearWidthProperty); }
            set { SetValue(RearWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Needle.RearOffset"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RearOffsetProperty = DependencyProperty.Register(
            "RearOffset", typeof(double), typeof(Needle),
            new FrameworkPropertyMetadata(0d, OnRearOffsetChanged));
        /// <summary>
        /// Gets or sets the offset that the rear side of the needle extends beyond the <see cref="Needle.RearWidth"/>.
        /// The default value is 0.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double RearOffset
        {
            get { return (double)GetValue(RearOffsetProperty); }
            set { SetValue(RearOffsetProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Needle.CapStyle"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty CapStyleProperty = DependencyProperty.Register(
             "CapStyle", typeof(Style), typeof(Needle),
             new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the style applied to the cap of this <see cref="Needle"/>.
        /// This is a dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Style CapStyle
        {
            get { return (Style)GetValue(CapStyleProperty); }
            set { SetValue(CapStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Needle.CapTemplate"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty CapTemplateProperty = DependencyProperty.Register(
             "CapTemplate", typeof(DataTemplate), typeof(Needle),
             new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the template to apply to the cap of this <see cref="Needle"/>.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public DataTemplate CapTemplate
        {
            get { return (DataTemplate)GetValue(CapTemplateProperty); }
            set { SetValue(CapTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Needle.TipStyle"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TipStyleProperty = DependencyProperty.Register(
             "TipStyle", typeof(Style), typeof(Needle),
             new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the style applied to the needle's tip.
        /// This is a dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Style TipStyle
        {
            get { return (Style)GetValue(TipStyleProperty); }
            set { SetValue(TipStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Needle.TipTemplate"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TipTemplateProperty = DependencyProperty.Register(
             "TipTemplate", typeof(DataTemplate), typeof(Needle),
             new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the template applied to the needle's tip.
        /// This is a dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public DataTemplate TipTemplate
        {
            get { return (DataTemplate)GetValue(TipTemplateProperty); }
            set { SetValue(TipTemplateProperty, value); }
        }

        /// <summary>
        /// Initializes static members of the <see cref="Needle"/> class.
        /// </summary>
        static Needle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Needle), new FrameworkPropertyMetadata(typeof(Needle)));
            RenderTransformOriginProperty.OverrideMetadata(typeof(Needle),
                new FrameworkPropertyMetadata(new Point(0, 0.5d)));
            VerticalAlignmentProperty.OverrideMetadata(typeof(Needle), new FrameworkPropertyMetadata(VerticalAlignment.Center));
            HorizontalAlignmentProperty.OverrideMetadata(typeof(Needle), new FrameworkPropertyMetadata(HorizontalAlignment.Center));
        }

        /// <summary>
        /// Initializes a new <see cref="Needle"/> instance.
        /// </summary>
        public Needle()
        {
            SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        }

        void UpdateShape()
        {
            if (m_Shape == null)
                return;

            // Calculate dimensions.
            double actualLength = this.ActualWidth + Math.Abs(RearOffset);
            double fr = (this.ActualHeight - TipWidth) / 2d;
            double or = RearWidth;
            if (Double.IsNaN(or))
                or = this.ActualHeight;
            double or2 = (this.ActualHeight - or) / 2d;

            // Construct path.
            LineSegment seg0 = new LineSegment
            {
                Point = new Point(0d, this.ActualHeight - or2)
            };
            LineSegment seg1 = new LineSegment
            {
                Point = new Point(actualLength, this.ActualHeight - fr),
                IsSmoothJoin = true
            };
            LineSegment seg2 = new LineSegment
            {
                Point = new Point(actualLength, fr)
            };
            PathFigure path = new PathFigure
            {
                StartPoint = new Point(0d, or2),
                IsClosed = true,
            };
            path.Segments.Add(seg0);
            path.Segments.Add(seg1);
            path.Segments.Add(seg2);

            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(path);

            m_Shape.Data = geo;
            m_Shape.Margin = new Thickness(RearOffset, 0, 0, 0);
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_Shape = GetTemplateChild("PART_Shape") as Path;
        }

        /// <inheritdoc/>
        protected override void OnInitialized(EventArgs e)
        {
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        /// <inheritdoc/>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size size = base.ArrangeOverride(arrangeBounds);
            OnIndicatorChanged();
            return size;
        }

        internal override void OnIndicatorChanged()
        {
            CircularScale scale = LayoutExtensions.FindAncestor<CircularScale>(this);
            if (scale == null)
                return;

            // Calculate angles.
            double minAngle, maxAngle;
            ArcGeometry.NormalizeAngles(scale, out minAngle, out maxAngle);
            double unit = (maxAngle - minAngle) / (scale.Maximum - scale.Minimum);

            // Coerce angle based on position.
            double angle = minAngle + (Value - scale.Minimum) * unit;
            if (!scale.IsDirectionReversed)
            {
                if (!(angle >= minAngle) || !(angle <= maxAngle))
                    angle = angle > maxAngle ? maxAngle : minAngle;
            }
            else
            {
                if (!(angle <= minAngle) || !(angle >= maxAngle))
                    angle = angle >= minAngle ? minAngle : maxAngle;
            }

            // Commit angle.
            if (!EnableAnimation)
            {
                // Animation disabled.
                ClearValue(RenderTransformProperty);
                RenderTransform = new RotateTransform(angle);
                return;
            }

            if (!(RenderTransform is RotateTransform))
            {
                RenderTransform = new RotateTransform(angle);
            };

            DoubleAnimation animation = new DoubleAnimation
            {
                To = angle,
                Duration = new Duration(TimeSpan.FromMilliseconds(250))
            };
            Storyboard sb = new Storyboard();
            sb.Children.Add(animation);
            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.Angle"));
            Storyboard.SetTarget(animation, this);
            sb.Begin();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                CoerceValue(TipWidthProperty);
                CoerceValue(RearWidthProperty);
            }

            UpdateShape();
        }

        private static void OnTipWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Needle needle = (Needle)sender;
            if (needle != null)
                needle.UpdateShape();
        }

        private static object CoerceTipWidth(DependencyObject sender, object value)
        {
            Needle needle = (Needle)sender;
            double tipwidth = (double)value;

            if (tipwidth < 0)
                return 0d;
            if (tipwidth > needle.ActualHeight)
                return needle.ActualHeight;

            return value;
        }

        private static void OnRearWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((Needle)sender).UpdateShape();
        }

        private static object CoerceRearWidth(DependencyObject sender, object value)
        {
            Needle needle = (Needle)sender;
            double width = (double)value;

            if (width < 1)
                return 1d;
            if (Double.IsNaN(width))
                return value;
            if (width > needle.ActualHeight)
                return needle.ActualHeight;

            return value;
        }

        private static void OnRearOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((Needle)sender).UpdateShape();
        }
    }
}

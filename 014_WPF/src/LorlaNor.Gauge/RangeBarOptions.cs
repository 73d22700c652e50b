using System.Reflection;
using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Options of the range bar of a linear or rolling scale: its thickness and its offset from
    /// the scale line.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public abstract class RangeBarOptionsBase : LinearOptions
    {
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(RangeBarOptionsBase), new FrameworkPropertyMetadata(4d));

        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(RangeBarOptionsBase), new FrameworkPropertyMetadata(0d));

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(RangeBarOptionsBase), new FrameworkPropertyMetadata(0d));

        /// <summary>Gets or sets the thickness of the range bar.</summary>
        public double Size { get { return (double)GetValue(SizeProperty); } set { SetValue(SizeProperty, value); } }

        /// <summary>Gets or sets the horizontal offset of a vertical range bar.</summary>
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }

        /// <summary>Gets or sets the vertical offset of a horizontal range bar.</summary>
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }
    }

    /// <summary>
    /// Options of the range bar of a <see cref="LinearScale"/>; the bar may taper from its start
    /// size to its end size.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class LinearRangeBarOptions : RangeBarOptionsBase
    {
        public static readonly DependencyProperty StartSizeProperty = DependencyProperty.Register("StartSize", typeof(double), typeof(LinearRangeBarOptions), new FrameworkPropertyMetadata(1d));

        public static readonly DependencyProperty EndSizeProperty = DependencyProperty.Register("EndSize", typeof(double), typeof(LinearRangeBarOptions), new FrameworkPropertyMetadata(1d));

        /// <summary>Gets or sets the relative size (0..1) at the start of the bar.</summary>
        public double StartSize { get { return (double)GetValue(StartSizeProperty); } set { SetValue(StartSizeProperty, value); } }

        /// <summary>Gets or sets the relative size (0..1) at the end of the bar.</summary>
        public double EndSize { get { return (double)GetValue(EndSizeProperty); } set { SetValue(EndSizeProperty, value); } }

        /// <summary>Gets default options.</summary>
        public static LinearRangeBarOptions Default
        {
            get { return new LinearRangeBarOptions(); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new LinearRangeBarOptions();
        }
    }
}

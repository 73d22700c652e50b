using System.Windows;
using System.Windows.Media;
using System.Reflection;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Defines the appearance of the circular line associated with the scale.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class CircularLineOptions : Freezable
    {
        /// <summary>
        /// Identifies the <see cref="CircularLineOptions.RingAlignment"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RingAlignmentProperty = DependencyProperty.Register(
            "RingAlignment", typeof(RingAlignment), typeof(CircularLineOptions),
            new FrameworkPropertyMetadata(RingAlignment.Inward));
        /// <summary>
        /// Gets or sets the vertical positioning of the line.
        /// The default value is <see cref="RingAlignment.Inward"/>.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public RingAlignment RingAlignment
        {
            get { return (RingAlignment)GetValue(RingAlignmentProperty); }
            set { SetValue(RingAlignmentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CircularLineOptions.Fill"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof(Brush), typeof(CircularLineOptions),
            new FrameworkPropertyMetadata(Brushes.Black));
        /// <summary>
        /// Gets or sets a brush used to fill the line shape.
        /// The default value is <see cref="Brushes.Black"/>.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CircularLineOptions.Width"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width", typeof(double), typeof(CircularLineOptions),
            new FrameworkPropertyMetadata(2d));
        /// <summary>
        /// Gets or sets the thickness of the line.
        /// The default value is 2.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CircularLineOptions.Ring"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty RingProperty = DependencyProperty.Register(
            "Ring", typeof(int), typeof(CircularLineOptions),
            new FrameworkPropertyMetadata(1));
        /// <summary>
        /// Gets or sets the zero-based index of the scale rings that the line is associated
        /// with.
        /// The default value is 1.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public int Ring
        {
            get { return (int)GetValue(RingProperty); }
            set { SetValue(RingProperty, value); }
        }

        /// <summary>
        /// Initializes a new <see cref="CircularLineOptions"/> instance.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CircularLineOptions();
        }

        /// <summary>
        /// Gets a new <see cref="CircularLineOptions"/> instance in which all properties
        /// are set to their default values.
        /// </summary>
        public static CircularLineOptions Default
        {
            get { return new CircularLineOptions(); }
        }
    }
}

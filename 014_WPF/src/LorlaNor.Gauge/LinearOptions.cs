using System.Reflection;
using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Describes the options of a linear elements which in <see cref="LinearScaleBase"/>.
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public abstract class LinearOptions : Options
    {
        /// <summary>
        /// Identifies the <see cref="VerticalAlignment"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(LinearOptions), new FrameworkPropertyMetadata(VerticalAlignment.Stretch), value => value is VerticalAlignment && ((VerticalAlignment)value == VerticalAlignment.Top || (VerticalAlignment)value == VerticalAlignment.Bottom || (VerticalAlignment)value == VerticalAlignment.Center || (VerticalAlignment)value == VerticalAlignment.Stretch));
        /// <summary>
        /// Identifies the <see cref="HorizontalAlignment"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(LinearOptions), new FrameworkPropertyMetadata(HorizontalAlignment.Stretch), value => value is HorizontalAlignment && ((HorizontalAlignment)value == HorizontalAlignment.Left || (HorizontalAlignment)value == HorizontalAlignment.Center || (HorizontalAlignment)value == HorizontalAlignment.Right || (HorizontalAlignment)value == HorizontalAlignment.Stretch));

        /// <summary>
        /// Gets or sets the vertical alignment of the linear element of the owner.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }

        /// <summary>
        /// Gets or sets the horizontal alignment of the linear element of the owner.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
    }
}

using System.Reflection;
using System.Windows;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// The base class for the options of marks with curved orientation.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    public abstract class CircularOptions : Options
    {
        /// <summary>
        /// Identifies the <see cref="RotationMode"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty RotationModeProperty = DependencyProperty.Register( 
            "RotationMode", 
            typeof( RotationMode ), typeof( CircularOptions ),
            new FrameworkPropertyMetadata( RotationMode.None ) );


        /// <summary>
        /// Identifies the <see cref="RingAlignment"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty RingAlignmentProperty = DependencyProperty.Register( 
            "RingAlignment", 
            typeof( RingAlignment ), typeof( CircularOptions ),
            new FrameworkPropertyMetadata( RingAlignment.Center ) );


        /// <summary>
        /// Identifies the <see cref="Ring"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty RingProperty = DependencyProperty.Register( 
            "Ring", 
            typeof( int ), typeof( CircularOptions ),
            new FrameworkPropertyMetadata( 0 ) );
        /// <summary>
        /// Gets or sets a value that specifies how rotation is applied to <see cref="T:System.Windows.UIElement"/> that is attached <see cref="Marker"/>.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public RotationMode RotationMode
        {
            get { return (RotationMode)GetValue( RotationModeProperty ); }
            set { SetValue( RotationModeProperty, value ); }
        }

        /// <summary>
        /// Gets or sets a value that specifies the position of <see cref="T:System.Windows.UIElement"/> that is attached <see cref="Marker"/> relative to the <see cref="RadialPanel.Ring"/>'s radius line.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public RingAlignment RingAlignment
        {
            get { return (RingAlignment)GetValue( RingAlignmentProperty ); }
            set { SetValue( RingAlignmentProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the index of the ring in which <see cref="T:System.Windows.UIElement"/> that is attached <see cref="Marker"/> will be arranged.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public int Ring
        {
            get { return (int)GetValue( RingProperty ); }
            set { SetValue( RingProperty, value ); }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected CircularOptions()
        {
        }
    }
}

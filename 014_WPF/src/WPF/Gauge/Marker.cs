using System;
using System.Windows;
using System.ComponentModel;

using Controls.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Represents a marker that indicates a specific value.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    public class Marker : ValueIndicator, IThemedControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Marker"/> class.
        /// </summary>
        public Marker()
        {
            RadialPanel.SetRing( this, 1 );
            RadialPanel.SetRingAlignment( this, RingAlignment.Center );

            var ringDescriptor = DependencyPropertyDescriptor.FromProperty( RadialPanel.RingProperty, typeof( Marker ) );
            EventHandler ringChanged = ( o, e ) =>
            {
                var panel = VisualTreeFinder.FindAncestor<CircularScalePanel>( this );
                if ( panel != null )
                {
                    panel.InvalidateArrange();
                }
            };
            var alignmentDescriptor = DependencyPropertyDescriptor.FromProperty( RadialPanel.RingAlignmentProperty, typeof( Marker ) );
            EventHandler alignmentChanged = ( o, e ) =>
            {
                var panel = VisualTreeFinder.FindAncestor<CircularScalePanel>( this );
                if ( panel != null )
                {
                    panel.InvalidateArrange();
                }
            };
            Loaded += ( s, e ) =>
            {
                ringDescriptor.RemoveValueChanged( this, ringChanged );
                ringDescriptor.AddValueChanged( this, ringChanged );
                alignmentDescriptor.RemoveValueChanged( this, alignmentChanged );
                alignmentDescriptor.AddValueChanged( this, alignmentChanged );
            };
            Unloaded += ( s, e ) =>
            {
                ringDescriptor.RemoveValueChanged( this, ringChanged );
                alignmentDescriptor.RemoveValueChanged( this, alignmentChanged );
            };
        }

        static Marker()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Marker ), new FrameworkPropertyMetadata( typeof( Marker ) ) );

            RenderTransformOriginProperty.OverrideMetadata( typeof( Marker ), new FrameworkPropertyMetadata( new Point( 0.5, 0.5 ) ) );
        }

        /// <inheritdoc/>
        protected override void OnInitialized( EventArgs e )
        {
            ThemeHelper.EnsureThemeRegistered( this );
            base.OnInitialized( e );
        }

        internal override void OnIndicatorChanged()
        {
            var panel = VisualTreeFinder.FindAncestor<MarkerPanelBase>( this );
            if ( panel != null )
            {
                panel.InvalidateMarker( this );
            }
        }
    }
}

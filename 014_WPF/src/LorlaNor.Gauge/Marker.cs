/*
 * Defines a gauge marker that defaults to ring 1 with centered alignment. While loaded, it watches
 * its ring and ring-alignment attached properties and asks the nearest CircularScalePanel ancestor
 * to re-arrange when either changes. When its indicator changes, it asks the nearest
 * MarkerPanelBase ancestor to invalidate just this marker.
 */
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
            // These are local values, so they take precedence over any style setters for these
            // properties.
            RadialPanel.SetRing( this, 1 );
            RadialPanel.SetRingAlignment( this, RingAlignment.Center );

            // Descriptors let this instance observe changes to attached properties it does not
            // own.
            var ringDescriptor = DependencyPropertyDescriptor.FromProperty( RadialPanel.RingProperty, typeof( Marker ) );
            var alignmentDescriptor = DependencyPropertyDescriptor.FromProperty( RadialPanel.RingAlignmentProperty, typeof( Marker ) );
            EventHandler placementChanged = ( o, e ) =>
            {
                // The ancestor is looked up at change time, and the handler does nothing when
                // there is no CircularScalePanel above it.
                var panel = VisualTreeFinder.FindAncestor<CircularScalePanel>( this );
                if ( panel != null )
                {
                    panel.InvalidateArrange();
                }
            };
            Loaded += ( s, e ) =>
            {
                // Removing before adding keeps a single subscription even though Loaded can fire
                // more than once.
                ringDescriptor.RemoveValueChanged( this, placementChanged );
                ringDescriptor.AddValueChanged( this, placementChanged );
                alignmentDescriptor.RemoveValueChanged( this, placementChanged );
                alignmentDescriptor.AddValueChanged( this, placementChanged );
            };
            Unloaded += ( s, e ) =>
            {
                // The descriptor would otherwise keep holding this marker after it leaves the
                // tree.
                ringDescriptor.RemoveValueChanged( this, placementChanged );
                alignmentDescriptor.RemoveValueChanged( this, placementChanged );
            };
        }

        static Marker()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Marker ), new FrameworkPropertyMetadata( typeof( Marker ) ) );

            // The centered origin makes render transforms rotate and scale about the marker's
            // middle.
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
            // This invalidates only this marker's entry, not the whole panel.
            var panel = VisualTreeFinder.FindAncestor<MarkerPanelBase>( this );
            if ( panel != null )
            {
                panel.InvalidateMarker( this );
            }
        }
    }
}

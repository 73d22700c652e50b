/*
 * A value indicator drawn as a themed marker. By default it sits on ring 1 with its ring alignment
 * centered. Changes to its ring settings re-arrange the nearest CircularScalePanel. Value changes
 * are reported to the nearest MarkerPanelBase, which decides whether to re-arrange.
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
            // These are local values on the attached properties, so markup or code set later
            // replaces them.
            RadialPanel.SetRing( this, 1 );
            RadialPanel.SetRingAlignment( this, RingAlignment.Center );

            // AddValueChanged is used because attached properties owned by RadialPanel give Marker
            // no change callback of its own.
            DependencyPropertyDescriptor.FromProperty( RadialPanel.RingProperty, typeof( Marker ) ).AddValueChanged( this, ( o, e ) =>
            {
                // The ancestor is looked up at change time. A marker that is not yet in a visual
                // tree finds no panel and does nothing.
                var panel = VisualTreeFinder.FindAncestor<CircularScalePanel>( this );
                if ( panel != null )
                {
                    panel.InvalidateArrange();
                }
            } );
            DependencyPropertyDescriptor.FromProperty( RadialPanel.RingAlignmentProperty, typeof( Marker ) ).AddValueChanged( this, ( o, e ) =>
            {
                var panel = VisualTreeFinder.FindAncestor<CircularScalePanel>( this );
                if ( panel != null )
                {
                    panel.InvalidateArrange();
                }
            } );
        }

        static Marker()
        {
            // Ties the default style lookup to the Marker type so a theme style keyed by Marker
            // applies.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Marker ), new FrameworkPropertyMetadata( typeof( Marker ) ) );

            // Centres the render transform origin so rotations and scales pivot on the middle of
            // the marker.
            RenderTransformOriginProperty.OverrideMetadata( typeof( Marker ), new FrameworkPropertyMetadata( new Point( 0.5, 0.5 ) ) );
        }

        /// <inheritdoc/>
        protected override void OnInitialized( EventArgs e )
        {
            // The theme is registered before base.OnInitialized raises Initialized, so the themed
            // style can be found during initialization.
            ThemeHelper.EnsureThemeRegistered( this );
            base.OnInitialized( e );
        }

        internal override void OnIndicatorChanged()
        {
            // A RollingPanel ancestor re-arranges only if this marker is one of its own children.
            var panel = VisualTreeFinder.FindAncestor<MarkerPanelBase>( this );
            if ( panel != null )
            {
                panel.InvalidateMarker( this );
            }
        }
    }
}

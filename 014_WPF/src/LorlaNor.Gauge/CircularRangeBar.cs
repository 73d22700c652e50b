/*
 * Keeps a range bar in step with the circular scale that holds it. It owns angle and origin
 * properties shared with CircularScale and RadialPanel, and a change to any of them invalidates
 * rendering. When its parent changes, it subscribes to the Ring property, clears the old bindings
 * and, under a CircularScale, binds its range, angle, origin, direction and ranges to that scale.
 */
using System.Windows;
using System.Windows.Data;
using LorlaNor.Internal;

namespace LorlaNor.Gauge
{
    sealed class CircularRangeBar : RangeBarBase, IRadialElement
    {
        /// <summary>
        /// End angle.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty;
        /// <summary>
        /// Start angle.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty;

        private CircularScale _parentScale;

        private readonly System.EventHandler _ringChangedHandler;

        /// <summary>
        /// Gets or sets the EndAngle property.
        /// End angle.
        /// </summary>
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the StartAngle property.
        /// Start angle.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }


        /// <summary>
        /// Identifies the OriginX dependency property.
        /// </summary>
        public static readonly DependencyProperty OriginXProperty;

        /// <summary>
        /// Gets or sets the OriginX property. This dependency property
        /// indicates the horizontal origin of the panel.
        /// </summary>
        public Unit OriginX
        {
            get { return (Unit)GetValue(OriginXProperty); }
            set { SetValue(OriginXProperty, value); }
        }


        /// <summary>
        /// Identifies the OriginY dependency property.
        /// </summary>
        public static readonly DependencyProperty OriginYProperty;

        /// <summary>
        /// Gets or sets the OriginY property. This dependency property
        /// indicates the vertical origin of the panel.
        /// </summary>
        public Unit OriginY
        {
            get { return (Unit)GetValue(OriginYProperty); }
            set { SetValue(OriginYProperty, value); }
        }

        /// <summary>
        /// Initializes the <see cref="CircularRangeBar"/> class.
        /// </summary>
        static CircularRangeBar()
        {
            // Defaults give a half circle from 0 to 180; AffectsRender makes any later change,
            // local or bound, invalidate the visual.
            EndAngleProperty = CircularScale.EndAngleProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(180.0, FrameworkPropertyMetadataOptions.AffectsRender));
            StartAngleProperty = CircularScale.StartAngleProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
            // Both origins default to 50 percent, the centre of the element, until a parent scale
            // binding replaces them.
            OriginXProperty = RadialPanel.OriginXProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(new Unit(0.5, UnitType.Percentage), FrameworkPropertyMetadataOptions.AffectsRender));
            OriginYProperty = RadialPanel.OriginYProperty.AddOwner(typeof(CircularRangeBar), new FrameworkPropertyMetadata(new Unit(0.5, UnitType.Percentage), FrameworkPropertyMetadataOptions.AffectsRender));
            // Clipping is on by default, so anything drawn past the element's bounds is cut off.
            ClipToBoundsProperty.OverrideMetadata(typeof(CircularRangeBar), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircularRangeBar"/> class.
        /// </summary>
        public CircularRangeBar()
        {
            // Redraw whenever the Ring property changes.
            _ringChangedHandler = (sender, args) => this.InvalidateVisual();
            // The handler is kept in a field because RemoveValueChanged only removes the same
            // delegate instance that was added.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(RadialPanel.RingProperty, typeof(CircularRangeBar))
                .AddValueChanged(this, _ringChangedHandler);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            var ringDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(RadialPanel.RingProperty, typeof(CircularRangeBar));
            // Removing before adding keeps at most one subscription per element, however often the
            // parent changes; with no visual parent the bar stops listening to Ring at all.
            ringDescriptor.RemoveValueChanged(this, _ringChangedHandler);
            if (VisualParent != null)
            {
                ringDescriptor.AddValueChanged(this, _ringChangedHandler);
            }

            // Bindings to the old scale are cleared first so none of them outlives the move to a
            // new parent.
            if (oldParent != null)
            {
                DetachBindings();
            }

            // This uses the logical Parent, not VisualParent; if it is not a CircularScale the
            // field becomes null and UpdateBindings sets nothing, leaving the properties at their
            // local or default values.
            _parentScale = Parent as CircularScale;

            UpdateBindings();
        }

        /// <summary>
        /// Clears the seven bindings UpdateBindings makes to individual scale properties, which
        /// returns each property to its local or default value.
        /// </summary>
        private void DetachBindings()
        {

            BindingOperations.ClearBinding(this, StartAngleProperty);
            BindingOperations.ClearBinding(this, EndAngleProperty);
            BindingOperations.ClearBinding(this, IsDirectionReversedProperty);
            BindingOperations.ClearBinding(this, OriginXProperty);
            BindingOperations.ClearBinding(this, OriginYProperty);
            BindingOperations.ClearBinding(this, MinimumProperty);
            BindingOperations.ClearBinding(this, MaximumProperty);
        }

        /// <summary>
        /// Binds each property to its counterpart on the parent scale, so the bar follows the
        /// scale's minimum, maximum, angles, origin and direction without copying them by hand.
        /// </summary>
        private void UpdateBindings()
        {
            if (_parentScale != null)
            {
                // These properties are bound to the parent
                BindingHelper.Bind(_parentScale, CircularScale.MinimumProperty, this, MinimumProperty);
                BindingHelper.Bind(_parentScale, CircularScale.MaximumProperty, this, MaximumProperty);

                BindingHelper.Bind(_parentScale, CircularScale.StartAngleProperty, this, StartAngleProperty);
                BindingHelper.Bind(_parentScale, CircularScale.EndAngleProperty, this, EndAngleProperty);

                BindingHelper.Bind(_parentScale, CircularScale.OriginXProperty, this, OriginXProperty);
                BindingHelper.Bind(_parentScale, CircularScale.OriginYProperty, this, OriginYProperty);

                BindingHelper.Bind(_parentScale, ScaleBase.IsDirectionReversedProperty, this, IsDirectionReversedProperty);
                // The path "." binds to the source object itself, so Ranges receives the whole
                // CircularScale instance rather than one of its properties.
                var binding = new Binding
                {
                    Source = _parentScale,
                    Path = new PropertyPath("."),
                };

                SetBinding(RangeBarBase.RangesProperty, binding);
            }
        }
    }
}

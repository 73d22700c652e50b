/*
 * Lays out slider ticks as an ItemsControl whose default ItemsPanel is a sealed template for
 * SliderTicksPanel. Minimum, Maximum and IsDirectionReversed reuse the identifiers of RangeBase
 * and SliderBase through AddOwner, while ReservedSpace, Placement and Orientation are registered
 * here. Most of these are flagged AffectsArrange, so changing one schedules an arrange of this
 * control. ArrangeOverride then finds the ticks panel inside the visual tree and invalidates its
 * measure and arrange, so each arrange of the control also makes the panel lay itself out again.
 */
namespace LorlaNor.Primitives
{
    [System.Reflection.Obfuscation(Feature="rename", Exclude=true, ApplyToMembers=false)]
    public class SliderTickBar : System.Windows.Controls.ItemsControl
    {
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly System.Windows.DependencyProperty MinimumProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly System.Windows.DependencyProperty MaximumProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly System.Windows.DependencyProperty ReservedSpaceProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly System.Windows.DependencyProperty PlacementProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly System.Windows.DependencyProperty IsDirectionReversedProperty;
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public static readonly System.Windows.DependencyProperty OrientationProperty;
        
        static SliderTickBar()
        {
            // AddOwner shares RangeBase's property identifiers but gives this class its own
            // defaults of 0 and 100, and any change triggers an arrange here.
            SliderTickBar.MinimumProperty = System.Windows.Controls.Primitives.RangeBase.MinimumProperty.AddOwner(typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(0.0, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
            SliderTickBar.MaximumProperty = System.Windows.Controls.Primitives.RangeBase.MaximumProperty.AddOwner(typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(100.0, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
            // ReservedSpace is a plain double with a default of 0, and changing it only affects
            // arrange.
            SliderTickBar.ReservedSpaceProperty = System.Windows.DependencyProperty.Register("ReservedSpace", typeof(double), typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(0.0, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
            // Placement defaults to Top. IsValidPlacement is its validation callback, so the
            // property system rejects a value outside the four accepted members with an
            // ArgumentException on SetValue.
            SliderTickBar.PlacementProperty = System.Windows.DependencyProperty.Register("Placement", typeof(System.Windows.Controls.Primitives.TickBarPlacement), typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(System.Windows.Controls.Primitives.TickBarPlacement.Top, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange), new System.Windows.ValidateValueCallback(LorlaNor.Primitives.SliderTickBar.IsValidPlacement));
            SliderTickBar.IsDirectionReversedProperty = LorlaNor.SliderBase.IsDirectionReversedProperty.AddOwner(typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(false, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
            // Orientation carries no AffectsArrange flag, so a change to it alone does not
            // schedule layout through this metadata. RangeTrack.IsValidOrientation validates its
            // values.
            SliderTickBar.OrientationProperty = System.Windows.DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(System.Windows.Controls.Orientation.Horizontal), new System.Windows.ValidateValueCallback(LorlaNor.Primitives.RangeTrack.IsValidOrientation));
            // Snapping to device pixels is on by default for this class, which keeps thin tick
            // lines from blurring across pixel boundaries.
            System.Windows.UIElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(true));
            // Replacing ItemsSource changes the set of ticks, so both measure and arrange are
            // rerun.
            System.Windows.Controls.ItemsControl.ItemsSourceProperty.OverrideMetadata(typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(null, System.Windows.FrameworkPropertyMetadataOptions.AffectsMeasure | System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
            
            System.Windows.Controls.ItemsPanelTemplate panelTemplate = new System.Windows.Controls.ItemsPanelTemplate(new System.Windows.FrameworkElementFactory(typeof(LorlaNor.Primitives.SliderTicksPanel)));
            // The template is sealed, making it read-only before it becomes the default ItemsPanel
            // shared by every instance.
            panelTemplate.Seal();
            System.Windows.Controls.ItemsControl.ItemsPanelProperty.OverrideMetadata(typeof(LorlaNor.Primitives.SliderTickBar), new System.Windows.FrameworkPropertyMetadata(panelTemplate));
        }
        
        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public System.Windows.Controls.Orientation Orientation
        {
            get
            {
                return (System.Windows.Controls.Orientation)this.GetValue(LorlaNor.Primitives.SliderTickBar.OrientationProperty);
            }
            set
            {
                this.SetValue(LorlaNor.Primitives.SliderTickBar.OrientationProperty, value);
            }
        }
        
        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public bool IsDirectionReversed
        {
            get
            {
                return (bool)this.GetValue(LorlaNor.Primitives.SliderTickBar.IsDirectionReversedProperty);
            }
            set
            {
                this.SetValue(LorlaNor.Primitives.SliderTickBar.IsDirectionReversedProperty, global::Controls.Internal.BoxedBooleans.GetBoxed(value));
            }
        }
        
        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public System.Windows.Controls.Primitives.TickBarPlacement Placement
        {
            get
            {
                return (System.Windows.Controls.Primitives.TickBarPlacement)this.GetValue(LorlaNor.Primitives.SliderTickBar.PlacementProperty);
            }
            set
            {
                this.SetValue(LorlaNor.Primitives.SliderTickBar.PlacementProperty, value);
            }
        }
        
        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public double ReservedSpace
        {
            get
            {
                return (double)this.GetValue(LorlaNor.Primitives.SliderTickBar.ReservedSpaceProperty);
            }
            set
            {
                this.SetValue(LorlaNor.Primitives.SliderTickBar.ReservedSpaceProperty, value);
            }
        }
        
        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public double Maximum
        {
            get
            {
                return (double)this.GetValue(LorlaNor.Primitives.SliderTickBar.MaximumProperty);
            }
            set
            {
                this.SetValue(LorlaNor.Primitives.SliderTickBar.MaximumProperty, value);
            }
        }
        
        [System.ComponentModel.Bindable(true)]
        [System.Reflection.Obfuscation(Feature="rename", Exclude=true)]
        public double Minimum
        {
            get
            {
                return (double)this.GetValue(LorlaNor.Primitives.SliderTickBar.MinimumProperty);
            }
            set
            {
                this.SetValue(LorlaNor.Primitives.SliderTickBar.MinimumProperty, value);
            }
        }
        
        /// <summary>
        /// The property system passes values of the property's type, so the cast does not fail.
        /// Only Top, Left, Right and Bottom pass; an undefined member such as (TickBarPlacement)7
        /// returns false.
        /// </summary>
        private static bool IsValidPlacement(object value)
        {
            System.Windows.Controls.Primitives.TickBarPlacement placement = (System.Windows.Controls.Primitives.TickBarPlacement)value;
            return placement == System.Windows.Controls.Primitives.TickBarPlacement.Top || placement == System.Windows.Controls.Primitives.TickBarPlacement.Left || placement == System.Windows.Controls.Primitives.TickBarPlacement.Right || placement == System.Windows.Controls.Primitives.TickBarPlacement.Bottom;
        }
        
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            // The first visual child is the template root, and the ticks panel is searched for
            // below it.
            System.Windows.Media.Visual child = this.GetVisualChild(0);
            System.Windows.Controls.Panel panel = null;
            if (child != null)
            {
                panel = global::Controls.Internal.VisualTreeFinder.FindDescendant<LorlaNor.Primitives.SliderTicksPanel>(child);
            }
            
            // Properties flagged AffectsArrange invalidate only this control. The panel's own
            // constraint may be unchanged, in which case layout would skip it, so both of its
            // passes are invalidated here to make it reposition its ticks. When no panel is found,
            // the control is arranged normally.
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }
            
            // The base arrange sizes the template root within arrangeBounds, and the invalidated
            // panel is laid out during layout processing.
            return (base.ArrangeOverride(arrangeBounds));
        }
    }
}

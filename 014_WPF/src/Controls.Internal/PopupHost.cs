/*
 * Hosts popup content in a FrameworkElement with one visual child, a clipping Decorator that holds
 * a PopupContentHost, which is an AdornerDecorator whose child is the content. Layout measures the
 * content without limits, lets the parent Popup adjust that size, and arranges the clip decorator
 * over the whole host so that anything larger is cut off. BindToPopup ties the content host's size
 * limits to the popup. ContentOffset and HostLayoutTransform expose the content's translation and
 * set a transform on the clipping layer.
 */
namespace Controls.Internal
{
    [System.Reflection.Obfuscation(Feature="rename", Exclude=false, ApplyToMembers=true)]
    internal sealed class PopupHost : System.Windows.FrameworkElement
    {
        private System.Windows.Documents.AdornerDecorator contentHost;
        private System.Windows.Controls.Decorator clipDecorator;
        
        static PopupHost()
        {
            // Instances of this type snap to device pixels by default.
            System.Windows.UIElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(PopupHost), new System.Windows.FrameworkPropertyMetadata(true));
        }
        
        internal PopupHost()
        {
            this.BuildVisualTree();
        }
        
        /// <summary>
        /// The clip decorator always receives the full arranged size, so ClipToBounds cuts at the
        /// host's edges.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
        {
            this.clipDecorator.Arrange(new System.Windows.Rect(arrangeSize));
            return arrangeSize;
        }
        
        /// <summary>
        /// Only index 0 exists, matching a VisualChildrenCount of 1.
        /// </summary>
        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new System.ArgumentOutOfRangeException("index out of range");
            }
            
            return this.clipDecorator;
        }
        
        /// <summary>
        /// The decorator is registered as this host's visual child, matching what GetVisualChild
        /// returns.
        /// </summary>
        private void BuildVisualTree()
        {
            this.clipDecorator = new System.Windows.Controls.Decorator();
            this.AddVisualChild(clipDecorator);
            this.clipDecorator.ClipToBounds = true;
            this.contentHost = new PopupHost.PopupContentHost();
            this.clipDecorator.Child = contentHost;
        }
        
        /// <summary>
        /// Example: the content wants 200x150 and AdjustPopupSize returns 180x150. The width
        /// difference of 20 exceeds 0.01, so the decorator is measured again at 180x150 and that
        /// size is returned. Differences of 0.01 or less keep the first measurement, and without a
        /// Popup parent the unconstrained size is returned.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            this.clipDecorator.Measure(new System.Windows.Size(System.Double.PositiveInfinity, System.Double.PositiveInfinity));
            System.Windows.Size desiredSize = this.clipDecorator.DesiredSize;
            LorlaNor.Primitives.Popup popup = this.Parent as LorlaNor.Primitives.Popup;
            if (popup != null)
            {
                System.Windows.Size adjustedSize = popup.AdjustPopupSize(desiredSize);
                if (System.Math.Abs(adjustedSize.Width - desiredSize.Width) <= 0.01 && System.Math.Abs(adjustedSize.Height - desiredSize.Height) <= 0.01)
                {
                    return desiredSize;
                }
                
                desiredSize = adjustedSize;
                this.clipDecorator.Measure(desiredSize);
            }
            
            return desiredSize;
        }
        
        internal void BindToPopup(LorlaNor.Primitives.Popup popup)
        {
            // Each size property flows one way from the popup onto the content host, so the
            // popup's size and limits decide the content's size inside the clip.
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Width");
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Source = popup;
            this.contentHost.SetBinding(System.Windows.FrameworkElement.WidthProperty, binding);
            binding = new System.Windows.Data.Binding("Height");
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Source = popup;
            this.contentHost.SetBinding(System.Windows.FrameworkElement.HeightProperty, binding);
            binding = new System.Windows.Data.Binding("MinWidth");
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Source = popup;
            this.contentHost.SetBinding(System.Windows.FrameworkElement.MinWidthProperty, binding);
            binding = new System.Windows.Data.Binding("MinHeight");
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Source = popup;
            this.contentHost.SetBinding(System.Windows.FrameworkElement.MinHeightProperty, binding);
            binding = new System.Windows.Data.Binding("MaxWidth");
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Source = popup;
            this.contentHost.SetBinding(System.Windows.FrameworkElement.MaxWidthProperty, binding);
            binding = new System.Windows.Data.Binding("MaxHeight");
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Source = popup;
            this.contentHost.SetBinding(System.Windows.FrameworkElement.MaxHeightProperty, binding);
        }
        
        /// <summary>
        /// Only a TranslateTransform on the content host counts; any other render transform, or
        /// none, gives a zero offset.
        /// </summary>
        internal System.Windows.Vector ContentOffset
        {
            get
            {
                System.Windows.Media.TranslateTransform transform = this.contentHost.RenderTransform as System.Windows.Media.TranslateTransform;
                if (transform != null)
                {
                    return new System.Windows.Vector(transform.X, transform.Y);
                }
                
                return (new System.Windows.Vector(0.0, 0.0));
            }
        }
        
        internal System.Windows.UIElement Content
        {
            get
            {
                return this.contentHost.Child;
            }
            
            set
            {
                this.contentHost.Child = value;
            }
        }
        
        /// <summary>
        /// Returns the content host itself, the decorator whose adorner layer sits over the
        /// content.
        /// </summary>
        internal System.Windows.Controls.Decorator AdornerHost
        {
            get
            {
                return this.contentHost;
            }
        }
        
        /// <summary>
        /// Set on the clipping layer, so the transform changes the layout of the content and its
        /// clip together.
        /// </summary>
        internal System.Windows.Media.Transform HostLayoutTransform
        {
            set
            {
                this.clipDecorator.LayoutTransform = value;
            }
        }
        
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
        
        [System.Reflection.Obfuscation(Feature="rename", Exclude=false, ApplyToMembers=true)]
        internal class PopupContentHost : System.Windows.Documents.AdornerDecorator
        {
            /// <summary>
            /// Reads and writes the base Decorator child through DecoratorChildAccess, while the
            /// visual children are managed here.
            /// </summary>
            public override System.Windows.UIElement Child
            {
                get
                {
                    return DecoratorChildAccess.GetDecoratorChild(this);
                }
                
                set
                {
                    System.Windows.UIElement oldChild = DecoratorChildAccess.GetDecoratorChild(this);
                    if (oldChild != value)
                    {
                        // The old child and the AdornerLayer are both detached, and then the new
                        // child is added before the AdornerLayer so that adorners draw above it.
                        // With a null value neither is added back.
                        this.RemoveVisualChild(oldChild);
                        this.RemoveVisualChild(AdornerLayer);
                        DecoratorChildAccess.SetDecoratorChild(this, value);
                        if (value != null)
                        {
                            this.AddVisualChild(value);
                            this.AddVisualChild(AdornerLayer);
                        }
                        
                        // Invalidating measure makes layout size the new content.
                        this.InvalidateMeasure();
                    }
                }
            }
            
            /// <summary>
            /// Returns the base measurement unchanged.
            /// </summary>
            protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
            {
                return (base.MeasureOverride(constraint));
            }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Controls.Internal;

namespace LorlaNor {
    /// <summary>
    /// Provides services for the <see cref="DropDown"/> control.
    /// </summary>
    /// <remarks>
    /// The <see cref="DropDown"/> control uses this class to forward
    /// its properties to the target element.
    /// </remarks>
    [System.Reflection.Obfuscation(ApplyToMembers=false,Feature="rename",Exclude=true)]
    public class DropDownService
    {
        /// <summary>
        /// Gets the drop-down attached to the element.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static DropDown GetDropDown(FrameworkElement e)
        {
            return (DropDown)e.GetValue(DropDownProperty);
        }
        /// <summary>
        /// Sets the drop-down attached to the element.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetDropDown(FrameworkElement e, DropDown value)
        {
            e.SetValue(DropDownProperty, value);
        }


        /// <summary>
        /// Gets a value that indicates whether the drop-down will close
        /// when the user clicks outside of it.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static bool GetStaysOpen(FrameworkElement e)
        {
            return (bool)e.GetValue(StaysOpenProperty);
        }
        /// <summary>
        /// Sets a value that indicates whether the drop-down will close
        /// when the user clicks outside of it.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetStaysOpen(FrameworkElement e, bool value)
        {
            e.SetValue(StaysOpenProperty, value);
        }

        /// <summary>
        /// Sets a value indicating whether the popup drop-down box is 
        /// currently open.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetIsOpen(FrameworkElement e, bool value)
        {
            e.SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether the popup drop-down box is 
        /// currently open.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static bool GetIsOpen(FrameworkElement e)
        {
            return (bool)e.GetValue(IsOpenProperty);
        }

        /// <summary>
        /// Gets the maximum height of the drop-down.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static double GetMaxHeight(FrameworkElement e)
        {
            return (double)e.GetValue(MaxHeightProperty);
        }
        /// <summary>
        /// Sets the maximum height of the drop-down.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetMaxHeight(FrameworkElement e,double value)
        {
            e.SetValue(MaxHeightProperty,value);
        }

        /// <summary>
        /// Gets the drop-down content.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static object GetContent(FrameworkElement e)
        {
            return e.GetValue(ContentProperty);
        }
        /// <summary>
        /// Sets the drop-down content.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetContent(FrameworkElement e,object value)
        {
            e.SetValue(ContentProperty,value);
        }

        /// <summary>
        /// Gets how the drop-down is placed relative to its target.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static PlacementMode GetPlacement(FrameworkElement e)
        {
            return (PlacementMode)e.GetValue(PlacementProperty);
        }
        /// <summary>
        /// Sets how the drop-down is placed relative to its target.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetPlacement(FrameworkElement e,PlacementMode value)
        {
            e.SetValue(PlacementProperty,value);
        }

        /// <summary>
        /// Gets the element against which the drop-down is positioned, and
        ///  the transformations performed on it.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static UIElement GetPlacementTarget(FrameworkElement e)
        {
            return (UIElement)e.GetValue(PlacementTargetProperty);
        }
        /// <summary>
        /// Sets the element against which the drop-down is positioned, and
        ///  the transformations performed on it.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetPlacementTarget(FrameworkElement e,UIElement value)
        {
            e.SetValue(PlacementTargetProperty,value);
        }

        /// <summary>
        /// Gets the horizontal offset of the drop-down.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static double GetHorizontalOffset(FrameworkElement e)
        {
            return (double)e.GetValue(HorizontalOffsetProperty);
        }
        /// <summary>
        /// Sets the horizontal offset of the drop-down.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetHorizontalOffset(FrameworkElement e,double value)
        {
            e.SetValue(HorizontalOffsetProperty,value);
        }

        /// <summary>
        /// Gets the verticel offset of the drop-down.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static double GetVerticalOffset(FrameworkElement e)
        {
            return (double)e.GetValue(VerticalOffsetProperty);
        }
        /// <summary>
        /// Sets the verticel offset of the drop-down.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
		[System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static void SetVerticalOffset(FrameworkElement e,double value)
        {
            e.SetValue(VerticalOffsetProperty,value);
        }
        public class DropDownSettings
        {
            DropDown dropDown;
            public DropDown DropDown
            {
                get { return this.dropDown; }
                set { this.dropDown = value; }
            }

            bool staysOpen;
            public bool StaysOpen
            {
                get { return this.staysOpen; }
                set { this.staysOpen = value; }
            }

            bool isOpen;
            public bool IsOpen
            {
                get { return this.isOpen; }
                set { this.isOpen = value; }
            }

            double maxHeight;
            public double MaxHeight
            {
                get { return this.maxHeight; }
                set { this.maxHeight = value; }
            }

            object content;
            public object Content
            {
                get { return this.content; }
                set { this.content = value; }
            }

            UIElement placement;
            public UIElement Placement
            {
                get { return this.placement; }
                set { this.placement = value; }
            }

            UIElement placementTarget;
            public UIElement PlacementTarget
            {
                get { return this.placementTarget; }
                set { this.placementTarget = value; }
            }

            double horizontalOffset;
            public double HorizontalOffset
            {
                get { return this.horizontalOffset; }
                set { this.horizontalOffset = value; }
            }

            double verticalOffset;
            public double VerticalOffset
            {
                get { return this.verticalOffset; }
                set { this.verticalOffset = value; }
            }
        }
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.RegisterAttached(
            "DropDown",
            typeof(DropDown),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(null,
                    OnDropDownChanged));

        private static void OnDropDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null) return;
            DropDown oldDropDown = (DropDown)e.OldValue;
            DropDown newDropDown = (DropDown)e.NewValue;
            if (oldDropDown!=null)
            {
                BindingOperations.ClearBinding(oldDropDown,DropDown.IsOpenProperty);
                oldDropDown.Target = null;
            }
            if (newDropDown!=null)
            {
                newDropDown.Target = element;
                if (AutomationNotifier.IsValueSet(newDropDown,DropDown.IsOpenProperty))
                    if (!AutomationNotifier.IsValueSet(element,DropDownService.IsOpenProperty))
                        element.SetValue(DropDownService.IsOpenProperty,newDropDown.GetValue(DropDownService.IsOpenProperty));
                BindingHelper.BindTwoWay(element,DropDownService.IsOpenProperty,newDropDown,DropDown.IsOpenProperty);
            }
        }
        
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StaysOpenProperty = 
            DependencyProperty.RegisterAttached(
            "StaysOpen",
            typeof(bool),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(false,OnStaysOpenChanged));

        private static void OnStaysOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateDropDown(d,DropDown.StaysOpenProperty);
        }

        public static readonly DependencyProperty IsOpenProperty = 
            DependencyProperty.RegisterAttached(
            "IsOpen",
            typeof(bool),
            typeof(DropDownService));

        public static readonly DependencyProperty MaxHeightProperty = 
            DependencyProperty.RegisterAttached(
            "MaxHeight",
            typeof(double),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(SystemParameters.PrimaryScreenHeight/3,OnMaxHeightChanged));

        private static void OnMaxHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateDropDown(d,DropDown.MaxDropDownHeightProperty);
        }

        public static readonly DependencyProperty ContentProperty = 
            DependencyProperty.RegisterAttached(
            "Content",
            typeof(object),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(null,OnContentChanged));

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateDropDown(d,ContentControl.ContentProperty);
        }

        public static readonly DependencyProperty PlacementProperty = 
            DependencyProperty.RegisterAttached(
            "Placement",
            typeof(PlacementMode),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(PlacementMode.Bottom,OnPlacementChanged));

        private static void OnPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateDropDown(d,DropDown.PlacementProperty);
        }

        public static readonly DependencyProperty PlacementTargetProperty = 
            DependencyProperty.RegisterAttached(
            "PlacementTarget",
            typeof(UIElement),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(null,OnPlacementTargetChanged));

        private static void OnPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateDropDown(d,DropDown.PlacementTargetProperty);
        }

        public static readonly DependencyProperty HorizontalOffsetProperty = 
            DependencyProperty.RegisterAttached(
            "HorizontalOffset",
            typeof(double),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(0.0,OnHorizontalOffsetChanged));

        private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateDropDown(d,DropDown.HorizontalOffsetProperty);
        }

        public static readonly DependencyProperty VerticalOffsetProperty = 
            DependencyProperty.RegisterAttached(
            "VerticalOffset",
            typeof(double),
            typeof(DropDownService),
            new FrameworkPropertyMetadata(0.0,OnVerticalOffsetChanged));

        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateDropDown(d,DropDown.VerticalOffsetProperty);
        }

        internal static object ResolveInheritedValue(DependencyObject o,object t,DependencyProperty p)
        {
            DependencyObject tt = o.GetValue(DropDown.TargetProperty) as DependencyObject;
            if (tt != null)
                if (AutomationNotifier.IsValueSet(tt,p))
                    return tt.GetValue(p);
            return t;
        }

        private static void UpdateDropDown(DependencyObject d,DependencyProperty p)
        {
            DropDown dd = d.GetValue(DropDownProperty) as DropDown;
            if (dd!=null)
                dd.CoerceValue(p);
        }
    }
}

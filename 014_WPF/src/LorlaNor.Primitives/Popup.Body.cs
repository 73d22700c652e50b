using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Controls.Internal;

namespace LorlaNor.Primitives
{
    // The body of Popup (its nested window handle is in Popup.PopupHandle.cs). The pop-up
    // window is WPF's own Popup; this element owns the content logically and hosts it in a PopupHost
    // inside that window, so that effects and the drop-down controls can reach it.
    public partial class Popup
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Popup)d).OnIsOpenChanged((bool)e.NewValue)));

        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup),
            new FrameworkPropertyMetadata(null, (d, e) => ((Popup)d).OnChildChanged((UIElement)e.OldValue, (UIElement)e.NewValue)));

        public static readonly DependencyProperty PlacementProperty = System.Windows.Controls.Primitives.Popup.PlacementProperty.AddOwner(typeof(Popup));

        public static readonly DependencyProperty PlacementTargetProperty = System.Windows.Controls.Primitives.Popup.PlacementTargetProperty.AddOwner(typeof(Popup));

        public static readonly DependencyProperty HorizontalOffsetProperty = System.Windows.Controls.Primitives.Popup.HorizontalOffsetProperty.AddOwner(typeof(Popup));

        public static readonly DependencyProperty VerticalOffsetProperty = System.Windows.Controls.Primitives.Popup.VerticalOffsetProperty.AddOwner(typeof(Popup));

        /// <summary>Set while the mouse is pressed on a window's non-client area, so that open pop-ups stay open.</summary>
        internal static bool IsNonClientMouseDown;

        readonly System.Windows.Controls.Primitives.Popup window;
        readonly PopupHost host;
        UIElement dropDownOwner;

        public Popup()
        {
            host = new PopupHost();
            AddLogicalChild(host);
            host.BindToPopup(this);
            window = new System.Windows.Controls.Primitives.Popup { AllowsTransparency = true, StaysOpen = true, Child = new PopupRoot(host) };
            foreach (DependencyProperty property in new[] { PlacementProperty, HorizontalOffsetProperty, VerticalOffsetProperty })
                window.SetBinding(property, new Binding { Source = this, Path = new PropertyPath(property) });
            window.Opened += (s, e) => OnOpened(e);
            window.Closed += (s, e) =>
            {
                if (IsOpen)
                    SetCurrentValue(IsOpenProperty, false);
                OnClosed(e);
            };
            window.PreviewKeyDown += (s, e) =>
            {
                if (KeyDismissEnabled && e.Key == Key.Escape)
                {
                    IsOpen = false;
                    e.Handled = true;
                }
            };
        }

        public event EventHandler Opened;

        public event EventHandler Closed;

        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }

        public PlacementMode Placement { get { return (PlacementMode)GetValue(PlacementProperty); } set { SetValue(PlacementProperty, value); } }

        public UIElement PlacementTarget { get { return (UIElement)GetValue(PlacementTargetProperty); } set { SetValue(PlacementTargetProperty, value); } }

        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }

        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }

        /// <summary>Gets or sets whether Esc closes the pop-up.</summary>
        public bool KeyDismissEnabled { get; set; }

        internal PopupHost PopupHost { get { return host; } }

        protected override IEnumerator LogicalChildren
        {
            get { return Child != null ? new object[] { host, Child }.GetEnumerator() : new object[] { host }.GetEnumerator(); }
        }

        protected virtual void OnOpened(EventArgs e)
        {
            Opened?.Invoke(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            Closed?.Invoke(this, e);
        }

        void OnIsOpenChanged(bool isOpen)
        {
            if (isOpen)
            {
                window.PlacementTarget = PlacementTarget ?? dropDownOwner ?? VisualTreeHelper.GetParent(this) as UIElement;
                window.IsOpen = true;
            }
            else
                CompleteClose();
        }

        /// <summary>Closes the pop-up window.</summary>
        internal void CompleteClose()
        {
            window.IsOpen = false;
        }

        void OnChildChanged(UIElement oldChild, UIElement newChild)
        {
            if (oldChild != null)
                RemoveLogicalChild(oldChild);
            host.Content = newChild;
            if (newChild != null)
                AddLogicalChild(newChild);
        }

        /// <summary>Attaches the pop-up to the element it drops down from, the placement target when none
        /// is set (null detaches and closes it).</summary>
        internal void DropDown(UIElement owner)
        {
            dropDownOwner = owner;
            if (owner == null)
                IsOpen = false;
        }

        /// <summary>Places the pop-up at a point in screen coordinates.</summary>
        internal void SetScreenPosition(Point screenPoint)
        {
            Placement = PlacementMode.AbsolutePoint;
            HorizontalOffset = screenPoint.X;
            VerticalOffset = screenPoint.Y;
        }

        /// <summary>Places the pop-up at an offset from the top-left of its placement target (or its parent).</summary>
        internal void SetOffsetAndTarget(Point offset)
        {
            Placement = PlacementMode.Relative;
            HorizontalOffset = offset.X;
            VerticalOffset = offset.Y;
        }

        /// <summary>Keeps the pop-up's content within the screen's work area.</summary>
        internal Size AdjustPopupSize(Size desiredSize)
        {
            Rect workArea = SystemParameters.WorkArea;
            return new Size(Math.Min(desiredSize.Width, workArea.Width), Math.Min(desiredSize.Height, workArea.Height));
        }

        void IAddChild.AddChild(object value)
        {
            if (Child != null)
                throw new ArgumentException("Popup can have only one child.");
            Child = (UIElement)value;
        }

        void IAddChild.AddText(string text)
        {
            Child = new TextBlock { Text = text };
        }

        [DllImport("user32.dll")]
        static extern bool DestroyWindow(IntPtr hwnd);

        /// <summary>Destroys a pop-up window handle.</summary>
        static bool DestroyWindowHandle(IntPtr handle)
        {
            return DestroyWindow(handle);
        }

        /// <summary>Root of the pop-up window: shows the PopupHost as its only visual child.</summary>
        sealed class PopupRoot : FrameworkElement
        {
            readonly PopupHost host;
        UIElement dropDownOwner;

            internal PopupRoot(PopupHost host)
            {
                this.host = host;
                AddVisualChild(host);
            }

            protected override int VisualChildrenCount { get { return 1; } }

            protected override Visual GetVisualChild(int index) { return host; }

            protected override Size MeasureOverride(Size availableSize)
            {
                host.Measure(availableSize);
                return host.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                host.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}

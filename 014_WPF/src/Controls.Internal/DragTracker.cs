/*
 * Tracks a press, move and release gesture of the left mouse button on one WPF element, and turns
 * it into drag events. A press moves the tracker from Idle to Pressed. A move past the system drag
 * distance, or a hover timer tick, asks CanStartDrag and may move it to Dragging. Release, lost
 * capture, Escape, Cancel or Dispose return it to Idle. While Pressed or Dragging, the tracker
 * listens to move and release events on its element and can capture the mouse, and a static field
 * marks it as current so that key handlers registered for every UIElement reach it. ScreenHelper
 * maps the cursor into an element's coordinates and tests whether it lies inside the element's
 * render size.
 */
namespace Controls.Internal
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    [Obfuscation(Feature="rename", Exclude=false, ApplyToMembers=true)]
    internal class ScreenHelper
    {
        /// <summary>
        /// Reads the cursor's screen position through GetCursorPos and maps it with
        /// PointFromScreen, so the result is relative to w's top-left corner.
        /// </summary>
        public static Point GetCursorPosition(Visual w)
        {
            IntPoint lpPoint = new IntPoint();
            DropTargetStateHelper.GetCursorPos(ref lpPoint);
            return w.PointFromScreen(new Point(lpPoint.X, lpPoint.Y));
        }

        public static bool IsPointerOver(UIElement element)
        {
            if (element == null)
            {
                return false;
            }
            Point mouseLocation = GetCursorPosition(element);
            // X must be strictly above 0 while Y may equal 0. For a 100x20 element, a cursor at
            // (0,5) gives false and one at (100,20) gives true.
            return (((mouseLocation.X > 0.0) && (mouseLocation.X <= element.RenderSize.Width)) && ((mouseLocation.Y >= 0.0) && (mouseLocation.Y <= element.RenderSize.Height)));
        }
    }

    [Obfuscation(Feature="rename", Exclude=false, ApplyToMembers=true)]
    internal class DragTracker : IDisposable
    {
        /// <summary>
        /// The tracker in Pressed or Dragging. It is set when a tracker enters Pressed and cleared
        /// when it returns to Idle.
        /// </summary>
        private static DragTracker s_current;
        /// <summary>
        /// A negative value disables the hover timer, zero selects SystemParameters.MouseHoverTime,
        /// and a positive value is used as the interval.
        /// </summary>
        private TimeSpan m_hoverTimeout;
        private bool m_captureMouse;
        private DragState m_state;
        private UIElement m_element;
        /// <summary>
        /// m_startPoint and m_currentPoint come from GetPosition(null), so deltas are in root
        /// coordinates, while m_elementStartPoint is the press point in m_element's own
        /// coordinates.
        /// </summary>
        private Point m_startPoint;
        private Point m_elementStartPoint;
        private Point m_currentPoint;
        private DispatcherTimer m_hoverTimer;

        /// <summary>
        /// With no handler a drag never starts. With several handlers, only the last handler's
        /// return value counts.
        /// </summary>
        public event Func<bool> CanStartDrag;

        public event Action DragDelta;

        /// <summary>
        /// Raised only when leaving Dragging. Read IsCancelled to tell a release from a cancel.
        /// </summary>
        public event Action DragCompleted;

        public event Action<KeyEventArgs> KeyDown;

        public event Action<KeyEventArgs> KeyUp;

        /// <summary>
        /// handledEventsToo is true, so key events still reach the current tracker after some
        /// element marked them handled.
        /// </summary>
        static DragTracker()
        {
            EventManager.RegisterClassHandler(typeof(UIElement), Keyboard.KeyDownEvent, new KeyEventHandler(DragTracker.OnClassKeyDown), true);
            EventManager.RegisterClassHandler(typeof(UIElement), Keyboard.KeyUpEvent, new KeyEventHandler(DragTracker.OnClassKeyUp), true);
        }

        /// <summary>
        /// Only the press is subscribed here. Move, release and capture handlers are attached on
        /// entering Pressed and detached on return to Idle.
        /// </summary>
        public DragTracker(UIElement dragRoot, TimeSpan dragHoverTimeout, bool captureMouse)
        {
            this.m_element = dragRoot;
            dragRoot.PreviewMouseLeftButtonDown += this.OnPreviewMouseLeftButtonDown;
            this.m_hoverTimeout = dragHoverTimeout;
            this.m_captureMouse = captureMouse;
        }

        public DragTracker(UIElement dragRoot) : this(dragRoot, TimeSpan.Zero, true)
        {
        }

        /// <summary>
        /// Cancel ends any active gesture first, raising DragCompleted if dragging, before the
        /// press handler is detached and the element reference is dropped.
        /// </summary>
        public void Dispose()
        {
            this.Cancel();
            if (this.State != DragState.Idle)
            {
                this.State = DragState.Idle;
            }
            if (this.m_element != null)
            {
                this.m_element.PreviewMouseLeftButtonDown -= this.OnPreviewMouseLeftButtonDown;
                this.m_element = null;
            }
        }

        public void Cancel()
        {
            this.EndDrag(true);
        }

        /// <summary>
        /// Allowed changes are Idle to Pressed, Pressed to Idle or Dragging, and Dragging to Idle;
        /// any other change throws, and setting the current value does nothing. Leaving Idle forces
        /// whichever tracker is current back to Idle, so only one tracker is active at a time.
        /// Every change stops and discards the hover timer.
        /// </summary>
        private DragState State
        {
            get
            {
                return this.m_state;
            }
            set
            {
                if (this.m_state != value)
                {
                    bool flag = true;
                    switch (this.m_state)
                    {
                        case DragState.Idle:
                            flag = value == DragState.Pressed;
                            if (s_current != null)
                            {
                                s_current.State = DragState.Idle;
                            }
                            break;

                        case DragState.Pressed:
                            flag = (value == DragState.Idle) || (value == DragState.Dragging);
                            break;

                        case DragState.Dragging:
                            flag = value == DragState.Idle;
                            break;
                    }
                    if (!flag)
                    {
                        throw new InvalidOperationException("Invalid drag state.");
                    }
                    if (this.m_hoverTimer != null)
                    {
                        this.m_hoverTimer.Stop();
                        this.m_hoverTimer = null;
                    }
                    this.m_state = value;
                    if (value == DragState.Pressed)
                    {
                        s_current = this;
                        this.m_element.PreviewMouseMove += this.OnMouseMove;
                        this.m_element.PreviewMouseLeftButtonUp += this.OnMouseLeftButtonUp;
                        // Capture keeps move and release events coming to the element when the
                        // pointer leaves it.
                        if (this.m_captureMouse)
                        {
                            this.m_element.LostMouseCapture += this.OnLostMouseCapture;
                            this.m_element.CaptureMouse();
                        }
                        // The timer lets a drag begin when the mouse is held still. A
                        // DispatcherTimer keeps ticking until the state changes, so a drag
                        // declined by CanStartDrag is asked again at each interval.
                        if (this.m_hoverTimeout >= TimeSpan.Zero)
                        {
                            TimeSpan dragHoverTimeout = this.m_hoverTimeout;
                            if (dragHoverTimeout == TimeSpan.Zero)
                            {
                                dragHoverTimeout = SystemParameters.MouseHoverTime;
                            }
                            this.m_hoverTimer = new DispatcherTimer();
                            this.m_hoverTimer.Interval = dragHoverTimeout;
                            this.m_hoverTimer.Tick += this.OnHoverTimerTick;
                            this.m_hoverTimer.Start();
                        }
                    }
                    else if (value == DragState.Idle)
                    {
                        // m_state is already Idle at this point, so a LostMouseCapture raised by
                        // the release finds no active gesture in EndDrag.
                        this.m_element.PreviewMouseMove -= this.OnMouseMove;
                        this.m_element.PreviewMouseLeftButtonUp -= this.OnMouseLeftButtonUp;
                        if (this.m_captureMouse)
                        {
                            this.m_element.ReleaseMouseCapture();
                            this.m_element.LostMouseCapture -= this.OnLostMouseCapture;
                        }
                        s_current = null;
                    }
                }
            }
        }

        public UIElement Element
        {
            get
            {
                return this.m_element;
            }
        }

        /// <summary>
        /// Set only when a gesture actually ends. It is true for Cancel, lost capture and Escape,
        /// and false for a button release.
        /// </summary>
        public bool IsCancelled { get; private set; }

        public double DeltaX
        {
            get
            {
                // Example: with start (10,10) and current (14,3), DeltaX is 4 and DeltaY is -7.
                return (this.m_currentPoint.X - this.m_startPoint.X);
            }
        }

        public double DeltaY
        {
            get
            {
                return (this.m_currentPoint.Y - this.m_startPoint.Y);
            }
        }

        public Point ElementStartPoint
        {
            get
            {
                return this.m_elementStartPoint;
            }
        }

        /// <summary>
        /// Reached from a move past the threshold or from a hover tick. If it declines, the tracker
        /// stays Pressed.
        /// </summary>
        private void StartDrag()
        {
            if ((this.CanStartDrag != null) && this.CanStartDrag())
            {
                this.State = DragState.Dragging;
                // Reports at once, so the move that crossed the threshold produces the first
                // DragDelta. After a hover tick the point may still equal the start, and then no
                // event is raised.
                this.UpdateDrag();
            }
        }

        private void UpdateDrag()
        {
            if (!DoubleComparer.AreClose(this.m_currentPoint, this.m_startPoint))
            {
                DragDelta?.Invoke();
            }
        }

        /// <summary>
        /// The previous state is read before switching to Idle. IsCancelled is set before
        /// DragCompleted so that handlers see the final value. Ending from Pressed, a plain click,
        /// raises no event.
        /// </summary>
        private void EndDrag(bool canceled)
        {
            DragState state = this.State;
            if (state != DragState.Idle)
            {
                this.State = DragState.Idle;
                this.IsCancelled = canceled;
                if (state == DragState.Dragging)
                {
                    DragCompleted?.Invoke();
                }
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled presses and later clicks of a multi-click, where ClickCount is 2 or more,
            // are ignored. Because this is a preview event on the root, presses on any child
            // arrive here first.
            if (!e.Handled && (e.ClickCount == 1))
            {
                this.m_startPoint = this.m_currentPoint = e.GetPosition(null);
                this.m_elementStartPoint = e.GetPosition(this.m_element);
                this.State = DragState.Pressed;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            this.m_currentPoint = e.GetPosition(null);
            switch (this.State)
            {
                case DragState.Pressed:
                {
                    // Either axis alone may trigger the drag, and the comparison is strict. With a
                    // minimum of 4, a delta of (5,0) starts the drag but (4,4) does not.
                    if ((Math.Abs(this.DeltaX) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(this.DeltaY) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        this.StartDrag();
                    }
                    break;
                }
                case DragState.Dragging:
                {
                    this.UpdateDrag();
                    break;
                }
            }
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            this.m_currentPoint = e.GetPosition(null);
            this.Cancel();
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.m_currentPoint = e.GetPosition(null);
            this.EndDrag(false);
        }

        private static void OnClassKeyDown(object sender, KeyEventArgs e)
        {
            // The key event routes through many UIElements. Matching sender to OriginalSource lets
            // it through once, at the element that raised it.
            if (sender == e.OriginalSource)
            {
                s_current?.OnKeyDown(e);
            }
        }

        private static void OnClassKeyUp(object sender, KeyEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                s_current?.OnKeyUp(e);
            }
        }

        private void OnKeyDown(KeyEventArgs e)
        {
            // Escape cancels the gesture, and subscribers still receive the key afterwards.
            if (e.Key == Key.Escape)
            {
                this.EndDrag(true);
            }
            KeyDown?.Invoke(e);
        }

        private void OnKeyUp(KeyEventArgs e)
        {
            KeyUp?.Invoke(e);
        }

        private void OnHoverTimerTick(object sender, EventArgs e)
        {
            this.StartDrag();
        }

        /// <summary>
        /// Idle means no gesture, Pressed means the button is down but the drag has not yet begun,
        /// and Dragging means DragDelta events are being raised.
        /// </summary>
        private enum DragState
        {
            Idle,
            Pressed,
            Dragging
        }
    }
}

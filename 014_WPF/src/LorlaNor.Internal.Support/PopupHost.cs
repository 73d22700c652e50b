/*
 * PopupState is a lazily built singleton that owns a hidden PopupWindow and turns its window
 * messages into property-change notifications. Its constructor creates the window with WndProc as
 * the hook, reads the registry once, fills every property, and only then builds the table that
 * maps each NotificationKind to an ordered list of callbacks. WndProc runs every callback
 * registered for an incoming message before passing the message on to NativeMethods.X. Each
 * callback re-reads native values into one property, and each setter raises PropertyChanged only
 * when the new value differs from the stored one.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace LorlaNor.Internal.Support
{
    internal sealed partial class PopupHost : DependencyObject
	{
        public sealed partial class PopupState : INotifyPropertyChanged
		{
            private void UpdateIsActive()
            {
                IsActive = NativeMethods.O();
            }

            private void OnIsActiveMessage(nint wParam, nint lParam)
            {
                UpdateIsActive();
            }

            private void UpdateArrowOffset()
            {
                // ArrowOffset keeps only the Y of the point that GeometryMath.J returns; X is
                // always given as zero.
                var point = new Point(0.0, NativeMethods.Z(jx.U));
                ArrowOffset = GeometryMath.J(point).Y;
            }

            private void OnArrowOffsetMessage(nint wParam, nint lParam)
            {
                UpdateArrowOffset();
            }

            private void OnRefreshMessage(nint wParam, nint lParam)
            {
                K();
            }

            /// <summary>
            /// The top edge adds an extra vertical offset to the height that the other edges use.
            /// For example, a converted size of (2, 3) and a converted point Y of 5 give a
            /// Thickness of (2, 8, 2, 3).
            /// </summary>
            private void UpdateBorderThickness()
            {
                Size size = GeometryMath.Y(new Size(NativeMethods.Z(jx.lQ), NativeMethods.Z(jx.lU)));
                int num = NativeMethods.Z(jx.U);
                Point point = GeometryMath.J(new Point(0.0, num));
                double num2 = point.Y;
                BorderThickness = new Thickness(size.Width, size.Height + num2, size.Width, size.Height);
            }

            private void OnBorderThicknessMessage(nint wParam, nint lParam)
            {
                UpdateBorderThickness();
            }

            private void UpdateArrowSize()
            {
                ArrowSize = new Size(NativeMethods.Z(jx.lk), NativeMethods.Z(jx.lE));
            }

            private void OnArrowSizeMessage(nint wParam, nint lParam)
            {
                UpdateArrowSize();
            }

            /// <summary>
            /// Fallback used by UpdateBounds when either native check fails. The rectangle is three
            /// times the reported width and sits entirely left of the origin. For example, width
            /// 10, height 20, left 3 and top 4 give a 30×20 rect offset to (-33, 4).
            /// </summary>
            private void UpdateBoundsFromMetrics()
            {
                int width = NativeMethods.Z(jx.lX);
                int height = NativeMethods.Z(jx.ll);
                int left = NativeMethods.Z(jx.lQ) + NativeMethods.Z(jx.ls);
                int top = NativeMethods.Z(jx.lU) + NativeMethods.Z(jx.lO);
                var rect = new Rect(0.0, 0.0, width * 3, height);
                rect.Offset(-left - rect.Width, top);
                Bounds = rect;
            }

            private void UpdateBounds()
            {
                if (!NativeHelpers.ai_ || !NativeMethods.J())
                {
                    UpdateBoundsFromMetrics();
                    return;
                }

                // The struct's y field is set to its own marshalled size, and the same number
                // sizes the unmanaged buffer, so both sides agree on its length.
                var position = new WindowPosition
                {
                    y = Marshal.SizeOf(typeof(WindowPosition))
                };
                nint buffer = Marshal.AllocHGlobal(position.y);
                // The finally block runs the closing NativeMethods.d call and hands the buffer to
                // NativeHelpers.M even if any call inside the try throws, so the buffer is not
                // left behind.
                try
                {
                    // The struct must be copied into the buffer before the native call, because
                    // the call reads the size field from it. It is read back afterwards to pick up
                    // the filled-in fields.
                    Marshal.StructureToPtr(position, buffer, false);
                    NativeMethods.d(window.s, WindowMessage.Y);
                    NativeMethods.u(window.s, NotificationKind.Vs, IntPtr.Zero, buffer);
                    position = (WindowPosition)Marshal.PtrToStructure(buffer, typeof(WindowPosition));
                }
                finally
                {
                    NativeMethods.d(window.s, WindowMessage.s);
                    NativeHelpers.M(ref buffer);
                }

                // The frame values returned for the window are subtracted from the metrics'
                // position before the result is converted by GeometryMath.l.
                var metrics = TextMetrics.W(position.M, position.n);
                var frame = NativeMethods.A(window.s);
                Bounds = GeometryMath.l(new Rect(metrics.D - frame.S - frame.D, metrics.k - frame.k, metrics.S, metrics.j));
            }

            private void OnBoundsMessage(nint wParam, nint lParam)
            {
                UpdateBounds();
            }

            /// <summary>
            /// IsOpen is true exactly when the StyleFlags.O bit is set in the returned info's n
            /// field.
            /// </summary>
            private void UpdateIsOpen()
            {
                WindowInfo info = NativeMethods.t();
                bool flag = (info.n & StyleFlags.O) != 0;
                IsOpen = flag;
            }

            private void OnIsOpenMessage(nint wParam, nint lParam)
            {
                UpdateIsOpen();
            }

            private void OnStateMessage(nint wParam, nint lParam)
            {
                o();
            }

            private void OnMetricsMessage(nint wParam, nint lParam)
            {
                D();
            }

            /// <summary>
            /// Order matters here: the window must exist before any Update method reads through it,
            /// and handlers is assigned last.
            /// </summary>
            private PopupState()
            {
                // WndProc is wired in at construction, before handlers is assigned, so messages
                // that arrive during the rest of the constructor find handlers null and are only
                // forwarded.
                window = new PopupWindow(default(jS), EF.J | EF.l | EF.w | EF.T | EF.P | EF.O | EF.V, EK.F, new Rect(-16000.0, -16000.0, 100.0, 100.0), "SysLink", new WindowHook(WndProc));
                window.Dispatcher.ShutdownStarted += OnShutdownStarted;
                // The computer name is read once and cached. A missing key or value leaves the
                // string null, and the flag then stays false.
                using (var registryKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\ComputerName\\ComputerName"))
                {
                    string str = registryKey != null ? (string)registryKey.GetValue("ComputerName") : null;
                    // Only names starting with the exact prefix "MININT-" set the flag. The
                    // comparison uses StartsWith's default culture-sensitive rules.
                    isPreinstallEnvironment = str != null && str.StartsWith("MININT-");
                }

                // Every property is seeded once here, so listeners see current values before any
                // message arrives.
                UpdateIsActive();
                M();
                UpdateArrowOffset();
                UpdateBorderThickness();
                K();
                UpdateBounds();
                UpdateArrowSize();
                UpdateIsOpen();
                o();
                D();
                // Within each list, callbacks run in the order written. OnIsOpenMessage and
                // OnBoundsMessage appear under both Vq and c, so either message refreshes IsOpen
                // and Bounds. Vl and Vg share the same handler.
                handlers = new Dictionary<NotificationKind, List<Callback>>
                {
                    {
                        NotificationKind.Vq,
                        new List<Callback>
                        {
                            new Callback(OnStateMessage),
                            new Callback(OnIsOpenMessage),
                            new Callback(OnMetricsMessage),
                            new Callback(OnBoundsMessage)
                        }
                    },
                    {
                        NotificationKind.c,
                        new List<Callback>
                        {
                            new Callback(OnArrowOffsetMessage),
                            new Callback(OnRefreshMessage),
                            new Callback(OnArrowSizeMessage),
                            new Callback(OnIsOpenMessage),
                            new Callback(OnBorderThicknessMessage),
                            new Callback(OnBoundsMessage)
                        }
                    },
                    {
                        NotificationKind.Vl,
                        new List<Callback>
                        {
                            new Callback(OnIsActiveMessage)
                        }
                    },
                    {
                        NotificationKind.Vg,
                        new List<Callback>
                        {
                            new Callback(OnIsActiveMessage)
                        }
                    },
                    {
                        NotificationKind.VU,
                        new List<Callback>
                        {
                            new Callback(M)
                        }
                    }
                };
            }

            /// <summary>
            /// The first read constructs the instance and caches it in the static field. Every
            /// later read returns that same object.
            /// </summary>
            public static PopupState Instance
            {
                get
                {
                    if (instance != null)
                    {
                        return instance;
                    }
                    instance = new PopupState();
                    return instance;
                }
            }

            /// <summary>
            /// Callbacks run before the message is passed on, so properties are already updated by
            /// the time the default processing sees it. A message kind with no entry skips straight
            /// to forwarding.
            /// </summary>
            private nint WndProc(nint hwnd, NotificationKind message, nint wParam, nint lParam)
            {
                List<Callback> list;
                if (handlers != null && handlers.TryGetValue(message, out list))
                {
                    foreach (var callback in list)
                    {
                        callback(wParam, lParam);
                    }
                }
                return NativeMethods.X(hwnd, message, wParam, lParam);
            }

            public bool IsPreinstallEnvironment
            {
                get { return isPreinstallEnvironment; }
            }

            /// <summary>
            /// Each read re-queries NativeMethods.O and stores the result in isActive without
            /// raising PropertyChanged. As a result, a later update to that same value raises
            /// nothing.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    isActive = NativeMethods.O();
                    return isActive;
                }
                private set
                {
                    if (value != isActive)
                    {
                        isActive = value;
                        OnPropertyChanged(nameof(IsActive));
                    }
                }
            }

            public Color AccentColor
            {
                get { return accentColor; }
                private set
                {
                    if (value != accentColor)
                    {
                        accentColor = value;
                        OnPropertyChanged(nameof(AccentColor));
                    }
                }
            }

            /// <summary>
            /// Brushes are compared by Color, not by reference. The first assignment always raises,
            /// because brush starts null. After that, a new brush with an equal colour is ignored,
            /// and the old brush object is kept.
            /// </summary>
            public SolidColorBrush Brush
            {
                get { return brush; }
                private set
                {
                    if (brush == null || value.Color != brush.Color)
                    {
                        brush = value;
                        OnPropertyChanged(nameof(Brush));
                    }
                }
            }

            public Thickness ContentPadding
            {
                get { return contentPadding; }
                private set
                {
                    if (value != contentPadding)
                    {
                        contentPadding = value;
                        OnPropertyChanged(nameof(ContentPadding));
                    }
                }
            }

            public Thickness BorderThickness
            {
                get { return borderThickness; }
                private set
                {
                    if (value != borderThickness)
                    {
                        borderThickness = value;
                        OnPropertyChanged(nameof(BorderThickness));
                    }
                }
            }

            public double ArrowOffset
            {
                get { return arrowOffset; }
                private set
                {
                    if (value != arrowOffset)
                    {
                        arrowOffset = value;
                        OnPropertyChanged(nameof(ArrowOffset));
                    }
                }
            }

            public Size ArrowSize
            {
                // The getter returns a Size built from the stored width and height, not the field
                // itself.
                get { return new Size(arrowSize.Width, arrowSize.Height); }
                private set
                {
                    if (value != arrowSize)
                    {
                        arrowSize = value;
                        OnPropertyChanged(nameof(ArrowSize));
                    }
                }
            }

            public string Title
            {
                get { return title; }
                private set
                {
                    if (value != title)
                    {
                        title = value;
                        OnPropertyChanged(nameof(Title));
                    }
                }
            }

            public string Label
            {
                get { return label; }
                private set
                {
                    if (value != label)
                    {
                        label = value;
                        OnPropertyChanged(nameof(Label));
                    }
                }
            }

            public bool IsOpen
            {
                get { return isOpen; }
                private set
                {
                    if (value != isOpen)
                    {
                        isOpen = value;
                        OnPropertyChanged(nameof(IsOpen));
                    }
                }
            }

            public CornerRadius CornerRadius
            {
                get { return cornerRadius; }
                private set
                {
                    if (value != cornerRadius)
                    {
                        cornerRadius = value;
                        OnPropertyChanged(nameof(CornerRadius));
                    }
                }
            }

            /// <summary>
            /// Bounds is written by both UpdateBounds and UpdateBoundsFromMetrics. Listeners are
            /// notified only when the resulting Rect changes.
            /// </summary>
            public Rect Bounds
            {
                get { return bounds; }
                private set
                {
                    if (value != bounds)
                    {
                        bounds = value;
                        OnPropertyChanged(nameof(Bounds));
                    }
                }
            }

            /// <summary>
            /// The handler is copied to a local first, so a subscriber removed between the null
            /// check and the call cannot cause a null invocation.
            /// </summary>
            private void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// When the window's dispatcher begins shutting down, the window field is handed by
            /// reference to NativeHelpers.V.
            /// </summary>
            private void OnShutdownStarted(object sender, EventArgs e)
            {
                NativeHelpers.V<PopupWindow>(ref window);
            }

            /// <summary>
            /// Holds the single instance that the Instance getter creates on first read.
            /// </summary>
            private static PopupState instance;

            private PopupWindow window;

            /// <summary>
            /// Set only in the constructor from the registry read and never refreshed afterwards.
            /// </summary>
            private readonly bool isPreinstallEnvironment;

            private bool isActive;

            private Color accentColor;

            private SolidColorBrush brush;

            private Thickness contentPadding;

            private Thickness borderThickness;

            private double arrowOffset;

            private Size arrowSize;

            private string title;

            private string label;

            private bool isOpen;

            private CornerRadius cornerRadius;

            private Rect bounds;

            /// <summary>
            /// Keyed by message kind, with lists in invocation order. It stays null until the end
            /// of the constructor, which is why WndProc checks it.
            /// </summary>
            private readonly Dictionary<NotificationKind, List<Callback>> handlers;
        }
	}
}

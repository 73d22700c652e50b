/*
 * Keeps one shared, observable snapshot of native window and system state, such as activation,
 * accent colour, several metrics and sizes, a bounds rectangle, a flag and a file name and path.
 * The private constructor creates a native window whose procedure is WndProc, seeds every property
 * by calling its Update method once, and only then builds the table that maps event kinds to
 * handler lists. After that, WndProc runs the handlers for each incoming event kind and re-reads
 * the affected values. Each property setter raises PropertyChanged only when the new value differs
 * from the stored one, so bindings see real changes only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace LorlaNor.Internal.Core
{
    internal sealed partial class HostPanel : DependencyObject
    {
        public sealed partial class RenderState : INotifyPropertyChanged
        {
            /// <summary>
            /// Stores the value returned by NativeMethods.B through the IsActive setter, so a
            /// notification is raised only when it differs from the cached field v.
            /// </summary>
            private void UpdateIsActive()
            {
                this.IsActive = HostPanel.NativeMethods.B();
            }

            private void OnActivationChanged(IntPtr n, IntPtr aa)
            {
                this.UpdateIsActive();
            }

            /// <summary>
            /// Reads the accent colour value and a flag from NativeMethods.d and turns them into a
            /// packed colour and a frozen brush.
            /// </summary>
            private void UpdateAccentColor()
            {
                uint n;
                bool aa;
                HostPanel.NativeMethods.d(out n, out aa);
                // The flag picks the top byte: true forces it to 0xFF, false leaves it as 0, so n
                // = 0x00336699 with aa true gives 0xFF336699.
                uint ac = n | (aa ? 0xFF000000U : 0U);
                this.AccentColor = HostPanel.ColorConverter.A(ac);
                var ab = new SolidColorBrush(this.AccentColor);
                // A frozen brush is immutable, so WPF can share it across threads and never has to
                // track it for changes.
                ab.Freeze();
                this.Brush = ab;
            }

            /// <summary>
            /// Does the same work as UpdateAccentColor, but takes the colour from the message
            /// parameters instead of querying it: n holds the colour and a non-zero aa means the
            /// 0xFF top byte is set.
            /// </summary>
            private void OnColorizationChanged(IntPtr n, IntPtr aa)
            {
                uint ac;
                bool ab = (aa != IntPtr.Zero);
                // ToInt64 followed by the uint cast keeps only the low 32 bits, so on 64-bit
                // processes any upper bits in n are dropped.
                ac = (uint)n.ToInt64();
                ac |= (ab ? 0xFF000000U : 0U);
                this.AccentColor = HostPanel.ColorConverter.A(ac);
                var ae = new SolidColorBrush(this.AccentColor);
                ae.Freeze();
                this.Brush = ae;
            }

            /// <summary>
            /// Converts the metric for MetricKind.b through GeometryHelper.u and keeps only the Y
            /// part; UpdateMargin uses the same derived value as its extra top inset.
            /// </summary>
            private void UpdateVerticalOffset()
            {
                Point n = new Point(0.0, (double)HostPanel.NativeMethods.I(HostPanel.MetricKind.b));
                this.VerticalOffset = HostPanel.GeometryHelper.u(n).Y;
            }

            private void OnVerticalOffsetChanged(IntPtr n, IntPtr aa)
            {
                this.UpdateVerticalOffset();
            }

            /// <summary>
            /// Forwards to r, the same call the constructor makes after UpdateMargin.
            /// </summary>
            private void OnMetricsChanged(IntPtr n, IntPtr aa)
            {
                this.r();
            }

            /// <summary>
            /// Builds a uniform inset from two metrics converted by GeometryHelper.E, then adds the
            /// converted MetricKind.b value to the top edge only.
            /// </summary>
            private void UpdateMargin()
            {
                Size n;
                int aa;
                double ac;
                var ab = new Point();
                n = HostPanel.GeometryHelper.E(new Size((double)HostPanel.NativeMethods.I(HostPanel.MetricKind.oR), (double)HostPanel.NativeMethods.I(HostPanel.MetricKind.ob)));
                aa = (int)HostPanel.NativeMethods.I(HostPanel.MetricKind.b);
                ab = HostPanel.GeometryHelper.u(new Point(0.0, (double)aa));
                ac = ab.Y;
                // Left and right use the width, bottom uses the height, and top adds ac: a
                // converted size of 4×4 with ac = 23 gives Thickness(4, 27, 4, 4).
                this.Margin = new Thickness(n.Width, n.Height + ac, n.Width, n.Height);
            }

            private void OnMarginChanged(IntPtr n, IntPtr aa)
            {
                this.UpdateMargin();
            }

            /// <summary>
            /// Stores the two raw metrics unconverted, unlike Margin and VerticalOffset, which pass
            /// through GeometryHelper first.
            /// </summary>
            private void UpdateContentSize()
            {
                this.ContentSize = new Size((double)HostPanel.NativeMethods.I(HostPanel.MetricKind.oY), (double)HostPanel.NativeMethods.I(HostPanel.MetricKind.op));
            }

            private void OnContentSizeChanged(IntPtr n, IntPtr aa)
            {
                this.UpdateContentSize();
            }

            /// <summary>
            /// Builds the fallback bounds purely from metrics: the width is three times one metric
            /// and the rectangle is shifted left of the origin by the summed horizontal metrics.
            /// </summary>
            private void UpdateBoundsFromMetrics()
            {
                int n;
                int aa;
                int ab;
                int ac;
                Rect ae;
                n = (int)HostPanel.NativeMethods.I(HostPanel.MetricKind.oM);
                aa = (int)HostPanel.NativeMethods.I(HostPanel.MetricKind.oo);
                ab = ((int)HostPanel.NativeMethods.I(HostPanel.MetricKind.oR) + (int)HostPanel.NativeMethods.I(HostPanel.MetricKind.ow));
                ac = ((int)HostPanel.NativeMethods.I(HostPanel.MetricKind.ob) + (int)HostPanel.NativeMethods.I(HostPanel.MetricKind.oa));
                ae = new Rect(0.0, 0.0, (double)(n * 3), (double)aa);
                // The rectangle starts at (0,0), so the offset becomes its position: n = 30, aa =
                // 20, ab = 8 and ac = 8 give width 90 and a final rect of (-98, 8, 90, 20).
                ae.Offset((double)(-ab - (int)ae.Width), (double)ac);
                this.Bounds = ae;
            }

            /// <summary>
            /// Chooses between the metric-based fallback and a bounds query that goes through a
            /// native structure filled by the window.
            /// </summary>
            private void UpdateBounds()
            {
                // Uses the fallback whenever ColorConverter.V is false or NativeMethods.P returns
                // true.
                if (!HostPanel.ColorConverter.V)
                {
                    this.UpdateBoundsFromMetrics();
                    return;
                }
                if (!HostPanel.NativeMethods.P())
                {
                    this.UpdateBoundsFromMetrics();
                    return;
                }
                HostPanel.NativeStructure aa = new HostPanel.NativeStructure();
                {
                    // The size field must be set before the struct is copied out, so the receiver
                    // sees its own length inside the buffer.
                    aa.q = Marshal.SizeOf(typeof(HostPanel.NativeStructure));
                    // The unmanaged buffer holds exactly one NativeStructure; the try/finally
                    // below guarantees it is passed to ColorConverter.E even if a call throws.
                    IntPtr ab = Marshal.AllocHGlobal(aa.q);
                    {
                        try
                        {
                            // false is correct here because the freshly allocated buffer has no
                            // earlier structure whose contents would need releasing.
                            Marshal.StructureToPtr(aa, ab, false);
                            // Q is called with HookKind.j before the event and with HookKind.E in
                            // the finally block, so the second call runs even when G or the
                            // copy-back fails.
                            HostPanel.NativeMethods.Q(this.aag.S, HostPanel.HookKind.j);
                            HostPanel.NativeMethods.G(this.aag.S, HostPanel.EventKind.eY, IntPtr.Zero, ab);
                            // Reads the buffer back into aa, replacing the local struct with
                            // whatever G wrote into the memory.
                            aa = (HostPanel.NativeStructure)Marshal.PtrToStructure(ab, typeof(HostPanel.NativeStructure));
                        }
                        finally
                        {
                            HostPanel.NativeMethods.Q(this.aag.S, HostPanel.HookKind.E);
                            HostPanel.ColorConverter.E(ref ab);
                        }
                        {
                            HostPanel.RectHelper ac;
                            HostPanel.RectHelper ae;
                            Rect ag;
                            ac = HostPanel.RectHelper.A(aa.K, aa.aab);
                            ae = HostPanel.NativeMethods.N(this.aag.S);
                            // The x position is ac.L minus both ae.O and ae.L, the y position is
                            // ac.n minus ae.n, and ac.O and ac.E give the size; GeometryHelper.K
                            // converts the result.
                            ag = HostPanel.GeometryHelper.K(new Rect((double)(ac.L - ae.O - ae.L), (double)(ac.n - ae.n), (double)ac.O, (double)ac.E));
                            this.Bounds = ag;
                        }
                    }
                }
            }

            private void OnBoundsChanged(IntPtr n, IntPtr aa)
            {
                this.UpdateBounds();
            }

            /// <summary>
            /// IsFlagSet is true only when FlagKind.q is among the bits of the U field returned by
            /// NativeMethods.Y.
            /// </summary>
            private void UpdateFlag()
            {
                HostPanel.FlagInfo n = HostPanel.NativeMethods.Y();
                this.IsFlagSet = ((n.U & HostPanel.FlagKind.q) != 0);
            }

            private void OnFlagChanged(IntPtr n, IntPtr aa)
            {
                this.UpdateFlag();
            }

            /// <summary>
            /// When NativeMethods.P returns true both values come from fixed strings; otherwise
            /// they come from the first two outputs of NativeMethods.b.
            /// </summary>
            private void UpdateFileName()
            {
                if (HostPanel.NativeMethods.P())
                {
                    this.FileName = TW.R(1784085845, 3, (string)null);
                    this.FilePath = DateRangeCollection.w(22, 776019419, 8);
                    return;
                }
                string n, aa, ab;
                HostPanel.NativeMethods.b(out n, out aa, out ab);
                // Only the bare name is kept, for example "C:\\docs\\report.txt" becomes "report";
                // a null input gives null.
                this.FileName = Path.GetFileNameWithoutExtension(n);
                this.FilePath = aa;
            }

            private void OnFileNameChanged(IntPtr n, IntPtr aa)
            {
                this.UpdateFileName();
            }

            private void OnRefreshRequested(IntPtr n, IntPtr aa)
            {
                this.H();
            }

            /// <summary>
            /// Private, so the only instances come from Instance, and nothing can subscribe to
            /// PropertyChanged before this constructor finishes.
            /// </summary>
            private RenderState()
            {
                // WndProc is handed to the native window here, so it can be called before aar
                // exists; it checks aar for null for that reason.
                this.aag = new HostPanel.NativeWindowInfo(HostPanel.NativeHandle.None, HostPanel.WindowFlags.B | HostPanel.WindowFlags.m | HostPanel.WindowFlags.k | HostPanel.WindowFlags.D | HostPanel.WindowFlags.O | HostPanel.WindowFlags.x | HostPanel.WindowFlags.V, HostPanel.WindowLayer.Q, new Rect(-16000.0, -16000.0, 100.0, 100.0), DateRangeCollection.w(31, 776019408, 3), new HostPanel.DispatchCallback(this.WndProc));
                // Releases the window info through ColorConverter.s when the dispatcher begins
                // shutting down.
                this.aag.Dispatcher.ShutdownStarted += new EventHandler(this.OnShutdownStarted);
                // A missing key yields null, which leaves aa null and q false instead of throwing.
                using (RegistryKey n = Registry.LocalMachine.OpenSubKey(WeekDaysCollection.T(4, null, null, 11975669)))
                {
                    {
                        string aa = n != null ? (string)n.GetValue(TW.R(1784085668, 3, (string)null)) : null;
                        this.q = aa != null && aa.StartsWith(WeekDaysCollection.T(7, null, null, 11975621));
                    }
                }
                // Seeds each property once from its current value; the order follows the handler
                // lists, so Margin is set before r runs and Bounds after it.
                this.UpdateIsActive();
                this.UpdateAccentColor();
                this.UpdateVerticalOffset();
                this.UpdateMargin();
                this.r();
                this.UpdateBounds();
                this.UpdateContentSize();
                this.UpdateFlag();
                this.UpdateFileName();
                this.H();
                // Built last so that no handler runs against half-seeded state; within each list,
                // handlers run in the listed order, and several handlers appear under more than
                // one event kind.
                this.aar = new Dictionary<HostPanel.EventKind, List<HostPanel.RenderState.Callback>>
                {
                    {
                        HostPanel.EventKind.eu,
                        new List<HostPanel.RenderState.Callback>
                        {
                            new HostPanel.RenderState.Callback(this.OnFileNameChanged),
                            new HostPanel.RenderState.Callback(this.OnFlagChanged),
                            new HostPanel.RenderState.Callback(this.OnRefreshRequested),
                            new HostPanel.RenderState.Callback(this.OnBoundsChanged)
                        }
                    },
                    {
                        HostPanel.EventKind.t,
                        new List<HostPanel.RenderState.Callback>
                        {
                            new HostPanel.RenderState.Callback(this.OnVerticalOffsetChanged),
                            new HostPanel.RenderState.Callback(this.OnMetricsChanged),
                            new HostPanel.RenderState.Callback(this.OnContentSizeChanged),
                            new HostPanel.RenderState.Callback(this.OnFlagChanged),
                            new HostPanel.RenderState.Callback(this.OnMarginChanged),
                            new HostPanel.RenderState.Callback(this.OnBoundsChanged)
                        }
                    },
                    {
                        HostPanel.EventKind.eN,
                        new List<HostPanel.RenderState.Callback>
                        {
                            new HostPanel.RenderState.Callback(this.OnActivationChanged)
                        }
                    },
                    {
                        HostPanel.EventKind.eV,
                        new List<HostPanel.RenderState.Callback>
                        {
                            new HostPanel.RenderState.Callback(this.OnActivationChanged)
                        }
                    },
                    {
                        HostPanel.EventKind.eb,
                        new List<HostPanel.RenderState.Callback>
                        {
                            new HostPanel.RenderState.Callback(this.OnColorizationChanged)
                        }
                    }
                };
            }

            /// <summary>
            /// Creates the single instance lazily on first read and returns the same object on
            /// every later read.
            /// </summary>
            public static HostPanel.RenderState Instance
            {
                get
                {
                    if (HostPanel.RenderState.aaf == null)
                    {
                        HostPanel.RenderState.aaf = new HostPanel.RenderState();
                    }
                    return HostPanel.RenderState.aaf;
                }
            }

            /// <summary>
            /// Runs each handler registered for the event kind, passing only the two message
            /// parameters, then always forwards all four arguments to NativeMethods.B and returns
            /// its result.
            /// </summary>
            private IntPtr WndProc(IntPtr n, HostPanel.EventKind aa, IntPtr ab, IntPtr ac)
            {
                // Null only while the constructor is still running; messages that arrive then skip
                // straight to the forward call.
                if (this.aar != null)
                {
                    List<HostPanel.RenderState.Callback> ae;
                    if (this.aar.TryGetValue(aa, out ae))
                    {
                        using (List<HostPanel.RenderState.Callback>.Enumerator ag = ae.GetEnumerator())
                        {
                            while (ag.MoveNext())
                            {
                                // A handler that throws stops the rest of the list and also
                                // prevents the forward call below.
                                ag.Current(ab, ac);
                            }
                        }
                    }
                }
                return HostPanel.NativeMethods.B(n, aa, ab, ac);
            }

            /// <summary>
            /// Fixed at construction from the registry value check and never recomputed.
            /// </summary>
            public bool IsInstalled
            {
                get
                {
                    return this.q;
                }
            }

            public bool IsActive
            {
                get
                {
                    // Each read queries NativeMethods.B again and overwrites v directly, without
                    // raising PropertyChanged.
                    this.v = HostPanel.NativeMethods.B();
                    return v;
                }
                private set
                {
                    if (value != this.v)
                    {
                        this.v = value;
                        this.OnPropertyChanged(WeekDaysCollection.T(2, null, null, 11975615));
                    }
                }
            }

            public Color AccentColor
            {
                get
                {
                    return this.aah;
                }
                private set
                {
                    if (value != this.aah)
                    {
                        this.aah = value;
                        this.OnPropertyChanged(DockItemClosingEventArgs.q(2136826857, null, 3));
                    }
                }
            }

            public SolidColorBrush Brush
            {
                get
                {
                    return this.aai;
                }
                private set
                {
                    // The first assignment always succeeds because the field starts null; after
                    // that, brushes of equal colour are ignored even if they are different
                    // objects.
                    if ((this.aai == null || value.Color != this.aai.Color))
                    {
                        this.aai = value;
                        this.OnPropertyChanged(WeekDaysCollection.T(6, null, null, 11975594));
                    }
                }
            }

            public Thickness BorderThickness
            {
                get
                {
                    return this.aaj;
                }
                private set
                {
                    if (value != this.aaj)
                    {
                        this.aaj = value;
                        this.OnPropertyChanged(bq.X(1229379347, 'ò', 5, (string)null));
                    }
                }
            }

            public Thickness Margin
            {
                get
                {
                    return this.aak;
                }
                private set
                {
                    if (value != this.aak)
                    {
                        this.aak = value;
                        this.OnPropertyChanged(me.a(6, 154429060, typeof(HostPanel.BrushType)));
                    }
                }
            }

            public double VerticalOffset
            {
                get
                {
                    return this.aal;
                }
                private set
                {
                    if (value != this.aal)
                    {
                        this.aal = value;
                        this.OnPropertyChanged(WeekDaysCollection.T(4, null, null, 11975573));
                    }
                }
            }

            public Size ContentSize
            {
                get
                {
                    // Returns a new Size with the same width and height as the stored field.
                    return new Size((double)this.aam.Width, (double)this.aam.Height);
                }
                private set
                {
                    if (value != this.aam)
                    {
                        this.aam = value;
                        this.OnPropertyChanged(DockItemClosingEventArgs.q(2136826843, null, 6));
                    }
                }
            }

            public string FileName
            {
                get
                {
                    return this.aan;
                }
                private set
                {
                    if (value != this.aan)
                    {
                        this.aan = value;
                        this.OnPropertyChanged(LorlaNor.Themes.Classic.ProgressBarBrushConverter.u(7, 9, 613846718));
                    }
                }
            }

            public string FilePath
            {
                get
                {
                    return this.aao;
                }
                private set
                {
                    if (value != this.aao)
                    {
                        this.aao = value;
                        this.OnPropertyChanged(bq.X(1229379312, 'Q', 4, (string)null));
                    }
                }
            }

            public bool IsFlagSet
            {
                get
                {
                    return this.x;
                }
                private set
                {
                    if (value != this.x)
                    {
                        this.x = value;
                        this.OnPropertyChanged(DateRangeCollection.w(12, 776018562, 3));
                    }
                }
            }

            public CornerRadius Corners
            {
                get
                {
                    return this.aap;
                }
                private set
                {
                    if (value != this.aap)
                    {
                        this.aap = value;
                        this.OnPropertyChanged(bb.U(1128616162, 0, 3));
                    }
                }
            }

            public Rect Bounds
            {
                get
                {
                    return this.aaq;
                }
                private set
                {
                    if (value != this.aaq)
                    {
                        this.aaq = value;
                        this.OnPropertyChanged(DockItemClosingEventArgs.q(2136826827, null, 6));
                    }
                }
            }

            /// <summary>
            /// Copies the delegate into a local first, so a handler removed concurrently cannot
            /// turn the field null between the check and the call.
            /// </summary>
            private void OnPropertyChanged(string n)
            {
                PropertyChangedEventHandler aa;
                aa = this.aas;
                if (aa != null)
                {
                    aa(this, new PropertyChangedEventArgs(n));
                }
            }
            /// <summary>
            /// Adds and removes handlers without a lock: each pass combines or removes against a
            /// snapshot and retries when another thread replaced the field in the meantime.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    PropertyChangedEventHandler n;
                    PropertyChangedEventHandler aa;
                    n = this.aas;
                    do
                    {
                        aa = n;
                        PropertyChangedEventHandler ab = (PropertyChangedEventHandler)Delegate.Combine(aa, value);
                        // CompareExchange returns the value it found; if that differs from the
                        // snapshot aa, the loop repeats with the newer delegate.
                        n = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.aas, ab, aa);
                    }
                    while (n != aa);
                }
                remove
                {
                    PropertyChangedEventHandler n;
                    PropertyChangedEventHandler aa;
                    n = this.aas;
                    do
                    {
                        aa = n;
                        PropertyChangedEventHandler ab = (PropertyChangedEventHandler)Delegate.Remove(aa, value);
                        n = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.aas, ab, aa);
                    }
                    while (n != aa);
                }
            }

            /// <summary>
            /// Passes the window info field by reference to ColorConverter.s when shutdown begins.
            /// </summary>
            private void OnShutdownStarted(object n, EventArgs aa)
            {
                HostPanel.ColorConverter.s<HostPanel.NativeWindowInfo>(ref this.aag);
            }
        }
    }
}

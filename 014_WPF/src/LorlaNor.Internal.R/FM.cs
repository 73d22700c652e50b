namespace LorlaNor.Internal.R {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Helper class used to determine whether the application is in dark mode.
    /// </summary>
    internal sealed partial class FM: DependencyObject {
        /// <summary>
        /// Provides shared system color tracking services.
        /// </summary>
        public sealed partial class JB : INotifyPropertyChanged {
            /// <summary>
            /// Hidden window used by us to track system changes.
            /// </summary>
            private static volatile FM.JU messageWindow;
            /// <summary>
            /// Whether the system theme read from the registry is dark.
            /// </summary>
            private static volatile bool systemThemeDark;
            /// <summary>
            /// The shared instance.
            /// </summary>
            private static FM.JB instance;

            /// <summary>
            /// Updates the dark mode flag.
            /// </summary>
            private void UpdateDarkMode() {
                IsDarkMode = FM.Jm.T();
            }

            /// <summary>
            /// An event occurred when the dark mode may have changed.
            /// </summary>
            /// <param name="wParam">WParam, which is defined by system.</param>
            /// <param name="lParam">LParam, which is defined by system.</param>
            private void OnDarkModeChanged(nint wParam, nint lParam) {
                UpdateDarkMode();
            }

            /// <summary>
            /// An event occurred when dispatcher shut down.
            /// We need to release the hidden window.
            /// </summary>
            /// <param name="sender">Event sender.</param>
            /// <param name="e">Event args.</param>
            private void OnShutdownStarted(object sender, EventArgs e) {
                FM.Jh.t<FM.JU>(ref messageWindow);
            }

            /// <summary>
            /// Updates the accent color and brush.
            /// </summary>
            private void UpdateAccentColor() {
                uint color;
                bool opaque;
                FM.Jm.t(out color, out opaque);
                color |= (uint)(opaque ? -16777216 : 0);
                AccentColor = FM.Jh.G(color);
                var brush = new System.Windows.Media.SolidColorBrush(AccentColor);
                brush.Freeze();
                AccentBrush = brush;
            }

            /// <summary>
            /// An event occurred when application window coloration has changed.
            /// </summary>
            /// <param name="wParam">The new color.</param>
            /// <param name="lParam">Whether the color is opaque.</param>
            private void OnColorizationColorChanged(System.IntPtr wParam, nint lParam) {
                bool opaque = lParam != System.IntPtr.Zero;
                uint color = (uint)(int)(wParam.ToInt64());
                color |= (uint)(opaque ? -16777216 : 0);
                AccentColor = FM.Jh.G(color);
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(AccentColor);
                brush.Freeze();
                AccentBrush = brush;
            }

            /// <summary>
            /// An event occurred when system settings are changed.
            /// </summary>
            /// <param name="wParam">Message parameter.</param>
            /// <param name="lParam">Message parameter.</param>
            private void OnSystemSettingsChanged(nint wParam, nint lParam) {
                n();
            }

            /// <summary>
            /// An event occurred when system parameters are changed.
            /// </summary>
            /// <param name="wParam">Message parameter, which is unused.</param>
            /// <param name="lParam">Message parameter, which is unused.</param>
            private void OnSystemParametersChanged(nint wParam, nint lParam) {
                d();
            }

            /// <summary>
            /// Updates the window frame thickness.
            /// </summary>
            private void UpdateWindowFrameThickness() {
                var frame = FM.JW.O(new System.Windows.Size(FM.Jm.A(FM.nU.mh), FM.Jm.A(FM.nU.mn)));
                int padding = FM.Jm.A(FM.nU.n);
                double top = FM.JW.I(new System.Windows.Point(0, padding)).Y;
                WindowFrameThickness = new Thickness(frame.Width, frame.Height + top, frame.Width, frame.Height);
            }

            /// <summary>
            /// Update the window frame thickness.
            /// </summary>
            /// <param name="wParam">Message parameter.</param>
            /// <param name="lParam">Message parameter.</param>
            private void OnFrameThicknessChanged(nint wParam, nint lParam) {
                UpdateWindowFrameThickness();
            }

            /// <summary>
            /// Updates the metric size.
            /// </summary>
            private void UpdateMetricSize() {
                MetricSize = new System.Windows.Size(FM.Jm.A(FM.nU.mF), FM.Jm.A(FM.nU.my));
            }

            /// <summary>
            /// Update the metric size.
            /// </summary>
            /// <param name="wParam">Message parameter.</param>
            /// <param name="lParam">Message parameter.</param>
            private void OnMetricSizeChanged(nint wParam, nint lParam) {
                UpdateMetricSize();
            }

            /// <summary>
            /// Calculates the region of the caption buttons from the system metrics.
            /// </summary>
            private void UpdateCaptionButtonBoundsFromMetrics() {
                var buttonWidth = FM.Jm.A(FM.nU.mW);
                var buttonHeight = FM.Jm.A(FM.nU.mm);
                var right = FM.Jm.A(FM.nU.mh) + FM.Jm.A(FM.nU.mi);
                var top = FM.Jm.A(FM.nU.mn) + FM.Jm.A(FM.nU.mG);
                
                var rect = new Rect(0, 0, buttonWidth * 3, buttonHeight);
                rect.Offset(-right - rect.Width, top);
                this.CaptionButtonBounds = rect;
            }

            /// <summary>
            /// Updates the region of the caption buttons.
            /// </summary>
            private void UpdateCaptionButtonBounds() {
                if (!FM.Jh.M || !FM.Jm.g()) {
                    UpdateCaptionButtonBoundsFromMetrics();
                    return;
                }
                FM.Jo emptyInfo = new FM.Jo();
                var info = emptyInfo;
                info.B = System.Runtime.InteropServices.Marshal.SizeOf(typeof(FM.Jo));
                IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(info.B);
                try {
                    System.Runtime.InteropServices.Marshal.StructureToPtr(info, buffer, false);
                    FM.Jm.U(messageWindow.L, FM.nJ.m);
                    FM.Jm.K(messageWindow.L, FM.ri.yo, IntPtr.Zero, buffer);
                    info = (FM.Jo)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(FM.Jo));
                }
                finally {
                    FM.Jm.U(messageWindow.L, FM.nJ.W);
                    FM.Jh.O(ref buffer);
                }
                var buttonRect = FM.ne.m(info.r, info.zp);
                var windowRect = FM.Jm.f(messageWindow.L);
                Rect bounds = FM.JW.U(new System.Windows.Rect(buttonRect.d - windowRect.v - windowRect.d, buttonRect.n - windowRect.n, buttonRect.v, buttonRect.b));
                CaptionButtonBounds = bounds;
            }

            /// <summary>
            /// An event occurred when the caption buttons may have changed.
            /// </summary>
            /// <param name="wParam">Message parameter.</param>
            /// <param name="lParam">Message parameter.</param>
            private void OnCaptionButtonsChanged(nint wParam, nint lParam) {
                this.UpdateCaptionButtonBounds();
            }

            /// <summary>
            /// Updates the high contrast flag.
            /// </summary>
            private void UpdateHighContrast() {
                FM.Jl settings = FM.Jm.s();
                IsHighContrast = (settings.k & FM.Je.k) != 0;
            }

            /// <summary>
            /// An event occurred when the high contrast setting may have changed.
            /// </summary>
            /// <param name="wParam">Message parameter. Unused.</param>
            /// <param name="lParam">Message parameter. Unused.</param>
            private void OnHighContrastChanged(nint wParam, nint lParam) {
                UpdateHighContrast();
            }

            /// <summary>
            /// Get the theme name of current system.
            /// </summary>
            private void UpdateThemeName() {
                if (FM.Jm.g()) {
                    FM.Jm.x(out var fileName, out var colorScheme, out var size);
                    this.ThemeName = System.IO.Path.GetFileNameWithoutExtension(fileName);
                    this.ThemeColorScheme = colorScheme;
                }
                else {
                    ThemeName = Fj.E(6, 8L, 344833871);
                    ThemeColorScheme = TabItemCloseEventArgs.w(typeof(LorlaNor.Themes.Classic.ClassicBorderDecorator.JF), 320108672, 7);
                }
            }

            /// <summary>
            /// An event occurred when user changed his theme in control panel.
            /// </summary>
            /// <param name="wParam">Message parameter, not used.</param>
            /// <param name="lParam">Message parameter, not used.</param>
            private void OnThemeChanged(nint wParam, nint lParam) {
                UpdateThemeName();
            }

            /// <summary>
            /// An event occurred when the theme resources may have changed.
            /// </summary>
            /// <param name="wParam">Message parameter, not used.</param>
            /// <param name="lParam">Message parameter, not used.</param>
            private void OnThemeResourcesChanged(nint wParam, nint lParam) {
                S();
            }

            /// <summary>
            /// Create the instance.
            /// </summary>
            private JB() {
                // Create a hidden window, which would be used to receive notifications from the system.
                messageWindow = new FM.JU(
                    default(FM.Jn),
                    FM.rF.v | FM.rF.t | FM.rF.S | FM.rF.Y | FM.rF.r | FM.rF.P | FM.rF.B,
                    FM.ry.V,
                    new System.Windows.Rect(-16000, -16000, 100, 100),
                    TabItemCloseEventArgs.w(typeof(WO.aF), 320108673, 6),
                    new FM.Jp(this.WindowProc)
                    );
                messageWindow.Dispatcher.ShutdownStarted += this.OnShutdownStarted;
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Fj.E(2, 9L, 344832272))) {
                    string value = key != null ? (string)key.GetValue(ThemeStyleInfo.d(3, 1010724657, null)) : null;
                    systemThemeDark = value != null && value.StartsWith(Fj.E(4, 10L, 344832313));
                }
                UpdateDarkMode();
                this.UpdateAccentColor();
                n();
                UpdateWindowFrameThickness();
                d();
                this.UpdateCaptionButtonBounds();
                UpdateMetricSize();
                UpdateHighContrast();
                UpdateThemeName();
                S();
                messageHandlers = new System.Collections.Generic.Dictionary<FM.ri, System.Collections.Generic.List<FM.JB.Jc>> {
                    { FM.ri.yD, new System.Collections.Generic.List<Jc> {
                        new Jc(OnThemeChanged),
                        new Jc(OnHighContrastChanged),
                        new Jc(OnThemeResourcesChanged),
                        new Jc(OnCaptionButtonsChanged)
                    }},
                    { FM.ri.F, new System.Collections.Generic.List<Jc> {
                        new Jc(this.OnSystemSettingsChanged),
                        new Jc(OnSystemParametersChanged),
                        new Jc(OnMetricSizeChanged),
                        new Jc(OnHighContrastChanged),
                        new Jc(OnFrameThicknessChanged),
                        new Jc(OnCaptionButtonsChanged)
                    }},
                    { FM.ri.yM, new System.Collections.Generic.List<Jc> {
                        new Jc(OnDarkModeChanged)
                    }},
                    { FM.ri.yN, new System.Collections.Generic.List<Jc> {
                        new Jc(OnDarkModeChanged)
                    }},
                    { FM.ri.yV, new System.Collections.Generic.List<Jc> {
                        new Jc(OnColorizationColorChanged)
                    }},
                };
            }

            [System.Security.SecuritySafeCritical]
            static JB() {
                WeekDaysCollection.f();
            }

            /// <summary>
            /// Gets the shared instance, creating it on first use.
            /// </summary>
            public static FM.JB Instance {
                get {
                    if (instance == null) {
                        instance = new FM.JB();
                    }
                    return instance;
                }
            }

            #region Message handling
            /// <summary>
            /// The handlers for each window message.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<FM.ri, System.Collections.Generic.List<FM.JB.Jc>> messageHandlers;

            /// <summary>
            /// Dispatches the window messages to the registered handlers.
            /// </summary>
            /// <param name="hwnd">Native window handle.</param>
            /// <param name="message">Message identifier.</param>
            /// <param name="wParam">WParam.</param>
            /// <param name="lParam">LParam.</param>
            /// <returns>The result of the default processing.</returns>
            private nint WindowProc(nint hwnd, FM.ri message, nint wParam, nint lParam) {
                if (this.messageHandlers != null && this.messageHandlers.TryGetValue(message, out List<Jc> handlers)) {
                    foreach (Jc handler in handlers) {
                        handler(wParam, lParam);
                    }
                }
                return Jm.p(hwnd, message, wParam, lParam);
            }
            #endregion
            /// <summary>
            /// Gets whether the system theme is dark.
            /// </summary>
            public bool IsSystemThemeDark {
                get {
                    return FM.JB.systemThemeDark;
                }
            }

            #region IsDarkMode

            /// <summary>
            /// Gets whether dark mode is used.
            /// </summary>
            public bool IsDarkMode {
                get {
                    return FM.JB.darkMode;
                }
                private set {
                    if (value == FM.JB.darkMode) {
                        return;
                    }
                    FM.JB.darkMode = value;
                    this.OnPropertyChanged(Fj.E(7, 5L, 344832297));
                }
            }
            /// <summary>
            /// The backing field of <see cref="IsDarkMode"/> property.
            /// </summary>
            internal static volatile bool darkMode;
            #endregion
            #region AccentColor

            /// <summary>
            /// Gets the accent color.
            /// </summary>
            public System.Windows.Media.Color AccentColor {
                get {
                    return FM.JB.accentColor;
                }
                private set {
                    if (value != FM.JB.accentColor) {
                        FM.JB.accentColor = value;
                        this.OnPropertyChanged(LorlaNor.Primitives.SliderTicksPanel.x(1, typeof(ex), 1856917602));
                    }
                }
            }
            /// <summary>
            /// The backing field of <see cref="AccentColor"/> property.
            /// </summary>
            private static System.Windows.Media.Color accentColor;
            #endregion

            #region AccentBrush
            /// <summary>
            /// Gets a frozen brush of the accent color.
            /// </summary>
            public System.Windows.Media.SolidColorBrush AccentBrush {
                get {
                    return accentBrush;
                }
                private set {
                    if (accentBrush != null && value.Color == accentBrush.Color) {
                        return;
                    }
                    accentBrush = value;
                    this.OnPropertyChanged(Fj.E(0, 1L, 344832351));
                }
            }
            /// <summary>
            /// The backing field of <see cref="AccentBrush"/> property.
            /// </summary>
            private volatile System.Windows.Media.SolidColorBrush accentBrush;
            #endregion
            #region BorderOffset
            /// <summary>
            /// Gets the border offset.
            /// </summary>
            public Thickness BorderOffset {
                get {
                    return borderOffset;
                }
                private set {
                    if (value == borderOffset) {
                        return;
                    }
                    borderOffset = value;
                    this.OnPropertyChanged(bV.w(1, 10, null, 1855743348));
                }
            }

            /// <summary>
            /// The backing field of <see cref="BorderOffset"/> property.
            /// </summary>
            private Thickness borderOffset;
            #endregion
            #region WindowFrameThickness
            /// <summary>
            /// Gets the thickness of the window frame.
            /// </summary>
            public Thickness WindowFrameThickness {
                get {
                    return windowFrameThickness;
                }
                private set {
                    if (value == windowFrameThickness) {
                        return;
                    }
                    windowFrameThickness = value;
                    this.OnPropertyChanged(LorlaNor.Gauge.CircularScalePanel.R(2074547019, 16, 'ü', 8));
                }
            }
            /// <summary>
            /// The backing field of <see cref="WindowFrameThickness"/> property.
            /// </summary>
            private Thickness windowFrameThickness;
            #endregion

            #region MetricLength
            public double MetricLength {
                get {
                    return metricLength;
                }
                private set {
                    if (value == metricLength) {
                        return;
                    }
                    metricLength = value;
                    this.OnPropertyChanged(Fj.E(3, 13L, 344832373));
                }
            }
            /// <summary>
            /// The backing field of <see cref="MetricLength"/> property.
            /// </summary>
            private double metricLength;
            #endregion
            #region MetricSize
            /// <summary>
            /// Gets the size read from the system metrics.
            /// </summary>
            public System.Windows.Size MetricSize {
                get {
                    return new System.Windows.Size(metricSize.Width, metricSize.Height);
                }
                private set {
                    if (value == metricSize) {
                        return;
                    }
                    metricSize = value;
                    this.OnPropertyChanged(LorlaNor.Primitives.SliderTicksPanel.x(0, typeof(CalendarMonth.F), 1856917580));
                }
            }
            /// <summary>
            /// The backing field of <see cref="MetricSize"/> property.
            /// </summary>
            private System.Windows.Size metricSize;
            #endregion
            #region ThemeName
            /// <summary>
            /// Gets the name of the theme used by the operating system.
            /// </summary>
            public string ThemeName {
                get {
                    return themeName;
                }
                private set {
                    if (value != themeName) {
                        themeName = value;
                        this.OnPropertyChanged(LorlaNor.Gauge.CircularScalePanel.L(469996121, 31, '\'', 2));
                    }
                }
            }
            /// <summary>
            /// The backing field of <see cref="ThemeName"/> property.
            /// </summary>
            private volatile string themeName;
            #endregion
            #region ThemeColorScheme
            /// <summary>
            /// Gets the color scheme of the current theme.
            /// </summary>
            public string ThemeColorScheme {
                get {
                    return themeColorScheme;
                }
                private set {
                    if (value != themeColorScheme) {
                        themeColorScheme = value;
                        this.OnPropertyChanged(bV.w(1, 12, null, 1855743318));
                    }
                }
            }
            /// <summary>
            /// The backing field of <see cref="ThemeColorScheme"/> property.
            /// </summary>
            private volatile string themeColorScheme;
            #endregion
            
            #region IsHighContrast
            /// <summary>
            /// Gets whether the high contrast flag is set.
            /// </summary>
            public bool IsHighContrast {
                get {
                    return highContrast;
                }
                private set {
                    if (value == highContrast) {
                        return;
                    }
                    highContrast = value;
                    this.OnPropertyChanged(TabItemCloseEventArgs.w(typeof(DateRangeCollectionConverter), 320110082, 2));
                }
            }

            /// <summary>
            /// The backing field of <see cref="IsHighContrast"/> property.
            /// </summary>
            private volatile bool highContrast;
            #endregion
            #region WindowCornerRadius
            /// <summary>
            /// Gets the corner radius.
            /// </summary>
            public System.Windows.CornerRadius WindowCornerRadius {
                get {
                    return windowCornerRadius;
                }
                private set {
                    if (value != windowCornerRadius) {
                        windowCornerRadius = value;
                        this.OnPropertyChanged(DateRangeCollection.B(null, 850903678, 8, '\u0090'));
                    }
                }
            }

            /// <summary>
            /// The backing field of <see cref="WindowCornerRadius"/> property.
            /// </summary>
            private System.Windows.CornerRadius windowCornerRadius;
            #endregion
            #region CaptionButtonBounds
            /// <summary>
            /// Gets the region of the caption buttons.
            /// </summary>
            public System.Windows.Rect CaptionButtonBounds {
                get {
                    return captionButtonBounds;
                }
                private set {
                    if (value != captionButtonBounds) {
                        captionButtonBounds = value;
                        this.OnPropertyChanged(LorlaNor.Primitives.SliderTicksPanel.x(7, typeof(LorlaNor.Gauge.MarkerCollection), 1856917595));
                    }
                }
            }
            /// <summary>
            /// The backing field of <see cref="CaptionButtonBounds"/> property.
            /// </summary>
            private System.Windows.Rect captionButtonBounds;
            #endregion
            #region Event
            /// <summary>
            /// Raises the <see cref="PropertyChanged"/> event.
            /// </summary>
            private void OnPropertyChanged(string propertyName) {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null) {
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// An event notifying that one of the properties has been changed.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            #endregion
        }
    }
}

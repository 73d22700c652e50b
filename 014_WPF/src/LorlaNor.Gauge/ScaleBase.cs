/*
 * Base control for a gauge scale that holds a numeric range (Minimum to Maximum), tick and label
 * settings, a collection of ranges and a collection of value indicators. Each indicator added to
 * ValueIndicators is first checked by the subclass through ValidateValueIndicator and then
 * mirrored into the internal ItemHost. Whenever Minimum, Maximum or IsDirectionReversed changes,
 * CoerceIndicators walks every indicator so it can re-coerce its value and refresh. Tick and label
 * templates and styles are loaded once into static properties by the static constructor and are
 * shared by all instances.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Controls.Internal;

namespace LorlaNor.Gauge {
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [StyleTypedProperty(Property = "MajorTickStyle", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "MinorTickStyle", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "MajorLabelStyle", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "MinorLabelStyle", StyleTargetType = typeof(ContentControl))]
    public abstract class ScaleBase: Control {

        /// <summary>
        /// Per-instance ItemsControl whose Items mirror ValueIndicators; OnValueIndicatorsChanged
        /// keeps it in step. Items that are not ValueIndicator instances are never removed by that
        /// handler.
        /// </summary>
        internal ItemsControl ItemHost = new ItemsControl();

        #region Minimum

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MinimumProperty =
            RangeBase.MinimumProperty.AddOwner(typeof(ScaleBase), new FrameworkPropertyMetadata(0.0, OnMinimumChanged));

        /// <summary>
        /// Maximum is re-coerced before the indicators are touched, so they see a range where
        /// Maximum is at least Minimum. With Minimum 0 and Maximum 100, setting Minimum to 150
        /// makes the effective Maximum 150; setting Minimum back to 0 re-runs coercion on the
        /// stored 100, restoring it.
        /// </summary>
        private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            ScaleBase s = (ScaleBase)o;
            s.CoerceValue(RangeBase.MaximumProperty);
            s.OnMinimumChanged((Double)e.OldValue, (Double)e.NewValue);
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Double Minimum {
            get { return (Double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Overrides should call the base so indicator values are re-coerced against the new lower
        /// bound.
        /// </summary>
        protected virtual void OnMinimumChanged(Double oldValue, Double newValue) {
            CoerceIndicators(true);
        }

        #endregion

        #region Maximum

        /// <summary>
        /// Shares the RangeBase Maximum identifier, so the CoerceValue call in OnMinimumChanged
        /// targets this property. The default is 100 and coercion keeps it at or above Minimum.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MaximumProperty =
            RangeBase.MaximumProperty.AddOwner(typeof(ScaleBase), new FrameworkPropertyMetadata(100.0, OnMaximumChanged, OnCoerceMaximum));

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ScaleBase s = (ScaleBase)d;
            s.OnMaximumChanged((Double)e.OldValue, (Double)e.NewValue);
        }

        /// <summary>
        /// Raises a too-small Maximum to Minimum and otherwise leaves it unchanged: with Minimum
        /// 50, a requested 20 becomes 50 while 80 stays 80. Minimum itself has no coercion, so this
        /// is the only place the order of the two is enforced.
        /// </summary>
        private static Object OnCoerceMaximum(DependencyObject o, Object value) {
            ScaleBase s = (ScaleBase)o;
            if ((Double)value < s.Minimum) {
                return s.Minimum;
            }
            return value;
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Double Maximum {
            get { return (Double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Like OnMinimumChanged, overrides should call the base to keep indicator values within
        /// the new range.
        /// </summary>
        protected virtual void OnMaximumChanged(Double oldValue, Double newValue) {
            CoerceIndicators(true);
        }

        #endregion

        #region MajorInterval

        /// <summary>
        /// Registered without a change callback, so this class runs nothing when the interval
        /// changes; the same holds for MinorInterval and the Show flags below.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MajorIntervalProperty
            = DependencyProperty.Register("MajorInterval", typeof(Double), typeof(ScaleBase),
            new FrameworkPropertyMetadata(10.0));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Double MajorInterval {
            get { return (Double)GetValue(MajorIntervalProperty); }
            set { SetValue(MajorIntervalProperty, value); }
        }

        #endregion

        #region MinorInterval

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty MinorIntervalProperty = DependencyProperty.Register("MinorInterval",
            typeof(Double), typeof(ScaleBase),
            new FrameworkPropertyMetadata(2.0));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Double MinorInterval {
            get { return (Double)GetValue(MinorIntervalProperty); }
            set { SetValue(MinorIntervalProperty, value); }
        }

        #endregion

        #region ShowMajorTicks

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowMajorTicksProperty = DependencyProperty.Register("ShowMajorTicks",
                                                                             typeof(Boolean), typeof(ScaleBase),
                                                                             new FrameworkPropertyMetadata(true));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean ShowMajorTicks {
            get { return (Boolean)GetValue(ShowMajorTicksProperty); }
            set { SetValue(ShowMajorTicksProperty, value); }
        }

        #endregion

        #region ShowMinorTicks

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowMinorTicksProperty = DependencyProperty.Register("ShowMinorTicks",
                                                                             typeof(Boolean), typeof(ScaleBase),
                                                                             new FrameworkPropertyMetadata(true));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean ShowMinorTicks {
            get { return (Boolean)GetValue(ShowMinorTicksProperty); }
            set { SetValue(ShowMinorTicksProperty, value); }
        }

        #endregion

        #region ShowMajorLabels

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowMajorLabelsProperty = DependencyProperty.Register("ShowMajorLabels",
                                                                              typeof(Boolean), typeof(ScaleBase),
                                                                              new FrameworkPropertyMetadata(true));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean ShowMajorLabels {
            get { return (Boolean)GetValue(ShowMajorLabelsProperty); }
            set { SetValue(ShowMajorLabelsProperty, value); }
        }

        #endregion

        #region ShowMinorLabels

        /// <summary>
        /// Unlike the other Show flags, minor labels default to hidden.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowMinorLabelsProperty = DependencyProperty.Register("ShowMinorLabels",
                                                                              typeof(Boolean), typeof(ScaleBase),
                                                                              new FrameworkPropertyMetadata(false));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean ShowMinorLabels {
            get { return (Boolean)GetValue(ShowMinorLabelsProperty); }
            set { SetValue(ShowMinorLabelsProperty, value); }
        }

        #endregion

        #region ShowLast

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowLastProperty =
            DependencyProperty.Register("ShowLast", typeof(Boolean), typeof(ScaleBase), new FrameworkPropertyMetadata(true));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean ShowLast {
            get { return (Boolean)GetValue(ShowLastProperty); }
            set { SetValue(ShowLastProperty, value); }
        }

        #endregion

        #region ShowFirst

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowFirstProperty =
            DependencyProperty.Register("ShowFirst", typeof(Boolean), typeof(ScaleBase), new FrameworkPropertyMetadata(true));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean ShowFirst {
            get { return (Boolean)GetValue(ShowFirstProperty); }
            set { SetValue(ShowFirstProperty, value); }
        }

        #endregion

        #region IsDirectionReversed

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsDirectionReversedProperty = DependencyProperty.Register(
            "IsDirectionReversed", typeof(Boolean), typeof(ScaleBase), new FrameworkPropertyMetadata(false, OnIsDirectionReversedChanged));

        /// <summary>
        /// Reversing the direction leaves the numeric range as it is, so indicator values are not
        /// re-coerced; each indicator is only told to refresh.
        /// </summary>
        private static void OnIsDirectionReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ScaleBase s = (ScaleBase)d;
            s.CoerceIndicators(false);
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Boolean IsDirectionReversed {
            get { return (Boolean)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, value); }
        }

        #endregion

        #region Ranges

        /// <summary>
        /// Created on first read of Ranges, and Changed is subscribed exactly once at that moment.
        /// </summary>
        private RangeCollection _ranges;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public RangeCollection Ranges {
            get {
                if (_ranges != null) {
                    return _ranges;
                }
                _ranges = new RangeCollection();
                _ranges.Changed += OnRangesChanged;
                return _ranges;
            }
        }

        /// <summary>
        /// Empty hook that runs on every RangeCollection Changed event; being internal, it can only
        /// be overridden within this assembly.
        /// </summary>
        internal virtual void OnRangesChanged(Object sender, EventArgs e) {
        }
        
        #endregion

        #region ValueIndicators

        /// <summary>
        /// Created lazily like Ranges; the CollectionChanged handler is attached once, when the
        /// collection is first read.
        /// </summary>
        private ObservableCollection<ValueIndicator> _valueIndicators;

        public ObservableCollection<ValueIndicator> ValueIndicators {
            get {
                if (_valueIndicators == null) {
                    _valueIndicators = new ObservableCollection<ValueIndicator>();
                    _valueIndicators.CollectionChanged += OnValueIndicatorsChanged;
                }
                return _valueIndicators;
            }
        }
        
        #endregion

        /// <summary>
        /// Lets each scale type reject indicators. A false result makes OnValueIndicatorsChanged
        /// throw InvalidOperationException with errorMsg, which surfaces from the collection call
        /// after ObservableCollection has already stored the item.
        /// </summary>
        protected abstract Boolean ValidateValueIndicator(ValueIndicator valueIndicator, out String errorMsg);

        /// <summary>
        /// Shared by all scales and set once by LoadTemplates.
        /// </summary>
        internal static DataTemplate EllipseTickTemplate { get; set; }
        internal static DataTemplate RectangleTickTemplate { get; set; }
        internal static DataTemplate TriangleTemplate { get; set; }
        internal static DataTemplate DiamondTemplate { get; set; }
        internal static DataTemplate LabelTemplate { get; set; }

        internal static Style RectangleTickHMajorStyle { get; set; }
        internal static Style RectangleTickHMinorStyle { get; set; }
        internal static Style RectangleTickVMajorStyle { get; set; }
        internal static Style RectangleTickVMinorStyle { get; set; }
        internal static Style TriangleTickHMajorStyle { get; set; }
        internal static Style TriangleTickHMinorStyle { get; set; }
        internal static Style TriangleTickVMajorStyle { get; set; }
        internal static Style TriangleTickVMinorStyle { get; set; }
        internal static Style EllipseTickMajorStyle { get; set; }
        internal static Style EllipseTickMinorStyle { get; set; }

        /// <summary>
        /// The `as` casts leave a property null when a key is absent or holds another type, rather
        /// than throwing. A failure to load the dictionary throws inside the static constructor,
        /// which makes the type unusable.
        /// </summary>
        private static void LoadTemplates() {
            var templates = new ResourceDictionary {Source = new Uri("pack://application:,,,/LorlaNor;component/Themes/Gauge/LinearTemplates.xaml")};
            RectangleTickTemplate = templates["RectangleTick"] as DataTemplate;
            EllipseTickTemplate = templates["EllipseTick"] as DataTemplate;
            TriangleTemplate = templates["TriangleTemplate"] as DataTemplate;
            DiamondTemplate = templates["DiamondTemplate"] as DataTemplate;
            LabelTemplate = templates["LabelTemplate"] as DataTemplate;

            RectangleTickVMajorStyle = templates["DS_RectangleTickVMajor"] as Style;
            RectangleTickVMinorStyle = templates["DS_RectangleTickVMinor"] as Style;
            RectangleTickHMajorStyle = templates["DS_RectangleTickHMajor"] as Style;
            RectangleTickHMinorStyle = templates["DS_RectangleTickHMinor"] as Style;

            EllipseTickMajorStyle = templates["DS_EllipseTickMajor"] as Style;
            EllipseTickMinorStyle = templates["DS_EllipseTickMinor"] as Style;

            TriangleTickHMajorStyle = templates["DS_TriangleTickHMajor"] as Style;
            TriangleTickHMinorStyle = templates["DS_TriangleTickHMinor"] as Style;
            TriangleTickVMajorStyle = templates["DS_TriangleTickVMajor"] as Style;
            TriangleTickVMinorStyle = templates["DS_TriangleTickVMinor"] as Style;
        }

        /// <summary>
        /// Scales are neither focusable nor tab stops by default; templates load once, before the
        /// first instance is created.
        /// </summary>
        static ScaleBase() {
            FocusableProperty.OverrideMetadata(typeof(ScaleBase), new FrameworkPropertyMetadata(false));
            IsTabStopProperty.OverrideMetadata(typeof(ScaleBase), new FrameworkPropertyMetadata(false));
            LoadTemplates();
        }

        /// <summary>
        /// Add, Remove, Replace and Reset each have a branch below; any other action changes
        /// nothing in ItemHost.
        /// </summary>
        private void OnValueIndicatorsChanged(Object sender, NotifyCollectionChangedEventArgs e) {
            // Reset is raised by Clear, after which ValueIndicators is empty and every mirrored
            // indicator is dropped. The loop runs backwards so RemoveAt does not shift items still
            // to be visited.
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                for (Int32 i = ItemHost.Items.Count - 1; i >= 0; i--) {
                    ValueIndicator old = ItemHost.Items[i] as ValueIndicator;
                    if (old != null && !ValueIndicators.Contains(old)) {
                        ItemHost.Items.RemoveAt(i);
                    }
                }
                // Re-adds any surviving indicator missing from ItemHost, validating each one
                // first; the Contains check avoids duplicates of indicators kept by the loop
                // above.
                foreach (ValueIndicator item in ValueIndicators) {
                    String errorMsg;
                    if (!ValidateValueIndicator(item, out errorMsg)) {
                        throw new InvalidOperationException(errorMsg);
                    }
                    if (!ItemHost.Items.Contains(item)) {
                        ItemHost.Items.Add(item);
                    }
                }
            }
            // For Replace the old items are removed here, and the shared branch below validates
            // and adds the new ones.
            if (e.Action == NotifyCollectionChangedAction.Replace) {
                foreach (ValueIndicator item in e.OldItems) {
                    ItemHost.Items.Remove(item);
                }
            }
            // New items are added without a Contains check, so an indicator added twice to
            // ValueIndicators is also added twice to ItemHost.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace) {
                foreach (ValueIndicator item in e.NewItems) {
                    String errorMsg;
                    if (!ValidateValueIndicator(item, out errorMsg)) {
                        throw new InvalidOperationException(errorMsg);
                    }
                    ItemHost.Items.Add(item);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove) {
                foreach (ValueIndicator item in e.OldItems) {
                    ItemHost.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// coerceValue is true when the range bounds moved and false when only the layout direction
        /// changed.
        /// </summary>
        internal void CoerceIndicators(Boolean coerceValue) {
            LayoutExtensions.ForEach<ValueIndicator>(ValueIndicators, valueIndicator => {
                if (coerceValue) {
                    // Coercion runs before OnIndicatorChanged, so the refresh sees values that are
                    // already coerced. ProgressIndicator has a second value, AnchorValue, which is
                    // coerced the same way.
                    valueIndicator.CoerceValue(ValueIndicator.ValueProperty);
                    if (valueIndicator is ProgressIndicator) {
                        valueIndicator.CoerceValue(ProgressIndicator.AnchorValueProperty);
                    }
                }
                valueIndicator.OnIndicatorChanged();
            });
        }
    }
}

/*
 * Extends the WPF progress bar with a display value for optional content. DisplayValue copies
 * Value whenever Value changes, and its coercion turns it into a percentage of the Minimum–Maximum
 * range while IsPercent is true. The content properties (template, selector, string format,
 * presenter style and ShowContent) are only registered and stored here. The static constructor
 * registers these properties and overrides base metadata for default style key, focus and content
 * alignment. OnInitialized registers each instance with the theme helper.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Controls.Internal;

namespace LorlaNor
{
    [ObfuscationAttribute(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [StyleTypedProperty(Property = "ContentPresenterStyle", StyleTargetType = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    public class ProgressBar : System.Windows.Controls.ProgressBar, IThemedControl
    {
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty IsPercentProperty;

        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ShowContentProperty;

        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ContentStringFormatProperty;

        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ContentTemplateSelectorProperty;

        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ContentPresenterStyleProperty;

        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty ContentTemplateProperty;

        /// <summary>
        /// Keeps write access to the read-only DisplayValue private to this class; other code can
        /// read or bind to it but not set it.
        /// </summary>
        static readonly DependencyPropertyKey _DisplayValuePropertyKey;

        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty DisplayValueProperty;

        static ProgressBar()
        {
            // Toggling IsPercent re-coerces Value and then DisplayValue, so the shown number
            // switches between raw value and percentage without Value itself changing.
            IsPercentProperty = DependencyProperty.Register("IsPercent",
                typeof(bool), typeof(ProgressBar), new FrameworkPropertyMetadata
                   (BoxedBooleans.FalseValue, (d, e) =>
                       {
                           var that = (ProgressBar)d;
                           that.CoerceValue(RangeBase.ValueProperty);
                           that.CoerceValue(DisplayValueProperty);
                       }));

            ShowContentProperty = DependencyProperty.Register("ShowContent",
                typeof(bool), typeof(ProgressBar), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));

            // The default format {0} inserts the value unchanged. A change re-runs DisplayValue
            // coercion and invalidates the parent's arrange.
            ContentStringFormatProperty = DependencyProperty.Register("ContentStringFormat",
                typeof(string), typeof(ProgressBar), new FrameworkPropertyMetadata("{0}",
                    FrameworkPropertyMetadataOptions.AffectsParentArrange,
                    (d, e) =>
                        {
                            var that = (ProgressBar)d;
                            that.CoerceValue(DisplayValueProperty);
                        }));

            ContentTemplateSelectorProperty = DependencyProperty.Register("ContentTemplateSelector",
                typeof(DataTemplateSelector), typeof(ProgressBar), new FrameworkPropertyMetadata(null));

            ContentPresenterStyleProperty = DependencyProperty.Register("ContentPresenterStyle",
                typeof(Style), typeof(ProgressBar), new FrameworkPropertyMetadata(null));

            ContentTemplateProperty = DependencyProperty.Register("ContentTemplate",
                typeof(DataTemplate), typeof(ProgressBar), new FrameworkPropertyMetadata(null));

            // Defaults to 0.0 with no change callback. The coerce callback starts from the base
            // value, which is the raw Value copied in by the Value change handler, so repeated
            // coercion never converts an already converted number.
            _DisplayValuePropertyKey = DependencyProperty.RegisterReadOnly("DisplayValue",
                typeof(double), typeof(ProgressBar), new FrameworkPropertyMetadata(0.0, null,
                    (d, n) =>
                        {
                            var that = (ProgressBar)d;
                            double result = (double)n;
                            if (that != null)
                            {
                                if (that.IsPercent)
                                {
                                    // Gives the position within the range as a percentage rounded
                                    // to two decimals: Minimum 10, Maximum 30 and Value 15 give
                                    // (15 - 10) / 20 * 100 = 25, and Minimum 0, Maximum 3 and
                                    // Value 1 give 33.33.
                                    result = Math.Round(((result - that.Minimum) / (that.Maximum - that.Minimum) * 100.0), 2);
                                }
                            }
                            return result;
                        }));
            DisplayValueProperty = _DisplayValuePropertyKey.DependencyProperty;

            // Points default style lookup at this type, so the theme style keyed by this subclass
            // applies instead of the base ProgressBar's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBar),
                new FrameworkPropertyMetadata(typeof(ProgressBar)));

            // Instances are not focusable unless a style or local value says so.
            UIElement.FocusableProperty.OverrideMetadata(
                typeof(ProgressBar), new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));

            // WPF merges this with the base metadata, so RangeBase's own callbacks and coercion
            // stay in place; this only adds a callback that copies each new Value into
            // DisplayValue, where coercion applies the percent conversion.
            RangeBase.ValueProperty.OverrideMetadata(typeof(ProgressBar), new FrameworkPropertyMetadata(
                (d, n) =>
                    {
                        ((ProgressBar)d).DisplayValue = (double)n.NewValue;
                    }));

            // Content is centered horizontally and vertically unless a style or local value
            // overrides it.
            Control.HorizontalContentAlignmentProperty.OverrideMetadata(typeof(ProgressBar),
                                                                        new FrameworkPropertyMetadata(
                                                                            HorizontalAlignment.Center));
            Control.VerticalContentAlignmentProperty.OverrideMetadata(typeof(ProgressBar),
                                                                      new FrameworkPropertyMetadata(
                                                                          VerticalAlignment.Center));
        }

        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public bool IsPercent
        {
            get { return (bool)GetValue(IsPercentProperty); }
            set { SetValue(IsPercentProperty, BoxedBooleans.GetBoxed(value)); }
        }

        /// <summary>
        /// Set the DataTemplate used to display the content of the ProgressBar.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// Get or set a custom template selector. If a template selector
        /// is not set, then the ContentTemplate will be used.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Set a string format to use to format the content of the ProgressBar.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public string ContentStringFormat
        {
            get { return (string)GetValue(ContentStringFormatProperty); }
            set { SetValue(ContentStringFormatProperty, value); }
        }

        /// <summary>
        /// Its getter returns the coerced value, so while IsPercent is true it reads 0–100 for
        /// values inside the range rather than the raw Value.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public double DisplayValue
        {
            get { return (double)GetValue(DisplayValueProperty); }
            private set { SetValue(_DisplayValuePropertyKey, value); }
        }

        /// <summary>
        /// Set a style to use to format the content of the ProgressBar.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public Style ContentPresenterStyle
        {
            get { return (Style)GetValue(ContentPresenterStyleProperty); }
            set { SetValue(ContentPresenterStyleProperty, value); }
        }

        /// <summary>
        /// Show or hide the content of the ProgressBar.
        /// </summary>
        [Bindable(true)]
        [ObfuscationAttribute(Feature = "rename", Exclude = true)]
        public bool ShowContent
        {
            get { return (bool)GetValue(ShowContentProperty); }
            set { SetValue(ShowContentProperty, BoxedBooleans.GetBoxed(value)); }
        }

        /// <inheritdoc />
        protected override void OnInitialized(EventArgs e)
        {
            // Runs ahead of base.OnInitialized, so theme registration and the string dictionary
            // load come before any Initialized event handlers.
            ThemeHelper.EnsureThemeRegistered(this);
            base.OnInitialized(e);
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies this library's own automation peer type in place of the one the base class
            // would create.
            return new LorlaNor.Automation.Peers.ProgressBarAutomationPeer(this);
        }
    }
}

/*
 * Abstract base for the label options of a linear scale, holding a label placement and a format
 * string as dependency properties. A placement change must first pass a check that accepts only
 * TopLeft or BottomRight, then asks the owning scale to invalidate its content if that scale is a
 * LinearScaleBase. The inherited Template property is re-registered here so that a null template
 * falls back to ScaleBase.LabelTemplate. All property callbacks are methods on one shared instance
 * of a nested class.
 */
using Controls.Internal;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// Describes the visual appearance of the labels of a linear scale.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    [System.Windows.StyleTypedProperty(Property = "Style", StyleTargetType = typeof(System.Windows.Controls.Label))]
    public abstract class LinearLabelOptions : LinearOptions
    {
        #region Placement

        /// <summary>
        /// Defines the <see cref="Placement"/> property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement", typeof(LabelPlacement),
            typeof(LinearLabelOptions), new FrameworkPropertyMetadata(LabelPlacement.TopLeft, LinearLabelCallbacks.Instance.OnPlacementChanged), LinearLabelCallbacks.Instance.ValidatePlacement);

        /// <summary>
        /// Specifies how the labels are placed on a linear scale.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public LabelPlacement Placement
        {
            get { return (LabelPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        #endregion Placement

        #region StringFormat

        /// <summary>
        /// Defines the <see cref="StringFormat"/> property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string),
            typeof(LinearLabelOptions), new FrameworkPropertyMetadata());

        /// <summary>
        /// The format string used to generate the labels.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature = "rename", Exclude = true)]
        public string StringFormat
        {
            // The metadata gives no default value, so StringFormat reads as null until it is set.
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        #endregion StringFormat

        /// <summary>
        /// Re-registers Template for this type so that each change triggers a template check and
        /// each new value goes through the coercion below.
        /// </summary>
        static LinearLabelOptions()
        {
            TemplateProperty.OverrideMetadata(typeof(LinearLabelOptions), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.None, LinearLabelCallbacks.Instance.OnTemplateChanged, LinearLabelCallbacks.Instance.CoerceTemplate));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearLabelOptions"/> class.
        /// </summary>
        protected LinearLabelOptions()
        {
        }

        [Serializable]
        private sealed class LinearLabelCallbacks
        {
            /// <summary>
            /// One stateless instance serves every options object, since each callback gets its
            /// target as the DependencyObject argument.
            /// </summary>
            public static readonly LinearLabelCallbacks Instance = new LinearLabelCallbacks();

            /// <summary>
            /// Runs on every template change. The check itself is inherited from Options.
            /// </summary>
            internal void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ((Options)d).ValidateTemplateAssignment();
            }

            internal object CoerceTemplate(DependencyObject d, object value)
            {
                var options = (LinearLabelOptions)d;
                // This branch applies only when a template selector was set locally and Template
                // still holds its default value.
                if (PropertyValueChecks.HasLocalValue(d, Options.TemplateSelectorProperty) && options.IsValueDefault(Options.TemplateProperty))
                {
                    // Returning UnsetValue from coercion makes WPF keep the current value. The
                    // fallback label template is therefore not forced in while a selector is set
                    // locally.
                    return DependencyProperty.UnsetValue;
                }
                // A null template is coerced to the shared ScaleBase.LabelTemplate, so labels
                // always have a template to render with.
                if (value == null)
                {
                    return ScaleBase.LabelTemplate;
                }
                return value;
            }

            internal void OnPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                // Scale may be null, or a scale that is not a LinearScaleBase. In both cases
                // nothing is invalidated.
                var scale = ((LinearLabelOptions)d).Scale as LinearScaleBase;
                if (scale != null)
                {
                    scale.InvalidateContent();
                }
            }

            internal bool ValidatePlacement(object value)
            {
                var placement = (LabelPlacement)value;
                // Any other LabelPlacement value makes this return false, so SetValue throws
                // ArgumentException. The TopLeft default passes this check.
                return placement == LabelPlacement.TopLeft || placement == LabelPlacement.BottomRight;
            }
        }
    }
}

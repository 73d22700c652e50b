/*
 * Base options for circular labels, adding a StringFormat property and a Template rule. With no
 * template given, labels fall back to ScaleBase.LabelTemplate. A locally set TemplateSelector
 * keeps the template from being replaced while the template is still at its default.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Controls.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// The base class for options of labels with circular orientation.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    [StyleTypedProperty( Property = "Style", StyleTargetType = typeof( Label ) )]
    public abstract class CircularLabelOptions : CircularOptions
    {
        /// <summary>
        /// Identifies the <see cref="StringFormat"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StringFormatProperty;

        /// <summary>
        /// Gets or sets a composite string providing format information for <see cref="T:System.Windows.Controls.Label"/>'s content.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public string StringFormat
        {
            get { return (string)this.GetValue(StringFormatProperty); }
            set { this.SetValue(StringFormatProperty, value); }
        }

        static CircularLabelOptions()
        {
            // The string format defaults to null, so label content is shown unformatted unless a
            // format is set.
            StringFormatProperty = DependencyProperty.Register( "StringFormat", typeof( string ), typeof( CircularLabelOptions ), new FrameworkPropertyMetadata( null ) );
            // The override applies to this type and its subclasses: every template change is
            // validated, and each proposed value passes through the coercion below.
            TemplateProperty.OverrideMetadata( typeof( CircularLabelOptions ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.None, delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
            {
                ( (Options)d ).ValidateTemplateAssignment();
            }, delegate( DependencyObject d, object baseValue )
            {
                var labelOptions = (CircularLabelOptions)d;
                // Returning UnsetValue makes the property system reject the proposed value. So
                // when a selector is set locally and IsValueDefault reports the template as
                // default, the template stays as it was and the selector decides.
                if ( PropertyValueChecks.HasLocalValue( d, TemplateSelectorProperty )
                     && labelOptions.IsValueDefault( TemplateProperty ) )
                {
                    return DependencyProperty.UnsetValue;
                }
                if ( baseValue == null )
                {
                    // A null template, such as the registered default, resolves to the shared
                    // label template.
                    return ScaleBase.LabelTemplate;
                }
                return baseValue;
            } ) );
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected CircularLabelOptions()
        {
        }
    }
}

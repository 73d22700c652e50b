/*
 * Base options for curved tick marks that add a tickmark Type and derive the default Template from
 * it. Changing Type recoerces Template and Style, so a tick without an explicit template follows
 * the new shape. A locally set TemplateSelector with a still-default Template keeps the template
 * from changing.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Controls.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// The base class for options of tick marks with curved orientation.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    [StyleTypedProperty( Property = "Style", StyleTargetType = typeof( System.Windows.Shapes.Shape ) )]
    public abstract class CircularTickOptions : CircularOptions
    {

        /// <summary>
        /// Identifies the <see cref="Type"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty TypeProperty;

        /// <summary>
        /// Gets or sets type of tick marks.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public TickmarkType Type
        {
            get { return (TickmarkType)this.GetValue(TypeProperty); }
            set { this.SetValue(TypeProperty, value); }
        }

        static CircularTickOptions()
        {
            // Rectangle is the default type. The change callback recoerces Template and Style so
            // that defaults depending on the type are recomputed.
            TypeProperty = DependencyProperty.Register( "Type", typeof( TickmarkType ), typeof( CircularTickOptions ), new FrameworkPropertyMetadata( TickmarkType.Rectangle, delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
            {
                ( (CircularTickOptions)d ).CoerceValue( TemplateProperty );
                ( (CircularTickOptions)d ).CoerceValue( StyleProperty );
            } ) );
            TemplateProperty.OverrideMetadata( typeof( CircularTickOptions ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.None, delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
            {
                ( (Options)d ).ValidateTemplateAssignment();
            }, delegate( DependencyObject d, object baseValue )
            {
                var tickOptions = (CircularTickOptions)d;
                // Returning UnsetValue rejects the proposed template and keeps the current one,
                // which leaves a locally set selector in charge.
                if ( 
                     PropertyValueChecks.HasLocalValue( tickOptions, TemplateSelectorProperty )
                     && tickOptions.IsValueDefault( TemplateProperty ) )
                {
                    return DependencyProperty.UnsetValue;
                }
                // Only a null template is replaced: Type Diamond yields DiamondTemplate and
                // Ellipse yields EllipseTickTemplate, while an explicit template is returned as
                // is.
                if ( baseValue == null )
                {
                    switch ( tickOptions.Type )
                    {
                        case TickmarkType.Ellipse:
                            return ScaleBase.EllipseTickTemplate;
                        case TickmarkType.Rectangle:
                            return ScaleBase.RectangleTickTemplate;
                        case TickmarkType.Triangle:
                            return ScaleBase.TriangleTemplate;
                        case TickmarkType.Diamond:
                            return ScaleBase.DiamondTemplate;
                    }
                }
                // Also reached for a Type value not listed above, which leaves the template null.
                return baseValue;
            } ) );
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected CircularTickOptions()
        {
        }
    }
}

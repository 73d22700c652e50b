/*
 * Base options for linear tick marks that hold a tickmark Type and pick the matching ScaleBase
 * template when none is given. The Type change callback recoerces Template and Style. The Template
 * coercion follows the same order as for curved ticks: a local TemplateSelector with a default
 * Template blocks the change, a null template maps from Type, and anything else passes through.
 */
using System.Reflection;
using System.Windows;

using Controls.Internal;

namespace LorlaNor.Gauge
{
    /// <summary>
    /// The base class for options of tick marks with linear orientation.
    /// </summary>
    [Obfuscation( ApplyToMembers = false, Feature = "rename", Exclude = true)]
    public abstract class LinearTickOptions : LinearOptions
    {

        /// <summary>
        /// Identifies the <see cref="Type"/> dependency property.
        /// </summary>
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TypeProperty;

        /// <summary>
        /// Gets or sets type of tickmarks.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public TickmarkType Type
        {
            get { return (TickmarkType)this.GetValue(TypeProperty); }
            set { this.SetValue(TypeProperty, value); }
        }

        static LinearTickOptions()
        {
            // Defaults to Rectangle; recoercing after a change lets a null Template switch to the
            // new shape's template.
            TypeProperty = DependencyProperty.Register( "Type", typeof( TickmarkType ), typeof( LinearTickOptions ), new FrameworkPropertyMetadata( TickmarkType.Rectangle, delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
            {
                ( (LinearTickOptions)d ).CoerceValue( TemplateProperty );
                ( (LinearTickOptions)d ).CoerceValue( StyleProperty );
            } ) );
            // Template metadata is overridden only for this type and its subclasses, adding
            // validation on change and the coercion that follows.
            TemplateProperty.OverrideMetadata( typeof( LinearTickOptions ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.None, delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
            {
                ( (Options)d ).ValidateTemplateAssignment();
            }, delegate( DependencyObject d, object baseValue )
            {
                var tickOptions = (LinearTickOptions)d;
                // Both conditions must hold, so the selector blocks the proposed template only
                // while IsValueDefault reports Template as default.
                if ( 
                     PropertyValueChecks.HasLocalValue( tickOptions, TemplateSelectorProperty )
                     && tickOptions.IsValueDefault( TemplateProperty ) )
                {
                    return DependencyProperty.UnsetValue;
                }

                // For example, Type Triangle with no template gives TriangleTemplate; a Type not
                // listed falls through and returns null.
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
                return baseValue;
            } ) );
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected LinearTickOptions()
        {
        }
    }
}

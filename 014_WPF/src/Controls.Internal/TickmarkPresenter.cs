/*
 * Presents one tick mark or scale label as a ContentPresenter whose template may hold a shape part
 * and a label part. The draw phase is fixed at construction. Together with the tickmark type, it
 * picks a built-in ScaleBase shape style whenever no style is supplied, and changing the type
 * recoerces that style. When a template is applied, the presenter's shape style, label style and
 * label string format are bound two way to the named parts. ApplyValues supplies the numeric
 * content plus an optional template, selector and format.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using LorlaNor.Gauge;

using Controls.Internal;

namespace Controls.Internal
{
    /// <summary>
    /// Represents a mark presenter that is used to present tick marks and scale labels.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "rename", Exclude = true)]
    [StyleTypedProperty( Property = "ShapeStyle", StyleTargetType = typeof(Shape) )]
    [StyleTypedProperty( Property = "LabelStyle", StyleTargetType = typeof( Label ) )]
    internal class TickmarkPresenter : ContentPresenter
    {
        /// <summary>
        /// Identifies the <see cref="Tickmark"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty TickmarkTypeProperty = DependencyProperty.Register( 
            "TickmarkType", 
            typeof( TickmarkType ), typeof( TickmarkPresenter ), 
            new FrameworkPropertyMetadata( TickmarkType.Rectangle, ( d, e ) =>
            {
                ( (TickmarkPresenter)d ).CoerceValue( ShapeStyleProperty );
            } ) );
        

        /// <summary>
        /// Identifies the <see cref="ShapeStyle"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty ShapeStyleProperty = DependencyProperty.Register( 
            "ShapeStyle", 
            typeof( Style ), typeof( TickmarkPresenter ),
            new FrameworkPropertyMetadata( null, null, delegate( DependencyObject d, object baseValue )
            {
                // Runs whenever ShapeStyle is coerced, including after a Tickmark change; an
                // explicit non-null style passes through untouched.
                var presenter = (TickmarkPresenter)d;
                if ( baseValue == null )
                {
                    // The default is chosen from the tickmark type and this presenter's draw
                    // phase; for example, Triangle at Phase3 gives TriangleTickVMinorStyle.
                    var type = presenter.Tickmark;
                    switch ( type )
                    {
                        case TickmarkType.Rectangle:
                            switch ( presenter.Position )
                            {
                                case DrawPhase.Phase0:
                                    return ScaleBase.RectangleTickHMajorStyle;
                                case DrawPhase.Phase1:
                                    return ScaleBase.RectangleTickHMinorStyle;
                                case DrawPhase.Phase2:
                                case DrawPhase.Phase4:
                                    return ScaleBase.RectangleTickVMajorStyle;
                                case DrawPhase.Phase3:
                                case DrawPhase.Phase5:
                                    return ScaleBase.RectangleTickVMinorStyle;
                            }
                            // A Rectangle presenter whose phase is outside Phase0 to Phase5 leaves
                            // the switch and keeps the null base value, so it gets no shape style.
                            break;
                        case TickmarkType.Triangle:
                            switch ( presenter.Position )
                            {
                                case DrawPhase.Phase0:
                                    return ScaleBase.TriangleTickHMajorStyle;
                                case DrawPhase.Phase1:
                                    return ScaleBase.TriangleTickHMinorStyle;
                                case DrawPhase.Phase2:
                                case DrawPhase.Phase4:
                                    return ScaleBase.TriangleTickVMajorStyle;
                                case DrawPhase.Phase3:
                                case DrawPhase.Phase5:
                                    return ScaleBase.TriangleTickVMinorStyle;
                            }
                            break;
                        case TickmarkType.Ellipse:
                        // Ellipse and Diamond share the ellipse styles. Only Phase0, Phase2 and
                        // Phase4 count as major; every other phase, including any not listed, gets
                        // the minor style.
                        case TickmarkType.Diamond:
                            switch ( presenter.Position )
                            {
                                case DrawPhase.Phase0:
                                case DrawPhase.Phase2:
                                case DrawPhase.Phase4:
                                    return ScaleBase.EllipseTickMajorStyle;
                                default:
                                    return ScaleBase.EllipseTickMinorStyle;
                            }
                    }
                }
                // Reached for a supplied style and for any tickmark type not handled above.
                return baseValue;
            } ) );


        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty LabelStyleProperty = DependencyProperty.Register( 
            "LabelStyle", 
            typeof( Style ), typeof( TickmarkPresenter ),
            new FrameworkPropertyMetadata( null ) );


        /// <summary>
        /// Identifies the <see cref="LabelStringFormat"/> dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty LabelStringFormatProperty = DependencyProperty.Register( 
            "LabelStringFormat", 
            typeof( string ), typeof( TickmarkPresenter ),
            new FrameworkPropertyMetadata( null ) );

        /// <summary>
        /// Written only by the constructor, so the phase used to choose the default style never
        /// changes for an instance.
        /// </summary>
        private DrawPhase position;

        internal TickmarkPresenter( DrawPhase position )
        {
            this.position = position;
        }

        internal DrawPhase Position { get { return position; } }        

        /// <summary>
        /// Gets or sets type of tickmarks.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public TickmarkType Tickmark
        {
            get { return (TickmarkType)GetValue( TickmarkTypeProperty ); }
            set { SetValue( TickmarkTypeProperty, value ); }
        }

        /// <summary>
        /// Gets or sets style for tickmark.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public Style ShapeStyle
        {
            get { return (Style)GetValue( ShapeStyleProperty ); }
            set { SetValue( ShapeStyleProperty, value ); }
        }

        /// <summary>
        /// Gets or sets style for label.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public Style LabelStyle
        {
            get { return (Style)GetValue( LabelStyleProperty ); }
            set { SetValue( LabelStyleProperty, value ); }
        }

        /// <summary>
        /// Gets or sets string format for label.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public string LabelStringFormat
        {
            get { return (string)GetValue( LabelStringFormatProperty ); }
            set { SetValue( LabelStringFormatProperty, value ); }
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="T:System.Windows.Controls.ContentPresenter"/> control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // ChooseTemplate resolves the template used for the current content, and parts are
            // looked up in it with this presenter as the templated parent.
            var template = this.ChooseTemplate();
            if ( template != null )
            {
                // A template without PART_Shape or PART_Label just skips the matching bindings, so
                // a template with only a shape or only a label works.
                var shape = template.FindName( "PART_Shape", this ) as Shape;
                if ( shape != null )
                {
                    // The two-way binding keeps the shape's Style and ShapeStyle in step, so a
                    // style set on either side shows on the other.
                    BindingHelper.BindTwoWay( this, ShapeStyleProperty, shape, Shape.StyleProperty );
                }
                var label = template.FindName( "PART_Label", this ) as Label;
                if ( label != null )
                {
                    // StyleProperty here is the inherited FrameworkElement.StyleProperty, bound on
                    // the label.
                    BindingHelper.BindTwoWay( this, LabelStyleProperty, label, StyleProperty );
                    // The label's ContentStringFormat formats the double content, so a
                    // LabelStringFormat of 0.0 shows 12.345 as 12.3.
                    BindingHelper.BindTwoWay( this, LabelStringFormatProperty, label, ContentControl.ContentStringFormatProperty );
                }
            }
        }

        /// <summary>
        /// Content is always replaced. The template, selector and format are written only when
        /// non-null, so passing null keeps the presenter's current value rather than clearing it.
        /// </summary>
        internal void ApplyValues( double content, DataTemplate contentTemplate, DataTemplateSelector contentTemplateSelector, string stringFormat )
        {
            Content = content;
            if ( contentTemplate != null )
            {
                // SetValue stores a local value, which takes precedence over values from styles.
                SetValue( ContentTemplateProperty, contentTemplate );
            }
            if ( contentTemplateSelector != null )
            {
                SetValue( ContentTemplateSelectorProperty, contentTemplateSelector );
            }
            if ( stringFormat != null )
            {
                SetValue( LabelStringFormatProperty, stringFormat );
            }
        }
    }
}

/*
 * Presents a single tick mark of a gauge scale, with the numeric value as content, drawn through a
 * data template whose parts named Shape and Label are linked to this presenter's style and format
 * properties. The variant passed at construction (circular or linear, major or minor) stays fixed.
 * Together with TickmarkType, it decides which shared ScaleBase style the shape gets when no
 * ShapeStyle is set. Callers feed each tick through UpdateContent, and OnApplyTemplate wires the
 * template's parts once a template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using LorlaNor.Internal;

namespace LorlaNor.Gauge {
    [StyleTypedProperty(Property = "ShapeStyle", StyleTargetType = typeof(Shape))]
    [StyleTypedProperty(Property = "LabelStyle", StyleTargetType = typeof(Label))]
    sealed class TickBarContentPresenter : ContentPresenter {
        /// <summary>
        /// The variant is set only by the constructor, and the ShapeStyle coercion reads it to
        /// choose a default style.
        /// </summary>
        private TickBarInstanceFor _Instance;
        static TickBarContentPresenter() {
            // Changing the tickmark type re-runs the ShapeStyle coercion, so the default style
            // follows the new shape.
            TickmarkTypeProperty = DependencyProperty.Register("TickmarkType", typeof(TickmarkType), typeof(TickBarContentPresenter), new FrameworkPropertyMetadata(TickmarkType.Rectangle, (d, e) => ((TickBarContentPresenter)d).CoerceValue(ShapeStyleProperty)));
            ShapeStyleProperty = DependencyProperty.Register("ShapeStyle", typeof(Style), typeof(TickBarContentPresenter), new FrameworkPropertyMetadata(null, null, delegate(DependencyObject d, object v) {
                TickBarContentPresenter me = (TickBarContentPresenter)d;
                // A style set by the caller always wins, and only a null value is replaced by a
                // default.
                if (v != null) return v;
                TickmarkType tt = me.TickmarkType;
                switch (tt) {
                    // Ellipse and Diamond share the ellipse styles, with a separate one only for
                    // minor circular ticks.
                    case TickmarkType.Ellipse:
                    case TickmarkType.Diamond:
                        switch (me._Instance) {
                            case TickBarInstanceFor.CircularMinor: return ScaleBase.CircularMinorEllipseTickStyle;
                            default: return ScaleBase.EllipseTickStyle;
                        }
                    case TickmarkType.Rectangle:
                        switch (me._Instance) {
                            case TickBarInstanceFor.Circular: return ScaleBase.CircularRectangleTickStyle;
                            case TickBarInstanceFor.CircularMinor: return ScaleBase.CircularMinorRectangleTickStyle;
                            // Major and minor linear ticks share one style per orientation, and a
                            // variant without a case keeps the null value.
                            case TickBarInstanceFor.LinearHorizontal:
                            case TickBarInstanceFor.LinearHorizontalMinor: return ScaleBase.HorizontalRectangleTickStyle;
                            case TickBarInstanceFor.LinearVertical:
                            case TickBarInstanceFor.LinearVerticalMinor: return ScaleBase.VerticalRectangleTickStyle;
                            default: return v;
                        }
                    case TickmarkType.Triangle:
                        switch (me._Instance) {
                            case TickBarInstanceFor.Circular: return ScaleBase.CircularTriangleTickStyle;
                            case TickBarInstanceFor.CircularMinor: return ScaleBase.CircularMinorTriangleTickStyle;
                            case TickBarInstanceFor.LinearHorizontal:
                            case TickBarInstanceFor.LinearHorizontalMinor: return ScaleBase.HorizontalTriangleTickStyle;
                            case TickBarInstanceFor.LinearVertical:
                            case TickBarInstanceFor.LinearVerticalMinor: return ScaleBase.VerticalTriangleTickStyle;
                            default: return v;
                        }
                    // Any other tickmark type leaves ShapeStyle null.
                    default: return v;
                }
            }));
            LabelStyleProperty = DependencyProperty.Register("LabelStyle", typeof(Style), typeof(TickBarContentPresenter), new FrameworkPropertyMetadata(null));
            LabelStringFormatProperty = DependencyProperty.Register("LabelStringFormat", typeof(string), typeof(TickBarContentPresenter), new FrameworkPropertyMetadata(null));
        }
        /// <summary>
        /// The constructor is internal, and the variant cannot be changed afterwards because only
        /// this field holds it.
        /// </summary>
        internal TickBarContentPresenter(TickBarInstanceFor tickBarInstanceFor) {
            _Instance = tickBarInstanceFor;
        }
        internal TickBarInstanceFor Instance {
            get { return _Instance; }
        }
        public TickmarkType TickmarkType {
            get { return (TickmarkType)GetValue(TickmarkTypeProperty); }
            set { SetValue(TickmarkTypeProperty, value); }
        }
        public static readonly DependencyProperty TickmarkTypeProperty;
        public Style ShapeStyle {
            get { return (Style)GetValue(ShapeStyleProperty); }
            set { SetValue(ShapeStyleProperty, value); }
        }
        public static readonly DependencyProperty ShapeStyleProperty;
        public Style LabelStyle {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }
        public static readonly DependencyProperty LabelStyleProperty;
        public string LabelStringFormat {
            get { return (string)GetValue(LabelStringFormatProperty); }
            set { SetValue(LabelStringFormatProperty, value); }
        }
        public static readonly DependencyProperty LabelStringFormatProperty;
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            //Shape
            DataTemplate dt = this.ChooseTemplate();
            // A template without a Shape or Label part simply gets no link for that part.
            if (dt != null) {
                Shape shape = dt.FindName("Shape", this) as Shape;
                if (shape != null) BindingHelper.SetBinding(this, TickBarContentPresenter.ShapeStyleProperty, shape, FrameworkElement.StyleProperty);
                Label label = dt.FindName("Label", this) as Label;
                if (label != null) {
                    BindingHelper.SetBinding(this, TickBarContentPresenter.LabelStyleProperty, label, FrameworkElement.StyleProperty);
                    BindingHelper.SetBinding(this, TickBarContentPresenter.LabelStringFormatProperty, label, Label.ContentStringFormatProperty);
                }
            }
        }
        /// <summary>
        /// Sets the tick's value as content. Null template, selector or format arguments leave the
        /// earlier values in place rather than clearing them. With a format such as {0:F1}, a value
        /// of 12.345 shows as 12.3 once the label is linked.
        /// </summary>
        internal void UpdateContent(double value, DataTemplate contentTemplate, DataTemplateSelector contentTemplateSelector, string labelStringFormat) {
            this.Content = value;
            if (contentTemplate != null) this.SetValue(ContentPresenter.ContentTemplateProperty, contentTemplate);
            if (contentTemplateSelector != null) this.SetValue(ContentPresenter.ContentTemplateSelectorProperty, contentTemplateSelector);
            if (labelStringFormat != null) this.SetValue(LabelStringFormatProperty, labelStringFormat);
        }
    }
}

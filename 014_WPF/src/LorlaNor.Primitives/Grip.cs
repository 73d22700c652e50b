using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;

namespace LorlaNor.Primitives{
    /// <summary>
    /// Grip control
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers=false)]
    public class Grip : FrameworkElement{
        /// <summary>
        /// Identifies the GripStyle dependency peroperty.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty GripStyleProperty = DependencyProperty.Register("GripStyle", typeof(GripStyle), typeof(Grip),
            new FrameworkPropertyMetadata(GripStyle.Blank, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Identifies the LightColor dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty LightColorProperty = DependencyProperty.Register("LightColor", typeof(Color), typeof(Grip),
            new FrameworkPropertyMetadata(SystemColors.ControlLightLightColor, FrameworkPropertyMetadataOptions.AffectsRender, OnLightColorChanged));
        /// <summary>
        /// Identifies the DarkColor dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty DarkColorProperty = DependencyProperty.Register("DarkColor", typeof(Color), typeof(Grip),
            new FrameworkPropertyMetadata(SystemColors.ControlDarkColor, FrameworkPropertyMetadataOptions.AffectsRender, OnDarkColorChanged));

        /// <summary>
        /// Gets a value indicates the render style of the grip.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public GripStyle GripStyle {
            get { return (GripStyle)GetValue(GripStyleProperty); }
            set { SetValue(GripStyleProperty, value); }
        }

        /// <summary>
        /// Gets a value indicates the lighter color used in rendering the drop.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public Color LightColor {
            get { return (Color)GetValue(LightColorProperty); }
            set { SetValue(LightColorProperty, value); }
        }
        /// <summary>
        /// Gets a value indicates the darker color used in rendering the drop.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public Color DarkColor {
            get { return (Color)GetValue(DarkColorProperty); }
            set { SetValue(DarkColorProperty, value); }
        }
        private static void OnLightColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Grip g = d as Grip;
            g._LightBrush = null;
            g._LightGripPen = null;
        }
        private static void OnDarkColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Grip g = d as Grip;
            g._DarkBrush = null;
            g._DarkGripPen = null;
        }

        private Brush _LightBrush;
        private Brush LightBrush {
            get {
                if (_LightBrush == null) {
                    _LightBrush = new SolidColorBrush(LightColor);
                    _LightBrush.Freeze();
                }
                return _LightBrush;
            }
        }
        private Brush _DarkBrush;
        private Brush DarkBrush {
            get {
                if (_DarkBrush == null) {
                    _DarkBrush = new SolidColorBrush(DarkColor);
                    _DarkBrush.Freeze();
                }
                return _DarkBrush;
            }
        }

        private Pen _LightGripPen;
        private Pen LightGripPen {
            get {
                if (_LightGripPen == null) {
                    _LightGripPen = new Pen(LightBrush, 1);
                    _LightGripPen.Freeze();
                }
                return _LightGripPen;
            }
        }

        private Pen _DarkGripPen;
        private Pen DarkGripPen {
            get {
                if (_DarkGripPen == null) {
                    _DarkGripPen = new Pen(DarkBrush, 1);
                    _DarkGripPen.Freeze();
                }
                return _DarkGripPen;
            }
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the FrameworkElement-derived class.
        /// </summary>
        /// <param name="availableSize">The available size that parent elements can give to the child elements.</param>
        /// <returns>
        /// The size that this element estimates it needs during layout, based on its calculations of the allocated sizes for child elements.
        /// </returns>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize) {
            Size size = availableSize;
            switch (this.GripStyle) {
                case GripStyle.Vertical3DLines:
                    if (size.Width > 6) {
                        size.Width = 6;
                    }
                    break;
                case GripStyle.Horizontal3DLines:
                    if (size.Height > 6) {
                        size.Height = 6;
                    }
                    break;
            }
            if (double.IsInfinity(size.Width)) {
                size.Width = 0;
            }
            if (double.IsInfinity(size.Height)) {
                size.Height = 0;
            }
            return size;
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext) {
            switch(this.GripStyle){
                case GripStyle.Vertical3DLines:
                    DrawGripLinesVertical(drawingContext);
                    break;
                case GripStyle.Horizontal3DLines:
                    DrawGripLinesHorizontal(drawingContext);
                    break;
            }
        }

        private void DrawGripLinesVertical(DrawingContext dc) {
            double x = ((this.RenderSize.Width - 6) / 2);
            double y = this.RenderSize.Height;
            for (int i = 0; i < 2; i++) {
                dc.DrawLine(LightGripPen, new Point(x, 1), new Point(x, y - 2));
                x += 1;
                dc.DrawLine(LightGripPen, new Point(x, 0), new Point(x, y));
                dc.DrawLine(DarkGripPen, new Point(x, 1), new Point(x, y - 2));
                x += 2;
            }
        }
        private void DrawGripLinesHorizontal(DrawingContext dc) {
            double y = ((this.RenderSize.Height - 6) / 2);
            double width = this.RenderSize.Width;
            for (int i = 0; i < 2; i++) {
                dc.DrawLine(LightGripPen, new Point(1, y), new Point(width - 2, y));
                y += 1;
                dc.DrawLine(DarkGripPen, new Point(0, y), new Point(width, y));
                dc.DrawLine(DarkGripPen, new Point(1, y), new Point(width - 2, y));
                y += 2;
            }
        }
    }
}

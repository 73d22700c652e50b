using System;
using System.Windows;
using System.Windows.Controls;
using Controls.Internal;
using System.Reflection;

namespace LorlaNor.Primitives {
    /// <summary>
    /// AutoHideTray control
    /// </summary>
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers=false)]
    public class AutoHideTray : System.Windows.Controls.Control, IThemedControl{
        /// <summary>
        /// Identifies the Dock dependency property.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty DockProperty =
                    DependencyProperty.Register("Dock",
                    typeof(Dock), typeof(AutoHideTray),
                    new FrameworkPropertyMetadata(Dock.Left,
                        FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure)
                       );

        /// <summary>
        /// Initializes a new instance of the <see cref="LorlaNor.Primitives.AutoHideTray"/> class.
        /// </summary>
        public AutoHideTray(){
            Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            ThemeHelper.EnsureThemeRegistered(this);
        }

        /// <summary>
        /// Gets a value indicates which side of the tray is docked.
        /// </summary> 
        [Obfuscation(Feature="rename", Exclude=true)]
        public Dock Dock {
            get { return (Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        private const string TemplateName_ButtonHolder="buttonHolder";
        private WrapPanel _ButtonHolder;

        internal WrapPanel ButtonHolder {
            get { return _ButtonHolder; }
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// Overrides <see cref="M:System.Windows.FrameworkElement.OnApplyTemplate"/>.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            _ButtonHolder = ThemeHelper.FindRequiredElement<WrapPanel>(this, TemplateName_ButtonHolder);
        }

        internal UIElement CreateTrayButton(DockItem item){
            DockContainer container = LayoutExtensions.FindAncestor<DockContainer>(this);
            Button button = new Button();
            button.DataContext = item;
            BindingHelper.BindTwoWay(container, DockContainer.AutoHideTrayButtonStyleProperty, button, Button.StyleProperty);
            button.MouseEnter += delegate {
                DockView DockView = LayoutExtensions.FindAncestor<DockView>(item);
                DockView.PeekAtContent(this.Dock, item);
            };
            button.MouseLeave += delegate {
                DockView DockView = LayoutExtensions.FindAncestor<DockView>(item);
                DockView.HideContentPeek();
            };
            return button;
        }
    }
}

/*
 * Exposes drop-down settings as dependency properties on a button and forwards them by two-way
 * bindings to DropDownService attached properties on a template part, or on the button itself when
 * the part is missing. When DropDown has no value, coercion supplies a lazily built default
 * DropDown whose content is bound to DropDownContent, and changing DropDownContent re-runs that
 * coercion. DropDownPlacementTarget falls back to the button, and the tooltip is coerced to null
 * while IsDropDownOpen is true. Reapplying the template clears the bindings on the previous target
 * before binding the new one.
 */
namespace LorlaNor
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Reflection;
    using Controls.Internal;

    [TemplatePart(Name="PART_DropDownTarget", Type=typeof(UIElement)), Obfuscation(Feature="rename", Exclude=true, ApplyToMembers=false)]
    public class DropDownButton : ButtonBase, IThemedControl
    {
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty DropDownProperty;
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty IsDropDownOpenProperty;
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty MaxDropDownHeightProperty;
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty DropDownContentProperty;
        [Obfuscation(Feature="rename", Exclude=true)]
        public static readonly DependencyProperty DropDownPlacementTargetProperty;
        /// <summary>
        /// Remembered so its bindings can be cleared when the template is reapplied.
        /// </summary>
        private UIElement m_dropDownTarget;
        /// <summary>
        /// Built once and reused, so later content changes reach it through its binding.
        /// </summary>
        private DropDown m_defaultDropDown;

        static DropDownButton()
        {
            FrameworkPropertyMetadata typeMetadata = new FrameworkPropertyMetadata(null, new CoerceValueCallback(DropDownButton.OverrideDropDown));
            DropDownProperty = DependencyProperty.Register("DropDown", typeof(DropDown), typeof(DropDownButton), typeMetadata);
            // Re-coercing ToolTip on every open or close lets OverrideToolTip hide the tooltip
            // while the drop-down is open and restore it afterwards.
            FrameworkPropertyMetadata metadata2 = new FrameworkPropertyMetadata(false, (d, e) => ((DropDownButton) d).CoerceValue(FrameworkElement.ToolTipProperty));
            IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DropDownButton), metadata2);
            // Shares DropDown's property through AddOwner, including its metadata and default.
            MaxDropDownHeightProperty = DropDown.MaxDropDownHeightProperty.AddOwner(typeof(DropDownButton));
            FrameworkPropertyMetadata metadata3 = new FrameworkPropertyMetadata(null, (d, e) => d.CoerceValue(DropDownProperty));
            DropDownContentProperty = DependencyProperty.Register("DropDownContent", typeof(object), typeof(DropDownButton), metadata3);
            FrameworkPropertyMetadata metadata4 = new FrameworkPropertyMetadata(null, new CoerceValueCallback(DropDownButton.OverrideDropDownPlacementTarget));
            DropDownPlacementTargetProperty = DependencyProperty.Register("DropDownPlacementTarget", typeof(UIElement), typeof(DropDownButton), metadata4);
            FrameworkPropertyMetadata metadata5 = new FrameworkPropertyMetadata(null, null, new CoerceValueCallback(DropDownButton.OverrideToolTip));
            FrameworkElement.ToolTipProperty.OverrideMetadata(typeof(DropDownButton), metadata5);
        }

        /// <summary>
        /// Example: with DropDown unset and DropDownContent "Text", the default drop-down showing
        /// "Text" is returned. With DropDownContent null, the result is null.
        /// </summary>
        private static object OverrideDropDown(DependencyObject d, object o)
        {
            DropDownButton button = (DropDownButton) d;
            if (o == null)
            {
                o = button.GetDefaultDropDown();
            }
            return o;
        }

        /// <summary>
        /// Falls back to the button itself.
        /// </summary>
        private static object OverrideDropDownPlacementTarget(DependencyObject d, object value)
        {
            if (value == null)
            {
                value = d as UIElement;
            }
            return value;
        }

        private static object OverrideToolTip(DependencyObject d, object value)
        {
            DropDownButton button = (DropDownButton) d;
            if (button.IsDropDownOpen)
            {
                value = null;
            }
            return value;
        }

        public DropDownButton()
        {
        }

        /// <summary>
        /// Returns null while DropDownContent is null but keeps any instance already built.
        /// </summary>
        private DropDown GetDefaultDropDown()
        {
            if (this.DropDownContent == null)
            {
                return null;
            }
            if (this.m_defaultDropDown == null)
            {
                this.m_defaultDropDown = new DropDown();
                BindingHelper.BindOneWay(this, DropDownContentProperty, this.m_defaultDropDown, ContentControl.ContentProperty);
            }
            return this.m_defaultDropDown;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.m_dropDownTarget != null)
            {
                // The previous target's bindings are cleared so that it stops mirroring this
                // button.
                BindingOperations.ClearBinding(this.m_dropDownTarget, DropDownService.DropDownProperty);
                BindingOperations.ClearBinding(this.m_dropDownTarget, DropDownService.IsOpenProperty);
                BindingOperations.ClearBinding(this.m_dropDownTarget, DropDownService.MaxHeightProperty);
                BindingOperations.ClearBinding(this.m_dropDownTarget, DropDownService.ContentProperty);
                BindingOperations.ClearBinding(this.m_dropDownTarget, DropDownService.PlacementTargetProperty);
            }
            this.m_dropDownTarget = base.GetTemplateChild("PART_DropDownTarget") as UIElement;
            if (this.m_dropDownTarget == null)
            {
                this.m_dropDownTarget = this;
            }
            if (this.m_dropDownTarget != null)
            {
                // Two-way bindings also carry values written to the attached properties on the
                // target back into the button's properties.
                BindingHelper.BindTwoWay(this, DropDownProperty, this.m_dropDownTarget, DropDownService.DropDownProperty);
                BindingHelper.BindTwoWay(this, IsDropDownOpenProperty, this.m_dropDownTarget, DropDownService.IsOpenProperty);
                BindingHelper.BindTwoWay(this, MaxDropDownHeightProperty, this.m_dropDownTarget, DropDownService.MaxHeightProperty);
                BindingHelper.BindTwoWay(this, DropDownContentProperty, this.m_dropDownTarget, DropDownService.ContentProperty);
                BindingHelper.BindTwoWay(this, DropDownPlacementTargetProperty, this.m_dropDownTarget, DropDownService.PlacementTargetProperty);
            }
        }

        /// <summary>
        /// Default values are not coerced until CoerceValue runs, so this makes
        /// DropDownPlacementTarget resolve to the button before any value is set.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ThemeHelper.EnsureThemeRegistered(this);
            this.CoerceValue(DropDownPlacementTargetProperty);
        }

        /// <summary>
        /// The getter returns the coerced value, so it yields the default drop-down once coercion
        /// has run.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public DropDown DropDown
        {
            get
            {
                return (DropDown) base.GetValue(DropDownProperty);
            }
            set
            {
                base.SetValue(DropDownProperty, value);
            }
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public bool IsDropDownOpen
        {
            get
            {
                return (bool) base.GetValue(IsDropDownOpenProperty);
            }
            set
            {
                base.SetValue(IsDropDownOpenProperty, value);
            }
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public double MaxDropDownHeight
        {
            get
            {
                return (double) base.GetValue(MaxDropDownHeightProperty);
            }
            set
            {
                base.SetValue(MaxDropDownHeightProperty, value);
            }
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public object DropDownContent
        {
            get
            {
                return base.GetValue(DropDownContentProperty);
            }
            set
            {
                base.SetValue(DropDownContentProperty, value);
            }
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public UIElement DropDownPlacementTarget
        {
            get
            {
                return (UIElement) base.GetValue(DropDownPlacementTargetProperty);
            }
            set
            {
                base.SetValue(DropDownPlacementTargetProperty, value);
            }
        }
    }
}

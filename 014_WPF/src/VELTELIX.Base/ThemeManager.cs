using System;
using System.Collections.Generic;
using System.Windows;

namespace VELTELIX.Base
{
    /// <summary>
    /// Keeps the themed elements that have been initialized and gives each the theme style of its
    /// own type when WPF's default-style lookup would not find it (a control that keeps its base
    /// class's DefaultStyleKey, e.g. DropDown, CheckBox, DropDownButton). An element whose template gives it
    /// a style (e.g. the TabControl's ItemsDropDownButtonStyle) keeps that style.
    /// </summary>
    public static class ThemeManager
    {
        const string ThemeUri = "/LorlaNor;component/Themes/Generic.xaml";

        static readonly List<WeakReference> s_Elements = new List<WeakReference>();
        static ResourceDictionary s_Theme;

        public static void Register(FrameworkElement element)
        {
            lock (s_Elements)
            {
                s_Elements.RemoveAll(r => !r.IsAlive);
                s_Elements.Add(new WeakReference(element));
            }
            Type type = element.GetType();
            if (Equals(element.GetValue(Controls.Internal.ThemeHelper.GetDefaultStyleKeyProperty()), type) || element.ReadLocalValue(FrameworkElement.StyleProperty) != DependencyProperty.UnsetValue
                || (element.Style != null && DependencyPropertyHelper.GetValueSource(element, FrameworkElement.StyleProperty).BaseValueSource == BaseValueSource.ParentTemplate))
                return;
            if (s_Theme == null)
                s_Theme = (ResourceDictionary)Application.LoadComponent(new Uri(ThemeUri, UriKind.Relative));
            Style style = s_Theme[type] as Style;
            if (style != null)
                element.Style = style;
        }
    }
}

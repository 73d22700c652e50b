using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Web.UI.Design;

namespace App.Internal
{
    /// <summary>
    /// Expandable converter of the composite property objects (border images, paddings, styles ...):
    /// shows the listed sub-properties, in the listed order ("A|B|C"); a null list shows them all.
    /// </summary>
    internal class BorderImagesConverter : ExpandableObjectConverter
    {
        /// <summary>Set while the edit dialog of a control runs with border images.</summary>
        internal static bool EditingBorderImages;

        private readonly string[] names;

        public BorderImagesConverter() : this(null, null)
        {
        }

        public BorderImagesConverter(object owner, string propertyNames)
        {
            if (propertyNames != null)
            {
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                foreach (string name in propertyNames.Split('|'))
                    if (name.Trim().Length > 0)
                        list.Add(name.Trim());
                names = (string[])list.ToArray(typeof(string));
            }
        }

        /// <summary>The border image properties of a control wrapping another control stay hidden at design time.</summary>
        internal static bool IsHiddenProperty(PropertyDescriptor descriptor)
        {
            return descriptor.PropertyType == typeof(VELTELIX.Web.BorderImages) && !EditingBorderImages;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection all = base.GetProperties(context, value, attributes);
            if (names == null || all == null)
                return all;
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            foreach (string name in names)
            {
                PropertyDescriptor descriptor = all[name];
                if (descriptor != null)
                    list.Add(descriptor);
            }
            return new PropertyDescriptorCollection((PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor)), true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return value == null ? string.Empty : value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Pixel values: Int32.MinValue means "not set" and shows as an empty string; "5px" reads as 5.</summary>
    internal class PixelValueConverter : Int32Converter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                    return int.MinValue;
                if (text.EndsWith("px", StringComparison.OrdinalIgnoreCase))
                    text = text.Substring(0, text.Length - 2);
                return int.Parse(text, CultureInfo.InvariantCulture);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int && (int)value == int.MinValue)
                return string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Edits a style property through Visual Studio's style builder (see <see cref="StyleEditorBridge"/>).</summary>
    internal class StyleEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return StyleEditorBridge.HasBuildStyle ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return StyleEditorBridge.EditStyleValue(context, provider, value);
        }
    }

    /// <summary>Base of the designers that show a control's own design-time HTML.</summary>
    internal class ControlDesignerBase : ControlDesigner
    {
        /// <summary>Makes sure the designer services are up before a control renders its design-time HTML.</summary>
        internal static void EnsureServices()
        {
            DesignerServices.GetService(typeof(IStringResolver));
        }

        /// <summary>Tells the designer host that the control changed after its edit dialog.</summary>
        internal void NotifyComponentChanged()
        {
            RaiseComponentChanged(null, null, null);
        }

        /// <summary>The product line shown under a control in the designer.</summary>
        internal static string GetPoweredByHtml()
        {
            return "<div style=\"font-family:Verdana;font-size:9px;color:#808080\">VELTELIX.Web Controls</div>";
        }

        protected string RenderDesignTimeHtml(System.Web.UI.Control control, string image)
        {
            if (control == null)
                return GetEmptyDesignTimeHtml();
            string html = "<div style=\"font-family:Verdana;font-size:11px;border:1px solid #808080;padding:2px\">" +
                System.Web.HttpUtility.HtmlEncode(control.GetType().Name + " - " + control.ID) + "</div>";
            return html;
        }

        /// <summary>A design-time box with a message (a control with nothing to show yet).</summary>
        protected string CreateMessageHtml(string message)
        {
            return CreatePlaceHolderDesignTimeHtml(message);
        }

        protected string CreatePlaceholderHtml(string message)
        {
            return CreatePlaceHolderDesignTimeHtml(message);
        }

        /// <summary>The hint under a control's design-time view.</summary>
        protected string GetEditHintHtml()
        {
            return "<div style=\"font-family:Verdana;font-size:9px;color:#808080\">Right click the control to edit it.</div>";
        }

        /// <summary>The product notice under a control's design-time view.</summary>
        internal static string GetDesignTimeNotice()
        {
            return "<div style=\"font-family:Verdana;font-size:9px;color:#808080\">VELTELIX.Web Controls</div>";
        }

        /// <summary>Design-time HTML of a named template of the control (none in the base).</summary>
        protected virtual string GetTemplateHtml(string templateName)
        {
            return string.Empty;
        }

        /// <summary>Design-time HTML of a container: an editable region holding the control's content.</summary>
        internal static string GetRegionHtml(ControlDesigner designer, DesignerRegionCollection regions, string name, string caption)
        {
            EditableDesignerRegion region = new EditableDesignerRegion(designer, name);
            region.Description = caption;
            regions.Add(region);
            return string.Format("<div {0}=\"{1}\" style=\"border:1px dashed #808080;min-height:20px\"></div>",
                DesignerRegion.DesignerRegionAttributeName, regions.Count - 1);
        }
    }

    /// <summary>Base of the designers of the image-framed controls (ControlFrame and the controls built on it).</summary>
    internal class ControlFrameDesigner : ControlDesignerBase
    {
    }
}

// Stands in for System.Design's System.Web.UI.Design.ControlPersister.PersistControl, which Mono 6.8 leaves
// unimplemented (it throws NotImplementedException): writes a control's ASP.NET markup the way the persister does -
// a tag with runat="server", simple properties as attributes (sub-properties of attribute-persisted objects as
// Name-Sub="..."), inner properties, collections and templates as child elements, the items or text of a default
// inner property straight inside the tag; values that markup can't give
// back (no conversion from text) are left out. ControlMarkupParser (stubs/ControlParser) reads it back. Compiled into
// VELTELIX.Web (009): its design-time preview copy (RenderHost.CreatePreviewCopy) and VELTELIX.Web.Design's Deploy tab fall back on
// it when VELTELIX.Web's DesignerHost.FindParent / ResolveName meet Mono's unimplemented persister.
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;

namespace StandIn.Design
{
    internal static class ControlMarkup
    {
        /// <summary>The markup of the control; types of the given namespace get the given tag prefix.</summary>
        public static string Persist(Control control, string tagPrefix, string tagNamespace)
        {
            StringWriter writer = new StringWriter();
            WriteObject(writer, control, tagPrefix, tagNamespace, true);
            return writer.ToString();
        }

        private static string TagOf(object value, string tagPrefix, string tagNamespace)
        {
            string name = value.GetType().Name;
            if (value.GetType().Namespace == tagNamespace)
                return tagPrefix + ":" + name;
            return value.GetType().Namespace == "System.Web.UI.WebControls" ? "asp:" + name : name;
        }

        private static void WriteObject(TextWriter writer, object value, string tagPrefix, string tagNamespace, bool isControl)
        {
            ArrayList attributes = new ArrayList();
            StringWriter inner = new StringWriter();
            if (isControl)
                attributes.Add("runat=\"server\"");
            bool text = WriteProperties(value, string.Empty, attributes, inner, tagPrefix, tagNamespace);
            WriteElement(writer, TagOf(value, tagPrefix, tagNamespace), attributes, inner.ToString(), text);
        }

        /// <summary>Writes the element; a text body (a default text property) stands as it is between the tags.</summary>
        private static void WriteElement(TextWriter writer, string tag, ArrayList attributes, string body, bool text)
        {
            writer.Write("<" + tag);
            foreach (string attribute in attributes)
                writer.Write(" " + attribute);
            if (body.Length == 0)
            {
                writer.WriteLine(" />");
                return;
            }
            writer.Write(">");
            if (text)
            {
                writer.WriteLine(body + "</" + tag + ">");
                return;
            }
            writer.WriteLine();
            writer.Write(body);
            writer.WriteLine("</" + tag + ">");
        }

        /// <summary>Writes the owner's properties; true when its body is the text of its default inner property.</summary>
        private static bool WriteProperties(object owner, string prefix, ArrayList attributes, TextWriter inner, string tagPrefix, string tagNamespace)
        {
            bool textBody = false;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(owner))
            {
                DesignerSerializationVisibility visibility = ((DesignerSerializationVisibilityAttribute)property.Attributes[typeof(DesignerSerializationVisibilityAttribute)]).Visibility;
                PersistenceMode mode = ((PersistenceModeAttribute)property.Attributes[typeof(PersistenceModeAttribute)]).Mode;
                if (visibility == DesignerSerializationVisibility.Hidden)
                    continue;
                object value;
                try
                {
                    value = property.GetValue(owner);
                }
                catch
                {
                    continue;
                }
                if (value == null)
                    continue;

                if (value is ITemplate)
                {
                    // a template: the controls it builds, their literal text as it stands
                    Control container = new Control();
                    ((ITemplate)value).InstantiateIn(container);
                    StringWriter content = new StringWriter();
                    foreach (Control child in container.Controls)
                    {
                        if (child is LiteralControl)
                            content.Write(((LiteralControl)child).Text);
                        else
                        {
                            StringWriter element = new StringWriter();
                            WriteObject(element, child, tagPrefix, tagNamespace, true);
                            content.Write(element.ToString().TrimEnd());    // the literal text that follows keeps its own line breaks
                        }
                    }
                    inner.WriteLine("<" + property.Name + ">" + content + "</" + property.Name + ">");
                    continue;
                }

                if (mode == PersistenceMode.InnerDefaultProperty || mode == PersistenceMode.EncodedInnerDefaultProperty)
                {
                    // the default inner property (ParseChildren(true, name)): its items, or its text, stand straight
                    // inside the owner's tag
                    textBody = value is string;
                    if (textBody)
                        inner.Write(mode == PersistenceMode.EncodedInnerDefaultProperty ? HttpUtility.HtmlEncode((string)value) : (string)value);
                    else
                        foreach (object item in (IEnumerable)value)
                            WriteObject(inner, item, tagPrefix, tagNamespace, item is Control);
                    continue;
                }

                if (visibility == DesignerSerializationVisibility.Content || (mode != PersistenceMode.Attribute && !(value is string)))
                {
                    if (mode == PersistenceMode.Attribute && !(value is IEnumerable))
                    {
                        WriteProperties(value, prefix + property.Name + "-", attributes, inner, tagPrefix, tagNamespace);
                        continue;
                    }
                    StringWriter body = new StringWriter();
                    ArrayList own = new ArrayList();
                    bool ownText = false;
                    if (value is IEnumerable && !(value is string))
                    {
                        foreach (object item in (IEnumerable)value)
                            WriteObject(body, item, tagPrefix, tagNamespace, item is Control);
                    }
                    else
                    {
                        ownText = WriteProperties(value, string.Empty, own, body, tagPrefix, tagNamespace);
                    }
                    if (body.ToString().Length > 0 || own.Count > 0)
                        WriteElement(inner, property.Name, own, body.ToString(), ownText);
                    continue;
                }

                if (property.IsReadOnly || !property.ShouldSerializeValue(owner) || !property.Converter.CanConvertFrom(typeof(string)))
                    continue;
                string text;
                try
                {
                    text = property.Converter.ConvertToInvariantString(value);
                }
                catch
                {
                    continue;
                }
                if (mode == PersistenceMode.Attribute)
                    attributes.Add(prefix + property.Name + "=\"" + HttpUtility.HtmlAttributeEncode(text) + "\"");
                else
                    inner.WriteLine("<" + property.Name + ">" + HttpUtility.HtmlEncode(text) + "</" + property.Name + ">");
            }
            return textBody;
        }
    }
}

// Stands in for System.Design's System.Web.UI.Design.ControlParser.ParseControl, which Mono 6.8 leaves
// unimplemented (it throws NotImplementedException): reads back the markup that ControlMarkup
// (stubs/ControlPersister) writes, the way the page parser builds a control from it - the tag prefixes of the
// Register directives (and asp:) name the types, runat="server" tags are controls, attributes set properties
// (Name-Sub="..." the sub-properties), child elements are inner properties, collections (their items added) and
// templates (kept as markup and built into controls when instantiated), or the items or text of a default inner
// property. Compiled into VELTELIX.Web (009): its
// design-time preview copy (RenderHost.CreatePreviewCopy) and VELTELIX.Web.Design's Project tab fall back on it when VELTELIX.Web's
// DesignerHost.FindParent / FindControl meet Mono's unimplemented persister and parser.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace StandIn.Design
{
    internal class ControlMarkupParser
    {
        private static readonly Regex RegisterPattern = new Regex(@"<%@\s*Register\b(.*?)%>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex AttributePattern = new Regex(@"([\w:.-]+)\s*=\s*(?:""([^""]*)""|'([^']*)')");
        private static readonly Regex TagPattern = new Regex(@"\G<([\w:.-]+)((?:\s+[\w:.-]+\s*=\s*(?:""[^""]*""|'[^']*'))*)\s*(/?)>");
        private static readonly Regex ServerTagPattern = new Regex(@"<(\w+):\w+");

        private readonly string text;
        private readonly Hashtable prefixes;     // tag prefix -> { namespace, assembly }
        private int pos;

        private ControlMarkupParser(string text, Hashtable prefixes)
        {
            this.text = text;
            this.prefixes = prefixes;
        }

        /// <summary>The control the markup declares (the first runat="server" tag after its Register directives).</summary>
        public static Control Parse(string markup)
        {
            Hashtable prefixes = new Hashtable(StringComparer.OrdinalIgnoreCase);
            prefixes["asp"] = new string[] { "System.Web.UI.WebControls", typeof(System.Web.UI.WebControls.WebControl).Assembly.FullName };
            foreach (Match directive in RegisterPattern.Matches(markup))
            {
                IDictionary values = ReadAttributes(directive.Groups[1].Value);
                if (values["TagPrefix"] != null && values["Namespace"] != null)
                    prefixes[values["TagPrefix"]] = new string[] { (string)values["Namespace"], (string)values["Assembly"] };
            }

            Control container = new Control();
            new ControlMarkupParser(markup, prefixes).ReadContent(container);
            foreach (Control control in container.Controls)
            {
                if (!(control is LiteralControl))
                {
                    container.Controls.Remove(control);
                    return control;
                }
            }
            throw new HttpException("The markup declares no server control.");
        }

        /// <summary>The attributes in their order, decoded.</summary>
        private static IDictionary ReadAttributes(string text)
        {
            IDictionary values = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            foreach (Match attribute in AttributePattern.Matches(text))
                values[attribute.Groups[1].Value] = HttpUtility.HtmlDecode(attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Value);
            return values;
        }

        /// <summary>Adds the text's literal runs and server controls to the container.</summary>
        private void ReadContent(Control container)
        {
            while (this.pos < this.text.Length)
            {
                Match tag = ServerTagPattern.Match(this.text, this.pos);
                while (tag.Success && this.prefixes[tag.Groups[1].Value] == null)
                    tag = tag.NextMatch();
                int end = tag.Success ? tag.Index : this.text.Length;
                if (end > this.pos)
                    container.Controls.Add(new LiteralControl(this.text.Substring(this.pos, end - this.pos)));
                this.pos = end;
                if (!tag.Success)
                    return;
                Match open = this.ReadTag();
                Control control = (Control)Activator.CreateInstance(this.ResolveType(open.Groups[1].Value, null));
                this.ReadObject(control, open);
                container.Controls.Add(control);
            }
        }

        private Match ReadTag()
        {
            Match tag = TagPattern.Match(this.text, this.pos);
            if (!tag.Success)
                throw new HttpException("Malformed tag at position " + this.pos + ".");
            this.pos = tag.Index + tag.Length;
            return tag;
        }

        private static bool IsEmpty(Match tag)
        {
            return tag.Groups[3].Value == "/";
        }

        /// <summary>Moves to the next child tag of the element; false (past the closing tag) at its end.</summary>
        private bool NextChild()
        {
            int open = this.text.IndexOf('<', this.pos);
            if (open < 0)
                throw new HttpException("Unexpected end of the markup.");
            this.pos = open;
            if (open + 1 < this.text.Length && this.text[open + 1] == '/')
            {
                this.pos = this.text.IndexOf('>', open) + 1;
                return false;
            }
            return true;
        }

        private void ReadObject(object target, Match tag)
        {
            foreach (DictionaryEntry attribute in ReadAttributes(tag.Groups[2].Value))
            {
                string name = (string)attribute.Key;
                if (string.Equals(name, "runat", StringComparison.OrdinalIgnoreCase))
                    continue;
                string[] path = name.Split('-');
                object owner = target;
                for (int i = 0; i < path.Length - 1; i++)
                    owner = FindProperty(owner, path[i]).GetValue(owner);
                PropertyDescriptor property = FindProperty(owner, path[path.Length - 1]);
                property.SetValue(owner, property.Converter.ConvertFromInvariantString((string)attribute.Value));
            }
            if (IsEmpty(tag))
                return;
            // the default inner property (ParseChildren(true, name)): the element's text, or its child tags as items
            PropertyDescriptor content = DefaultInnerProperty(target);
            if (content != null && content.PropertyType == typeof(string))
            {
                string text = this.ReadInner(tag);
                content.SetValue(target, content.Attributes.Contains(PersistenceModeAttribute.EncodedInnerDefaultProperty) ? HttpUtility.HtmlDecode(text) : text);
                return;
            }
            while (this.NextChild())
            {
                if (content != null)
                    this.ReadItem(content.GetValue(target), this.ReadTag());
                else
                    this.ReadProperty(target, this.ReadTag());
            }
        }

        private static PropertyDescriptor DefaultInnerProperty(object owner)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(owner))
            {
                if (property.Attributes.Contains(PersistenceModeAttribute.InnerDefaultProperty) || property.Attributes.Contains(PersistenceModeAttribute.EncodedInnerDefaultProperty))
                    return property;
            }
            return null;
        }

        private void ReadProperty(object target, Match tag)
        {
            PropertyDescriptor property = FindProperty(target, tag.Groups[1].Value);
            if (typeof(ITemplate).IsAssignableFrom(property.PropertyType))
            {
                property.SetValue(target, new MarkupTemplate(this.ReadInner(tag), this.prefixes));
                return;
            }
            if (property.PropertyType == typeof(string))
            {
                property.SetValue(target, HttpUtility.HtmlDecode(this.ReadInner(tag)));
                return;
            }
            object value = property.GetValue(target);
            if (value == null)
            {
                value = Activator.CreateInstance(property.PropertyType);
                property.SetValue(target, value);
            }
            if (!(value is IEnumerable))
            {
                this.ReadObject(value, tag);
                return;
            }
            if (IsEmpty(tag))
                return;
            while (this.NextChild())
                this.ReadItem(value, this.ReadTag());
        }

        /// <summary>Adds the item the tag declares to the collection (through its Add).</summary>
        private void ReadItem(object collection, Match itemTag)
        {
            object item = Activator.CreateInstance(this.ResolveType(itemTag.Groups[1].Value, collection));
            this.ReadObject(item, itemTag);
            collection.GetType().InvokeMember("Add", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, collection, new object[] { item });
        }

        /// <summary>The element's content as written (up to its own closing tag).</summary>
        private string ReadInner(Match tag)
        {
            if (IsEmpty(tag))
                return string.Empty;
            Regex same = new Regex(@"<(/?)" + Regex.Escape(tag.Groups[1].Value) + @"(?=[\s/>])", RegexOptions.IgnoreCase);
            int start = this.pos;
            int depth = 1;
            for (Match m = same.Match(this.text, start); m.Success; m = same.Match(this.text, this.pos))
            {
                this.pos = this.text.IndexOf('>', m.Index) + 1;
                if (m.Groups[1].Value == "/")
                {
                    if (--depth == 0)
                        return this.text.Substring(start, m.Index - start);
                }
                else if (this.text[this.pos - 2] != '/')
                {
                    depth++;
                }
            }
            throw new HttpException("The element " + tag.Groups[1].Value + " is not closed.");
        }

        /// <summary>The type a tag names: prefix:Name through the registered prefixes, a plain name as the collection's item type.</summary>
        private Type ResolveType(string tagName, object collection)
        {
            int colon = tagName.IndexOf(':');
            if (colon > 0)
            {
                string[] target = (string[])this.prefixes[tagName.Substring(0, colon)];
                if (target == null)
                    throw new HttpException("Unknown tag prefix in " + tagName + ".");
                string typeName = target[0] + "." + tagName.Substring(colon + 1);
                return target[1] == null ? Type.GetType(typeName, true, true) : Type.GetType(typeName + ", " + target[1], true, true);
            }
            PropertyInfo indexer = collection == null ? null : collection.GetType().GetProperty("Item", new Type[] { typeof(int) });
            if (indexer != null && string.Equals(indexer.PropertyType.Name, tagName, StringComparison.OrdinalIgnoreCase))
                return indexer.PropertyType;
            throw new HttpException("Unknown tag " + tagName + ".");
        }

        private static PropertyDescriptor FindProperty(object owner, string name)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(owner).Find(name, true);
            if (property == null)
                throw new HttpException(string.Format("Type '{0}' does not have a public property named '{1}'.", owner.GetType().FullName, name));
            return property;
        }

        /// <summary>A template read from markup: builds its literal text and server controls into each container.</summary>
        private class MarkupTemplate : ITemplate
        {
            private readonly string markup;
            private readonly Hashtable prefixes;

            public MarkupTemplate(string markup, Hashtable prefixes)
            {
                this.markup = markup;
                this.prefixes = prefixes;
            }

            public void InstantiateIn(Control container)
            {
                new ControlMarkupParser(this.markup, this.prefixes).ReadContent(container);
            }
        }
    }
}

using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.Design;

namespace App.Internal
{
    /// <summary>Fills a container with controls (a template built in code).</summary>
    internal delegate void ControlAction(System.Web.UI.Control container);

    /// <summary>An ITemplate whose content a delegate builds (the presets' popup layouts).</summary>
    internal class DelegateTemplateBuilder : ITemplate
    {
        private readonly ControlAction build;

        public DelegateTemplateBuilder(ControlAction build, object state)
        {
            this.build = build;
        }

        public void InstantiateIn(System.Web.UI.Control container)
        {
            build(container);
        }
    }

    /// <summary>The design-time HTML of a template a delegate builds: the built controls rendered.</summary>
    internal class TemplateBuilder2
    {
        private readonly ControlAction build;
        private readonly ControlDesigner designer;

        public TemplateBuilder2(ControlAction build, ControlDesigner designer)
        {
            this.build = build;
            this.designer = designer;
        }

        public override string ToString()
        {
            PlaceHolderContainer container = new PlaceHolderContainer();
            build(container);
            StringWriter text = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(text);
            container.RenderControl(writer);
            writer.Flush();
            return text.ToString();
        }

        private class PlaceHolderContainer : System.Web.UI.Control, INamingContainer
        {
        }
    }

    /// <summary>The design-time HTML of a client template: its text in the control's text style.</summary>
    internal class TemplateRenderer
    {
        private readonly string text;
        private readonly string style;

        public TemplateRenderer(WebControlAdapter owner, string text, bool fullRender, string style)
        {
            this.text = text;
            this.style = style;
        }

        public override string ToString()
        {
            if (!StringHelpers.IsNonEmpty(style))
                return text;
            return "<span style=\"" + style + "\">" + text + "</span>";
        }
    }
}

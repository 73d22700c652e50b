using System;
using System.ComponentModel;
using System.Web.UI;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// A tool tip: a popup (TemplatedPopup) shown while the mouse is over its trigger control (TriggerId). Its
    /// content is the ContentTemplate, else HeaderHtml and BodyHtml. The renderer is App.Internal.ToolTipRenderer,
    /// the client code ToolTip.js.
    /// </summary>
    [ToolboxData("<{0}:ToolTip runat=\"server\"></{0}:ToolTip>")]
    [Designer(typeof(ToolTipDesigner))]
    public class ToolTip : TemplatedPopup
    {
        private string headerHtml;
        private string bodyHtml;
        private string triggerClientIds;

        public ToolTip()
            : base(typeof(IToolTipRenderer), false)
        {
        }

        /// <summary>The tool tip's title (HTML), used when there is no ContentTemplate.</summary>
        [DefaultValue(null)]
        [Description("Gets or sets the HTML of the tool tip's header.")]
        public string HeaderHtml
        {
            get { return headerHtml; }
            set { headerHtml = value; }
        }

        /// <summary>The tool tip's text (HTML), used when there is no ContentTemplate.</summary>
        [DefaultValue(null)]
        [Description("Gets or sets the HTML of the tool tip's body.")]
        public string BodyHtml
        {
            get { return bodyHtml; }
            set { bodyHtml = value; }
        }

        /// <summary>The triggers' client ids (TemplatedPopup.RegisterClientState replaces TriggerId's slot by them).</summary>
        protected override void RegisterClientState()
        {
            triggerClientIds = string.Empty;
            if (StringHelpers.IsNonEmpty(TriggerId) && NamingContainer != null)
            {
                foreach (string id in TriggerId.Split(','))
                {
                    System.Web.UI.Control trigger = NamingContainer.FindControl(id.Trim());
                    triggerClientIds += (triggerClientIds.Length > 0 ? "," : string.Empty) + (trigger != null ? trigger.ClientID : id.Trim());
                }
            }
            base.RegisterClientState();
        }

        /// <summary>Writes a marker naming the tool tip and its triggers for ToolTip.js, then the tool tip.</summary>
        protected override void RenderBody(HtmlTextWriter writer)
        {
            writer.Write("<span style=\"display:none\" data-eo-tooltip=\"{0}\" data-eo-trigger=\"{1}\"></span>", ClientID, triggerClientIds);
            base.RenderBody(writer);
        }

        protected override void InstantiateContent(System.Web.UI.Control container)
        {
            if (ContentTemplate != null)
            {
                base.InstantiateContent(container);
                return;
            }
            string html = string.Empty;
            if (StringHelpers.IsNonEmpty(headerHtml))
                html += "<div class=\"eo_tt_header\" style=\"font-weight:bold\">" + headerHtml + "</div>";
            if (StringHelpers.IsNonEmpty(bodyHtml))
                html += "<div class=\"eo_tt_body\">" + bodyHtml + "</div>";
            container.Controls.Add(new LiteralControl(html));
        }
    }
}

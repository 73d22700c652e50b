/*
 * Renders a combo box host as a one-row HTML table with an optional label cell, an icon cell, a
 * text cell and a button cell, framed by ResourceHost's header and footer. RenderComboBox does the
 * work for two passes chosen by its flag: Render runs the live pass, and GetTagName4 runs a
 * preview pass into a string after resolving the background images of twelve styles. Only the live
 * pass writes the text input, the hint element, the hidden dropdown container and the client
 * script registration. ApplyPostback splits the posted value into a pair for the host.
 */
using System;
using System.Security.Permissions;
using System.Web.UI;

namespace App.Internal
{
    //--------------------------------------------------------------------
    // Helpers for rendering ComboBox
    //--------------------------------------------------------------------
    internal class ComboBoxRenderer : WebControlAdapter, IIconRenderer, IStyledRenderer
    {
        //--------------------------------------------------------------------
        // Add all script features required by the control.
        //--------------------------------------------------------------------
        protected override void ConfigureScripts()
        {
            // Base features are registered first; the eight identifiers below are added after
            // them.
            base.ConfigureScripts();

            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("BE4FC493-3396-4151-BB41-B6BB20E37BCF");
            AddScriptFeature("6BD178B6-ED62-4836-9564-1342A738C5D9");
            AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
            AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
            AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
            AddScriptFeature("CD7F9078-1AAD-471F-9A56-F7BE109CE206");
        }

        //--------------------------------------------------------------------
        // Get the textbox.
        //--------------------------------------------------------------------
        private VELTELIX.Web.ComboBox _TextBox
        {
            // The cast assumes HostControl is a VELTELIX.Web.ComboBox; any other host type throws
            // InvalidCastException here.
            get { return (VELTELIX.Web.ComboBox)HostControl; }
        }

        //--------------------------------------------------------------------
        // Load previous post data
        //--------------------------------------------------------------------
        protected override void ApplyPostback(StateEntry renderData)
        {
            base.ApplyPostback(renderData);

            string postData = renderData.Value;
            // Only the first '|' separates the two parts: "key|a|b" gives "key" as the first part
            // and "a|b" as the second, both written to the host through IPairSink.
            int index = postData.IndexOf('|');
            ((IPairSink)this._TextBox).WritePair(postData.Substring(0, index), postData.Substring(index + 1));
        }

        //--------------------------------------------------------------------
        // Output the outer HTML of the textbx and all its child elements.
        //--------------------------------------------------------------------
        public string GetTagName4()
        {
            // The preview markup is built in memory through a StringBuilder-backed writer and
            // returned as a string.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.IO.StringWriter sw = new System.IO.StringWriter(sb);
            System.Web.UI.HtmlTextWriter htmlWriter = new System.Web.UI.HtmlTextWriter(sw);

            // The host is cleared through its IPanelControl interface before any styles are
            // resolved or markup is written.
            IPanelControl panel = (IPanelControl)HostControl;
            panel.Clear();

            VELTELIX.Web.ComboBox comboBox = this._TextBox;

            // Each style the preview writes has ResolveBackgroundImage applied to it before
            // rendering starts.
            ResolveBackgroundImage(comboBox.LabelStyle);
            ResolveBackgroundImage(comboBox.IconAreaStyle);
            ResolveBackgroundImage(comboBox.IconAreaHoverStyle);
            ResolveBackgroundImage(comboBox.IconStyle);
            ResolveBackgroundImage(comboBox.TextAreaStyle);
            ResolveBackgroundImage(comboBox.TextAreaHoverStyle);
            ResolveBackgroundImage(comboBox.TextStyle);
            ResolveBackgroundImage(comboBox.HintTextStyle);
            ResolveBackgroundImage(comboBox.ButtonStyle);
            ResolveBackgroundImage(comboBox.ButtonHoverStyle);
            ResolveBackgroundImage(comboBox.ButtonAreaStyle);
            ResolveBackgroundImage(comboBox.ButtonAreaHoverStyle);

            // false selects the preview pass, which writes no text input, hint element, dropdown
            // container or script registration.
            RenderComboBox(htmlWriter, false);

            // Both writers are flushed so all buffered output reaches sb before it is read.
            htmlWriter.Flush();
            sw.Flush();
            return sb.ToString();
        }

        //--------------------------------------------------------------------
        // Output ComboBox HTML
        //--------------------------------------------------------------------
        public void Render(HtmlTextWriter writer)
        {
            RenderComboBox(writer, true);
        }

        //--------------------------------------------------------------------
        // Render ComboBox.
        //--------------------------------------------------------------------
        private void RenderComboBox(HtmlTextWriter writer, bool real)
        {
            // Border, cellpadding and cellspacing are queued on the writer ahead of
            // ResourceHost.RenderHeader.
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            ResourceHost.RenderHeader(writer);
            writer.Write("<tr>");

            // The label cell is written only when LabelHtml is non-empty, and its content is
            // HTML-encoded, so markup in LabelHtml shows as text; its id is ClientID plus "_la",
            // e.g. "cb1_la".
            if (!String.IsNullOrEmpty(_TextBox.LabelHtml))
            {
                writer.Write("<td nowrap=\"nowrap\" id=\"{0}_la\"", _TextBox.ClientID);
                WriteElementStyleInCSS(writer, _TextBox.LabelStyle, !real);
                writer.Write(String.Format(">{0}", System.Web.HttpUtility.HtmlEncode(_TextBox.LabelHtml)));
                writer.Write("</td>");
            }

            // Icon
            writer.Write("<td id=\"{0}_ia\"", _TextBox.ClientID);
            // The third argument is !real, so it is true only in the preview pass.
            WriteElementStyleInCSS(writer, _TextBox.IconAreaStyle, !real);
            writer.Write(String.Format("><div id=\"{0}_icon\"", _TextBox.ClientID));
            if (!real)
            {
                // Preview only: a DefaultIcon becomes a non-repeating inline background image from
                // GetClientScript; without one, IconStyle is left as it is.
                if (_TextBox.DefaultIcon != null)
                {
                    _TextBox.IconStyle.InlineStyle["background-image"] = String.Format("url({0})", GetClientScript(_TextBox.DefaultIcon));
                    _TextBox.IconStyle.InlineStyle["background-repeat"] = "no-repeat";
                }
            }
            WriteElementStyleInCSS(writer, _TextBox.IconStyle, !real);
            writer.Write("></div></td>");

            // Text
            writer.Write("<td id=\"{0}_ta\" valign=\"top\"", _TextBox.ClientID);

            // The preview pass sets the width through TextAreaStyle, while the live pass writes a
            // fixed style attribute for the cell instead.
            if (!real)
                _TextBox.TextAreaStyle.InlineStyle["width"] = "99%";

            WriteElementStyleInCSS(writer, _TextBox.TextAreaStyle, !real);

            if (real)
                writer.Write(" style=\"align:left;width:99%;overflow:hidden;\"");
            writer.Write(">");

            if (real)
            {
                writer.Write(String.Format("<div id='{0}_ht' style='display:none;'", _TextBox.ClientID));
                WriteElementStyleInCSS(writer, _TextBox.HintTextStyle, !real);
                writer.Write(String.Format("></div><input type=\"text\" style='border-style:none; margin: 0px; padding: 0px;width:1px;'", _TextBox.ClientID));
                // maxLength is written only for MaxLength > 0; zero or a negative value writes no
                // limit.
                if (_TextBox.MaxLength > 0)
                    writer.Write(String.Format(" maxLength=\"{0}\"", _TextBox.MaxLength));
                if (!_TextBox.Enabled)
                    writer.Write(" disabled=\"true\"");
                writer.Write(" />");
            }
            writer.Write(String.Format("</td><td id=\"{0}_ba\"", _TextBox.ClientID));
            WriteElementStyleInCSS(writer, _TextBox.ButtonAreaStyle, !real);
            writer.Write(String.Format("><div id=\"{0}_img\"", _TextBox.ClientID));
            WriteElementStyleInCSS(writer, _TextBox.ButtonStyle, !real);
            writer.Write("></div></td></tr>");
            ResourceHost.RenderFooter(writer);

            // Live only: a hidden, absolutely positioned container with id ClientID plus "_d"
            // receives ResourceHost's content, then the control's scripts are registered under
            // "ComboBox" with the IsIESelector result and the script buffer.
            if (real)
            {
                writer.Write(String.Format("<div id=\"{0}_d\" style=\"display:none;position:absolute;\">", _TextBox.ClientID));
                ResourceHost.RenderContent(writer);
                writer.Write("</div>");
                bool ieSel = IsIESelector(writer);

                ClientScripts.RenderControl(this, ieSel, true, writer, null, null, "ComboBox", GetScriptBuffer());
            }
        }
    }
}

/*
 * Renders the captcha control's markup: the challenge image, optional refresh and audio links, the
 * answer text box and a prompt, with RenderFade adding the error message. Render runs in two
 * modes. A non-null image URL means a live page, so the URL is registered and client script is
 * emitted. A null URL, as GetTagName2 passes, means design time, so a client-script resource URL
 * stands in and styles render in design mode. ApplyPostback stores the posted answer in
 * enteredText, Render echoes it back and uses it to hide the prompt, and Stop clears it.
 */
using System.Web.UI;

namespace App.Internal
{
    internal class CaptchaRenderer : WebControlAdapter, IFadeRenderer, IStyledRenderer
    {
        /// <summary>
        /// Last posted answer with its first character dropped; null until ApplyPostback runs and
        /// again after Stop.
        /// </summary>
        private string enteredText;

        protected override void ConfigureScripts()
        {
            base.ConfigureScripts();
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("BE4FC493-3396-4151-BB41-B6BB20E37BCF");
            AddScriptFeature("8F266AD9-A867-49ED-8F1C-14434181994B");
        }

        /// <summary>
        /// Casting through object lets the host control be converted to the captcha type whatever
        /// its static type.
        /// </summary>
        private VELTELIX.Web.Captcha Captcha
        {
            get { return (VELTELIX.Web.Captcha) (object) HostControl; }
        }

        /// <summary>
        /// Clears the host panel and resolves background images for all six styles before
        /// rendering, then calls Render with a null URL so design mode is chosen. Both writers are
        /// flushed before the builder is read so no buffered text is lost.
        /// </summary>
        public string GetTagName2()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(builder);
            System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter((System.IO.TextWriter) stringWriter);
            var panel = (IPanelControl) (object) HostControl;
            panel.Clear();
            VELTELIX.Web.Captcha captcha = Captcha;
            ResolveBackgroundImage(captcha.ImageStyle);
            ResolveBackgroundImage(captcha.RefreshLinkStyle);
            ResolveBackgroundImage(captcha.AudioLinkStyle);
            ResolveBackgroundImage(captcha.TextBoxStyle);
            ResolveBackgroundImage(captcha.PromptStyle);
            ResolveBackgroundImage(captcha.ErrorMessageStyle);
            Render(writer, null);
            writer.Flush();
            stringWriter.Flush();
            string html = builder.ToString();
            return html;
        }

        public void Render(System.Web.UI.HtmlTextWriter writer, string imageUrl)
        {
            ResourceHost.RenderHeader(writer);
            // This flag also drives the design-mode argument of every RenderStyle call
            // (!isRuntime) and whether the client script is written at the end.
            bool isRuntime = imageUrl != null;
            if (isRuntime)
            {
                DesignerServices.UrlProvider.RegisterUrl(imageUrl);
            }
            else
            {
                imageUrl = GetClientScript("00020019");
            }

            writer.Write(
                string.Format("<img id=\"{0}_img\" width=\"{1}px\" height=\"{2}px\"", (object) Captcha.ClientID,
                    (object) Captcha.ImageWidth, (object) Captcha.ImageHeight));
            WebControlAdapter.RenderStyle(writer, Captcha.ImageStyle, !isRuntime);
            if (!string.IsNullOrEmpty(Captcha.ImageAlternativeText))
            {
                writer.Write(string.Format(" alt=\"{0}\"",
                    (object) System.Web.HttpUtility.HtmlEncode(Captcha.ImageAlternativeText)));
            }

            writer.Write(" src=\"{0}\" />", (object) imageUrl);
            string tabIndex = string.Empty;
            // Only a negative tab index reaches the links: TabIndex -1 writes tabindex='-1', while
            // 0 or 5 writes nothing.
            if (Captcha.TabIndex < 0)
            {
                tabIndex = " tabindex='-1'";
            }

            // A disabled control still renders its links, but inline CSS makes them unclickable
            // and dimmed.
            string linkStyle = Captcha.Enabled
                ? ""
                : "style=\"pointer-events:none;color: currentColor;opacity: 0.5;\"";
            if (!string.IsNullOrEmpty(Captcha.RefreshLinkHtml))
            {
                writer.Write("<div");
                WebControlAdapter.RenderStyle(writer, Captcha.RefreshLinkStyle, !isRuntime);
                // The refresh and audio links both call eo_CaptchaDispatcher with the client id
                // and an action name, 'refresh' or 'audio'.
                writer.Write(string.Format("><a {0}href=\"javascript:eo_CaptchaDispatcher('{1}', 'refresh')\"{2}",
                    (object) linkStyle, (object) Captcha.ClientID, (object) tabIndex));
                writer.Write(">");
                writer.Write(Captcha.RefreshLinkHtml);
                writer.Write("</a></div>");
            }

            if (!string.IsNullOrEmpty(Captcha.AudioLinkHtml))
            {
                writer.Write("<div");
                WebControlAdapter.RenderStyle(writer, Captcha.AudioLinkStyle, !isRuntime);
                // {0} is used twice, so the anchor id (ClientID + "_a") and the dispatcher
                // argument share the client id.
                writer.Write("><a id=\"{0}_a\" {1}href=\"javascript:eo_CaptchaDispatcher('{0}', 'audio')\"{2}",
                    (object) Captcha.ClientID, (object) linkStyle, (object) tabIndex);
                writer.Write(">");
                writer.Write(Captcha.AudioLinkHtml);
                writer.Write("</a></div>");
            }

            writer.Write(string.Format("<input type=\"text\" {0}id=\"{1}_i\"",
                (object) (Captcha.Enabled ? "" : "disabled=\"disabled\""),
                (object) Captcha.ClientID));
            WebControlAdapter.RenderStyle(writer, Captcha.TextBoxStyle, !isRuntime);
            // Echoes the earlier answer, HTML-encoded, so the box keeps what the user typed after
            // a postback.
            if (!string.IsNullOrEmpty(enteredText))
            {
                writer.Write(
                    string.Format(" value=\"{0}\"", (object) System.Web.HttpUtility.HtmlEncode(enteredText)));
            }

            writer.Write(" />");
            // The prompt appears only when prompt HTML is set, the captcha is valid and nothing
            // has been entered. After an invalid attempt or once text is posted, it is hidden.
            if (!string.IsNullOrEmpty(Captcha.PromptHtml))
            {
                if (Captcha.IsValid)
                {
                    if (string.IsNullOrEmpty(enteredText))
                    {
                        writer.Write("<div");
                        WebControlAdapter.RenderStyle(writer, Captcha.PromptStyle, !isRuntime);
                        writer.Write(">");
                        writer.Write(Captcha.PromptHtml);
                        writer.Write("</div>");
                    }
                }
            }

            ResourceHost.RenderContent(writer);
            ResourceHost.RenderFooter(writer);
            if (isRuntime)
            {
                // WriteScriptTag's result tells RenderControl whether a script tag has already
                // been written.
                bool scriptWritten = WriteScriptTag(writer);
                ClientScripts.RenderControl(this, scriptWritten, true, writer, null, null, "Captcha", GetScriptBuffer());
            }
        }

        protected override void ApplyPostback(StateEntry entry)
        {
            base.ApplyPostback(entry);
            // Drops the first character of the posted value: "xABC" is stored as "ABC". The same
            // text is also handed to the captcha through IStringSink.
            enteredText = entry.Value.Substring(1);
            ((IStringSink) (object) Captcha).WriteText(enteredText);
        }

        public void RenderFade(System.Web.UI.HtmlTextWriter writer, bool isRuntime)
        {
            // At design time the message always shows when set; at runtime it shows only while the
            // captcha is invalid.
            if (!string.IsNullOrEmpty(Captcha.ErrorMessage))
            {
                if (!isRuntime || !Captcha.IsValid)
                {
                    writer.Write("<div");
                    if (!Captcha.ErrorMessageStyle.IsEmpty)
                    {
                        WebControlAdapter.RenderStyle(writer, Captcha.ErrorMessageStyle, !isRuntime);
                    }
                    else
                    {
                        // With no error style set, the code writes a red color into the style and
                        // forces design-mode rendering so the default color is emitted.
                        Captcha.ErrorMessageStyle.InlineStyle["color"] = "red";
                        WebControlAdapter.RenderStyle(writer, Captcha.ErrorMessageStyle, true);
                    }

                    writer.Write(">");
                    writer.Write(Captcha.ErrorMessage);
                    writer.Write("</div>");
                }
            }
        }

        /// <summary>
        /// Resets the echoed answer so the next Render shows an empty box and the prompt can appear
        /// again.
        /// </summary>
        public void Stop()
        {
            enteredText = null;
        }
    }
}

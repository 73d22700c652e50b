/*
 * Renders a color picker as HTML and reads its posted value back. The output is a small swatch div
 * showing the current color. Outside design mode it is followed by a hidden popup table, whose
 * content is either the picker's own template or a default layout built here from literals,
 * labels, text boxes and buttons. RenderBody first fills in default sizes and image URLs on the
 * picker. It then builds the default layout if no template exists, and replaces the contents of
 * the ColorField, SpectrumSlider, OriginalColor and AdjustedColor placeholders with elements whose
 * ids start with the picker's ClientID. BuildLayout serves both the default layout and
 * IToolRenderer.AddControl, so the placeholder ids it creates are the ones FillPlaceHolders looks
 * up.
 */
namespace App.Internal
{
    internal class ColorPickerRenderer : WebControlAdapter, IToolRenderer, IStyledRenderer
    {
        /// <summary>
        /// Each access repeats the cast. Going through object lets it compile whatever the static
        /// type of HostControl is, and it throws InvalidCastException at run time if the host is
        /// not a ColorPicker.
        /// </summary>
        private VELTELIX.Web.ColorPicker Picker
        {
            get { return (VELTELIX.Web.ColorPicker) (object) HostControl; }
        }

        protected override void ConfigureScripts()
        {
            base.ConfigureScripts();
            // In the designer with the runtime inactive, only the base registration happens: no
            // CSS file and none of the script features below are added.
            if (DesignerServices.PropertyFilterHost.IsAttached(HostControl)
                && !VELTELIX.Web.WebControlBase.IsRuntimeActive())
            {
                return;
            }

            RenderCssFile(Picker, false);
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
            AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
            AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
            AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
            AddScriptFeature("30D97F86-7E85-4A11-B2DF-99519A6E8F88");
        }

        public void Reset2()
        {
            var picker = Picker;
            // With no template there is nothing to instantiate here; RenderBody later builds the
            // default layout instead.
            if (picker.PopupLayoutTemplate == null)
            {
                return;
            }

            // The template is instantiated into the picker itself, so its controls become the
            // picker's children and FillPlaceHolders can find its placeholders by id.
            picker.PopupLayoutTemplate.InstantiateIn((System.Web.UI.Control) picker);
        }

        /// <summary>
        /// Runs the full Render into an in-memory buffer and returns the markup, with the same side
        /// effects on the picker as a normal render, such as filled-in image URLs and cleared Width
        /// and Height.
        /// </summary>
        public string GetTagName3()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(builder);
            System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter((System.IO.TextWriter) stringWriter);
            Render(writer);
            // Both writers are flushed so that all buffered text has reached the StringBuilder
            // before it is read.
            writer.Flush();
            stringWriter.Flush();
            string html = builder.ToString();
            return html;
        }

        /// <summary>
        /// The body is built in its own buffer and handed to output in one Write, so output
        /// receives nothing if RenderBody throws partway through.
        /// </summary>
        public void Render(System.Web.UI.HtmlTextWriter output)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(builder);
            System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter((System.IO.TextWriter) stringWriter);
            RenderBody(writer);
            writer.Flush();
            output.Write(builder.ToString());
        }

        private void RenderBody(System.Web.UI.HtmlTextWriter writer)
        {
            // True only when the designer reports design mode and the runtime is inactive. It
            // decides whether the popup image URL goes through GetClientScript and whether the
            // popup table and scripts are emitted at all.
            bool designMode = IsDesignMode() && !VELTELIX.Web.WebControlBase.IsRuntimeActive();
            var picker = Picker;
            // Unit(int) is a pixel unit, so an unset size becomes 30 by 20 pixels. These values
            // are stored on the picker and written into the swatch div below.
            if (picker.Width == System.Web.UI.WebControls.Unit.Empty)
            {
                picker.Width = new System.Web.UI.WebControls.Unit(30);
            }

            if (picker.Height == System.Web.UI.WebControls.Unit.Empty)
            {
                picker.Height = new System.Web.UI.WebControls.Unit(20);
            }

            // Missing image URLs are filled from GetStyleName with fixed keys, and the spectrum
            // arrow key depends on CompactMode. The assignments stay on the picker, so later
            // renders keep the filled values.
            if (!StringHelpers.IsNonEmpty(picker.ColorFieldMarkerImageUrl))
            {
                picker.ColorFieldMarkerImageUrl = GetStyleName("00090101");
            }

            if (!StringHelpers.IsNonEmpty(picker.SpectrumSliderArrowImageUrl))
            {
                if (!picker.CompactMode)
                {
                    picker.SpectrumSliderArrowImageUrl = GetStyleName("00090102");
                }
                else
                {
                    picker.SpectrumSliderArrowImageUrl = GetStyleName("00090103");
                }
            }

            string style = picker.Attributes["style"];
            // The style attribute is left open so more declarations can follow before it is closed
            // further down. For ClientID "cp1", style "margin:2px" and the default size, this
            // writes <div id="cp1_b" style="margin:2px;width:30px;height:20px;
            writer.Write("<div id=\"{0}_b\" style=\"{1};width:{2};height:{3};", new object[] {picker.ClientID, style, picker.Width, picker.Height});
            IColorTarget colorTarget = (IColorTarget) (object) HostControl;
            if (colorTarget.IsVisible())
            {
                writer.Write("display:none;");
            }

            RenderBorder(writer, picker.BorderColor, picker.BorderWidth, picker.BorderStyle);
            // A background color is added only for a non-empty Value, converted to CSS text by
            // ColorToString.
            if (!picker.Value.IsEmpty)
            {
                writer.Write("background-color:{0};", (object) VELTELIX.Web.InlineStyle.ColorToString(picker.Value));
            }

            writer.Write("\">");
            string popupImageUrl = picker.PopupImageUrl;
            if (StringHelpers.IsNonEmpty(popupImageUrl))
            {
                if (designMode)
                {
                    popupImageUrl = GetClientScript(popupImageUrl);
                }

                // The image id is the ClientID with "_bimg" appended, next to the swatch's "_b".
                writer.Write("<img src=\"{0}\" id=\"{1}_bimg\" />", (object) popupImageUrl, (object) picker.ClientID);
            }

            writer.Write("</div>");
            if (!designMode)
            {
                // Width and Height are cleared once the swatch has used them, so any later
                // RenderBody call on this picker applies the 30 by 20 defaults again.
                picker.Width = System.Web.UI.WebControls.Unit.Empty;
                picker.Height = System.Web.UI.WebControls.Unit.Empty;
                writer.Write(GetId());
                // The popup table takes the bare ClientID as its id. Its start tag stays open so
                // that border, popup style and font attributes can be appended before ">".
                writer.Write("<table id=\"{0}\" cellspacing=\"0\" cellpadding=\"0\" ", (object) Picker.ClientID);
                // border="0" is written only when no border width is set.
                if (picker.BorderWidth.IsEmpty)
                {
                    writer.Write("border=\"0\"");
                }

                // Forcing display:none on PopupStyle overwrites any display value it held, so the
                // popup always starts hidden.
                picker.PopupStyle.InlineStyle["display"] = "none";
                WebControlAdapter.RenderStyle(writer, picker.PopupStyle);
                RenderFont(writer, picker.Font);
                writer.Write("><tr><td>");
                IPanelControl panel = Picker;
                if (Picker.PopupLayoutTemplate == null)
                {
                    CreateDefaultLayout();
                }

                // This must follow the layout step, because it finds the placeholders by id in the
                // controls that step or the template created.
                FillPlaceHolders();
                panel.RenderContent(writer);
                writer.Write("</td></tr></table>");
                writer.Write(GetCssText());
                // The result of WriteScriptTag is passed on as a flag, together with the buffered
                // script text and the "ColorPicker" name.
                bool scriptWritten = WriteScriptTag(writer);
                string scriptBuffer = GetScriptBuffer();
                ClientScripts.RenderControl(this, scriptWritten, true, writer, null, null, "ColorPicker", scriptBuffer);
            }
        }

        /// <summary>
        /// Builds the same layout as the default popup into the given container. Unlike
        /// CreateDefaultLayout, it does not clear the container first.
        /// </summary>
        void IToolRenderer.AddControl(System.Web.UI.Control container)
        {
            BuildLayout(container);
        }

        private void AddLiteral(System.Web.UI.Control container, string html)
        {
            System.Web.UI.LiteralControl literal = new System.Web.UI.LiteralControl(html);
            container.Controls.Add((System.Web.UI.Control) literal);
        }

        private void AddLabel(System.Web.UI.Control container, string id, string text)
        {
            System.Web.UI.WebControls.Label label = new System.Web.UI.WebControls.Label();
            label.ID = id;
            label.Text = text;
            container.Controls.Add((System.Web.UI.Control) label);
        }

        private void AddPlaceHolder(System.Web.UI.Control container, string id)
        {
            System.Web.UI.WebControls.PlaceHolder placeHolder = new System.Web.UI.WebControls.PlaceHolder();
            placeHolder.ID = id;
            container.Controls.Add((System.Web.UI.Control) placeHolder);
        }

        /// <summary>
        /// isCheckBox selects a CheckBox, which ignores width. Otherwise a Button is created with
        /// width applied as an inline style.
        /// </summary>
        private void AddButton(System.Web.UI.Control container, string id, string text, bool isCheckBox, string width)
        {
            if (isCheckBox)
            {
                var checkBox = new System.Web.UI.WebControls.CheckBox();
                checkBox.ID = id;
                checkBox.Text = text;
                container.Controls.Add((System.Web.UI.Control) checkBox);
                return;
            }

            var button = new System.Web.UI.WebControls.Button();
            button.ID = id;
            button.Text = text;
            button.Style["width"] = width;
            container.Controls.Add((System.Web.UI.Control) button);
        }

        /// <summary>
        /// Adds one table row with a 27-wide label cell and a cell holding the text box. labelText
        /// goes in as a literal, so it is emitted as given.
        /// </summary>
        private void AddTextBoxRow(System.Web.UI.Control container, string id, string labelText, string width)
        {
            AddLiteral(container,
                "<tr><td width=\"27\">");
            AddLiteral(container, labelText);
            AddLiteral(container, "</td><td>");
            var textBox = new System.Web.UI.WebControls.TextBox();
            textBox.ID = id;
            textBox.Style["width"] = width;
            container.Controls.Add((System.Web.UI.Control) textBox);
            AddLiteral(container,
                "</td></tr>");
        }

        /// <summary>
        /// Builds a three-column table. A title row spans all columns; the middle row holds the
        /// color field, the spectrum slider, and a column with the original and adjusted swatches
        /// above the channel text boxes; the last row holds the web-safe checkbox, the invert and
        /// desaturate buttons outside compact mode, and a right-aligned OK button. Compact mode
        /// halves the field and slider sizes, for example 256 to 128 pixels.
        /// </summary>
        private void BuildLayout(System.Web.UI.Control container)
        {
            VELTELIX.Web.ColorPicker picker = Picker;
            AddLiteral(container,
                "<table border=\"0\" cellspacing=\"5\" cellpadding=\"3\"><tr><td colspan=\"3\">");
            AddLabel(container, "TitleText", picker.TitleText);
            AddLiteral(container, "</td></tr><tr><td valign=\"top\">");
            if (picker.CompactMode)
            {
                AddLiteral(container, "<div style=\"width: 128px; height: 128px\">");
            }
            else
            {
                AddLiteral(container, "<div style=\"width: 256px; height: 256px\">");
            }

            AddPlaceHolder(container, "ColorField");
            AddLiteral(container, "</div></td><td valign=\"top\">");
            if (!picker.CompactMode)
            {
                AddLiteral(container, "<div style=\"width: 30px; height: 256px\">");
            }
            else
            {
                AddLiteral(container, "<div style=\"width: 15px; height: 128px\">");
            }

            AddPlaceHolder(container, "SpectrumSlider");
            AddLiteral(container, "</div></td><td valign=\"top\">");
            // In compact mode the two swatches sit side by side, 40 by 20 each, in a bordered
            // table. Otherwise they are stacked 80 by 30 divs.
            if (Picker.CompactMode)
            {
                AddLiteral(container,
                    "<table border=\"1\" cellspacing=\"0\" cellpadding=\"0\" borderColor=\"#999999\" style=\"border-collapse: collapse\"><tr>");
                AddLiteral(container, "<td><div style=\"width:40px;height:20px\">");
                AddPlaceHolder(container, "OriginalColor");
                AddLiteral(container, "</div></td><td>");
                AddLiteral(container, "<div style=\"width:40px;height:20px\">");
                AddPlaceHolder(container, "AdjustedColor");
                AddLiteral(container, "</div></td></tr></table>");
            }
            else
            {
                AddLiteral(container, "<div style=\"width:80px;height:30px\">");
                AddPlaceHolder(container, "OriginalColor");
                AddLiteral(container, "</div>");
                AddLiteral(container, "<div style=\"width:80px;height:30px\">");
                AddPlaceHolder(container, "AdjustedColor");
                AddLiteral(container, "</div>");
            }

            AddLiteral(container,
                "<table border=\"0\" cellspacing=\"2\" cellpadding=\"0\">");
            // RGB and HSB each get three channel boxes plus WebColorTextBox, while CMYK gets four
            // channel boxes and no web color box. Any other ColorModel value adds no rows, leaving
            // the inner table empty.
            switch (Picker.ColorModel)
            {
                case VELTELIX.Web.ColorModel.RGB:
                    AddTextBoxRow(container, "RTextBox", picker.RLabelText, "48px");
                    AddTextBoxRow(container, "GTextBox", picker.GLabelText, "48px");
                    AddTextBoxRow(container, "BTextBox", picker.BLabelText, "48px");
                    AddTextBoxRow(container, "WebColorTextBox", picker.WebColorLabelText, "48px");
                    break;
                case VELTELIX.Web.ColorModel.HSB:
                    AddTextBoxRow(container, "HueTextBox", picker.HueLabelText, "48px");
                    AddTextBoxRow(container, "SatTextBox", picker.SatLabelText, "48px");
                    AddTextBoxRow(container, "BrtTextBox", picker.BrtLabelText, "48px");
                    AddTextBoxRow(container, "WebColorTextBox", picker.WebColorLabelText, "48px");
                    break;
                case VELTELIX.Web.ColorModel.CMYK:
                    AddTextBoxRow(container, "CTextBox", picker.CLabelText, "48px");
                    AddTextBoxRow(container, "MTextBox", picker.MLabelText, "48px");
                    AddTextBoxRow(container, "YTextBox", picker.YLabelText, "48px");
                    AddTextBoxRow(container, "KTextBox", picker.KLabelText, "48px");
                    break;
            }

            AddLiteral(container, "</table>");
            AddLiteral(container,
                "</td></tr><tr><td colspan=\"2\">");
            AddButton(container, "WebSafeCheckBox", picker.WebSafeLabelText, true, null);
            if (!Picker.CompactMode)
            {
                AddLiteral(container, "&nbsp;&nbsp;&nbsp;");
                AddButton(container, "InvertButton", picker.InvertButtonText, false, "60px");
                AddLiteral(container, "&nbsp;&nbsp;");
                AddButton(container, "DesaturateButton", picker.DesaturateButtonText, false, "80px");
            }

            AddLiteral(container, "</td><td align=\"right\">");
            AddButton(container, "OKButton", picker.OKButtonText, false, "60px");
            AddLiteral(container,
                "</td></tr></table>");
        }

        /// <summary>
        /// The picker's children are cleared first so that repeated renders do not stack another
        /// copy of the layout.
        /// </summary>
        private void CreateDefaultLayout()
        {
            Picker.Controls.Clear();
            BuildLayout(Picker);
        }

        /// <summary>
        /// Each placeholder is looked up by id. It is skipped when it is missing or is not a
        /// PlaceHolder, since the as cast yields null, so a custom template may leave any of them
        /// out. Each found placeholder is cleared before filling, so rendering twice does not
        /// duplicate content.
        /// </summary>
        private void FillPlaceHolders()
        {
            System.Web.UI.WebControls.PlaceHolder placeHolder = Picker.FindControl("ColorField") as System.Web.UI.WebControls
                .PlaceHolder;
            if (placeHolder != null)
            {
                placeHolder.Controls.Clear();
                if (Picker.CompactMode)
                {
                    // The colorField div opened here is closed by the "</div>" literal added after
                    // the marker image, so the marker sits inside the field.
                    placeHolder.Controls.Add(
                        (System.Web.UI.Control) WebControlAdapter.CreateLiteral(string.Format(
                            "<div id=\"{0}_colorField\" style=\"width:128px;height:128px;\">",
                            (object) Picker.ClientID)));
                }
                else
                {
                    placeHolder.Controls.Add(
                        (System.Web.UI.Control) WebControlAdapter.CreateLiteral(string.Format(
                            "<div id=\"{0}_colorField\" style=\"width:256px;height:256px;\">",
                            (object) Picker.ClientID)));
                }

                placeHolder.Controls.Add(
                    (System.Web.UI.Control) WebControlAdapter.CreateLiteral(
                        string.Format("<img id=\"{0}_colorFieldMarker\" style=\"display:none\" />",
                            (object) Picker.ClientID)));
                placeHolder.Controls.Add((System.Web.UI.Control) WebControlAdapter.CreateLiteral("</div>"));
            }

            placeHolder = Picker.FindControl("SpectrumSlider") as System.Web.UI.WebControls.PlaceHolder;
            if (placeHolder != null)
            {
                placeHolder.Controls.Clear();
                // The slider table is 21 by 128 in compact mode and 41 by 256 otherwise, matching
                // the field height chosen above.
                placeHolder.Controls.Add((System.Web.UI.Control) WebControlAdapter.CreateLiteral(
                    string.Format(
                        "<table id=\"{0}_sliderTable\" cellspacing=\"0\" cellpadding=\"0\" style=\"{1}\"><tr><td align=\"center\" valign=\"top\">",
                        (object) Picker.ClientID,
                        (object) (Picker.CompactMode ? "width:21px;height:128px;" : "width:41px;height:256px;"))));
                placeHolder.Controls.Add(
                    (System.Web.UI.Control) WebControlAdapter.CreateLiteral(
                        string.Format("<img id=\"{0}_sliderArrow\" style=\"display:none\" />",
                            (object) Picker.ClientID)));
                placeHolder.Controls.Add((System.Web.UI.Control) WebControlAdapter.CreateLiteral("</td></tr></table>"));
            }

            placeHolder = Picker.FindControl("OriginalColor") as System.Web.UI.WebControls.PlaceHolder;
            if (placeHolder != null)
            {
                placeHolder.Controls.Clear();
                // These empty spans carry the ids ClientID + "_org" and ClientID + "_adj" and hold
                // no content on the server.
                placeHolder.Controls.Add((System.Web.UI.Control) WebControlAdapter.CreateLiteral(
                    string.Format("<span id=\"{0}_org\"></span>", (object) Picker.ClientID)));
            }

            placeHolder = Picker.FindControl("AdjustedColor") as System.Web.UI.WebControls.PlaceHolder;
            if (placeHolder != null)
            {
                placeHolder.Controls.Clear();
                placeHolder.Controls.Add((System.Web.UI.Control) WebControlAdapter.CreateLiteral(
                    string.Format("<span id=\"{0}_adj\"></span>", (object) Picker.ClientID)));
            }
        }

        /// <summary>
        /// A value that StringHelpers.IsNonEmpty rejects leaves the color unchanged. "-" clears it
        /// to Color.Empty, and any other text is parsed by InlineStyle.ParseColor before SetColor
        /// is called on the host.
        /// </summary>
        protected override void ApplyPostback(StateEntry entry)
        {
            string value = entry.Value;
            if (StringHelpers.IsNonEmpty(value))
            {
                System.Drawing.Color color = value == "-"
                    ? System.Drawing.Color.Empty
                    : VELTELIX.Web.InlineStyle.ParseColor(value);
                ((IColorTarget) (object) HostControl).SetColor(color);
            }
        }
    }
}

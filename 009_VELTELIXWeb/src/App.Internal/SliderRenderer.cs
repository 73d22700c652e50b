using System;
using System.Globalization;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>
    /// Renderer of Slider and RangeSlider (SliderBase names ISeparatorRenderer): the slider's element carries its
    /// range and value(s) (data-eo-*); inside it a track with one thumb (Slider) or two (RangeSlider) and the value
    /// text. The client script (Slider.js) moves the thumbs and posts the value back as the control's client state:
    /// "value" (Slider) or "low|high" (RangeSlider).
    /// </summary>
    internal class SliderRenderer : WebControlAdapter, ISeparatorRenderer, IStyledRenderer
    {
        private SliderBase SliderControl
        {
            get { return (SliderBase)HostControl; }
        }

        protected override void ConfigureScripts()
        {
            base.ConfigureScripts();
            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("48C02E92-B881-43A2-B8BB-2EEF13FFDD57");
        }

        private static string Format(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public void Render(HtmlTextWriter writer)
        {
            SliderBase slider = SliderControl;
            RangeSlider range = slider as RangeSlider;
            string values = range != null ? Format(range.LowValue) + "|" + Format(range.HighValue) : Format(((Slider)slider).Value);
            writer.AddAttribute("data-eo-slider", range != null ? "range" : "single");
            writer.AddAttribute("data-eo-min", Format(slider.MinimumValue));
            writer.AddAttribute("data-eo-max", Format(slider.MaximumValue));
            writer.AddAttribute("data-eo-step", Format(slider.SmallChange));
            writer.AddAttribute("data-eo-values", values);
            RenderOptional(writer, false);
            writer.Write("<div id=\"{0}_track\" style=\"position:relative;height:6px;margin:8px 6px;background-color:#c0c0c0;border:1px solid #808080;\">", slider.ClientID);
            writer.Write("<div id=\"{0}_selected\" style=\"position:absolute;top:0px;height:6px;background-color:#316ac5;\"></div>", slider.ClientID);
            int thumbs = range != null ? 2 : 1;
            for (int i = 0; i < thumbs; i++)
                writer.Write("<div id=\"{0}_thumb{1}\" style=\"position:absolute;top:-6px;width:10px;height:16px;margin-left:-5px;background-color:#e0e0e0;border:1px solid #404040;\"></div>", slider.ClientID, i);
            writer.Write("</div><div id=\"{0}_value\" style=\"font-size:11px;text-align:center;\">{1}</div>", slider.ClientID, values.Replace("|", " - "));
            RenderAttributes(writer);
            bool licensed = PrepareRender(writer);
            ClientScripts.RenderControl(this, licensed, true, writer, null, null, range != null ? "RangeSlider" : "Slider", GetScriptBuffer());
        }

        /// <summary>Whether the slider has a skin (its look comes from one).</summary>
        public bool IsVisible()
        {
            return StringHelpers.IsNonEmpty(SliderControl.ControlSkinID);
        }

        protected override void ApplyPostback(StateEntry entry)
        {
            string[] parts = entry.Value.Split('|');
            RangeSlider range = SliderControl as RangeSlider;
            bool changed;
            if (range != null)
            {
                decimal low = decimal.Parse(parts[0], CultureInfo.InvariantCulture);
                decimal high = decimal.Parse(parts[1], CultureInfo.InvariantCulture);
                changed = low != range.LowValue || high != range.HighValue;
                range.LowValue = low;
                range.HighValue = high;
            }
            else
            {
                Slider slider = (Slider)SliderControl;
                decimal value = decimal.Parse(parts[0], CultureInfo.InvariantCulture);
                changed = value != slider.Value;
                slider.Value = value;
            }
            if (changed)
                ((IActivatable)SliderControl).Activate();
        }
    }
}

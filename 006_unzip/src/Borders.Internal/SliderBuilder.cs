/*
 * Runs the builder for single and range sliders, with a skin editor page sorted alphabetically.
 * Clones and templates keep the source's type. The template list and the LoadControl lookup use
 * the range variant only when FormattedControlName is exactly "RangeSlider". Applying an edit
 * copies all settings with CopyFrom on the shared base type.
 */
namespace Borders.Internal
{
    using System;
    using System.Web.UI;
    using VELTELIX.Web;

    internal class SliderBuilder : BaseBuilderForm
    {
        protected override DesignerBaseControl CreateMainPage()
        {
            SkinEditorForm page = new SkinEditorForm();
            page.SelectAlphabeticSort();
            return page;
        }

        protected override VELTELIX.Web.WebControl CloneControl(VELTELIX.Web.WebControl source)
        {
            VELTELIX.Web.SliderBase slider = null;
            // Anything that is not a Slider, including a RangeSlider, is cloned as a RangeSlider.
            if (source is VELTELIX.Web.Slider)
            {
                slider = new VELTELIX.Web.Slider();
            }
            else
            {
                slider = new VELTELIX.Web.RangeSlider();
            }
            ((ControlInitializer) slider).AddChild(source);
            return slider;
        }

        public override string[] GetTemplateIds()
        {
            return new string[] { "Slider", "Range Slider" };
        }

        public override object CreateControl(string name)
        {
           // Only an exact "Slider" gives a single slider. Any other name, null included, gives a
           // RangeSlider.
           if (name == "Slider")
            {
                return new VELTELIX.Web.Slider();
            }
            return new VELTELIX.Web.RangeSlider();
        }

        public override VELTELIX.Web.WebControl[] GetAvailableControls()
        {
            return SliderFactory.GetSliders(FormattedControlName == "RangeSlider");
        }

        public override void LoadControl(string id, bool skinOnly)
        {
            VELTELIX.Web.SliderBase slider = (VELTELIX.Web.SliderBase) EditedControl;
            VELTELIX.Web.SliderBase template = SliderFactory.GetSlider(id, FormattedControlName == "RangeSlider");
            // The skin id is reset before copying, so it ends up "None" even when the id matches
            // no template.
            slider.ControlSkinID = "None";
            if (template != null)
            {
                slider.CopyFrom(template);
            }
        }

        protected override void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl source)
        {
            VELTELIX.Web.SliderBase slider = (VELTELIX.Web.SliderBase) target;
            slider.CopyFrom((VELTELIX.Web.SliderBase) source);
        }
    }
}

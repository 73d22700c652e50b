/*
 * Renders a tooltip control. ConfigureScripts adds the client script features the tooltip needs on
 * top of the base set, and Render writes the header before passing the control, designer-mode flag
 * and script buffer to ClientScripts under the "ToolTip" client type.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VELTELIX.Web;
using App.Internal;

namespace App.Internal
{
    class ToolTipRenderer : WebControlAdapter, IToolTipRenderer, IHeaderRenderer, IStyledRenderer
    {
        #region WebControlAdapter members
        protected override void ConfigureScripts()
        {
            // Calling the base first keeps its default features alongside the ones added below.
            base.ConfigureScripts();

            this.AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6"); //TOOLBAR_SCRIPT
            this.AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71"); //PUSH_BUTTON_SCRIPT
            this.AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8"); //POPUP_LAYER_SCRIPT
            this.AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E"); //POPUP_MENU_SCRIPT
            this.AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212"); //MENU_BASE_SCRIPT
            this.AddScriptFeature("A867BC87-E2E4-4611-ABE8-24CC538267ED"); //TOOLTIP_SCRIPT        

        }
        #endregion
        private ToolTip ToolTip
        {
            get
            {
                // The cast throws InvalidCastException if the host control is not a ToolTip.
                return (ToolTip)HostControl;
            }
        }

        #region IHeaderRenderer Members

        public void Render(HtmlTextWriter tw)
        {
            RenderHeader(tw);

            bool inDesignerMode = IsDesignerMode(tw);
            // The header is already written, so the client script output follows it in the writer.
            ClientScripts.RenderControl(this, inDesignerMode, true, tw, null, null, "ToolTip", GetScriptBuffer());
        }

        #endregion
    }
}

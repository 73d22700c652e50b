/*
 * Registers five script features after the base ones, then renders by writing a header, preparing
 * the writer, and passing the preparation result with the script buffer to ClientScripts under the
 * name "Floater".
 */
using System.Web.UI;
using VELTELIX.Web;
using App.Internal;

namespace App.Internal {
    class FloaterControl : WebControlAdapter, IPanelRenderer, IStyledRenderer {
        
        protected override void ConfigureScripts() {
            base.ConfigureScripts();

            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
            AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
            AddScriptFeature("2B4219A6-8CCF-4CE0-85DF-D11AADFB6DBF");
        }

        public void Render(HtmlTextWriter writer) {
            this.RenderHeader(writer);
            // The header is written before preparation, and this flag goes unchanged into
            // RenderControl as its second argument.
            bool prepared = this.PrepareRender(writer);
            ClientScripts.RenderControl(this, prepared, true, writer, null, null, "Floater", this.GetScriptBuffer());
        }
    }
}

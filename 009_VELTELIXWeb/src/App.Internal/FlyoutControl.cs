/*
 * Adapts a Flyout host control for page output. ConfigureScripts adds six client script features
 * on top of the base set. Render writes the header, then passes PrepareRender's result, the script
 * buffer and the name "Flyout" to ClientScripts.RenderControl.
 */
using System.Web.UI;
using App.Internal;
using VELTELIX.Web;

namespace App.Internal {
    class FlyoutControl : WebControlAdapter, IFlyoutFeature, IHeaderRenderer, IStyledRenderer {

        protected override void ConfigureScripts() {
            base.ConfigureScripts();

            AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
            AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
            AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
            AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
            AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
            AddScriptFeature("0E65DC20-9DF5-443B-BD51-A9D341852B82");
        }

        /// <summary>
        /// Casts HostControl directly, so if the host is anything other than a Flyout, reading this
        /// property throws InvalidCastException.
        /// </summary>
        Flyout OwnerFlyout {
            get { return (Flyout)HostControl; }
        }
        
        public void Render(HtmlTextWriter writer) {
            RenderHeader(writer);
            bool prepared = PrepareRender(writer);
            ClientScripts.RenderControl(this, prepared, true, writer, null, null, "Flyout", GetScriptBuffer());
        }
    }
}

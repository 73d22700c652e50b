/*
 * Renders the ScriptManager at design time through the shared base renderer, passing no image.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using VELTELIX.Web;

internal class ScriptManagerDesigner : ControlDesignerBase
    {
        public override string GetDesignTimeHtml()
        {
            ScriptManager control = this.Component as ScriptManager;
            string image = null;

            return RenderDesignTimeHtml(control, image);
        }
    }
}

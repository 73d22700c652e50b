/*
 * Shows a ToolTip at design time as a placeholder while it has no content template, header HTML or
 * body HTML. Once any of these is set, it shows the tooltip's fallback content instead, without
 * powered-by markup.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using VELTELIX.Web;

internal class ToolTipDesigner : ControlFrameDesigner
    {
        public override string GetDesignTimeHtml()
        {
            string htm = ControlDesignerBase.GetPoweredByHtml();
            ToolTip tooltip = this.Component as ToolTip;
            if (tooltip != null)
            {
                // All three must be empty for the placeholder to show, so setting any one of them
                // switches to the rendered content.
                if (tooltip.ContentTemplate == null
                    && string.IsNullOrEmpty(tooltip.HeaderHtml)
                    && string.IsNullOrEmpty(tooltip.BodyHtml))
                {
                    return this.CreatePlaceHolderDesignTimeHtml();
                }

                return tooltip.GetFallbackContent();
            }
            else
            {
                return base.GetDesignTimeHtml();
            }
        }
    }
}

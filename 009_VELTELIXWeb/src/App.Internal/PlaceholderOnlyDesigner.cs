/*
 * Renders the control as nothing but the standard placeholder at design time.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.Web.UI.Design;

internal class PlaceholderOnlyDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            return CreatePlaceHolderDesignTimeHtml();
        }
    }
}

/*
 * Renders the control as a plain placeholder at design time. It first registers the control's
 * renderer, taken from its container state, with the property filter host.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.Web.UI.Design;

    internal class ControlPlaceholderDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            System.Web.UI.Control usableControl = this.Component as System.Web.UI.Control;
            DesignerServices.PropertyFilterHost.RegisterRenderer(usableControl, (IStyledRenderer)((IContainerControl)usableControl).GetState());
            return this.CreatePlaceHolderDesignTimeHtml();
        }
    }
}

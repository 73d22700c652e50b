/*
 * Draws hint text on an empty MultiPage at design time, telling the user to drag PageView controls
 * onto it.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using VELTELIX.Web;

internal class MultiPageDesigner : PlaceholderTextDesigner
    {
        public MultiPageDesigner() : 
            base("Drag one or more VELTELIX.Web PageView controls onto this MultiPage control.")
        {
        }

        protected override bool CanAcceptControl(System.Web.UI.Control ctrl)
        {
            MultiPage multiPage = ctrl as MultiPage;
            // Only a MultiPage with no PageViews gets the hint, so the text disappears once a
            // PageView is added.
            return multiPage != null && multiPage.PageViews.Count == 0;
        }
    }
}

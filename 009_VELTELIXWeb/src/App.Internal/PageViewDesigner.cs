/*
 * Renders the PageView's editable region and sets its first width attribute to 100%.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.Web.UI.Design;
	using System.Text.RegularExpressions;

internal class PageViewDesigner : ContainerControlDesigner
    {
        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            string result = ControlDesignerBase.GetRegionHtml(this, regions, "_PageView", "PageView Content");

            // Only the first match is replaced. For example, width="300px" becomes width="100%",
            // and the rest of the markup is kept unchanged.
            Regex re = new Regex("width=\"(\\S*?)\"");
            Match m = re.Match(result);
            if (m.Success)
            {
                Group group = m.Groups[1];
                result = result.Substring(0, group.Index) + "100%" + result.Substring(group.Index + group.Length);
            }

            return result;
        }
    }
}

/*
 * Empty control whose INamingContainer marker gives child controls a separate ID scope, while
 * ToolboxItem(false) keeps it off the designer toolbox.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
	[System.ComponentModel.ToolboxItem(false)]
	public class NamingContainerControl2 : System.Web.UI.Control , System.Web.UI.INamingContainer
	{
		public NamingContainerControl2()
		{
		}
	}
}

/*
 * An ITemplate that adds one LiteralControl holding its fixed HTML string to the container each
 * time it is instantiated.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
	class LiteralTemplate : ITemplate
	{
		string html;

		public LiteralTemplate(string html)
		{
			this.html = html;
		}

		public void InstantiateIn(Control container)
		{
			container.Controls.Add(new LiteralControl(html));
		}
	}
}

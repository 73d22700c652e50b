namespace App.Internal
{
	using System.Web ;
	using System.Web.UI ;
	using System.Web.UI.HtmlControls ;
	using System.Web.UI.WebControls ;
	using System.Xml.XPath ;
	using System.Xml.Xsl ;
	using System.Resources ;
	using System.Security.Permissions ;

	using VELTELIX.Base ;
	using VELTELIX.Base.UI ;
	// using VELTELIX.Base.UI.Design ; (a namespace of the designer assembly, not used here)
	using VELTELIX.Web ;

	internal class RegisteredDialog : VELTELIX.Web.Dialog , IStateOwner {}
}

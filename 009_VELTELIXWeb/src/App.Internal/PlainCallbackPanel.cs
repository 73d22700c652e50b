using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
    /// <summary>
    /// Represents an asynchronous callback panel control that enables a portion of a Web page to be updated without causing a postback of the whole page.
    /// </summary>
    internal class PlainCallbackPanel : VELTELIX.Web.CallbackPanel, IStateOwner
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PlainCallbackPanel()
        {
            ((ICallbackControl)this).ClearCallback();
        }
    }
}

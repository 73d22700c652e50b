using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
    /// <summary>
    /// ActionCallback is similar to the Callback control. But it allows anonymous action methods.
    /// </summary>
    internal class ActionCallback : VELTELIX.Web.Callback
        , IStateOwner
    {
        /// <summary>
        /// Action content.
        /// </summary>
        public VELTELIX.Base.Action RenderAction;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionCallback()
        {
            ((ICallbackControl)this).ClearCallback();
            ClientIdModeHelper.ForceAutoClientIdMode(this);
        }

        /// <summary>
        /// Renders its contents.
        /// </summary>
        /// <param name="writer">The output writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (RenderAction != null)
            {
                RenderAction();
            }
            base.Render(writer);
        }
    }
}

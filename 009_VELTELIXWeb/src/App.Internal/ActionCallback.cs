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
        /// Called when this callback's work is done (after the page's asynchronous tasks), before its output is written.
        /// </summary>
        public VELTELIX.Base.Action Completed;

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
            if (Completed != null && IsCallbackByMe)
            {
                Completed();
            }
            base.Render(writer);
        }
    }
}

/*
 * Provides design-time support for the ProgressBar, with one verb that opens the shared edit
 * dialog. The preview shows the control's fallback content once the control is ready or has a skin
 * ID, and otherwise shows a message prompting the user to pick styles. Change notifications are
 * offered to the property filter host first.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel.Design;
	using VELTELIX.Web;

    // A Designer for ProgressBar
    // -------------------------
    // OVERVIEW
    // This class provides the user interface for the ProgressBar
    // control at design time.
    // -------------------------
    internal class ProgressBarDesigner : ControlDesignerBase
    {
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                verbs.Add(new DesignerVerb("Edit ProgressBar...", new EventHandler(OnEditProgressBar)));
                return verbs;
            }
        }

        private void OnEditProgressBar(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        public override string GetDesignTimeHtml()
        {
            string htm = ControlDesignerBase.GetPoweredByHtml();
            ProgressBar pb = this.Component as ProgressBar;
            if (pb != null)
            {
                // IsReady is read through the IPanelControl interface; when it is true, the skin
                // check is skipped.
                if (((IPanelControl)pb).IsReady)
                {
                    return pb.GetFallbackContent() + htm;
                }

                // if there is a skin ID..
                if (StringHelpers.IsNonEmpty(pb.ControlSkinID))
                {
                    return pb.GetFallbackContent() + htm;
                }

                // The message names the runtime type, so a plain ProgressBar shows "The
                // ProgressBar has no style settings. Right click to select styles."
                return CreateMessageHtml(
                    string.Format("The {0} has no style settings. Right click to select styles.", pb.GetType().Name))
                    + htm;
            }
            else
            {
                // This path returns the base HTML without the powered-by markup.
                return base.GetDesignTimeHtml();
            }
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // When the filter host reports the change as handled, the base handling does not run.
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
            {
                return;
            }

            base.OnComponentChanged(sender, ce);
        }
    }
}

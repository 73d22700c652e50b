/*
 * Design-time support for slider controls. The designer adds an "Edit <type name>..." verb that
 * opens the edit dialog. It renders the slider's fallback content once its styles are ready, and a
 * prompt to pick styles until then. Component changes go through the property filter host first,
 * as other designers here do.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel.Design;
	using VELTELIX.Web;

    internal class SliderBaseDesigner : ControlDesignerBase
    {
        public override DesignerVerbCollection Verbs
        {
            get
            {
                // A new collection is built on each get and holds one verb; for a component of
                // type Slider it reads "Edit Slider...".
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                verbs.Add(new DesignerVerb(
                    string.Format("Edit {0}...", this.Component.GetType().Name),
                    new EventHandler(OnEditSplitter)));
                return verbs;
            }
        }

        public override string GetDesignTimeHtml()
        {
            string htm = ControlDesignerBase.GetPoweredByHtml();
            SliderBase slider = this.Component as SliderBase;
            if (slider != null)
            {
                // Readiness is read through the IPanelControl interface; when it is false, the
                // style prompt shows instead of the slider.
                if (((IPanelControl)slider).IsReady)
                {
                    return slider.GetFallbackContent() + htm;
                }

                // The powered-by markup is appended in both the ready and not-ready cases.
                return CreateMessageHtml(
                    string.Format("The {0} has no style settings. Right click to select styles.", 
                        slider.GetType().Name))
                    + htm;
            }
            else
            {
                return base.GetDesignTimeHtml();
            }
        }

        private void OnEditSplitter(object sender, EventArgs e)
        {
            // The false argument is passed as it stands to the shared edit dialog.
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // If the filter host reports the change as handled, base processing is skipped.
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
            {
                return;
            }

            base.OnComponentChanged(sender, ce);
        }
    }
}

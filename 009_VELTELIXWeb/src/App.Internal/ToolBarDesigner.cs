/*
 * Provides design-time support for the ToolBar, with an edit verb that opens the shared dialog.
 * The preview shows the toolbar's fallback content once it has items and otherwise shows a prompt
 * to add items. Change notifications are offered to the property filter host first.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel.Design;
	using VELTELIX.Web;

internal class ToolBarDesigner : ControlDesignerBase
    {
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                verbs.Add(new DesignerVerb("Edit ToolBar...", new EventHandler(OnEditTab)));
                return verbs;
            }
        }

        public override string GetDesignTimeHtml()
        {
            string htm = ControlDesignerBase.GetPoweredByHtml();
            ToolBar bar = this.Component as ToolBar;
            if (bar != null)
            {
                // With zero items, the message branch runs; on that branch the powered-by markup
                // is joined into the message text passed to CreateMessageHtml instead of following
                // its result.
                if (bar.Items.Count > 0)
                {
                    return bar.GetFallbackContent() + htm;
                }
                else
                {
                    return CreateMessageHtml("Please edit Items property to add one or more ToolBarItems." + htm);
                }
            }
            else
            {
                // When the component is not a ToolBar, the base HTML is returned without the
                // powered-by markup.
                return base.GetDesignTimeHtml();
            }
        }

        /// <summary>
        /// This handles the "Edit ToolBar..." verb and opens the shared edit dialog, with
        /// fromEditor set to false.
        /// </summary>
        private void OnEditTab(object sender, EventArgs e)
        { 
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // If the filter host handles the change, base processing is skipped.
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
            {
                return;
            }

            base.OnComponentChanged(sender, ce);
        }
    }
}

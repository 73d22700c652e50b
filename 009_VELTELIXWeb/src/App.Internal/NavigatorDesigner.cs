/*
 * Provides design-time support for navigator controls, offering a single builder verb that is
 * labelled by the navigator's kind and opens the shared edit dialog. The preview is the
 * navigator's fallback content followed by the powered-by markup. Component change notifications
 * go first to the property filter host, which can consume them.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel.Design;
	using VELTELIX.Web;

    internal class NavigatorDesigner : ControlDesignerBase
    {
        public NavigatorDesigner()
        {
        }

        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                BaseNavigator navigator = this.Component as BaseNavigator;
                // When the component is not a BaseNavigator, the collection stays empty and no
                // verb is offered.
                if (navigator != null)
                {
                    // The label is the ToString text of the navigator type followed by " Builder",
                    // and the verb then appends "...".
                    string text = ((INavigationBuilder)navigator).GetNavigatorType().ToString() + " Builder";
                    verbs.Add(new DesignerVerb(text + "...", new EventHandler(OnShowBuilder)));
                }
                return verbs;
            }
        }

        public override string GetDesignTimeHtml()
        {
            string htm = ControlDesignerBase.GetPoweredByHtml();
            BaseNavigator navigator = this.Component as BaseNavigator;
            if (navigator != null)
            {
                return navigator.GetFallbackContent() + htm;
            }

            return base.GetDesignTimeHtml() + htm;
        }

        private void OnShowBuilder(object sender, EventArgs e)
        {
            ShowBuilder(false);
        }

        /// <summary>
        /// Passes fromEditor through to the shared dialog and returns its result; the verb path
        /// always passes false.
        /// </summary>
        internal bool ShowBuilder(bool fromEditor)
        {
            return VELTELIX.Web.Control.ShowEditDialog(this, fromEditor);
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // When the filter host handles the change, base processing is skipped.
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
            {
                return;
            }

            base.OnComponentChanged(sender, ce);
        }
    }
}

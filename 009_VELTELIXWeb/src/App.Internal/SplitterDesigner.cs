/*
 * Provides design-time support for the Splitter, showing placeholder text that asks for two
 * SplitterPane controls until content is present. On initialization, it registers the control's
 * state as a styled renderer with the property filter host. One verb opens the shared edit dialog.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using VELTELIX.Web;

internal class SplitterDesigner : PlaceholderTextDesigner
    {
        public SplitterDesigner() : 
            base("Drag two VELTELIX.Web SplitterPane controls onto this Splitter control.")
        {
        }

        /// <summary>
        /// Returns true only for a Splitter whose left and right panes are both null, and false for
        /// any other control.
        /// </summary>
        protected override bool CanAcceptControl(System.Web.UI.Control ctrl)
        {
            Splitter splitter = ctrl as Splitter;
            if (splitter != null)
            {
                if (splitter.LeftPane == null && splitter.RightPane == null)
                {
                    return true;
                }
            }

            return false;
        }

        public override void Initialize(IComponent component)
        {
            // The base call must run first so that Component is set before it is cast below.
            base.Initialize(component);

            System.Web.UI.Control c = this.Component as System.Web.UI.Control;
            // The control's state, read through IContainerControl, is cast to IStyledRenderer and
            // registered with the filter host against this control.
            DesignerServices.PropertyFilterHost.RegisterRenderer(c, (IStyledRenderer)((IContainerControl)c).GetState());
        }
        
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                verbs.Add(new DesignerVerb("Edit Splitter...", new EventHandler(OnEditSplitter)));
                return verbs;
            }
        }

        private void OnEditSplitter(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }
    }
}

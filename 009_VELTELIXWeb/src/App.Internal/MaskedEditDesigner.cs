/*
 * Provides design-time support for a MaskedEdit control, offering one verb that opens the shared
 * edit dialog and another that runs a standard CollectionEditor over the control's Segments. To
 * host that editor, the designer serves as its own editor service, type descriptor context and
 * service provider. It answers requests for IWindowsFormsEditorService itself and forwards other
 * service requests to the component's site. Segment edits run inside a scope from the property
 * filter host, and afterwards the designer marks its tag dirty and rebuilds the preview.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms.Design;
	using VELTELIX.Web;

    internal class MaskedEditDesigner : ControlDesignerBase, IWindowsFormsEditorService, ITypeDescriptorContext, IServiceProvider
    {
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                verbs.Add(new DesignerVerb("Choose Mask...", new EventHandler(OnChooseMask)));
                verbs.Add(new DesignerVerb("Edit Segments...", new EventHandler(OnEditSegments)));
                return verbs;
            }
        }

        private void OnChooseMask(object sender, EventArgs e)
        {
            VELTELIX.Web.Control.ShowEditDialog(this, false);
        }

        private void OnEditSegments(object sender, EventArgs e)
        {
            MaskedEdit maskedEdit = this.Component as MaskedEdit;
            if (maskedEdit == null)
            {
                return;
            }

            MaskedEditSegmentCollection segments = maskedEdit.Segments;
            // The scope is taken before editing; if it is not open, the method returns at once,
            // and the finally block still disposes the scope.
            IScopeHandle scope = DesignerServices.PropertyFilterHost.CreateScope(maskedEdit);
            try
            {
                if (!scope.IsOpen())
                {
                    return;
                }

                // This is the standard CollectionEditor, built for the segment collection type.
                CollectionEditor editor = new CollectionEditor(typeof(MaskedEditSegmentCollection));
                // This object is passed as both the context and the provider, so the editor's
                // GetService call returns this designer as its IWindowsFormsEditorService, and any
                // dialog then opens modally through ShowDialog below.
                editor.EditValue(this, this, segments);
                // Close is reached only when EditValue returns normally; if it throws, only
                // Dispose runs.
                scope.Close();
            }
            finally
            {
                if (scope != null)
                {
                    scope.Dispose();
                }
            }

            // This point is reached only when the scope was open, so a refused scope leaves the
            // dirty flag and the preview untouched.
            Tag.SetDirty(true);
            UpdateDesignTimeHtml();
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // When the filter host reports the change as handled, the base handling is skipped.
            if (DesignerServices.PropertyFilterHost.OnComponentChanged(this, sender, ce))
            {
                return;
            }

            base.OnComponentChanged(sender, ce);
        }

        public override string GetDesignTimeHtml()
        {
            string htm = ControlDesignerBase.GetPoweredByHtml();
            MaskedEdit maskedEdit = this.Component as MaskedEdit;
            // Falls back to the base HTML when the component is not a MaskedEdit; the powered-by
            // markup is appended either way.
            string html = maskedEdit != null ? maskedEdit.GetFallbackContent() : base.GetDesignTimeHtml();
            html += htm;
            return html;
        }

        /// <summary>
        /// Drop-down requests and CloseDropDown do nothing, so an editor's drop-down UI is never
        /// shown by this designer.
        /// </summary>
        void IWindowsFormsEditorService.DropDownControl(System.Windows.Forms.Control control)
        {
        }

        void IWindowsFormsEditorService.CloseDropDown()
        {
        }

        System.Windows.Forms.DialogResult IWindowsFormsEditorService.ShowDialog(System.Windows.Forms.Form dialog)
        {
            return dialog.ShowDialog();
        }

        /// <summary>
        /// This parameterless overload does nothing, and OnComponentChanging always returns true,
        /// so the context never blocks a change.
        /// </summary>
        public void OnComponentChanged()
        {
        }

        public IContainer Container
        {
            get
            {
                if (this.Component != null)
                {
                    return this.Component.Site.Container;
                }

                return null;
            }
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public object Instance
        {
            get { return this.Component; }
        }

        /// <summary>
        /// Looks up the component's "Filters" property descriptor and returns null when there is no
        /// component or no such property.
        /// </summary>
        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                if (this.Component != null)
                {
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.Component);
                    return properties.Find("Filters", false);
                }

                return null;
            }
        }

        object IServiceProvider.GetService(Type type)
        {
            object service = null;
            if (type == typeof(IWindowsFormsEditorService))
            {
                return this;
            }

            if (this.Component != null)
            {
                // Any service other than the editor service comes from the component's site, and
                // the result is null when there is no component.
                service = this.Component.Site.GetService(type);
            }

            return service;
        }
    }
}

/*
 * Opens the Navigator builder from the property grid as a modal dialog. It offers no editing at
 * all when FeatureFlags.IsReferenceMissing is set.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;

    internal class BuilderEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext context)
        {
            if (FeatureFlags.IsReferenceMissing)
            {
                return UITypeEditorEditStyle.None;
            }
            else
            {
                return UITypeEditorEditStyle.Modal;
            }
        }

        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            if (context.PropertyDescriptor != null)
            {
                // The designer is looked up through the host for the edited instance, and only a
                // NavigatorDesigner can open the builder.
                IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
                NavigatorDesigner designer = host.GetDesigner((IComponent)context.Instance) as NavigatorDesigner;
                if (designer != null)
                {
                    return designer.ShowBuilder(true);
                }
            }

            // With no property descriptor or no NavigatorDesigner, the value is returned
            // unchanged.
            return value;
        }
    }
}

/*
 * Opens a modal editor for a tree view's line images. It is called either on a property of a
 * TreeViewLineImages object or on a whole TreeViewLineImages value. After a successful edit it
 * returns the matching result; otherwise the original value comes back unchanged.
 */
#pragma warning disable 1591

namespace App.Internal
{
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using VELTELIX.Web;

    internal class TreeViewLineImagesEditor : ValueEditorBase
    {
        protected override UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        protected override object EditValueCore(TypeEditContext context, object value)
        {
            IWindowsFormsEditorService edSvc =
                (IWindowsFormsEditorService)context.ServiceProvider.GetService(typeof(IWindowsFormsEditorService));
            // When the edited instance is itself TreeViewLineImages, the edited property is one of
            // its members, so the edited object is changed in place.
            if (context.Instance is TreeViewLineImages)
            {
                TreeViewLineImages u1 = (TreeViewLineImages)context.Instance;
                if (DesignerServices.DesignerEditor.EditTreeViewLines(context, (IStyledRenderer)u1.OwnerView.GetState(), edSvc, u1))
                {
                    // A string array value means the ImageUrls property was edited; any other
                    // value is taken as ImageFolder.
                    if (value is string[])
                    {
                        return u1.ImageUrls;
                    }
                    else
                    {
                        return u1.ImageFolder;
                    }
                }
            }
            else
            {
                if (value is TreeViewLineImages)
                {
                    TreeViewLineImages u1 = (TreeViewLineImages)value;
                    if (DesignerServices.DesignerEditor.EditTreeViewLines(context, (IStyledRenderer)u1.OwnerView.GetState(), edSvc, u1))
                    {
                        // A clone is returned so the property grid receives a new object and
                        // notices that the value changed.
                        return u1.Clone();
                    }
                }
            }

            return value;
        }
    }
}

/*
 * Provides a modal editor for the image URL list of a BorderImages value. It finds that value
 * either as the edited instance itself or through the edited property, and gets the owning control
 * from it. It opens a property-filter scope on that control, shows the string-array editor and, on
 * confirmation, writes the URLs back and raises a component change. The incoming value is always
 * returned, because edits are made on the BorderImages object in place.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using System.Windows.Forms.Design;
using System.Xml.Xsl;
using System.Xml.XPath;
using VELTELIX.Web;
using App.Internal;
namespace App.Internal {
	internal class BorderImagesEditor : ValueEditorBase {
		protected override System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}
		protected override object EditValueCore(TypeEditContext context,object value) {
			IWindowsFormsEditorService editorService=(IWindowsFormsEditorService)context.ServiceProvider.GetService(typeof(IWindowsFormsEditorService));
			VELTELIX.Web.BorderImages images=null;
			System.Web.UI.Control control=null;
			// When the grid edits a BorderImages directly, the owning control is taken from its
			// SourceImages; otherwise the instance is the control and the BorderImages is read
			// through the property descriptor.
			if (context.Instance is VELTELIX.Web.BorderImages) {
				images=(VELTELIX.Web.BorderImages)context.Instance;
				control=images.SourceImages as System.Web.UI.Control;
			}
			else {
				control=context.Instance as System.Web.UI.Control;
				object propertyValue=context.TypeContext.PropertyDescriptor.GetValue(context.Instance);
				if (propertyValue is VELTELIX.Web.BorderImages) {
					images=(VELTELIX.Web.BorderImages)propertyValue;
				}
			}
			if (images != null) {
				IScopeHandle scope=DesignerServices.PropertyFilterHost.CreateScope(control);
				try {
					// If the scope did not open, nothing is edited, but the finally block still
					// disposes the scope.
					if (!scope.IsOpen()) {
						return value;
					}
					string[] imageUrls=images.ImageArray;
					// EditStringArray works on a local copy of the URLs through ref, and the
					// result is only assigned back when it returns true.
					if (DesignerServices.DesignerEditor.EditStringArray(context,(IStyledRenderer)images.SourceImages.GetState(),editorService,ref imageUrls)) {
						scope.Close();
						images.ImageArray=imageUrls;
						context.TypeContext.OnComponentChanged();
					}
				}
				finally {
					if (scope != null) {
						scope.Dispose();
					}
				}
			}
			return value;
		}
	}
}

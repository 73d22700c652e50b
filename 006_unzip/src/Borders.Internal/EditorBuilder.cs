/*
 * Builds editor controls in the same way as DialogBuilder, except that pages edit a new editor
 * that holds the source control as a child. OK at design time copies the edited editor back onto
 * the source with CopyFrom.
 */
using System.Windows.Forms;

namespace Borders.Internal
{
    class EditorBuilder : BaseBuilderForm
	{
        protected override DesignerBaseControl CreateMainPage()
        {
            SkinEditorForm page = new SkinEditorForm();
            page.SelectAlphabeticSort();
            return page;
        }

        public override object CreateControl(string licenseName)
        {
            return new VELTELIX.Web.Editor();
        }

        protected override VELTELIX.Web.WebControl CloneControl(VELTELIX.Web.WebControl obj)
        {
            // A fresh editor receives the source as a child through ControlInitializer, so pages
            // change this new object and the source changes only when OK copies the settings back.
            VELTELIX.Web.Editor editor = new VELTELIX.Web.Editor();
            ((ControlInitializer)editor).AddChild(obj);
            return editor;
        }

		public override VELTELIX.Web.WebControl[] GetAvailableControls()
		{
            return EditorFactory.GetPresets();
  		}
        
        public override void LoadControl(string skinName,bool singleObject)
        {
            VELTELIX.Web.Editor editor = (VELTELIX.Web.Editor)this.EditedControl;
            VELTELIX.Web.Editor skin = EditorFactory.GetPreset(skinName);
            // Set to "None" even when the preset name is not found; a found preset is then copied
            // onto the edited editor.
            editor.ControlSkinID = "None";
            if (skin != null)
                editor.CopyFrom(skin);
        }
        
        protected override void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl template)
        {
            VELTELIX.Web.Editor original = (VELTELIX.Web.Editor)target;
            VELTELIX.Web.Editor template2 = (VELTELIX.Web.Editor)template;
            original.CopyFrom(template2);
        }
        
		#region Constructor

		public EditorBuilder()
			: base()
		{
		}

		#endregion
	}
}

/*
 * Builds dialog controls. The main tab is a skin editor sorted alphabetically, and presets come
 * from DialogFactory. Loading a preset and OK at design time both copy properties onto a dialog
 * with CopyFrom.
 */
using System.Windows.Forms;

namespace Borders.Internal
{
    class DialogBuilder : BaseBuilderForm
	{
        protected override DesignerBaseControl CreateMainPage()
        {
            SkinEditorForm page = new SkinEditorForm();
            page.SelectAlphabeticSort();
            return page;
        }

        public override object CreateControl(string licenseName)
        {
            return new VELTELIX.Web.Dialog();
        }

		public override VELTELIX.Web.WebControl[] GetAvailableControls()
		{
            return DialogFactory.GetPresets();
  		}
        
        public override void LoadControl(string skinName,bool singleObject)
        {
            VELTELIX.Web.Dialog dialog = (VELTELIX.Web.Dialog)this.EditedControl;
            VELTELIX.Web.Dialog template = DialogFactory.GetPreset(skinName);
            // The skin ID is set to "None" even when no preset matches the name. A preset that is
            // found also forces the dialog to start hidden.
            dialog.ControlSkinID = "None";
            if (template != null)
            {
                dialog.CopyFrom(template, true);
                dialog.InitialState = VELTELIX.Web.DialogState.Hidden;
            }
        }
        
        protected override void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl template)
        {
            // Both casts throw unless the controls are dialogs, so this builder must only be
            // configured with a dialog.
            VELTELIX.Web.Dialog original = (VELTELIX.Web.Dialog)target;
            VELTELIX.Web.Dialog template2 = (VELTELIX.Web.Dialog)template;
            original.CopyFrom(template2, true);
        }
        
		#region Constructor

		public DialogBuilder()
			: base()
		{
		}

		#endregion
	}
}

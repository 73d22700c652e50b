/*
 * Two builder forms plug a specific web control type into the shared BaseBuilderForm workflow.
 * Each one supplies a SkinEditorForm as the main page, a fresh control instance, the sorted list
 * of skin templates, and the copy logic that moves template settings onto the edited control.
 * Loading a template first sets the control's ControlSkinID to "None" and then copies from the
 * template returned by the skins lookup. The ComboBox form passes a flag to CopyFrom, false when
 * loading and true when copying settings, while the ColorPicker form uses the one-argument
 * CopyFrom in both places.
 */
using System.Windows.Forms;
using VELTELIX.Web;

namespace Borders.Internal
{
	/// <summary>
	/// Summary description for ComboBoxBuilder.
	/// </summary>
	internal class ComboBoxBuilderForm : BaseBuilderForm
	{
        public ComboBoxBuilderForm()
		{
            this.InitializeComponent();
		}


        /// <summary>
        /// Sets the main page to alphabetic sort before handing it back to the base builder.
        /// </summary>
        protected override DesignerBaseControl CreateMainPage()
        {
            SkinEditorForm page = new SkinEditorForm();
            page.SelectAlphabeticSort();
            return page;
        }
        public override object CreateControl(string name)
        {
            return new VELTELIX.Web.ComboBox();
        }

        public override WebControl[] GetAvailableControls()
        {
            WebControl[] controls = ComboBoxSkins.GetComboBoxesSorted();
            return controls;
        }

        /// <summary>
        /// EditedControl must already be a ComboBox, or the cast throws. When GetComboBox finds
        /// nothing for skinId, only the skin id is changed and every other setting stays as it was.
        /// </summary>
        public override void LoadControl(string skinId, bool freeTemplate)
        {
            VELTELIX.Web.ComboBox comboBox = (VELTELIX.Web.ComboBox)this.EditedControl;
            VELTELIX.Web.ComboBox template = ComboBoxSkins.GetComboBox(skinId);
            comboBox.ControlSkinID = "None";
            if (template != null)
            {
                // This path passes false to CopyFrom, and CopyControlSettings passes true; that
                // flag is the only difference between the two copy paths.
                comboBox.CopyFrom(template, false);
            }
        }
        /// <summary>
        /// Both arguments are cast to ComboBox, so an instance of any other WebControl type throws
        /// InvalidCastException.
        /// </summary>
        protected override void CopyControlSettings(WebControl target, WebControl source)
        {
            VELTELIX.Web.ComboBox comboBox = (VELTELIX.Web.ComboBox)target;
            VELTELIX.Web.ComboBox template = (VELTELIX.Web.ComboBox)source;
            comboBox.CopyFrom(template, true);
        }

        #region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();

			// 
			// ComboBoxBuilder
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;


			this.Text = "ComboBoxBuilder";

		}



        #endregion

        /// <summary>
        /// The designer container is released only when disposing is true, and base.Dispose runs on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
	}

    /// <summary>
    /// Follows the same pattern as the ComboBox builder but has no constructor or
    /// InitializeComponent of its own, so it keeps the base form's setup.
    /// </summary>
    internal class ColorPickerBuilderForm : BaseBuilderForm
    {

        protected override DesignerBaseControl CreateMainPage()
        {
            SkinEditorForm page = new SkinEditorForm();
            page.SelectAlphabeticSort();
            return page;
        }

        public override object CreateControl(string name)
        {
            return new VELTELIX.Web.ColorPicker();
        }

        public override WebControl[] GetAvailableControls()
        {
            WebControl[] controls = ColorPickerSkins.GetPickersSorted();
            return controls;
        }

        /// <summary>
        /// Works like the ComboBox version: it resets the skin id to "None" and copies from the
        /// template only when GetPicker returns one.
        /// </summary>
        public override void LoadControl(string skinId, bool freeTemplate)
        {
            VELTELIX.Web.ColorPicker colorPicker = (VELTELIX.Web.ColorPicker)this.EditedControl;
            VELTELIX.Web.ColorPicker template = ColorPickerSkins.GetPicker(skinId);
            colorPicker.ControlSkinID = "None";
            if (template != null)
            {
                colorPicker.CopyFrom(template);
            }
        }
        /// <summary>
        /// Both arguments must be ColorPicker instances or the casts throw.
        /// </summary>
        protected override void CopyControlSettings(WebControl target, WebControl source)
        {
            VELTELIX.Web.ColorPicker colorPicker = (VELTELIX.Web.ColorPicker)target;
            VELTELIX.Web.ColorPicker template = (VELTELIX.Web.ColorPicker)source;
            colorPicker.CopyFrom(template);
        }

    }
}

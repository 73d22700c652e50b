/*
 * Connects splitter editing to the builder form. The main page is a skin editor form switched to
 * alphabetical sort, new controls are splitters, and the list of available controls comes from
 * SplitterRegistry.
 */
using System.Windows.Forms;

namespace Borders.Internal
{
	internal class SplitterEditorProvider : BaseBuilderForm
	{
		protected override DesignerBaseControl CreateMainPage()
		{
			SkinEditorForm form = new SkinEditorForm();
			form.SelectAlphabeticSort();
			return form;
		}

		public override object CreateControl(string tagName)
		{
			return new VELTELIX.Web.Splitter();
		}

		public override VELTELIX.Web.WebControl[] GetAvailableControls()
		{
			return SplitterRegistry.GetSplitters();
		}

		public override void LoadControl(string skinName, bool apply)
		{
			VELTELIX.Web.Splitter target = (VELTELIX.Web.Splitter)EditedControl;
			VELTELIX.Web.Splitter source = SplitterRegistry.GetSplitter(skinName);
			// The skin ID is set before copying, so an unknown skin name leaves every other
			// setting unchanged and only the ID changes.
			target.ControlSkinID = "None";
			if (source != null)
			{
				target.CopyFrom(source, true);
			}
		}

		protected override void CopyControlSettings(VELTELIX.Web.WebControl targetControl, VELTELIX.Web.WebControl sourceControl)
		{
			VELTELIX.Web.Splitter target = (VELTELIX.Web.Splitter)targetControl;
			VELTELIX.Web.Splitter source = (VELTELIX.Web.Splitter)sourceControl;
            target.CopyFrom(source, true);
        }
	}
}

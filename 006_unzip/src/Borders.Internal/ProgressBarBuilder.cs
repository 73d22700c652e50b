/*
 * Runs the builder for progress bars, using a skin editor page set to alphabetical sort. Templates
 * come from the progress bar factory. LoadControl resets the edited bar's skin id to "None" and
 * then copies every setting from the template when one is found. Applying an edit copies the whole
 * source bar into the target, and the name passed to CreateControl is ignored.
 */
namespace Borders.Internal
{
    using System.Windows.Forms;
    using VELTELIX.Web;

    internal class ProgressBarBuilder : BaseBuilderForm
    {
        protected override DesignerBaseControl CreateMainPage()
        {
            SkinEditorForm page = new SkinEditorForm();
            page.SelectAlphabeticSort();
            return page;
        }

        public override object CreateControl(string name)
        {
            return new VELTELIX.Web.ProgressBar();
        }

        public override VELTELIX.Web.WebControl[] GetAvailableControls()
        {
            return ProgressBarFactory.GetProgressBars();
        }

        public override bool IsFreeLicenseAvailable()
        {
            // Always reports that a free license is available for this builder.
            return true;
        }

        public override void LoadControl(string id, bool skinOnly)
        {
            VELTELIX.Web.ProgressBar bar = (VELTELIX.Web.ProgressBar) EditedControl;
            VELTELIX.Web.ProgressBar template = ProgressBarFactory.GetProgressBar(id);
            bar.ControlSkinID = "None";
            if (template != null)
            {
                bar.CopyFrom(template);
            }
        }

        protected override void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl source)
        {
            VELTELIX.Web.ProgressBar bar = (VELTELIX.Web.ProgressBar) target;
            bar.CopyFrom((VELTELIX.Web.ProgressBar) source);
        }
    }
}

/*
 * Runs the builder for rating controls, in the same way as the progress bar builder. Templates
 * come from the rating factory. An unknown id still resets the skin to "None" but copies nothing.
 * Applying an edit copies every setting with CopyFrom.
 */
namespace Borders.Internal
{
    using System.Windows.Forms;
    using VELTELIX.Web;

    internal class RatingBuilder : BaseBuilderForm
    {
        protected override DesignerBaseControl CreateMainPage()
        {
            SkinEditorForm page = new SkinEditorForm();
            page.SelectAlphabeticSort();
            return page;
        }

        public override object CreateControl(string name)
        {
            // The name is ignored; there is only one rating type.
            return new VELTELIX.Web.Rating();
        }

        public override VELTELIX.Web.WebControl[] GetAvailableControls()
        {
            return RatingFactory.GetAllRatings();
        }

        public override void LoadControl(string id, bool skinOnly)
        {
            VELTELIX.Web.Rating rating = (VELTELIX.Web.Rating) EditedControl;
            VELTELIX.Web.Rating template = RatingFactory.GetRating(id);
            rating.ControlSkinID = "None";
            if (template != null)
            {
                rating.CopyFrom(template);
            }
        }

        protected override void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl source)
        {
            VELTELIX.Web.Rating rating = (VELTELIX.Web.Rating) target;
            rating.CopyFrom((VELTELIX.Web.Rating) source);
        }
    }
}

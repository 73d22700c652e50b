/*
 * Specializes the base builder form for list box controls. It supplies an alphabetically sorted
 * skin editor page, creates new list boxes, offers every list box from MaskCatalog as a choice,
 * and copies a named template's settings onto the list box being edited.
 */
using System.Web;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Borders.Internal
{
    class ListBoxBuilder : BaseBuilderForm
    {
        private System.ComponentModel.IContainer components = null;

        public ListBoxBuilder() {
            InitializeComponent();
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text="ListBuilder";
        }

        /// <summary>
        /// Alphabetical sorting is selected before the page is returned, so the page opens already
        /// sorted.
        /// </summary>
        protected override Borders.Internal.DesignerBaseControl CreateMainPage() {
            SkinEditorForm mainPage;
            mainPage = new SkinEditorForm();
            mainPage.SelectAlphabeticSort();
            return mainPage;
        }
        #region Public Member Functions

        /// <summary>
        /// typeName is ignored, so every request yields a new list box.
        /// </summary>
        public override object CreateControl(string typeName) {
            return new VELTELIX.Web.ListBox();
        }

        public override VELTELIX.Web.WebControl[] GetAvailableControls() {
            VELTELIX.Web.WebControl[] controls;
            controls = MaskCatalog.GetAllListBoxes();
            return controls;
        }

        public override void LoadControl(string name,bool option){
            VELTELIX.Web.ListBox listBox;
            // The edited control must be a list box, or the cast throws.
            listBox = ((VELTELIX.Web.ListBox)base.EditedControl);
            VELTELIX.Web.ListBox template;
            template = MaskCatalog.GetListBox(name);
            // The skin ID is reset before any copy, so an unknown name still clears the skin and
            // otherwise leaves the control unchanged.
            listBox.ControlSkinID = "None";
            if ((template!=null))
                listBox.CopyFrom(template,false);

        }

        #endregion

        /// <summary>
        /// Both arguments must be list boxes. This copy passes true, while LoadControl passes
        /// false.
        /// </summary>
        protected override void CopyControlSettings(VELTELIX.Web.WebControl target,VELTELIX.Web.WebControl source) {
            VELTELIX.Web.ListBox targetList;
            VELTELIX.Web.ListBox sourceList;
            targetList = ((VELTELIX.Web.ListBox)(target));
            sourceList = ((VELTELIX.Web.ListBox)(source));
            targetList.CopyFrom(sourceList,true);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}

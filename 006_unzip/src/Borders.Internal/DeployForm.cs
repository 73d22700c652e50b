using System;
using System.IO;
using System.Windows.Forms;

namespace Borders.Internal
{
    /// <summary>
    /// The builder's Deploy tab: shows the markup of the control being built and saves it to a file
    /// (the .EO.*.ascx file the Project tab loads back, or markup to paste into a page).
    /// </summary>
    internal class DeployForm : DesignerBaseControl
    {
        private Label lblInfo;
        private TextBox txtMarkup;
        private Button btnSave;
        private Button btnCopy;

        public DeployForm()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.txtMarkup = new TextBox();
            this.btnSave = new Button();
            this.btnCopy = new Button();
            this.SuspendLayout();
            this.lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblInfo.Location = new System.Drawing.Point(8, 8);
            this.lblInfo.Size = new System.Drawing.Size(560, 32);
            this.lblInfo.Text = "Save the {0} to a file, or copy its markup into your page.";
            this.txtMarkup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtMarkup.Location = new System.Drawing.Point(8, 44);
            this.txtMarkup.Multiline = true;
            this.txtMarkup.ReadOnly = true;
            this.txtMarkup.ScrollBars = ScrollBars.Both;
            this.txtMarkup.WordWrap = false;
            this.txtMarkup.Size = new System.Drawing.Size(560, 280);
            this.btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnSave.Location = new System.Drawing.Point(8, 332);
            this.btnSave.Size = new System.Drawing.Size(140, 23);
            this.btnSave.Text = "&Save {0} As...";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnCopy.Location = new System.Drawing.Point(156, 332);
            this.btnCopy.Size = new System.Drawing.Size(140, 23);
            this.btnCopy.Text = "&Copy Markup";
            this.btnCopy.Click += new EventHandler(this.btnCopy_Click);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.txtMarkup);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCopy);
            this.Name = "DeployForm";
            this.Size = new System.Drawing.Size(576, 364);
            this.ResumeLayout(false);
        }

        public override void UpdateTitle()
        {
            base.UpdateTitle();
            this.lblInfo.Text = this.Translate(this.lblInfo.Text);
            this.btnSave.Text = this.Translate(this.btnSave.Text);
        }

        public override void RefreshState()
        {
            base.RefreshState();
            this.txtMarkup.Text = this.GetMarkup();
            this.btnSave.Enabled = this.btnCopy.Enabled = this.EditedControl != null;
        }

        /// <summary>The markup of the control being built (with its Register directive).</summary>
        public string GetMarkup()
        {
            if (this.EditedControl == null)
                return string.Empty;
            string title = this.Translate("{0} Definition");
            try
            {
                return App.Internal.DesignerServices.PropertyFilterHost.ResolveName(this.EditedControl, title);
            }
            catch (NotImplementedException)
            {
                // Mono: System.Design's ControlPersister is not implemented; the stand-in writes the markup
                return "<%@ Register TagPrefix=\"eo\" Namespace=\"VELTELIX.Web\" Assembly=\"VELTELIX.Web\" %>\r\n<!-- " + title + " -->\r\n"
                    + StandIn.Design.ControlMarkup.Persist(this.EditedControl, "eo", "VELTELIX.Web");
            }
        }

        /// <summary>Writes the markup to the file and marks the builder's work as saved.</summary>
        public void SaveTo(string fileName)
        {
            File.WriteAllText(fileName, this.GetMarkup());
            this.Host.IsModified = false;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = this.Translate("EO.Web {0} File|*.EO.{0}.ascx|All Files|*.*");
                dialog.DefaultExt = this.Translate(".EO.{0}.ascx");
                this.Host.ConfigureSaveDialog(dialog);
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    this.SaveTo(dialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBoxes.ErrorBox.Show(this, ex.Message);
                }
            }
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetDataObject(this.txtMarkup.Text, true);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Borders.Internal
{
    /// <summary>Edits the text of a client template (ClientTemplate editor of VELTELIX.Web).</summary>
    internal class TemplateEditorForm : Form
    {
        private TextBox txtTemplate;
        private Button btnOK;
        private Button btnCancel;

        public TemplateEditorForm()
        {
            this.txtTemplate = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.txtTemplate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtTemplate.Font = new Font(FontFamily.GenericMonospace, 9f);
            this.txtTemplate.Location = new Point(8, 8);
            this.txtTemplate.Multiline = true;
            this.txtTemplate.AcceptsReturn = true;
            this.txtTemplate.AcceptsTab = true;
            this.txtTemplate.ScrollBars = ScrollBars.Both;
            this.txtTemplate.WordWrap = false;
            this.txtTemplate.Size = new Size(576, 316);
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(416, 332);
            this.btnOK.Size = new Size(80, 23);
            this.btnOK.Text = "&OK";
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(504, 332);
            this.btnCancel.Size = new Size(80, 23);
            this.btnCancel.Text = "&Cancel";
            this.AcceptButton = null;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(592, 364);
            this.Controls.Add(this.txtTemplate);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Client Template Editor";
            this.ResumeLayout(false);
        }

        public string TemplateText
        {
            get { return this.txtTemplate.Text; }
            set { this.txtTemplate.Text = value; }
        }
    }
}

/*
 * A designer page that renders a live preview of the edited control into a bordered panel.
 * UpdateTitle creates the preview handle over the panel through DesignHost and sets the translated
 * title. RefreshState renders EditedControl into that handle. UpdateTitle has to run before
 * RefreshState so the handle exists, and Dispose releases the handle.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Borders.Internal
{
    /// <summary>
    /// Summary description for PreviewForm.
    /// </summary>
    internal class PreviewForm : DesignerBaseControl
    {
        
        public PreviewForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }


        /// <summary>
        /// Clean up any resources being used.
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

            if (this.previewHandle != null)
            {
                this.previewHandle.Dispose();
            }


            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.panPreview = new System.Windows.Forms.Panel();
            this.lblHint = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = (((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.lblTitle.Location = new System.Drawing.Point(8, 4);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(705, 28);
            this.lblTitle.TabIndex = 0;
            // 
            // panPreview
            // 
            this.panPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
          | System.Windows.Forms.AnchorStyles.Left)
          | System.Windows.Forms.AnchorStyles.Right)));
            this.panPreview.Location = new System.Drawing.Point(8, 52);
            this.panPreview.Name = "panPreview";
            this.panPreview.Size = new System.Drawing.Size(705, 330);
            this.panPreview.TabIndex = 0;
            this.panPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // 
            // lblHint
            // 
            this.lblHint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblHint.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblHint.Location = new System.Drawing.Point(8, 32);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(705, 16);
            this.lblHint.TabIndex = 1;
            this.lblHint.Text = "You may need to change PreviewBackColor for better preview result.";
            // 
            // PreviewForm
            // 
            this.ClientSize = new System.Drawing.Size(721, 400);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.panPreview);
            this.Name = "PreviewForm";
            this.Text = "PreviewForm";
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Panel panPreview;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblHint;
        private System.ComponentModel.Container components;
        private System.IDisposable previewHandle;
        /// <summary>
        /// The title text contains a {0} placeholder, and the text goes to Translate unchanged.
        /// </summary>
        public override void UpdateTitle()
        {
            base.UpdateTitle();
            this.previewHandle = DesignHost.Instance.CreatePreview(
                panPreview);
            lblTitle.Text = this.Translate(
                "This is how your {0} will look in the browser. Note that custom items and client side event handlers are not rendered in preview mode.");
        }
        /// <summary>
        /// Rendering is skipped while no control is being edited. When it runs, it uses the handle
        /// from UpdateTitle and the host's resolved root path.
        /// </summary>
        public override void RefreshState()
        {
            base.RefreshState();
            //Render.
            if (this.EditedControl != null)
            {
                DesignHost.Instance.RenderPreview(
                    this.previewHandle,
                    this.EditedControl, Host.ResolvedRootPath);
            }
        }
    }
}

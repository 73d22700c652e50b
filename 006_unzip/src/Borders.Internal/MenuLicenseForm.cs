/*
 * A designer page that shows license text in a read-only rich text box, with a fixed hint label
 * below it. The Rtf setter accepts either RTF or plain text and remembers only RTF input.
 * RefreshState either asks the host to update the license message, when the host reports no skin
 * ids, or re-applies the remembered RTF.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Borders.Internal
{
    internal class MenuLicenseForm : DesignerBaseControl
    {
  
        public MenuLicenseForm()
        {
            this.InitializeComponent();
        }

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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtDetails = new System.Windows.Forms.RichTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtDetails
            // 
            this.txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDetails.Location = new System.Drawing.Point(8, 12);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ReadOnly = true;
            this.txtDetails.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
            this.txtDetails.Size = new System.Drawing.Size(695, 340);
            this.txtDetails.TabIndex = 0;
            this.txtDetails.Text = "";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(12, 356);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(690, 28);
            this.label2.TabIndex = 6;
            this.label2.Text = "If you have received a license file, please copy it into the application\'s bin d" +
                "irectory.";
            // 
            // LicenseForm
            // 
            this.ClientSize = new System.Drawing.Size(715, 384);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtDetails);
            this.Name = "MenuLicenseForm";
            this.Text = "LicenseForm";
            this.ResumeLayout(false);

        }
        #endregion

        private Label label2;
        private RichTextBox txtDetails;
        private System.ComponentModel.Container components;
        private string lastRtf;
        /// <summary>
        /// The setter shows a non-null value that does not start with "{\rtf1\" as plain text and
        /// does not store it in lastRtf. RTF values, and null, go through RichTextBox.Rtf and are
        /// stored. The getter always returns RTF, because RichTextBox.Rtf wraps plain text.
        /// </summary>
        public string Rtf
        {
            get
            {
                return txtDetails.Rtf;
            }
            set
            {
                if (value != null)
                {
                    if (value.StartsWith("{\\rtf1\\") == false)
                    {
                        txtDetails.Text = value;
                        return;
                    }
                }
                txtDetails.Rtf = value;
                lastRtf = value;
            }
        }
        public string PlainText
        {
            get
            {
                return txtDetails.Text;
            }
            set
            {
                txtDetails.Text = value;
            }
        }
        /// <summary>
        /// When GetSkinIds returns null, the host's UpdateLicenseMessage is called. Otherwise the
        /// last RTF given to the Rtf setter is applied again, and nothing changes if none was
        /// given.
        /// </summary>
        public override void RefreshState()
        {
            base.RefreshState();
            if (Host.GetSkinIds() == null)
            {
                Host.UpdateLicenseMessage();
            }
            else
            {
                if (lastRtf != null)
                {
                    Rtf = lastRtf;
                }
            }
        }
    }
}

/*
 * A fixed-size modal dialog that asks for a variable name and an optional format string. The
 * caller fills the name list with LoadNames, shows the dialog, and on an OK result reads
 * SelectedName and VariableFormat, both trimmed. The name box is editable, so a typed name is
 * accepted as well as a listed one. OK closes the dialog only after the name passes validation,
 * while Cancel closes it through its preset DialogResult.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Borders.Internal
{
    /// <summary>
    /// NewVarForm allows user to select an argument and input Format.
    /// </summary>
    internal class InsertVariableForm : Form
    {
        public InsertVariableForm()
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
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtFormat = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbName = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Variable Name:";
            // 
            // txtFormat
            // 
            this.txtFormat.Location = new System.Drawing.Point(96, 40);
            this.txtFormat.Name = "txtFormat";
            this.txtFormat.Size = new System.Drawing.Size(224, 20);
            this.txtFormat.TabIndex = 3;
            this.txtFormat.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Variable Format:";
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(88, 72);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(180, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            // 
            // cbName
            // 
            this.cbName.Location = new System.Drawing.Point(96, 12);
            this.cbName.Name = "cbName";
            this.cbName.Size = new System.Drawing.Size(224, 21);
            this.cbName.TabIndex = 6;
            // 
            // NewVarForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(336, 108);
            this.ControlBox = false;
            this.Controls.Add(this.cbName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtFormat);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewVarForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Variable";
            this.ResumeLayout(false);

        }
        #endregion

        private Label label1;
        private TextBox txtFormat;
        private Label label2;
        private Button btnOK;
        private Button btnCancel;
        private ComboBox cbName;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Clears the list before adding, so repeated calls replace the names instead of appending.
        /// Duplicates are kept, and a null array throws at the foreach.
        /// </summary>
        public void LoadNames(string[] names)
        {
            cbName.Items.Clear();
            foreach (string name in names)
            {
                cbName.Items.Add(name);
            }
        }

        /// <summary>
        /// The trimmed name must be non-empty and contain only characters accepted by
        /// char.IsLetterOrDigit or '_'. For example, "my_var2" passes and "my-var" fails at '-'. On
        /// failure it shows a message, refocuses the name box and returns without setting
        /// DialogResult, so the dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            string name = cbName.Text.Trim();
            if (name == String.Empty)
            {
                MessageBox.Show(this, "Please enter a name.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                cbName.Focus();
                return;
            }
            else
            {
                foreach (char ch in name)
                {
                    if (char.IsLetterOrDigit(ch) == false && ch != '_')
                    {
                        MessageBox.Show(this, "Name can only contain letter, digits or '_'.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        cbName.Focus();
                        return;
                    }
                }
            }
            // Setting DialogResult on a modally shown form closes it, with OK as the result.
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Trims on every read, so it returns the same text the OK handler validated.
        /// </summary>
        public string SelectedName
        {
            get
            {
                return cbName.Text.Trim();
            }
        }
        /// <summary>
        /// The format is not validated and may be an empty string.
        /// </summary>
        public string VariableFormat
        {
            get
            {
                return txtFormat.Text.Trim();
            }
        }
    }
}

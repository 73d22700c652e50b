namespace Borders.Internal
{
	partial class BorderImageEditor
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox m_pbWindow;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.PictureBox pbBuiltIn;
		private System.Windows.Forms.CheckBox cbGridLine;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem4;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }
		
		#region Windows Forms Designer generated code
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>

        private void InitializeComponent()
        {
            this.m_pbWindow = new global::System.Windows.Forms.PictureBox();
            this.label1 = new global::System.Windows.Forms.Label();
            this.btnOK = new global::System.Windows.Forms.Button();
            this.btnCancel = new global::System.Windows.Forms.Button();
            this.contextMenu1 = new global::System.Windows.Forms.ContextMenu();
            this.menuItem1 = new global::System.Windows.Forms.MenuItem();
            this.menuItem3 = new global::System.Windows.Forms.MenuItem();
            this.menuItem7 = new global::System.Windows.Forms.MenuItem();
            this.menuItem8 = new global::System.Windows.Forms.MenuItem();
            this.panel1 = new global::System.Windows.Forms.Panel();
            this.btnClear = new global::System.Windows.Forms.Button();
            this.pbBuiltIn = new global::System.Windows.Forms.PictureBox();
            this.cbGridLine = new global::System.Windows.Forms.CheckBox();
            this.btnHelp = new global::System.Windows.Forms.Button();
            this.menuItem4 = new global::System.Windows.Forms.MenuItem();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.m_pbWindow.BackColor = global::System.Drawing.Color.White;
            this.m_pbWindow.BorderStyle = global::System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_pbWindow.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_pbWindow.Location = new global::System.Drawing.Point(0, 0);
            this.m_pbWindow.Name = "pbBorder";
            this.m_pbWindow.Size = new global::System.Drawing.Size(336, 232);
            this.m_pbWindow.TabIndex = 0;
            this.m_pbWindow.TabStop = false;
            this.m_pbWindow.Paint += new global::System.Windows.Forms.PaintEventHandler(this.m_pbWindow_Paint);
            this.m_pbWindow.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.m_pbWindow_MouseDown);
            this.label1.Location = new global::System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new global::System.Drawing.Size(424, 44);
            this.label1.TabIndex = 1;
            this.label1.Text = "Special borders around the control (for example, borders with round corners) can be created using a set of images.  Click on the desired location on the map below to browse for an image for that location.";
            this.btnOK.DialogResult = global::System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new global::System.Drawing.Point(352, 52);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "&OK";
            this.btnCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new global::System.Drawing.Point(352, 84);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "&Cancel";
            this.contextMenu1.MenuItems.AddRange(new global::System.Windows.Forms.MenuItem[] { this.menuItem1, this.menuItem3, this.menuItem4, this.menuItem7, this.menuItem8 });
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "Windows XP Style";
            this.menuItem1.Click += new global::System.EventHandler(this.menuItem1_Click);
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "Windows Media Center Edition Style";
            this.menuItem3.Click += new global::System.EventHandler(this.menuItem3_Click);
            this.menuItem7.Index = 3;
            this.menuItem7.Text = "Style 1";
            this.menuItem7.Click += new global::System.EventHandler(this.menuItem7_Click);
            this.menuItem8.Index = 4;
            this.menuItem8.Text = "Style 2";
            this.menuItem8.Click += new global::System.EventHandler(this.menuItem8_Click);
            this.panel1.Controls.Add(this.m_pbWindow);
            this.panel1.Location = new global::System.Drawing.Point(8, 52);
            this.panel1.Name = "panel1";
            this.panel1.Size = new global::System.Drawing.Size(336, 232);
            this.panel1.TabIndex = 6;
            this.btnClear.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.btnClear.Location = new global::System.Drawing.Point(212, 296);
            this.btnClear.Name = "btnClear";
            this.btnClear.TabIndex = 8;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new global::System.EventHandler(this.btnClear_Click);
            this.pbBuiltIn.Location = new global::System.Drawing.Point(12, 296);
            this.pbBuiltIn.Name = "pbBuiltIn";
            this.pbBuiltIn.Size = new global::System.Drawing.Size(192, 23);
            this.pbBuiltIn.TabIndex = 9;
            this.pbBuiltIn.TabStop = false;
            this.pbBuiltIn.Paint += new global::System.Windows.Forms.PaintEventHandler(this.pbBuiltIn_Paint);
            this.pbBuiltIn.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.pbBuiltIn_MouseDown);
            this.cbGridLine.Checked = true;
            this.cbGridLine.CheckState = global::System.Windows.Forms.CheckState.Checked;
            this.cbGridLine.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.cbGridLine.Location = new global::System.Drawing.Point(300, 296);
            this.cbGridLine.Name = "cbGridLine";
            this.cbGridLine.TabIndex = 10;
            this.cbGridLine.Text = "Show grid line";
            this.cbGridLine.CheckedChanged += new global::System.EventHandler(this.cbGridLine_CheckedChanged);
            this.btnHelp.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new global::System.Drawing.Point(352, 116);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.TabIndex = 11;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new global::System.EventHandler(this.btnHelp_Click);
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "Windows Vista Style";
            this.menuItem4.Click += new global::System.EventHandler(this.menuItem4_Click);
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new global::System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new global::System.Drawing.Size(442, 328);
            this.ControlBox = false;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.cbGridLine);
            this.Controls.Add(this.pbBuiltIn);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "BorderImagesUI";
            this.ShowInTaskbar = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Editing Border Images";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		
		#endregion
	}
}

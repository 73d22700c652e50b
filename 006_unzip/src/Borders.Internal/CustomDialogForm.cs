/*
 * Lets the user pick one of the editor's dialogs and copies its default HTML definition, built for
 * the given editor, to the clipboard. _dlgNames stores pairs of display name and dialog key. The
 * list shows only the display names, so list index i maps to the key at 2i+1.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Web;

namespace Borders.Internal
{
	class CustomDialogForm : Form
	{
		#region Constructor

		public CustomDialogForm(VELTELIX.Web.Editor editor)
		{
			InitializeComponent();
			_editor = editor;
		}

		#endregion


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.cbList = new ComboBox();
			this.btnCopy = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// linkLabel1
			// 
			this.linkLabel1.BackColor = System.Drawing.SystemColors.Info;
			this.linkLabel1.BorderStyle = BorderStyle.Fixed3D;
			this.linkLabel1.LinkArea = new LinkArea(256, 24);
			this.linkLabel1.Location = new System.Drawing.Point(8, 8);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(228, 136);
			this.linkLabel1.TabIndex = 1;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Please follow these steps to customize a dialog used by the editor:\r\n\r\n" +  "1. Select a dialog you wish to customize from the list below;\r\n" +
					  "2. Click \"Copy\" to copy the default dialog definition to the clipboard;\r\n" +  "3. Paste the dialog definition in the HTML view. Detailed instructions;\r\n" +
					    "4. Modify the default dialog definition;";
		    this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llbHelp_LinkClicked);
			// 
			// cbList
			// 
			this.cbList.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbList.Location = new System.Drawing.Point(8, 152);
		    this.cbList.Name = "cbList";
		    this.cbList.Size = new System.Drawing.Size(228, 21);
		    this.cbList.TabIndex = 2;
		    // 
		    // btnCopy
		    // 
		    this.btnCopy.Location = new System.Drawing.Point(48, 184);
		    this.btnCopy.Name = "btnCopy";
		    this.btnCopy.Size = new System.Drawing.Size(132, 23);
		    this.btnCopy.TabIndex = 3;
		    this.btnCopy.Text = "Copy";
		    this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
		    // 
			// CustomDialogForm
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(242, 216);
			this.Controls.Add(this.btnCopy);
			this.Controls.Add(this.cbList);
			this.Controls.Add(this.linkLabel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomDialogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Custom Dialogs";
			this.Load += new System.EventHandler(this.MainWin_Load);
			this.ResumeLayout(false);
   		}
   		
   		private void llbHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
   		{
   			HelpLauncher.ShowHelpTopic(this, "Web/Editor/customize_dialog.html", "Customize Dialog");
   		}

		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			// For list index 2, the key is _dlgNames[5], "InsertOrEditLink", and the name shown in
			// the message is _dlgNames[4]. Passing true keeps the data on the clipboard after the
			// application exits.
			Clipboard.SetDataObject(VELTELIX.Web.EditorDialogContent.GetDialogHtml(_dlgNames[this.cbList.SelectedIndex*2+1], _editor),true);
			this.Close();			
			MessageBox.Show(this, string.Format("Default definition for dialog '{0}' has been copied to the clipboard.", _dlgNames[this.cbList.SelectedIndex*2]),this.Text,
					  MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
        
        private void MainWin_Load(object sender, System.EventArgs e)
        {
        	// Twelve strings give six entries. Selecting index 0 guarantees a valid index when
        	// Copy is clicked.
        	for(int i= 0;i<_dlgNames.Length/2;i++)
        	{
        		this.cbList.Items.Add(_dlgNames[i*2]);
        	}
        	this.cbList.SelectedIndex = 0;
   			
        }
   		
   		private IContainer components = null;
		private LinkLabel linkLabel1;
		private Button btnCopy;
		private ComboBox cbList;
		private VELTELIX.Web.Editor _editor;

		private string[] _dlgNames = new string[]{
		    "Find and Replace","Find","Insert/Edit Image","InsertOrEditImage","Insert/Edit Link","InsertOrEditLink",
            "Insert/Edit Anchor","InsertOrEditAnchor","Insert/Edit Table","InsertOrEditTable","Paste","Paste"
            };
	}
}

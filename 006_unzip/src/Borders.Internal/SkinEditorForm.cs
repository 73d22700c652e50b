/*
 * A designer page that shows the edited web control in a property grid beside a live preview
 * panel. OnLoad creates the preview inside panPreview and keeps its handle; RefreshState and each
 * grid property change pass that handle to UpdatePreview, and Dispose releases it. Before binding
 * the grid, RefreshState may ask once whether to start from a built-in template; on yes it defers
 * a switch to the skin tab and skips the binding. ClearControl re-arms that question. The toolbar
 * toggles the sort order or converts the settings to a CSS class.
 */
using System ;
using System.Drawing ;
using System.ComponentModel ;
using System.Windows.Forms ;
using VELTELIX.Web ;
namespace Borders.Internal
{
	internal class SkinEditorForm : DesignerBaseControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PropertyGrid theGrid;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panPreview;
		private System.Windows.Forms.Panel panHelp;
		private System.Windows.Forms.LinkLabel lkPropHelp;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtGridHelp;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ToolBar toolBarGrid;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
	
		/// <summary>
		/// Null until OnLoad runs, so Dispose checks it before releasing.
		/// </summary>
		private System.IDisposable previewHandle;
		/// <summary>
		/// Set as soon as the template question is shown, so a "no" answer is not asked again until
		/// ClearControl resets it.
		/// </summary>
		private bool templatePrompted = false;

		/// <summary>
		/// Win32 MessageBox flags for Yes/No buttons with a question icon, and the value the call
		/// returns when Yes is chosen.
		/// </summary>
		private const uint MB_YESNO = 0x04;
		private const uint MB_ICONQUESTION = 0x20;
		private const uint IDYES = 6;

		public SkinEditorForm()
		{
			InitializeComponent();

			// InitializeComponent turns grid commands on, so they are switched off again here.
			theGrid.UseCompatibleTextRendering = true;
			theGrid.CommandsVisibleIfAvailable = false;
		}
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				if(previewHandle != null) previewHandle.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.theGrid = new System.Windows.Forms.PropertyGrid();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolBarGrid = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panHelp = new System.Windows.Forms.Panel();
			this.lkPropHelp = new System.Windows.Forms.LinkLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.txtGridHelp = new System.Windows.Forms.TextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panPreview = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.panHelp.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// theGrid
			// 
			this.theGrid.CommandsBackColor = System.Drawing.Color.Gray;
			this.theGrid.CommandsVisibleIfAvailable = true;
			this.theGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.theGrid.HelpVisible = false;
			this.theGrid.LargeButtons = false;
			this.theGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.theGrid.Location = new System.Drawing.Point(0, 26);
			this.theGrid.Name = "theGrid";
			this.theGrid.Size = new System.Drawing.Size(296, 147);
			this.theGrid.TabIndex = 0;
			this.theGrid.Text = "propertyGrid1";
			this.theGrid.ToolbarVisible = false;
			this.theGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.theGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.theGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.theGrid_PropertyValueChanged);
			this.theGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.theGrid_SelectedGridItemChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.theGrid);
			this.panel1.Controls.Add(this.toolBarGrid);
			this.panel1.Controls.Add(this.splitter2);
			this.panel1.Controls.Add(this.panHelp);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(8, 28);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(296, 252);
			this.panel1.TabIndex = 2;
			// 
			// toolBarGrid
			// 
			this.toolBarGrid.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarGrid.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					 this.toolBarButton1,
																					 this.toolBarButton2,
																					 this.toolBarButton3,
																					 this.toolBarButton4});
			this.toolBarGrid.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarGrid.Divider = false;
			this.toolBarGrid.DropDownArrows = true;
			this.toolBarGrid.Location = new System.Drawing.Point(0, 0);
			this.toolBarGrid.Name = "toolBarGrid";
			this.toolBarGrid.ShowToolTips = true;
			this.toolBarGrid.Size = new System.Drawing.Size(296, 26);
			this.toolBarGrid.TabIndex = 23;
			this.toolBarGrid.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBarGrid.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarGrid_ButtonClick);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Pushed = true;
			this.toolBarButton1.ToolTipText = "Categorized";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.ToolTipText = "Alphabetic";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Text = "To CSS Class";
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter2.Location = new System.Drawing.Point(0, 173);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(296, 3);
			this.splitter2.TabIndex = 22;
			this.splitter2.TabStop = false;
			// 
			// panHelp
			// 
			this.panHelp.Controls.Add(this.lkPropHelp);
			this.panHelp.Controls.Add(this.label2);
			this.panHelp.Controls.Add(this.txtGridHelp);
			this.panHelp.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panHelp.Location = new System.Drawing.Point(0, 176);
			this.panHelp.Name = "panHelp";
			this.panHelp.Size = new System.Drawing.Size(296, 76);
			this.panHelp.TabIndex = 21;
			// 
			// lkPropHelp
			// 
			this.lkPropHelp.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lkPropHelp.BackColor = System.Drawing.Color.Transparent;
			this.lkPropHelp.Location = new System.Drawing.Point(68, 56);
			this.lkPropHelp.Name = "lkPropHelp";
			this.lkPropHelp.Size = new System.Drawing.Size(209, 18);
			this.lkPropHelp.TabIndex = 1;
			this.lkPropHelp.TabStop = true;
			this.lkPropHelp.Text = "Please select a property.";
			this.lkPropHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkPropHelp_LinkClicked);
			// 
			// label2
			// 
			this.label2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(2, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(76, 18);
			this.label2.TabIndex = 2;
			this.label2.Text = "Reference:";
			// 
			// txtGridHelp
			// 
			this.txtGridHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtGridHelp.Location = new System.Drawing.Point(0, 0);
			this.txtGridHelp.Multiline = true;
			this.txtGridHelp.Name = "txtGridHelp";
			this.txtGridHelp.ReadOnly = true;
			this.txtGridHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtGridHelp.Size = new System.Drawing.Size(296, 76);
			this.txtGridHelp.TabIndex = 0;
			this.txtGridHelp.Text = "";
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(304, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 252);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panPreview);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(307, 28);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(512, 252);
			this.panel2.TabIndex = 4;
			// 
			// panPreview
			// 
			this.panPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panPreview.Location = new System.Drawing.Point(0, 0);
			this.panPreview.Name = "panPreview";
			this.panPreview.Size = new System.Drawing.Size(512, 252);
			this.panPreview.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(806, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Use the property grid to adjust property values. Use the preview panel to exam th" +
				"e result.";
			// 
			// CalendarForm
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.DockPadding.Bottom = 8;
			this.DockPadding.Left = 8;
			this.DockPadding.Right = 8;
			this.DockPadding.Top = 28;
			this.Name = "CalendarForm";
			this.Size = new System.Drawing.Size(827, 288);
			this.panel1.ResumeLayout(false);
			this.panHelp.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad (e);
			// Runs after the base load so panPreview exists as a parent for the preview.
			previewHandle = DesignHost.Instance.CreatePreview(panPreview);
		}

		private System.Windows.Forms.ImageList gridImages;
		public override void UpdateTitle()
		{
			base.UpdateTitle ();

			// Added to components so it is disposed with the form; a new list is built on each
			// call.
			gridImages = new ImageList(components);
			gridImages.ImageSize = new Size(16, 16);
			gridImages.TransparentColor = Color.White;
			// Image order must match the ImageIndex values below: 0 categorized, 1 alphabetic, 2
			// CSS class.
			gridImages.Images.Add(DesignerBaseControl.LoadBitmap ("VELTELIX.Web.Design.Images.GridSortCatego.bmp"));
			gridImages.Images.Add(DesignerBaseControl.LoadBitmap ("VELTELIX.Web.Design.Images.GridSortAlpha.bmp"));
			gridImages.Images.Add(DesignerBaseControl.LoadBitmap ("VELTELIX.Web.Design.Images.ToCssClass.bmp"));

			toolBarGrid.ImageList = gridImages;

			toolBarButton1.ImageIndex = 0;
			toolBarButton2.ImageIndex = 1;

			toolBarButton4.ImageIndex = 2;

			NativeMethods.SendItemCommand(toolBarGrid.Handle, 0, 24);
			NativeMethods.SendItemCommand(toolBarGrid.Handle, 1, 24);

			theGrid.CommandsVisibleIfAvailable = false;
		}
		public override void RefreshState()
		{
			base.RefreshState ();

			VELTELIX.Web.WebControl webUI = EditedControl;

			if(webUI != null)
			{
				// Only a control whose skin ID is null or empty and whose appearance settings are
				// not ready triggers the template question.
				if (!(webUI.ControlSkinID != null && webUI.ControlSkinID != string.Empty))
				{
					if (!((AppearanceSettings)webUI).IsReady)
					{
						if(!templatePrompted)
						{
							string message = Translate("This {0} does not have any appearance settings, do you want to start the {0} from a built-in template?");
							templatePrompted = true;

							if(MessageBoxes.NativeMethods.MessageBox(Host.Handle, message, Host.Text, MB_YESNO | MB_ICONQUESTION)==IDYES)
							{
								// BeginInvoke runs the tab switch after the current message
								// finishes. Returning here leaves the grid and preview unbound.
								BeginInvoke(new EventHandler(this.StartFromTemplate), new object[]{null, null});
								return;
							}
						}
					}
				}

				theGrid.SelectedObject = EditedControl;
				AttachGridSite(theGrid);
				DesignHost.Instance.UpdatePreview(
					previewHandle, EditedControl, Host.PreviewOptions);
			}
		}

		private void theGrid_PropertyValueChanged(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			DesignHost.Instance.UpdatePreview(
				previewHandle, EditedControl, Host.PreviewOptions);
		}

		private void lkPropHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// While Tag is null the link does nothing; otherwise Tag's text plus ".html" names the
			// topic.
			if (lkPropHelp.Tag != null)
				HelpLauncher.ShowHelpTopic(this, lkPropHelp.Tag.ToString()+".html","Reference");
		}

		private void theGrid_SelectedGridItemChanged(object sender, System.Windows.Forms.SelectedGridItemChangedEventArgs e)
		{
			OnGridSelectionChanged (sender, e, txtGridHelp, lkPropHelp);
		}

		private void StartFromTemplate(object sender, System.EventArgs e)
		{
			Host.SelectTab("tabSkin", true);
		}
		public override void ClearControl()
		{
			base.ClearControl ();

			templatePrompted = false;
		}
		private void toolBarGrid_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The two sort buttons act as a radio pair: each click pushes one and releases the
			// other. The separator is ignored.
			if (e.Button == toolBarButton2)
			{
				toolBarButton2.Pushed = true;
				toolBarButton1.Pushed = false;
				SetPropertySort(theGrid, PropertySort.Alphabetical);
			}
			else if(e.Button == toolBarButton1)
			{
				toolBarButton2.Pushed = false;
				toolBarButton1.Pushed = true;
				SetPropertySort(theGrid, PropertySort.Categorized);
			}
			else if(e.Button == toolBarButton4)
			{
				ConvertToCssClass();
				// Redraws the grid so values changed by the conversion show up.
				theGrid.Refresh();
			}
		}


		public void SelectAlphabeticSort()
		{
			// Reuses the toolbar handler with a null sender, so the buttons and the grid stay in
			// step.
			toolBarGrid_ButtonClick (null, new ToolBarButtonClickEventArgs(toolBarButton2));
		}
	}
}

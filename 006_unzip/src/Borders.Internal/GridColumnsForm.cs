/*
 * Edits a grid's column collection at design time: a list box mirrors the collection supplied
 * through Columns, and a property grid shows whichever column is selected. New columns are created
 * by reflection from the add menu's item text, and the move and delete buttons change the list box
 * and the collection at the same index so the two stay in step. For date/time and masked-edit
 * columns, one toolbar button switches the property grid to the column's embedded editor control
 * and shows a preview panel that is redrawn through DesignHost. Columns must be set before the
 * form loads, because Load iterates it. Change notifications from EventHub only set a flag, and a
 * timer polls that flag to refresh the preview.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Borders.Internal;
using VELTELIX.Web;

namespace Borders.Internal
{
	/// <summary>
	/// Summary description for GridColumnsForm.
	/// </summary>
	internal class GridColumnsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ToolBarButton toolBarButton10;
		private System.Windows.Forms.ToolBarButton toolBarButton8;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.ToolBarButton toolBarButton7;
		private System.Windows.Forms.ToolBarButton toolBarButton9;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ContextMenu ctxMenuAdd;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.ToolBar toolbar;
		private System.Windows.Forms.PropertyGrid	grid;
		private System.Windows.Forms.ListBox lstColumns;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panToolBar;
		private System.Windows.Forms.ToolBar toolBarGrid;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.Splitter splPreview;
		private System.Windows.Forms.Panel panPreview;
		private System.Windows.Forms.ToolBarButton toolBarButton11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.ContextMenu ctxMenuCalendars;
		private System.Windows.Forms.MenuItem mnuColumnType;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Design-time site passed in by the caller; it is given to the property grid and wrapped
		/// by the SiteNameResolver created in Load.
		/// </summary>
		private System.ComponentModel.ISite	site;
		/// <summary>
		/// When zero or more, Load selects this column and locks the list and its toolbar, and
		/// selecting a date/time or masked-edit column opens its editor view at once.
		/// </summary>
		private int initialColumnIndex;

		/// <summary>
		/// Shows the calendar skin menu at a screen point below the grid toolbar, with the form's
		/// window as owner.
		/// </summary>
		[DllImport("user32.dll", EntryPoint="TrackPopupMenu", SetLastError=true)]
		public static extern bool TrackPopupMenu(IntPtr hMenu, uint uFlags, int x, int y, int nReserved, IntPtr hwnd, IntPtr prcRect);

		/// <summary>
		/// Created in Load; its Context is passed to every preview refresh.
		/// </summary>
		private SiteNameResolver mediator;
		/// <summary>
		/// Handle returned when DesignHost starts tracking the preview panel; the preview refreshes
		/// check it for null first.
		/// </summary>
		private IDisposable selectionService;
		/// <summary>
		/// Set while a list item is re-inserted, so SelectedIndexChanged does not reset the
		/// property grid and the toolbar.
		/// </summary>
		private bool gridPropertyChanging;
		/// <summary>
		/// Edited in place by add, move and delete; nothing in this form restores it when Cancel is
		/// pressed.
		/// </summary>
		private  VELTELIX.Web.GridColumnCollection columns;
		/// <summary>
		/// Editor control currently shown in the property grid, such as a column's DatePicker or
		/// MaskedEdit; the preview refreshes act on it.
		/// </summary>
		private VELTELIX.Web.WebControl optionsControl;
		/// <summary>
		/// Set by the EventHub callback and cleared by the timer, so several notifications between
		/// ticks cause one refresh.
		/// </summary>
		private bool calendarInvalidated;

		//====================================================================================
		// ctor()
		//====================================================================================
		public GridColumnsForm(System.ComponentModel.ISite site, int initialColumnIndex)
		{
			this.site = site;
			this.initialColumnIndex = initialColumnIndex;
			// Must run before SetGridSite, because it creates the grid.
			this.InitializeComponent();

			DesignerBaseControl.SetGridSite(grid, site);
		}

		//====================================================================================
		// Dispose()
		//====================================================================================
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager Z = new System.Resources.ResourceManager(typeof(GridColumnsForm));
            this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.grid = new System.Windows.Forms.PropertyGrid();
			this.splPreview = new System.Windows.Forms.Splitter();
			this.panPreview = new System.Windows.Forms.Panel();
			this.panToolBar = new System.Windows.Forms.Panel();
			this.toolBarGrid = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton11 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lstColumns = new System.Windows.Forms.ListBox();
			this.toolbar = new System.Windows.Forms.ToolBar();
			this.toolBarButton10 = new System.Windows.Forms.ToolBarButton();
			this.ctxMenuAdd = new System.Windows.Forms.ContextMenu();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton8 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton9 = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.ctxMenuCalendars = new System.Windows.Forms.ContextMenu();
			this.mnuColumnType = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			this.panToolBar.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right))));
			this.panel1.Controls.Add(this.grid);
			this.panel1.Controls.Add(this.splPreview);
			this.panel1.Controls.Add(this.panPreview);
			this.panel1.Controls.Add(this.panToolBar);
			this.panel1.Controls.Add(this.splitter1);
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(552, 352);
			this.panel1.TabIndex = 6;
			// 
			// grid
			// 
			this.grid.CommandsVisibleIfAvailable = true;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.LargeButtons = false;
			this.grid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.grid.Location = new System.Drawing.Point(223, 26);
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(329, 195);
			this.grid.TabIndex = 6;
			this.grid.Text = "PropertyGrid";
			this.grid.ToolbarVisible = false;
			this.grid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.grid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.grid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.grid_PropertyValueChanged);
			// 
			// splPreview
			// 
			this.splPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splPreview.Location = new System.Drawing.Point(223, 221);
			this.splPreview.Name = "splPreview";
			this.splPreview.Size = new System.Drawing.Size(329, 3);
			this.splPreview.TabIndex = 25;
			this.splPreview.TabStop = false;
			this.splPreview.Visible = false;
			// 
			// panPreview
			// 
			this.panPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panPreview.Location = new System.Drawing.Point(223, 224);
			this.panPreview.Name = "panPreview";
			this.panPreview.Size = new System.Drawing.Size(329, 128);
			this.panPreview.TabIndex = 24;
			this.panPreview.Visible = false;
			// 
			// panToolBar
			// 
			this.panToolBar.Controls.Add(this.toolBarGrid);
			this.panToolBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.panToolBar.Location = new System.Drawing.Point(223, 0);
			this.panToolBar.Name = "panToolBar";
			this.panToolBar.Size = new System.Drawing.Size(329, 26);
			this.panToolBar.TabIndex = 23;
			// 
			// toolBarGrid
			// 
			this.toolBarGrid.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarGrid.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.toolBarButton1,
																							this.toolBarButton2,
																							this.toolBarButton11,
																							this.toolBarButton4,
																							this.toolBarButton5});
			this.toolBarGrid.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarGrid.Divider = false;
			this.toolBarGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolBarGrid.DropDownArrows = true;
			this.toolBarGrid.ImageList = this.imageList2;
			this.toolBarGrid.Location = new System.Drawing.Point(0, 0);
			this.toolBarGrid.Name = "toolBarGrid";
			this.toolBarGrid.ShowToolTips = true;
			this.toolBarGrid.Size = new System.Drawing.Size(329, 26);
			this.toolBarGrid.TabIndex = 19;
			this.toolBarGrid.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBarGrid.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarGrid_ButtonClick);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton1.ToolTipText = "Alphabetic";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.ImageIndex = 1;
			this.toolBarButton2.Pushed = true;
			this.toolBarButton2.ToolTipText = "Categorized";
			// 
			// toolBarButton11
			// 
			this.toolBarButton11.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton11.Visible = false;
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.ImageIndex = 3;
			this.toolBarButton4.Text = "Date Picker";
			this.toolBarButton4.Visible = false;
			// 
			// toolBarButton5
			// 
			this.toolBarButton5.ImageIndex = 2;
			this.toolBarButton5.Text = "Templates";
			this.toolBarButton5.Visible = false;
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(Z.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.White;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(220, 0);
			this.splitter1.MinSize = 220;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 352);
			this.splitter1.TabIndex = 5;
			this.splitter1.TabStop = false;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.lstColumns);
			this.panel3.Controls.Add(this.toolbar);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(220, 352);
			this.panel3.TabIndex = 4;
			// 
			// lstColumns
			// 
			this.lstColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstColumns.IntegralHeight = false;
			this.lstColumns.Location = new System.Drawing.Point(0, 28);
			this.lstColumns.Name = "lstColumns";
			this.lstColumns.Size = new System.Drawing.Size(220, 324);
			this.lstColumns.TabIndex = 4;
			this.lstColumns.SelectedIndexChanged += new System.EventHandler(this.lstColumns_SelectedIndexChanged);
			// 
			// toolbar
			// 
			this.toolbar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButton10,
																					   this.toolBarButton8,
																					   this.toolBarButton3,
																					   this.toolBarButton7,
																					   this.toolBarButton9,
																					   this.toolBarButton6});
			this.toolbar.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolbar.DropDownArrows = true;
			this.toolbar.ImageList = this.imageList1;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.Name = "toolbar";
			this.toolbar.ShowToolTips = true;
			this.toolbar.Size = new System.Drawing.Size(220, 28);
			this.toolbar.TabIndex = 5;
			this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
			// 
			// toolBarButton10
			// 
			this.toolBarButton10.DropDownMenu = this.ctxMenuAdd;
			this.toolBarButton10.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			// 
			// ctxMenuAdd
			// 
			this.ctxMenuAdd.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem10,
																					   this.menuItem7,
																					   this.menuItem8,
																					   this.menuItem9,
																					   this.menuItem11,
																					   this.menuItem2,
																					   this.menuItem3,
																					   this.menuItem4,
																					   this.menuItem6,
																					   this.menuItem5,
																					   this.menuItem12,
																					   this.menuItem15,
																					   this.menuItem16,
																					   this.menuItem13,
																					   this.menuItem14});
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 0;
			this.menuItem10.Text = "RowNumberColumn";
			this.menuItem10.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.Text = "-";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			this.menuItem8.Text = "StaticColumn";
			this.menuItem8.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 3;
			this.menuItem9.Text = "ButtonColumn";
			this.menuItem9.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 4;
			this.menuItem11.Text = "CheckBoxColumn";
			this.menuItem11.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 5;
			this.menuItem2.Text = "TextBoxColumn";
			this.menuItem2.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 6;
			this.menuItem3.Text = "DateTimeColumn";
			this.menuItem3.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 7;
			this.menuItem4.Text = "MaskedEditColumn";
			this.menuItem4.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 8;
			this.menuItem6.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 9;
			this.menuItem5.Text = "EditCommandColumn";
			this.menuItem5.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 10;
			this.menuItem12.Text = "DeleteCommandColumn";
			this.menuItem12.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 11;
			this.menuItem15.Text = "-";
			this.menuItem15.Visible = false;
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 12;
			this.menuItem16.Text = "TemplateColumn";
			this.menuItem16.Visible = false;
			this.menuItem16.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 13;
			this.menuItem13.Text = "-";
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 14;
			this.menuItem14.Text = "CustomColumn";
			this.menuItem14.Click += new System.EventHandler(this.menuItem_Click);
			// 
			// toolBarButton8
			// 
			this.toolBarButton8.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton9
			// 
			this.toolBarButton9.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.White;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(392, 368);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(480, 368);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "&Cancel";
			// 
			// ctxMenuCalendars
			// 
			this.ctxMenuCalendars.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.mnuColumnType});
			// 
			// mnuColumnType
			// 
			this.mnuColumnType.Index = 0;
			this.mnuColumnType.Text = "Menu 1";
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// GridColumnsForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(570, 400);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(Z.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColumnsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Grid Columns";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ColumnsForm_Closing);
			this.Load += new System.EventHandler(this.ColumnsForm_Load);
			this.panel1.ResumeLayout(false);
			this.panToolBar.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//====================================================================================
		// ColumnsForm_Load()
		//====================================================================================
		private void ColumnsForm_Load(object sender, System.EventArgs e)
		{
			// Built here rather than in the constructor; every preview refresh after this uses its
			// Context.
			this.mediator = new SiteNameResolver(this.site);

			// Track selection.
			this.selectionService = DesignHost.Instance.TrackSelection(panPreview);
			
			// Setup property grid.
			this.grid.CommandsVisibleIfAvailable = false;
			
			// Track calendar changes.
			EventHub.OptionsControlChanged = new EventHandler(this.OnMarkCalendarAsInvalidated);

			// Setup toolbar.
			this.imageList1.Images.Add(DesignerBaseControl.LoadBitmap("EO.Web.Design.Images.Add.bmp"));
			this.imageList1.Images.Add(DesignerBaseControl.LoadBitmap("EO.Web.Design.Images.Up.bmp"));
			this.imageList1.Images.Add(DesignerBaseControl.LoadBitmap("EO.Web.Design.Images.Down.bmp"));
			this.imageList1.Images.Add(DesignerBaseControl.LoadBitmap("EO.Web.Design.Images.Delete.bmp"));
			// Images were added as Add, Up, Down, Delete, so indices 0 to 3 map onto the add, up,
			// down and delete buttons.
			this.toolBarButton10.ImageIndex = 0;
			this.toolBarButton3.ImageIndex = 1;
			this.toolBarButton7.ImageIndex = 2;
			this.toolBarButton6.ImageIndex = 3;
			
			// Add existing columns to the list box.
			foreach(VELTELIX.Web.GridColumn column in columns)
				this.lstColumns.Items.Add(column);
			
			// Setup toolbar.
			NativeMethods.SendItemCommand(toolBarGrid.Handle, 0, 24);
			// Reading Handle creates the toolbar's native window if needed; each call targets one
			// button index, 0 through 3.
			NativeMethods.SendItemCommand(toolBarGrid.Handle, 1, 24);
			NativeMethods.SendItemCommand(toolBarGrid.Handle, 2, 10);
			NativeMethods.SendItemCommand(toolBarGrid.Handle, 3, 90);
			
			// Select column?
			if (this.initialColumnIndex >= 0)
			{
				// Setting SelectedIndex raises SelectedIndexChanged, which fills the grid; an
				// index outside the list throws ArgumentOutOfRangeException.
				lstColumns.SelectedIndex = initialColumnIndex;
				// With the list and the toolbar disabled, the form stays on this one column and
				// cannot add, move or delete.
				lstColumns.Enabled = false;
				toolbar.Enabled = false;
			}
		}

		//====================================================================================
		// menuItem_Click()
		//====================================================================================
		private void menuItem_Click(object sender, System.EventArgs e)
		{
			// Menu text names the type to create, so "DateTimeColumn" becomes
			// "VELTELIX.Web.DateTimeColumn", looked up in the Grid assembly; separator items have
			// no Click handler.
			System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;
			string className = "VELTELIX.Web."+item.Text;

			// Create column.
			VELTELIX.Web.GridColumn column = (VELTELIX.Web.GridColumn)Activator.CreateInstance(typeof(VELTELIX.Web.Grid).Assembly.GetType(className));

			// Add it to the tail.
			columns.Add(column);

			// Make it visible in the list box.
			lstColumns.SelectedIndex = lstColumns.Items.Add(column);
		}

		//====================================================================================
		// lstColumns_SelectedIndexChanged()
		//====================================================================================
		private void lstColumns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Skipped while a header-text change re-inserts the item, so the grid and buttons keep
			// their current state.
			if(!gridPropertyChanging)
			{
				object column = lstColumns.SelectedItem;
				// The templates button is hidden next; only the editor view shows it again.
				grid.SelectedObject = column;
				
				// Default.
				this.toolBarButton5.Visible = false;
				
				// DateTime.
				if(column is VELTELIX.Web.DateTimeColumn)
				{
					// The same button serves both editor types; Pushed is reset so the next click
					// takes the pushing path in toolBarGrid_ButtonClick.
					this.toolBarButton4.Visible = this.toolBarButton11.Visible = true;
					this.toolBarButton4.Text = "DatePicker";
					this.toolBarButton4.ToolTipText = "DatePicker properties for edting date/time";
					this.toolBarButton4.Pushed = false;
					this.toolBarButton4.ImageIndex = 3;

					// When the form was opened for one column, a click is simulated to open the
					// DatePicker view right away.
					if(initialColumnIndex >= 0)
						toolBarGrid_ButtonClick(this, new ToolBarButtonClickEventArgs(this.toolBarButton4));
				}
				else if(column is VELTELIX.Web.MaskedEditColumn)
				{
					this.toolBarButton4.Visible = this.toolBarButton11.Visible = true;
					this.toolBarButton4.Text = "MaskedEdit";
					this.toolBarButton4.ToolTipText = "MaskedEdit properties";
					this.toolBarButton4.Pushed = false;
					// Same as the date/time case, with the MaskedEdit text and image index 4.
					this.toolBarButton4.ImageIndex = 4;

					if(initialColumnIndex >= 0)
						toolBarGrid_ButtonClick(this, new ToolBarButtonClickEventArgs(this.toolBarButton4));
				}
				else
				{
					// Other column types have no embedded editor, so the button and its separator
					// are hidden.
					this.toolBarButton4.Visible = this.toolBarButton11.Visible = false;
				}
			}
		}

		//====================================================================================
		// toolbar_ButtonClick()
		//====================================================================================
		private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Add new column.
			if(e.Button == this.toolBarButton10)
			{
				// A plain click on the dropdown button adds nothing; columns are created only from
				// its menu items.
				MessageBox.Show(this, "Please use the dropdown menu to select a column type.", "Add Column", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else 
			{
				// Move and delete need a selected row; with nothing selected these buttons do
				// nothing.
				int index = this.lstColumns.SelectedIndex;
				if(index >= 0)
				{
					// Up.
					if(e.Button == this.toolBarButton3)
					{
						// The first row cannot move up. From index 2 the column is taken out of
						// both lists and inserted at 1 in each, then reselected there.
						if(index > 0)
						{
							VELTELIX.Web.GridColumn column = columns[index];
							this.lstColumns.Items.RemoveAt(index);
							this.lstColumns.Items.Insert(index-1, column);
							columns.RemoveAt(index);
							columns.Insert(index-1, column);
							this.lstColumns.SelectedIndex = index-1;
						}
					}
					// Down.
					else if(e.Button == this.toolBarButton7)
					{
						// The last row cannot move down: with Count 3, index 2 is left where it
						// is.
						if(index < columns.Count-1)
						{
							VELTELIX.Web.GridColumn column = columns[index];
							this.lstColumns.Items.RemoveAt(index);
							this.lstColumns.Items.Insert(index+1, column);
							columns.RemoveAt(index);
							columns.Insert(index+1, column);
							this.lstColumns.SelectedIndex = index+1;
						}
					}
					// Delete.
					else if(e.Button == this.toolBarButton6)
					{
						// The list box row is removed first, then the collection entry, so both
						// drop the same index.
						this.lstColumns.Items.RemoveAt(index);
						this.columns.RemoveAt(index);
						
						if(columns.Count>0)
						{
							// Clamps to the new last row: with Count 3, deleting index 2 leaves
							// Count 2 and selects index 1. When the list becomes empty, nothing is
							// selected.
							if(index >= this.columns.Count) index = this.columns.Count-1;
							this.lstColumns.SelectedIndex = index;
						}
					}
				}
			}
		}
		
		//====================================================================================
		// grid_PropertyValueChanged()
		//====================================================================================
		private void grid_PropertyValueChanged(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			// HeaderText changed?
			if(e.ChangedItem != null && e.ChangedItem.PropertyDescriptor != null && e.ChangedItem.PropertyDescriptor.Name == "HeaderText") 
			{
				// Re-inserting the same item at the same index makes the list box redraw it with
				// its new header text.
				int index = this.lstColumns.SelectedIndex;
				if(index < 0) return;
				VELTELIX.Web.GridColumn column = (VELTELIX.Web.GridColumn)this.lstColumns.Items[index];
				// The flag stays set across the remove, insert and reselect, so none of them
				// resets the grid.
				this.gridPropertyChanging = true;
				this.lstColumns.Items.RemoveAt(index);
				this.lstColumns.Items.Insert(index, column);
				this.lstColumns.SelectedIndex = index;
				this.gridPropertyChanging = false;
			}
			else if(this.toolBarButton4.Pushed)
			{
				// Any other property edit while the editor view is open redraws the preview.
				if(selectionService != null && this.optionsControl != null)
				{
					DesignHost.Instance.RefreshControl(this.selectionService, optionsControl, this.mediator.Context);
				}
			}
		}
		
		//====================================================================================
		// ctxMenu_Click()
		//====================================================================================
		private void ctxMenu_Click(object sender, System.EventArgs e)
		{
			// DatePicker.
			if(this.optionsControl is VELTELIX.Web.DatePicker)
			{
				// The menu text is a skin id taken from GetSkinIds; when a skin is found, its
				// settings are copied onto the picker.
				VELTELIX.Web.DatePicker dp = (VELTELIX.Web.DatePicker)this.optionsControl;
				VELTELIX.Web.Calendar cal = CalendarSamples.GetSkin(((System.Windows.Forms.MenuItem)sender).Text);
				if(cal != null) dp.CopyFrom(cal, false);
				// Set even when no skin was found.
				dp.ControlSkinID = "None";

				// Notify grid and preview panel.
				this.grid.Refresh();
				// The grid is refreshed first so it shows the copied values, then the preview is
				// redrawn.
				DesignHost.Instance.RefreshControl(this.selectionService, dp, this.mediator.Context);
			}
		}

		//====================================================================================
		// toolBarGrid_ButtonClick()
		//====================================================================================
		private void toolBarGrid_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Sorting..
			if(e.Button == this.toolBarButton1) 
			{
				// The two sort buttons work as a pair, and both return before any column-specific
				// handling.
				this.grid.PropertySort = PropertySort.Alphabetical;
				this.toolBarButton1.Pushed = true;
				this.toolBarButton2.Pushed = false;
				return;
			}
			else  if(e.Button == this.toolBarButton2) 
			{
				this.grid.PropertySort = PropertySort.Categorized;
				this.toolBarButton1.Pushed = false;
				this.toolBarButton2.Pushed = true;
				return;
			}
			
			// Get selected column.
			object column = this.lstColumns.SelectedItem;
			
			// Unpushing.
			if(e.Button.Pushed)
			{
				// Unpushing the editor button puts the column back in the grid and hides the
				// preview, its splitter and the templates button.
				e.Button.Pushed = false;
				this.grid.SelectedObject = column;
				this.splPreview.Visible = this.panPreview.Visible = this.toolBarButton5.Visible = false;
				return;
			}
			
			// Templates.
			if(e.Button == this.toolBarButton5)
			{
				// The templates button is shown pushed only while its menu is open and is released
				// afterwards, so it never reaches the unpushing path above.
				e.Button.Pushed = true;
				// Position is in toolbar coordinates, 150 pixels from the left and just above its
				// bottom edge, then converted to screen coordinates.
				Point pos = new Point(150, toolBarGrid.Height-5);
				pos = toolBarGrid.PointToScreen(pos);
				TrackPopupMenu(ctxMenuCalendars.Handle, 0, pos.X, pos.Y, 0, this.Handle, IntPtr.Zero);
				e.Button.Pushed = false;
				return;
			}

			// Pushig...
			e.Button.Pushed = true;
			// Cleared first; only the date/time and masked-edit branches set it again.
			this.optionsControl = null;
			
			// DatePicker?
			if(column is VELTELIX.Web.DateTimeColumn)
			{
				VELTELIX.Web.DateTimeColumn dtColumn = (VELTELIX.Web.DateTimeColumn)column;
				// Makes sure the picker exists before it is read.
				dtColumn.EnsureDatePicker();
				this.grid.SelectedObject = dtColumn.DatePicker;
				// Bringing the splitter and then the grid to the front makes the fill-docked grid
				// lay out last, so it takes the space left above the preview.
				this.splPreview.Visible = this.panPreview.Visible = true;
				this.splPreview.BringToFront();
				this.grid.BringToFront();
				this.optionsControl = dtColumn.DatePicker;

				// Show preview content.
				DesignHost.Instance.RefreshControl(this.selectionService, dtColumn.DatePicker, this.mediator.Context);

				// Show calendars.
				string[] names = CalendarSamples.GetSkinIds();
				// Rebuilt on every open, with one item per skin id, each routed to ctxMenu_Click.
				this.ctxMenuCalendars.MenuItems.Clear();
				foreach(string cn in names) 
					this.ctxMenuCalendars.MenuItems.Add(cn, new EventHandler(ctxMenu_Click));

				// Make sure the calendars button is visible.
				this.toolBarButton5.Visible = true;
			}
			// MaskedEdit.
			else if(column is VELTELIX.Web.MaskedEditColumn)
			{
				VELTELIX.Web.MaskedEditColumn dtColumn = (VELTELIX.Web.MaskedEditColumn)column;
				// Same steps as the DatePicker branch, without a skin menu.
				dtColumn.EnsureMaskedEdit();
				this.grid.SelectedObject = dtColumn.MaskedEdit;
				this.splPreview.Visible = this.panPreview.Visible = true;
				this.splPreview.BringToFront();
				this.grid.BringToFront();
				this.optionsControl = dtColumn.MaskedEdit;

				// Show preview content.
				DesignHost.Instance.RefreshControl(this.selectionService, dtColumn.MaskedEdit, this.mediator.Context);
			}
		}
		
		//====================================================================================
		// ColumnsForm_Closing()
		//====================================================================================
		private void ColumnsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The handler was assigned, not added, so clearing it stops EventHub from calling back
			// into this closed form.
			EventHub.OptionsControlChanged = null;
		}
		
		//====================================================================================
		// OnMarkCalendarAsInvalidated()
		//====================================================================================
		private void OnMarkCalendarAsInvalidated(object sender, EventArgs e)
		{
			// Only sets the flag; the timer does the refresh on the UI thread.
			this.calendarInvalidated = true;
		}

		//====================================================================================
		// timer1_Tick()
		//====================================================================================
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// The timer is enabled from startup and uses the default interval; it does work only
			// after a notification.
			if(this.calendarInvalidated)
			{
				this.calendarInvalidated = false;

				// Refreshes only while the editor view is open and an editor control is shown.
				if(this.toolBarButton4.Pushed)
				{
					if(selectionService != null && this.optionsControl != null)
					{
						DesignHost.Instance.RefreshControl(this.selectionService, this.optionsControl, this.mediator.Context);
					}
				}
			}
		}

		//====================================================================================
		// Columns	
		//====================================================================================
		public VELTELIX.Web.GridColumnCollection Columns
		{
			// Must be set before the form is shown, because Load iterates this collection.
			get {return this.columns;}
			set {this.columns = value;}
		}
	}
}

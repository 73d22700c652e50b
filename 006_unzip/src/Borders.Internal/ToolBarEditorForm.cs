/*
 * Edits a toolbar's items and item templates through a tree on the left and a property grid on the
 * right. LoadTree builds a root node tagged with the toolbar, with "Item Templates" and "Items"
 * group nodes whose children are tagged with the item objects. Selecting a node puts its tag in
 * the grid and enables the move and delete buttons. Tree toolbar actions change the toolbar's
 * collection and the tree together, so a node's index always matches its item's index.
 * RefreshState loads the tree once, reloads it when Tag holds true, and may first offer to start
 * from a built-in template.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Borders.Internal
{
	internal class ToolBarEditorForm : DesignerBaseControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panTree;
		private System.Windows.Forms.ToolBarButton toolSepratorBelow;
		private System.Windows.Forms.TreeView theTree;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panProps;
		private System.Windows.Forms.Panel panHelp;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panToolBar;
		private System.Windows.Forms.PropertyGrid theGrid;
		private System.Windows.Forms.Panel panGrid;
		private System.Windows.Forms.Panel panClient;
		private System.Windows.Forms.ToolBarButton toolMoveUp;
		private System.Windows.Forms.ToolBarButton toolMoveDown;
		private System.Windows.Forms.ToolBarButton toolSepratorDel;
		private System.Windows.Forms.ToolBarButton toolDel;
		private System.Windows.Forms.ToolBarButton toolCategorized;
		private System.Windows.Forms.ToolBarButton toolAlpha;
		private System.Windows.Forms.ToolBar toolBarGrid;
		private System.Windows.Forms.TextBox txtToolBarHelp;
		private System.Windows.Forms.LinkLabel lkPropHelp;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuGridReset;
		private System.Windows.Forms.ToolBarButton toolToCSSID;
		private System.Windows.Forms.MenuItem menuButton;
		private System.Windows.Forms.MenuItem menuDropDown;
		private System.Windows.Forms.MenuItem menuCustom;
		private System.Windows.Forms.ToolBar toolBarTree;
		private System.Windows.Forms.ToolBarButton toolAdd;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ToolBarButton toolSeprator;
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.MenuItem menuSeprator;
		private System.Windows.Forms.MenuItem menuDash;
		private IContainer components;
		private ImageList imageList;
		private TreeNode rootNode;
		private TreeNode itemsNode;
		private TreeNode templatesNode;
		private TreeNode currentNode;
		/// <summary>
		/// Set while OnTreeToolBarButtonClick removes and reinserts nodes. During that time
		/// AfterSelect only records selectionChanged, so the selection logic runs once, at the end.
		/// </summary>
		private bool updatingTree;
		private bool selectionChanged;
		/// <summary>
		/// Makes sure the template question is asked at most once for each instance of this form.
		/// </summary>
		private bool templatePromptShown;
		/// <summary>
		/// Stays false until LoadTree has run. RefreshState clears it again when Tag is true, which
		/// forces a rebuild.
		/// </summary>
		private bool treeLoaded;

		public ToolBarEditorForm()
		{
			InitializeComponent();
			theGrid.UseCompatibleTextRendering = true;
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

		/// <summary>
		/// The ImageIndex values set here refer to the order in which UpdateTitle fills imageList.
		/// menuDash has no click handler, so it only divides Custom from Separator in the
		/// drop-down.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.panClient = new System.Windows.Forms.Panel();
			this.panProps = new System.Windows.Forms.Panel();
			this.panGrid = new System.Windows.Forms.Panel();
			this.theGrid = new System.Windows.Forms.PropertyGrid();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuGridReset = new System.Windows.Forms.MenuItem();
			this.panToolBar = new System.Windows.Forms.Panel();
			this.toolBarGrid = new System.Windows.Forms.ToolBar();
			this.toolCategorized = new System.Windows.Forms.ToolBarButton();
			this.toolAlpha = new System.Windows.Forms.ToolBarButton();
			this.toolSeprator = new System.Windows.Forms.ToolBarButton();
			this.toolToCSSID = new System.Windows.Forms.ToolBarButton();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panHelp = new System.Windows.Forms.Panel();
			this.lkPropHelp = new System.Windows.Forms.LinkLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.txtToolBarHelp = new System.Windows.Forms.TextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panTree = new System.Windows.Forms.Panel();
			this.theTree = new System.Windows.Forms.TreeView();
			this.toolBarTree = new System.Windows.Forms.ToolBar();
			this.toolAdd = new System.Windows.Forms.ToolBarButton();
			this.contextMenu2 = new System.Windows.Forms.ContextMenu();
			this.menuButton = new System.Windows.Forms.MenuItem();
			this.menuDropDown = new System.Windows.Forms.MenuItem();
			this.menuCustom = new System.Windows.Forms.MenuItem();
			this.menuSeprator = new System.Windows.Forms.MenuItem();
			this.menuDash = new System.Windows.Forms.MenuItem();
			this.toolSepratorBelow = new System.Windows.Forms.ToolBarButton();
			this.toolMoveUp = new System.Windows.Forms.ToolBarButton();
			this.toolMoveDown = new System.Windows.Forms.ToolBarButton();
			this.toolSepratorDel = new System.Windows.Forms.ToolBarButton();
			this.toolDel = new System.Windows.Forms.ToolBarButton();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panClient.SuspendLayout();
			this.panProps.SuspendLayout();
			this.panGrid.SuspendLayout();
			this.panToolBar.SuspendLayout();
			this.panHelp.SuspendLayout();
			this.panTree.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(576, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Use this page to edit menu template and item.";
			this.label1.Visible = false;
			// 
			// panClient
			// 
			this.panClient.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panClient.Controls.Add(this.panProps);
			this.panClient.Controls.Add(this.splitter1);
			this.panClient.Controls.Add(this.panTree);
			this.panClient.Location = new System.Drawing.Point(8, 8);
			this.panClient.Name = "panClient";
			this.panClient.Size = new System.Drawing.Size(782, 271);
			this.panClient.TabIndex = 4;
			// 
			// panProps
			// 
			this.panProps.Controls.Add(this.panGrid);
			this.panProps.Controls.Add(this.splitter2);
			this.panProps.Controls.Add(this.panHelp);
			this.panProps.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panProps.Location = new System.Drawing.Point(211, 0);
			this.panProps.Name = "panProps";
			this.panProps.Size = new System.Drawing.Size(571, 271);
			this.panProps.TabIndex = 6;
			// 
			// panGrid
			// 
			this.panGrid.Controls.Add(this.theGrid);
			this.panGrid.Controls.Add(this.panToolBar);
			this.panGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panGrid.Location = new System.Drawing.Point(0, 0);
			this.panGrid.Name = "panGrid";
			this.panGrid.Size = new System.Drawing.Size(571, 192);
			this.panGrid.TabIndex = 2;
			// 
			// theGrid
			// 
			this.theGrid.CommandsVisibleIfAvailable = true;
			this.theGrid.ContextMenu = this.contextMenu1;
			this.theGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.theGrid.HelpVisible = false;
			this.theGrid.LargeButtons = false;
			this.theGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.theGrid.Location = new System.Drawing.Point(0, 26);
			this.theGrid.Name = "theGrid";
			this.theGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.theGrid.Size = new System.Drawing.Size(571, 166);
			this.theGrid.TabIndex = 20;
			this.theGrid.Text = "PropertyGrid";
			this.theGrid.ToolbarVisible = false;
			this.theGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.theGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.theGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
			this.theGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.OnSelectedGridItemChanged);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuGridReset});
			// 
			// menuGridReset
			// 
			this.menuGridReset.Index = 0;
			this.menuGridReset.Text = "Reset";
			this.menuGridReset.Click += new System.EventHandler(this.OnResetClick);
			// 
			// panToolBar
			// 
			this.panToolBar.Controls.Add(this.toolBarGrid);
			this.panToolBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.panToolBar.Location = new System.Drawing.Point(0, 0);
			this.panToolBar.Name = "panToolBar";
			this.panToolBar.Size = new System.Drawing.Size(571, 26);
			this.panToolBar.TabIndex = 22;
			// 
			// toolBarGrid
			// 
			this.toolBarGrid.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarGrid.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolCategorized,
            this.toolAlpha,
            this.toolSeprator,
            this.toolToCSSID});
			this.toolBarGrid.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarGrid.Divider = false;
			this.toolBarGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolBarGrid.DropDownArrows = true;
			this.toolBarGrid.Location = new System.Drawing.Point(0, 0);
			this.toolBarGrid.Name = "toolBarGrid";
			this.toolBarGrid.ShowToolTips = true;
			this.toolBarGrid.Size = new System.Drawing.Size(571, 26);
			this.toolBarGrid.TabIndex = 19;
			this.toolBarGrid.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBarGrid.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnGridToolBarButtonClick);
			// 
			// toolCategorized
			// 
			this.toolCategorized.ImageIndex = 4;
			this.toolCategorized.Pushed = true;
			this.toolCategorized.ToolTipText = "Categorized";
			// 
			// toolAlpha
			// 
			this.toolAlpha.ImageIndex = 5;
			this.toolAlpha.ToolTipText = "Alphabetic";
			// 
			// toolSeprator
			// 
			this.toolSeprator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolToCSSID
			// 
			this.toolToCSSID.ImageIndex = 6;
			this.toolToCSSID.Text = "To CSS Class";
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter2.Location = new System.Drawing.Point(0, 192);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(571, 3);
			this.splitter2.TabIndex = 1;
			this.splitter2.TabStop = false;
			// 
			// panHelp
			// 
			this.panHelp.Controls.Add(this.lkPropHelp);
			this.panHelp.Controls.Add(this.label2);
			this.panHelp.Controls.Add(this.txtToolBarHelp);
			this.panHelp.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panHelp.Location = new System.Drawing.Point(0, 195);
			this.panHelp.Name = "panHelp";
			this.panHelp.Size = new System.Drawing.Size(571, 76);
			this.panHelp.TabIndex = 0;
			// 
			// lkPropHelp
			// 
			this.lkPropHelp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lkPropHelp.BackColor = System.Drawing.Color.Transparent;
			this.lkPropHelp.Location = new System.Drawing.Point(68, 56);
			this.lkPropHelp.Name = "lkPropHelp";
			this.lkPropHelp.Size = new System.Drawing.Size(484, 18);
			this.lkPropHelp.TabIndex = 1;
			this.lkPropHelp.TabStop = true;
			this.lkPropHelp.Text = "Please select a property.";
			this.lkPropHelp.Click += new System.EventHandler(this.OnHelpLinkClick);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(2, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(76, 18);
			this.label2.TabIndex = 2;
			this.label2.Text = "Reference:";
			// 
			// txtToolBarHelp
			// 
			this.txtToolBarHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtToolBarHelp.Location = new System.Drawing.Point(0, 0);
			this.txtToolBarHelp.Multiline = true;
			this.txtToolBarHelp.Name = "txtToolBarHelp";
			this.txtToolBarHelp.ReadOnly = true;
			this.txtToolBarHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtToolBarHelp.Size = new System.Drawing.Size(571, 76);
			this.txtToolBarHelp.TabIndex = 0;
			this.txtToolBarHelp.Text = "";
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.Location = new System.Drawing.Point(208, 0);
			this.splitter1.MinSize = 208;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 271);
			this.splitter1.TabIndex = 5;
			this.splitter1.TabStop = false;
			// 
			// panTree
			// 
			this.panTree.Controls.Add(this.theTree);
			this.panTree.Controls.Add(this.toolBarTree);
			this.panTree.Dock = System.Windows.Forms.DockStyle.Left;
			this.panTree.Location = new System.Drawing.Point(0, 0);
			this.panTree.Name = "panTree";
			this.panTree.Size = new System.Drawing.Size(208, 271);
			this.panTree.TabIndex = 4;
			// 
			// theTree
			// 
			this.theTree.AllowDrop = true;
			this.theTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.theTree.HideSelection = false;
			this.theTree.ImageIndex = -1;
			this.theTree.Location = new System.Drawing.Point(0, 26);
			this.theTree.Name = "theTree";
			this.theTree.SelectedImageIndex = -1;
			this.theTree.Size = new System.Drawing.Size(208, 245);
			this.theTree.TabIndex = 4;
			this.theTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeAfterSelect);
			// 
			// toolBarTree
			// 
			this.toolBarTree.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarTree.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolAdd,
            this.toolSepratorBelow,
            this.toolMoveUp,
            this.toolMoveDown,
            this.toolSepratorDel,
            this.toolDel});
			this.toolBarTree.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarTree.Divider = false;
			this.toolBarTree.DropDownArrows = true;
			this.toolBarTree.Location = new System.Drawing.Point(0, 0);
			this.toolBarTree.Name = "toolBarTree";
			this.toolBarTree.ShowToolTips = true;
			this.toolBarTree.Size = new System.Drawing.Size(208, 26);
			this.toolBarTree.TabIndex = 0;
			this.toolBarTree.Wrappable = false;
			this.toolBarTree.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnTreeToolBarButtonClick);
			// 
			// toolAdd
			// 
			this.toolAdd.DropDownMenu = this.contextMenu2;
			this.toolAdd.ImageIndex = 0;
			this.toolAdd.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolAdd.ToolTipText = "New Column";
			// 
			// contextMenu2
			// 
			this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuButton,
            this.menuDropDown,
            this.menuCustom,
            this.menuDash,
            this.menuSeprator});
			// 
			// menuButton
			// 
			this.menuButton.Index = 0;
			this.menuButton.Text = "Button Item";
			this.menuButton.Click += new System.EventHandler(this.OnNewItemClick);
			// 
			// menuDropDown
			// 
			this.menuDropDown.Index = 1;
			this.menuDropDown.Text = "DropDownMenu Item";
			this.menuDropDown.Click += new System.EventHandler(this.OnNewItemClick);
			// 
			// menuCustom
			// 
			this.menuCustom.Index = 2;
			this.menuCustom.Text = "Custom Item";
			this.menuCustom.Click += new System.EventHandler(this.OnNewItemClick);
			// 
			// menuSeprator
			// 
			this.menuSeprator.Index = 4;
			this.menuSeprator.Text = "Separator";
			this.menuSeprator.Click += new System.EventHandler(this.OnNewItemClick);
			// 
			// menuDash
			// 
			this.menuDash.Index = 3;
			this.menuDash.Text = "-";
			// 
			// toolSepratorBelow
			// 
			this.toolSepratorBelow.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolMoveUp
			// 
			this.toolMoveUp.ImageIndex = 1;
			this.toolMoveUp.ToolTipText = "Move Up";
			// 
			// toolMoveDown
			// 
			this.toolMoveDown.ImageIndex = 2;
			this.toolMoveDown.ToolTipText = "Move Down";
			// 
			// toolSepratorDel
			// 
			this.toolSepratorDel.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolDel
			// 
			this.toolDel.ImageIndex = 3;
			this.toolDel.ToolTipText = "Delete";
			// 
			// ToolBarForm
			// 
			this.Controls.Add(this.panClient);
			this.Controls.Add(this.label1);
			this.Name = "ToolBarForm";
			this.Size = new System.Drawing.Size(798, 291);
			this.panClient.ResumeLayout(false);
			this.panProps.ResumeLayout(false);
			this.panGrid.ResumeLayout(false);
			this.panToolBar.ResumeLayout(false);
			this.panHelp.ResumeLayout(false);
			this.panTree.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Null when the host is editing a control other than a toolbar.
		/// </summary>
		private VELTELIX.Web.ToolBar EditedToolBar
		{
			get
			{
				return Host.EditedControl as VELTELIX.Web.ToolBar;
			}
		}

		/// <summary>
		/// Only Text and CommandName feed GetItemText, so only changes to those two properties
		/// rename the selected node.
		/// </summary>
		private void OnPropertyValueChanged(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			Host.IsModified = true;
			if (currentNode != null)
			{
				VELTELIX.Web.ToolBarItem item = this.theGrid.SelectedObject as VELTELIX.Web.ToolBarItem;
				if (item != null)
				{
					string propertyName = e.ChangedItem.PropertyDescriptor.Name;
					if (propertyName == "CommandName" || propertyName == "Text")
					{
						currentNode.Text = this.GetItemText(item);
					}
				}
			}
		}

		/// <summary>
		/// Falls back through Text, then CommandName, then the type name. For example, a Button
		/// with empty Text and CommandName "Save" shows "Save", and with both empty it shows
		/// "Button Item". A separator always shows "-".
		/// </summary>
		private string GetItemText(VELTELIX.Web.ToolBarItem item)
		{
			if (item.Type == VELTELIX.Web.ToolBarItemType.Separator)
			{
				return "-";
			}
			string text = item.Text;
			if (StringUtility.IsNonEmpty(text) == false)
			{
				text = item.CommandName;
			}
			if (StringUtility.IsNonEmpty(text) == false)
			{
				text = item.Type.ToString() + " Item";
			}
			return text;
		}

		private void OnSelectedGridItemChanged(object sender, System.Windows.Forms.SelectedGridItemChangedEventArgs e)
		{
			this.OnGridSelectionChanged(sender, e, txtToolBarHelp, lkPropHelp);
		}

		/// <summary>
		/// When the parent grid item has a value, that value owns the property and is reset.
		/// Otherwise the grid's selected object is used. Failures during the reset are ignored.
		/// </summary>
		private void OnResetClick(object sender, System.EventArgs e)
		{
			System.Windows.Forms.GridItem gridItem = theGrid.SelectedGridItem;
			object target = theGrid.SelectedObject;
			if (gridItem == null || gridItem.Parent == null || gridItem.PropertyDescriptor == null)
			{
				return;
			}
			if (gridItem.Parent != null && gridItem.Parent.Value != null)
			{
				target = gridItem.Parent.Value;
			}
			if (gridItem != null && gridItem.PropertyDescriptor.CanResetValue(target))
			{
				try
				{
					gridItem.PropertyDescriptor.ResetValue(target);
					theGrid.Refresh();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The two sort buttons are kept mutually exclusive. RefreshState also calls this with a
		/// null sender to force alphabetical sort.
		/// </summary>
		private void OnGridToolBarButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == toolAlpha)
			{
				toolAlpha.Pushed = true;
				toolCategorized.Pushed = false;
				SetPropertySort(theGrid, System.Windows.Forms.PropertySort.Alphabetical);
			}
			else if (e.Button == toolCategorized)
			{
				toolAlpha.Pushed = false;
				toolCategorized.Pushed = true;
				SetPropertySort(theGrid, System.Windows.Forms.PropertySort.Categorized);
			}
			else if (e.Button == toolToCSSID)
			{
				ConvertToCssClass();
				theGrid.Refresh();
			}
		}

		/// <summary>
		/// Tag holds a topic name, which is turned into a page name by adding ".html". When Tag is
		/// unset, nothing happens.
		/// </summary>
		private void OnHelpLinkClick(object sender, System.EventArgs e)
		{
			if (lkPropHelp.Tag != null)
			{
				HelpLauncher.ShowHelpTopic(this, lkPropHelp.Tag + ".html", "Reference");
			}
		}

		/// <summary>
		/// A node counts as its own descendant, so passing the ancestor itself returns true.
		/// </summary>
		private bool IsDescendantOf(System.Windows.Forms.TreeNode node, System.Windows.Forms.TreeNode ancestor)
		{
			while (node != null)
			{
				if (node == ancestor)
				{
					return true;
				}
				node = node.Parent;
			}
			return false;
		}

		/// <summary>
		/// The root has depth 0, the two group nodes have depth 1, and items have depth 2. The node
		/// must not be null.
		/// </summary>
		private int GetDepth(System.Windows.Forms.TreeNode node)
		{
			int depth = 0;
			while (node.Parent != null)
			{
				node = node.Parent;
				depth++;
			}
			return depth;
		}

		/// <summary>
		/// The event argument is ignored and the current SelectedNode is read instead, so
		/// OnTreeToolBarButtonClick can call this with null. Group nodes clear the grid. For items,
		/// Move Up is off at index 0 and Move Down is off at the last index.
		/// </summary>
		private void OnTreeAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (updatingTree)
			{
				selectionChanged = true;
				return;
			}
			System.Windows.Forms.TreeNode node = theTree.SelectedNode;
			toolAlpha.Enabled = toolCategorized.Enabled = false;
			toolDel.Enabled = toolMoveUp.Enabled = toolMoveDown.Enabled = false;
			ClipboardState.CanPaste = false;
			if (node != null)
			{
				if (node == rootNode)
				{
					toolAlpha.Enabled = toolCategorized.Enabled = true;
					theGrid.SelectedObject = node.Tag;
				}
				else if (GetDepth(node) > 1)
				{
					toolAlpha.Enabled = toolCategorized.Enabled = true;
					theGrid.SelectedObject = node.Tag;
					toolDel.Enabled = true;
					toolMoveUp.Enabled = (node.Index > 0);
					toolMoveDown.Enabled = (node.Index < (node.Parent.Nodes.Count - 1));
				}
				else
				{
					theGrid.SelectedObject = null;
				}
			}
			currentNode = node;
		}

		/// <summary>
		/// Every action removes the item and its node first, then reinserts them at the adjusted
		/// index. For example, with three items, moving index 1 down makes the count 2 and the
		/// index 2, so the item ends up last. Deleting sets the index to -1, which skips the
		/// reinsert, and selects the sibling that has moved into the same position, or none if the
		/// deleted node was last. Only nodes directly under the two group nodes are handled.
		/// </summary>
		private void OnTreeToolBarButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == toolAdd)
			{
				System.Windows.Forms.MessageBox.Show(this, "Please select an item type from the drop down menu.", "New Item", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return;
			}
			System.Windows.Forms.TreeNode node = theTree.SelectedNode;
			System.Windows.Forms.TreeNode parent = node.Parent;
			if (parent != itemsNode && parent != templatesNode)
			{
				return;
			}
			// Removing and inserting nodes fires AfterSelect, which is deferred by this flag.
			updatingTree = true;
			selectionChanged = false;
			VELTELIX.Web.ToolBarItemCollection items = parent == itemsNode ? this.EditedToolBar.Items : this.EditedToolBar.ItemTemplates;
			int index = node.Index;
			VELTELIX.Web.ToolBarItem item = (VELTELIX.Web.ToolBarItem)node.Tag;
			((System.Collections.IList)items).Remove(item);
			node.Remove();
			System.Windows.Forms.TreeNode next = node;
			if (e.Button == toolMoveUp)
			{
				if (--index < 0)
				{
					index = 0;
				}
			}
			else if (e.Button == toolMoveDown)
			{
				if (++index > parent.Nodes.Count)
				{
					index = parent.Nodes.Count;
				}
			}
			else if (e.Button == toolDel)
			{
				next = (index <= (parent.Nodes.Count - 1)) ? parent.Nodes[index] : null;
				index = -1;
			}
			if (index >= 0)
			{
				((System.Collections.IList)items).Insert(index, item);
				parent.Nodes.Insert(index, node);
			}
			if (next != null)
			{
				theTree.SelectedNode = next;
			}
			updatingTree = false;
			// Replays AfterSelect once so the grid and buttons match the final selection.
			if (selectionChanged)
			{
				this.OnTreeAfterSelect(this, null);
			}
		}

		/// <summary>
		/// The order of the images matters: Add is 0, Up 1, Down 2, Delete 3, Categorized 4,
		/// Alphabetic 5 and To CSS Class 6, matching the ImageIndex values on the buttons.
		/// </summary>
		public override void UpdateTitle()
		{
			base.UpdateTitle();
			imageList = new System.Windows.Forms.ImageList(components);
			imageList.ImageSize = new System.Drawing.Size(16, 16);
			imageList.TransparentColor = System.Drawing.Color.White;
			imageList.Images.Add(LoadBitmap("EO.Web.Design.Images.Add.bmp"));
			imageList.Images.Add(LoadBitmap("EO.Web.Design.Images.Up.bmp"));
			imageList.Images.Add(LoadBitmap("EO.Web.Design.Images.Down.bmp"));
			imageList.Images.Add(LoadBitmap("EO.Web.Design.Images.Delete.bmp"));
			imageList.Images.Add(LoadBitmap("EO.Web.Design.Images.GridSortCatego.bmp"));
			imageList.Images.Add(LoadBitmap("EO.Web.Design.Images.GridSortAlpha.bmp"));
			imageList.Images.Add(LoadBitmap("EO.Web.Design.Images.ToCssClass.bmp"));
			toolBarTree.ImageList = imageList;
			toolBarGrid.ImageList = imageList;
			NativeMethods.SendItemCommand(toolBarGrid.Handle, 0, 24);
			NativeMethods.SendItemCommand(toolBarGrid.Handle, 1, 24);
			theGrid.CommandsVisibleIfAvailable = false;
		}

		/// <summary>
		/// The item type comes from the menu text prefix. The new item goes to Items when nothing
		/// is selected or the selection is in the Items branch. Otherwise, including when the root
		/// is selected, it goes to the templates. Selecting the new node shows it in the grid.
		/// </summary>
		private void OnNewItemClick(object sender, System.EventArgs e)
		{
			VELTELIX.Web.ToolBarItem item = new VELTELIX.Web.ToolBarItem();
			System.Windows.Forms.MenuItem menuItem = (System.Windows.Forms.MenuItem)sender;
			if (menuItem.Text.StartsWith("Button"))
			{
				item.Type = VELTELIX.Web.ToolBarItemType.Button;
			}
            else if (menuItem.Text.StartsWith("DropDownMenu"))
			{
				item.Type = VELTELIX.Web.ToolBarItemType.DropDownMenu;
			}
            else if (menuItem.Text.StartsWith("Custom"))
			{
				item.Type = VELTELIX.Web.ToolBarItemType.Custom;
			}
            else if (menuItem.Text.StartsWith("Separator"))
			{
				item.Type = VELTELIX.Web.ToolBarItemType.Separator;
			}
            System.Windows.Forms.TreeNode node = theTree.SelectedNode;
			if (node == null || IsDescendantOf(node, itemsNode) || node == itemsNode)
			{
				EditedToolBar.Items.Add(item);
				node = itemsNode.Nodes.Add(GetItemText(item));
			}
            else
			{
				EditedToolBar.ItemTemplates.Add(item);
				node = templatesNode.Nodes.Add(GetItemText(item));
			}
            node.Tag = item;
			theTree.SelectedNode = node;
		}

		/// <summary>
		/// The template prompt appears only when the toolbar has no skin ID and is not ready.
		/// Answering Yes defers the tab switch with BeginInvoke and returns before loading the
		/// tree, so treeLoaded stays false and a later refresh loads it. All other paths end by
		/// switching to alphabetical sort.
		/// </summary>
		public override void RefreshState()
		{
			base.RefreshState();
			this.AttachGridSite(theGrid);
			if (Tag is bool)
			{
				if ((bool)Tag)
				{
					Tag = null;
					treeLoaded = false;
				}
			}
			if (treeLoaded == false)
			{
				VELTELIX.Web.ToolBar toolBar = EditedToolBar;
				if (toolBar != null)
				{
					if (toolBar.ControlSkinID == null || toolBar.ControlSkinID == string.Empty)
					{
						if (((AppearanceSettings)EditedToolBar).IsReady == false)
						{
							if (templatePromptShown == false)
							{
								string message = Translate("This {0} does not have any style settings, do you want to start the {0} from a built-in template?");
								templatePromptShown = true;
								if (MessageBoxes.NativeMethods.MessageBox(Host.Handle, message, Host.Text, MessageBoxes.NativeMethods.ButtonsYesNo | MessageBoxes.NativeMethods.IconQuestion) == MessageBoxes.NativeMethods.ResultYes)
								{
									BeginInvoke(new EventHandler(OnStartFromTemplate), new object[] { null, null });
									return;
								}
							}
						}
					}
					this.LoadTree();
					treeLoaded = true;
				}
			}
			this.OnGridToolBarButtonClick(null, new System.Windows.Forms.ToolBarButtonClickEventArgs(toolAlpha));
		}

		private void OnStartFromTemplate(object sender, System.EventArgs e)
		{
			this.Host.SelectTab("tabSkin", true);
		}

		/// <summary>
		/// The host must be editing a toolbar. Templates are added before Items, so they appear
		/// first, and selecting the root puts the toolbar itself in the grid.
		/// </summary>
		private void LoadTree()
		{
			theGrid.SelectedObject = null;
			theTree.Nodes.Clear();
			VELTELIX.Web.ToolBar toolBar = Host.EditedControl as VELTELIX.Web.ToolBar;
			rootNode = theTree.Nodes.Add("ToolBar");
			templatesNode = rootNode.Nodes.Add("Item Templates");
			itemsNode = rootNode.Nodes.Add("Items");
			rootNode.Tag = toolBar;
			foreach (VELTELIX.Web.ToolBarItem template in toolBar.ItemTemplates)
			{
				templatesNode.Nodes.Add(GetItemText(template)).Tag = template;
			}
			foreach (VELTELIX.Web.ToolBarItem item in toolBar.Items)
			{
				itemsNode.Nodes.Add(GetItemText(item)).Tag = item;
			}
			theTree.ExpandAll();
			theTree.SelectedNode = rootNode;
		}
	}
}

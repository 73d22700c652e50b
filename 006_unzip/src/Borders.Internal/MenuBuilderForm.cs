using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Borders.Internal
{
    /// <summary>
    /// Main page of the navigator builder (Menu, SlideMenu, TabStrip, TreeView): the item tree of the
    /// navigator, a property grid for the navigator or the selected item, and the preview.
    /// </summary>
    internal class MenuBuilderForm : DesignerBaseControl
    {
        private System.Windows.Forms.TreeView tvItems;
        private PropertyGrid theGrid;
        private Panel panPreview;
        private Button btnAdd;
        private Button btnAddChild;
        private Button btnDelete;
        private Label lblHint;
        private IDisposable previewHandle;

        public MenuBuilderForm()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.tvItems = new System.Windows.Forms.TreeView();
            this.theGrid = new PropertyGrid();
            this.panPreview = new Panel();
            this.btnAdd = new Button();
            this.btnAddChild = new Button();
            this.btnDelete = new Button();
            this.lblHint = new Label();
            this.SuspendLayout();
            this.lblHint.Location = new System.Drawing.Point(8, 4);
            this.lblHint.Size = new System.Drawing.Size(560, 20);
            this.lblHint.Text = "Build the {0}'s items on the left; select the {0} or an item to edit its properties.";
            this.tvItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.tvItems.HideSelection = false;
            this.tvItems.Location = new System.Drawing.Point(8, 28);
            this.tvItems.Size = new System.Drawing.Size(180, 212);
            this.tvItems.AfterSelect += new TreeViewEventHandler(this.tvItems_AfterSelect);
            this.btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnAdd.Location = new System.Drawing.Point(8, 246);
            this.btnAdd.Size = new System.Drawing.Size(56, 23);
            this.btnAdd.Text = "&Add";
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnAddChild.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnAddChild.Location = new System.Drawing.Point(68, 246);
            this.btnAddChild.Size = new System.Drawing.Size(60, 23);
            this.btnAddChild.Text = "C&hild";
            this.btnAddChild.Click += new EventHandler(this.btnAddChild_Click);
            this.btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnDelete.Location = new System.Drawing.Point(132, 246);
            this.btnDelete.Size = new System.Drawing.Size(56, 23);
            this.btnDelete.Text = "&Delete";
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.theGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.theGrid.HelpVisible = false;
            this.theGrid.ToolbarVisible = false;
            this.theGrid.Location = new System.Drawing.Point(196, 28);
            this.theGrid.Size = new System.Drawing.Size(220, 241);
            this.theGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.theGrid_PropertyValueChanged);
            this.panPreview.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panPreview.BorderStyle = BorderStyle.FixedSingle;
            this.panPreview.Location = new System.Drawing.Point(424, 28);
            this.panPreview.Size = new System.Drawing.Size(144, 241);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.tvItems);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnAddChild);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.theGrid);
            this.Controls.Add(this.panPreview);
            this.Name = "MenuBuilderForm";
            this.Size = new System.Drawing.Size(576, 276);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.previewHandle != null)
                this.previewHandle.Dispose();
            base.Dispose(disposing);
        }

        private NavigatorBuilderForm Builder
        {
            get { return NavigatorBuilderForm.FindBuilder(this); }
        }

        public override void UpdateTitle()
        {
            base.UpdateTitle();
            this.lblHint.Text = this.Translate(this.lblHint.Text);
            this.previewHandle = DesignHost.Instance.CreatePreview(this.panPreview);
        }

        public override void RefreshState()
        {
            base.RefreshState();
            this.LoadItems();
            this.theGrid.SelectedObject = this.EditedControl;
            this.AttachGridSite(this.theGrid);
            this.UpdatePreview();
        }

        private void UpdatePreview()
        {
            if (this.EditedControl != null)
                DesignHost.Instance.UpdatePreview(this.previewHandle, this.EditedControl, this.Host.PreviewOptions);
        }

        private void LoadItems()
        {
            this.tvItems.BeginUpdate();
            this.tvItems.Nodes.Clear();
            if (this.EditedControl != null)
                this.AddNodes(this.tvItems.Nodes, this.Builder.NavigatorModel.Items3);
            this.tvItems.ExpandAll();
            this.tvItems.EndUpdate();
        }

        private void AddNodes(TreeNodeCollection nodes, IList items)
        {
            foreach (VELTELIX.Web.NavigationItem item in items)
            {
                System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode(GetItemText(item));
                node.Tag = item;
                nodes.Add(node);
                this.AddNodes(node.Nodes, item.SubItems2);
            }
        }

        private static string GetItemText(VELTELIX.Web.NavigationItem item)
        {
            PropertyDescriptor text = TypeDescriptor.GetProperties(item)["Text"];
            object value = text == null ? null : text.GetValue(item);
            string s = value == null ? null : value.ToString();
            return string.IsNullOrEmpty(s) ? "(" + item.GetType().Name + ")" : s;
        }

        /// <summary>Creates an item of the kind the navigator holds.</summary>
        private VELTELIX.Web.NavigationItem CreateItem(IList siblings)
        {
            VELTELIX.Web.NavigationItem item;
            if (siblings.Count > 0)
                item = (VELTELIX.Web.NavigationItem)Activator.CreateInstance(siblings[0].GetType());
            else if (this.Builder.Kind == ControlKind.TreeView)
                item = new VELTELIX.Web.TreeNode();
            else if (this.Builder.Kind == ControlKind.TabStrip)
                item = new VELTELIX.Web.TabItem();
            else
                item = new VELTELIX.Web.MenuItem();
            PropertyDescriptor text = TypeDescriptor.GetProperties(item)["Text"];
            if (text != null && text.PropertyType == typeof(string))
                text.SetValue(item, "New Item " + (siblings.Count + 1));
            return item;
        }

        /// <summary>Adds an item after the existing ones (to the selected item's children when asChild).</summary>
        public VELTELIX.Web.NavigationItem AddItem(bool asChild)
        {
            VELTELIX.Web.NavigationItem selected = this.tvItems.SelectedNode == null ? null : (VELTELIX.Web.NavigationItem)this.tvItems.SelectedNode.Tag;
            IList siblings = asChild && selected != null ? (IList)selected.SubItems2 : this.Builder.NavigatorModel.Items3;
            VELTELIX.Web.NavigationItem item = this.CreateItem(siblings);
            siblings.Add(item);
            this.Host.IsModified = true;
            this.LoadItems();
            this.SelectItem(this.tvItems.Nodes, item);
            this.UpdatePreview();
            return item;
        }

        private void SelectItem(TreeNodeCollection nodes, VELTELIX.Web.NavigationItem item)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (node.Tag == item)
                {
                    this.tvItems.SelectedNode = node;
                    return;
                }
                this.SelectItem(node.Nodes, item);
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            this.AddItem(false);
        }

        private void btnAddChild_Click(object sender, EventArgs e)
        {
            this.AddItem(true);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeNode node = this.tvItems.SelectedNode;
            if (node == null)
                return;
            IList siblings = node.Parent == null ? (IList)this.Builder.NavigatorModel.Items3 : ((VELTELIX.Web.NavigationItem)node.Parent.Tag).SubItems2;
            siblings.Remove(node.Tag);
            this.Host.IsModified = true;
            this.LoadItems();
            this.theGrid.SelectedObject = this.EditedControl;
            this.UpdatePreview();
        }

        private void tvItems_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.theGrid.SelectedObject = e.Node == null ? (object)this.EditedControl : e.Node.Tag;
        }

        private void theGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            this.Host.IsModified = true;
            if (this.tvItems.SelectedNode != null)
                this.tvItems.SelectedNode.Text = GetItemText((VELTELIX.Web.NavigationItem)this.tvItems.SelectedNode.Tag);
            this.UpdatePreview();
        }
    }
}

using System;
using System.Windows.Forms;

namespace Borders.Internal
{
    /// <summary>
    /// Main page of the Grid builder: the grid's properties, its column editors (Edit Columns / Edit
    /// Column Templates open GridColumnsForm) and the preview.
    /// </summary>
    internal class GridEditorForm : DesignerBaseControl
    {
        private PropertyGrid theGrid;
        private Panel panPreview;
        private Button btnColumns;
        private Button btnTemplates;
        private IDisposable previewHandle;

        public GridEditorForm()
        {
            this.theGrid = new PropertyGrid();
            this.panPreview = new Panel();
            this.btnColumns = new Button();
            this.btnTemplates = new Button();
            this.SuspendLayout();
            this.btnColumns.Location = new System.Drawing.Point(8, 4);
            this.btnColumns.Size = new System.Drawing.Size(140, 23);
            this.btnColumns.Text = "Edit &Columns...";
            this.btnColumns.Click += new EventHandler(this.btnColumns_Click);
            this.btnTemplates.Location = new System.Drawing.Point(156, 4);
            this.btnTemplates.Size = new System.Drawing.Size(160, 23);
            this.btnTemplates.Text = "Edit Column &Templates...";
            this.btnTemplates.Click += new EventHandler(this.btnTemplates_Click);
            this.theGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.theGrid.HelpVisible = false;
            this.theGrid.ToolbarVisible = false;
            this.theGrid.Location = new System.Drawing.Point(8, 32);
            this.theGrid.Size = new System.Drawing.Size(240, 236);
            this.theGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.theGrid_PropertyValueChanged);
            this.panPreview.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panPreview.BorderStyle = BorderStyle.FixedSingle;
            this.panPreview.Location = new System.Drawing.Point(256, 32);
            this.panPreview.Size = new System.Drawing.Size(312, 236);
            this.Controls.Add(this.btnColumns);
            this.Controls.Add(this.btnTemplates);
            this.Controls.Add(this.theGrid);
            this.Controls.Add(this.panPreview);
            this.Name = "GridEditorForm";
            this.Size = new System.Drawing.Size(576, 276);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.previewHandle != null)
                this.previewHandle.Dispose();
            base.Dispose(disposing);
        }

        private VELTELIX.Web.Grid Grid
        {
            get { return (VELTELIX.Web.Grid)this.EditedControl; }
        }

        public override void UpdateTitle()
        {
            base.UpdateTitle();
            this.previewHandle = DesignHost.Instance.CreatePreview(this.panPreview);
        }

        public override void RefreshState()
        {
            base.RefreshState();
            this.theGrid.SelectedObject = this.EditedControl;
            this.AttachGridSite(this.theGrid);
            this.UpdatePreview();
        }

        private void UpdatePreview()
        {
            if (this.EditedControl != null)
                DesignHost.Instance.UpdatePreview(this.previewHandle, this.EditedControl, this.Host.PreviewOptions);
        }

        /// <summary>Edits a copy of the columns (or column templates) and keeps it when the form says OK.</summary>
        private void EditColumns(bool templates)
        {
            VELTELIX.Web.GridColumnCollection target = templates ? this.Grid.ColumnTemplates : this.Grid.Columns;
            VELTELIX.Web.GridColumnCollection copy = (VELTELIX.Web.GridColumnCollection)((CollectionCloner)target).GetStyle();
            using (GridColumnsForm form = new GridColumnsForm(this.Grid.Site, -1))
            {
                form.Columns = copy;
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            target.Clear();
            foreach (VELTELIX.Web.GridColumn column in copy)
                target.Add(column);
            this.Host.IsModified = true;
            this.theGrid.Refresh();
            this.UpdatePreview();
        }

        private void btnColumns_Click(object sender, EventArgs e)
        {
            this.EditColumns(false);
        }

        private void btnTemplates_Click(object sender, EventArgs e)
        {
            this.EditColumns(true);
        }

        private void theGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            this.Host.IsModified = true;
            this.UpdatePreview();
        }
    }
}

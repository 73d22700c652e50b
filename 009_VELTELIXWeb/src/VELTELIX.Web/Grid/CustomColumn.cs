using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
namespace VELTELIX.Web
{
    public class CustomColumn : GridColumn
    {
        #region CustomColumn specific properties

        private ITemplate _editorTemplate;
        private bool _editorCreated;

        /// <summary>
        /// Gets or sets the template for editing in a CustomColumn.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [TemplateContainer(typeof(Grid))]
        [Description("Gets or sets the template for editing in a CustomColumn.")]
        public ITemplate EditorTemplate
        {
            get { return _editorTemplate; }
            set
            {
                _editorTemplate = value;
                this._editorCreated = false;
            }
        }

        /// <summary>
        /// Gets an instance of the editor control created based on <see cref="VELTELIX.Web.CustomColumn.EditorTemplate"/>
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets an instance of the editor control created based on EditorTemplate.")]
        public System.Web.UI.Control EditorInstance
        {
            get
            {
                System.Web.UI.Control ctrl = base.GetContainer();
                if (!this._editorCreated)
                {
                    ctrl.Controls.Clear();
                    if (_editorTemplate != null)
                    {
                        _editorTemplate.InstantiateIn(ctrl);
                    }
                    this._editorCreated = true;
                }
                return ctrl;
            }
        }

        /// <summary>
        /// Gets or sets the name of a client side JavaScript function to be called to get the HTML text to be displayed in a cell.
        /// </summary>
        [DefaultValue(null), Description("Gets or sets the name of a client side JavaScript function to be called to get the HTML text to be displayed in a cell.")]
        public string ClientSideGetText
        {
            get { return App.Internal.SerializableStateBag.GetString(this.WriteBag(true), 25, null); }
            set { this.WriteBag(false).SetString(25, value, null); }
        }

        #endregion

        public CustomColumn():base(App.Internal.Level2.Custom, true)
        {
            
        }

        /// <summary>
        /// Use EditorInstance instead to get the created control instance.
        /// </summary>
        protected internal override System.Web.UI.Control GetContainer()
        {
            return EditorInstance;
        }

        protected override void CopyFrom(GridColumn source)
        {
            base.CopyFrom(source);
            CustomColumn column = (CustomColumn)source;
            this._editorTemplate = column._editorTemplate;
            this._editorCreated = column._editorCreated;
            this.ClientSideGetText = column.ClientSideGetText;
        }

        internal override void BindGrid(Grid grid)
        {
            base.BindGrid(grid);
            if (this.Key >= 0)
            {
                _editorCreated = true;
            }
        }
    }
}

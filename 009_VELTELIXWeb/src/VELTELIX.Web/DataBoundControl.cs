/*
 * Decides whether and when a control binds to data. OnInit subscribes to Page.PreLoad. On a first
 * request, or when view state is disabled, that handler marks the control as needing a bind.
 * DataBindIfNeeded then binds only if a DataSource or DataSourceID is present and the ID was not
 * just cleared. SelectData resolves DataSourceID to an IDataSource control and selects its default
 * view, and the callback assigns the result as DataSource and rebinds. OnDataBinding resets the
 * three tracking flags once a bind has run.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
namespace VELTELIX.Web{
public abstract class DataBoundControl : global::VELTELIX.Web.WebControl
{
	Object dataSource;
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public virtual Object DataSource { get{return dataSource;} set{dataSource=value;if(value!=null)this.dataSourceCleared=false;} }
	[Description("Gets or sets the ID of this navigation control's data source object.")]
	[Category("Data")]
	[DefaultValue("")]
	[IDReferenceProperty(typeof(System.Web.UI.HierarchicalDataSourceControl))]
	[TypeConverter(typeof(System.Web.UI.Design.WebControls.DataSourceIDConverter))]
	public virtual String DataSourceID { get{String __id=(String)this.ViewState["_data_source_id"];if(__id==null)__id=string.Empty; return __id;} set{if (string.IsNullOrEmpty(value)) { if (!string.IsNullOrEmpty(this.DataSourceID)) { this.dataSourceCleared = true; } } this.ViewState["_data_source_id"]=value;} }
	internal Object dataItem;
	bool requiresDataBinding;
	bool dataBound;
	bool dataSourceCleared;
	bool selecting;
	protected DataBoundControl(HtmlTextWriterTag tag,System.Type implType):base(tag,implType){}
protected override void OnInit(EventArgs e)
{
	base.OnInit(e);
	if(this.Page!=null){this.Page.PreLoad+=new EventHandler(PageOnPreLoad);}
}
void PageOnPreLoad(Object sender,EventArgs e)
{
	if(this.Page!=null)
	{
		// Unsubscribing makes the handler run once per page instance.
		this.Page.PreLoad-=new EventHandler(PageOnPreLoad);
		// Example: on a postback with view state enabled, requiresDataBinding stays false and
		// DataBindIfNeeded does nothing.
		if(!this.dataBound)
		if(!this.Page.IsPostBack||!this.IsViewStateEnabled)
		this.requiresDataBinding=true;
	}
}
	protected void DataBindIfNeeded()
	{
		if(!this.requiresDataBinding)
		return;
		if(!ShouldDataBind())return;
		this.DataBind();
	}
	protected virtual bool HasDataSource()
	{
		if(DataSource!=null || !string.IsNullOrEmpty(this.DataSourceID))
			return true;
		return false;
	}
protected bool ShouldDataBind()
{
	if(!HasDataSource())
		return false;
	if(this.dataSourceCleared)
		return false;
	return true;
}
	protected virtual void OnBeforeDataBind()
	{
	}
	protected virtual void OnAfterDataBind()
	{
	}
protected bool IsDataSourceSelecting{get{return this.selecting;}}
	protected void SelectData()
	{
		System.Web.UI.Control control=FindDataSourceControl();
		IDataSource source=control as IDataSource;
		if(source!=null)
		{
			// An empty view name asks the data source for its default view.
			DataSourceView view=source.GetView(string.Empty);
			view.Select(DataSourceSelectArguments.Empty,new DataSourceViewSelectCallback(OnDataSelected));
		}
	}
protected override void OnDataBinding(EventArgs e)
{
	base.OnDataBinding(e);
	if(!ShouldDataBind())return;
	OnBeforeDataBind();
	// Child view state is cleared before the subclass hook runs. Setting ChildControlsCreated
	// afterwards keeps CreateChildControls from rebuilding over the children made during binding.
	this.ClearChildViewState();
	OnAfterDataBind();
	this.ChildControlsCreated=true;
	// Tracking starts here so later changes to the bound state are saved in view state.
	TrackViewState();
	dataBound=true;
	requiresDataBinding=false;
	dataSourceCleared=false;
}
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public Object DataItem{get{return this.dataItem;}}
	protected System.Web.UI.Control FindDataSourceControl()
	{
		string id=this.DataSourceID;
		// An empty DataSourceID returns null, so SelectData then selects nothing.
		if (id.Length != 0)
		{
			System.Web.UI.Control control=Control.FindInNamingContainer(this,id);
			if(control==null){
				throw new HttpException(string.Format("The DataSourceID of '{0}' must be the ID of a data source control.  A control with ID '{1}' could not be found.",this.ID,id));
			}
			return control;
		}
		return null;
	}
	protected bool IsDataBound{get{return this.dataBound;}}
	void OnDataSelected(System.Collections.IEnumerable data)
	{
		this.DataSource=data;
		// The flag is true only for the duration of this DataBind, so code reading
		// IsDataSourceSelecting can tell the bind came from a data source select. The finally
		// block clears it even if DataBind throws.
		this.selecting=true;
		try
		{
			this.DataBind();
		}
		finally
		{
			this.selecting=false;
		}
	}
}}

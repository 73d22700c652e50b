/*
 * Renders a templated panel as a table whose single cell holds the control's id text, the
 * instantiated content template and the lifecycle CSS text. Child controls come only from
 * ContentTemplate. They are built in OnInit and rebuilt whenever the template is replaced. At
 * design time GetFallbackContent renders the body of a preview copy into a string instead of
 * rendering this instance.
 */
using System;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using App.Internal;
namespace VELTELIX.Web{
/// <summary>
/// ControlFrame is a panel with image based frame.
/// </summary>
[Designer(typeof(ControlFrameDesigner))]
[ToolboxData("<{0}:ControlFrame runat=server></{0}:ControlFrame>")]
[ToolboxBitmap(typeof(ControlFrame),"ControlFrame.bmp")]
[ParseChildren(true)]
[PersistChildren(false)]
[Description("ControlFrame creates an image based frame.")]
public class ControlFrame : global::VELTELIX.Web.WebControl ,INamingContainer
{
	ITemplate contentTemplate;
	public ControlFrame():base(HtmlTextWriterTag.Table,typeof(IStyledRenderer))
	{
	}
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[Browsable(false)]
	[Description("Gets or sets the template for the content area.")]
	[TemplateInstance(TemplateInstance.Single)]
	[TemplateContainer(typeof(ControlFrame))]
	public ITemplate ContentTemplate
	{
		get { return contentTemplate; }
		// Resetting ChildControlsCreated makes the next EnsureChildControls call
		// CreateChildControls again, so a newly assigned template replaces the controls built from
		// the old one.
		set { contentTemplate=value;this.ChildControlsCreated=false; }
	}
	protected override void OnInit(EventArgs e)
	{
		base.OnInit (e);
		// Building the children during Init lets the template's controls exist before the page
		// loads view state and processes postback data for them.
		this.EnsureChildControls();
	}
	protected override void CreateChildControls()
	{
		// Clearing first stops repeated creation from stacking a second copy of the template. With
		// a null template the frame has no children.
		this.Controls.Clear();
		if(contentTemplate!=null)
		{
			contentTemplate.InstantiateIn(this);
		}
	}
	protected internal override string GetFallbackContent()
	{
		// The preview copy comes from the active render host and gets this control's style and id.
		// Its design mode is refreshed and its children are built before only its body is rendered
		// to the string.
		ControlFrame frame=(ControlFrame)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
		CopyStyleAndId(this,frame);
		frame.UpdateDesignMode();frame.EnsureChildControls();
		StringBuilder sb=new StringBuilder();
		StringWriter sw=new StringWriter(sb);
		HtmlTextWriter writer=new HtmlTextWriter(sw);
		frame.RenderBody(writer);writer.Flush();sw.Flush();
		return sb.ToString();
	}
	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender (e);
		GetLifecycle().Validate();
	}
	protected override void RenderBody(HtmlTextWriter output)
	{
		// the frame element: the control's own table (its id and style) around the image frame and the content
		RenderBeginTag(output);
		// Inside the one cell the order is fixed: id text, then the child controls, then the CSS
		// text from the lifecycle.
		output.Write("<tr><td>");
		output.Write(GetLifecycle().GetId());
		this.RenderChildren(output);
		output.Write(GetLifecycle().GetCssText());
		output.Write("</td></tr>");
		RenderEndTag(output);
	}
}
}

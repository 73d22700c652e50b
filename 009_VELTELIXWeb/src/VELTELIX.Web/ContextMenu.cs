using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;
using App.Internal;

#pragma warning disable 1591

namespace VELTELIX.Web
{
	/// <summary>
	/// ContextMenu class offers a menu that is bound to an HTML element on the page that it belongs
	/// to.  This element can be any HTML element as long as it has a unique id.  When user right clicks
	/// this bound-element, the menu will be activated (appear).
	/// </summary>
	[ToolboxData("<{0}:ContextMenu runat=\"server\" Width=\"160px\"></{0}:ContextMenu>")]
	[Description("ContextMenu offers element-bound context menu that can be activated by right mouse click or code.")]
	[ToolboxBitmap(typeof(ContextMenu),"ContextMenu.bmp")]
	[Designer(typeof(NavigatorDesigner))]
	[DefaultEvent("ItemClick")]
	public class ContextMenu:Menu
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public ContextMenu()
		{
		}

		/// <summary>
		/// Gets or sets the ID of the html element that the context menu is bound to. Page element can
		/// be any visible html element as long as it has unique ID.
		/// </summary>
		public virtual string ContextControlID
		{
			get { return ContextControlKey; }
			set { ContextControlKey=value; }
		}

		/// <summary>
		/// Gets the orientation of top group of this context menu.
		/// </summary>
		protected override Orientation GetDefaultOrientation()
		{
			return Orientation.Vertical; 
		}
		/// <summary>
		/// Add attribute before render.
		/// </summary>
		protected override void RenderControlContent(HtmlTextWriter writer, bool visibleInitially)
		{
			base.RenderControlContent(writer, visibleInitially);

			if(!IsRuntimeActive())
				if(!visibleInitially)
				{
					writer.AddStyleAttribute("display", "none");
					writer.AddStyleAttribute("position", "absolute");
				}
		}
	}

	/// <summary>
	/// PageContextMenu is a ContextMenu that is bound to whole HTML document.
	/// PageContextMenu has same members as Menu and ContextMenu.
	/// </summary>
	[ToolboxData("<{0}:PageContextMenu runat=\"server\" Width=\"160px\"></{0}:PageContextMenu>")]
	[Description("ContextMenu offers context menu for the whole page that can be activated by right mouse click.")]
	[ToolboxBitmap(typeof(PageContextMenu),"PageContextMenu.bmp")]
	public class PageContextMenu:ContextMenu
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public PageContextMenu() : base()
		{
			ContextControlKey = "<body>";
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string ContextControlID
		{
			get { return base.ContextControlID; }
			set {}
		}
	}
}

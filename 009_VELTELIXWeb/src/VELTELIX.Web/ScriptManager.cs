using System;
using System.Web;
using System.Drawing;
using System.Drawing.Design;
using System.Security;
using System.Security.Cryptography;
using System.Resources;
using System.Xml.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;

namespace VELTELIX.Web
{
	/// <summary>
	/// ScriptManager is used to manage JavaScript that an VELTELIX.Web user interface relies on.
	/// </summary>
	[ToolboxData("<{0}:ScriptManager runat=\"server\"></{0}:ScriptManager>")]
	[ToolboxBitmap(typeof(ScriptManager), "ScriptManager.bmp")]
	[System.ComponentModel.Description("VELTELIX.Web ScriptManager manages client side script for a page that uses one or more VELTELIX.Web Controls.")]
	[PersistChildren(true)]
	[System.Web.UI.ParseChildren(false)]
	[Designer(typeof(App.Internal.ScriptManagerDesigner))]
	public class ScriptManager : Control
	{
			/// <summary>
			/// Initialize a new instance of ScriptManager class
			/// </summary>
		public ScriptManager():base(typeof(App.Internal.IStyledRenderer))
		{
				MarkViewStateChanged();
		}
		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether all JavaScript files should be combined into one.
		/// </summary>
		[DefaultValue(false)]
		[System.ComponentModel.Description("Gets or sets a value indicating whether all JavaScript files should be combined into one.")]
		public bool CombineJSFiles
		{
			get
			{
				Object value=base.ViewState["CombineJS"];
				if(value!=null)
					return (bool)value;
				return false;	
			}
			set
			{
				base.ViewState["CombineJS"]=value;
			}
		}
		#endregion
		#region Protected Methods 

		/// <summary>
		/// Raises the System.Web.UI.Control.Load event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);		
			if(!HasState())
			{
				if(CombineJSFiles)
					GetImplementationState().ClearState();
			}
		}

		/// <summary>
		/// Render to the specified HTML writer
		/// </summary>
		/// <param name="writer"></param>
		protected override void RenderBody(HtmlTextWriter writer)
		{
			UpdateDesignModeFlag();
			if(!HasState())
				GetImplementationState().RenderHeader(writer);
		}
		#endregion
}
}

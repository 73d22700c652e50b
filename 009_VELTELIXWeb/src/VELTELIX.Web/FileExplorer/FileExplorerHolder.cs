using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
namespace VELTELIX.Web
{
	/// <summary>
	/// Interacts with a FileExplorer control in a separate web page to support delay loading of a 
	/// FileExplorer control.
	/// </summary>
	[ToolboxBitmap(typeof(FileExplorer), "FileExplorerHolder.bmp")]
	[Description("Interacts with a FileExplorer control in a separate web page to support delay loading of a FileExplorer control.")]
	[ToolboxData("<{0}:FileExplorerHolder runat=\"server\"></{0}:FileExplorerHolder>")]
	public class FileExplorerHolder : WebControl
	{
		/// <summary>
		/// Initialize a new instance of the FileExplorerHolder class.
		/// </summary>
		public FileExplorerHolder()
			: base(HtmlTextWriterTag.Div, typeof(App.Internal.ISplitRenderer))
		{
		}

		/// <summary>
		/// Gets the URL of the file explorer page that can the file explorer can interact with.
		/// </summary>
		public string Url
		{
			get { return (string)this.ViewState["url"]; }
			set { this.ViewState["url"] = value; }
		}

		internal App.Internal.ISplitRenderer GetLifecycle()
		{
			return (App.Internal.ISplitRenderer)this.GetState();
		}

		/// <summary>
		/// Render the control.
		/// </summary>
		/// <param name="writer"></param>
		protected override void RenderBody(HtmlTextWriter writer)
		{
			this.UpdateDesignMode();
			this.RenderStyleSheet(writer);

			string url = this.Url;
			if (App.Internal.StringHelpers.IsNonEmpty(url))
			{
				if (App.Internal.PathHelper.IsAppRelative(url))
				{
					url = this.ResolveUrl(url);
				}
			}
			if (App.Internal.StringHelpers.IsNonEmpty(url))
			{
				url = string.Format(" src=\"{0}\"", url);
			}
			writer.Write("<iframe style=\"width:{0};height:{1};\" frameborder=\"0\" scrolling=\"no\" id=\"{2}_f\" name=\"{2}_f\"{3}></iframe>", this.Width, this.Height, this.ClientID, url);

			if (!this.HasState() || WebControlBase.IsRuntimeActive())
			{
				this.GetLifecycle().RenderHeader(writer);
				this.GetLifecycle().Render(writer, url);
			}
			this.FireUnload(writer);
		}
	}
}

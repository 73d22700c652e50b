/*
 * Renders a zoom control's markup: a header, a hidden table holding the zoom panel template, then
 * the client script call named "ImageZoom". ConfigureScripts separately adds the control's CSS
 * file and script features. Outside design mode, it also registers a style block defining the
 * zoom-in and zoom-out cursor classes.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace App.Internal
{
	internal class ImageZoomControl : WebControlAdapter,ICaptionRenderer,IStyledRenderer
	{
		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();
			RenderCssFile(Zoom,false);
			AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
			AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
			AddScriptFeature("EEDAF886-DA85-4135-9A5F-A76A3C02E6EA");
			AddScriptFeature("3AB22B1D-6951-4888-A455-14A70FBB10AE");
			
			if(!IsDesignMode())
			{
				string style;
				// The doubled braces are literal CSS braces escaped for string.Format. {0} and {1}
				// become the two cursor image URLs returned by GetStyleName.
				style="<style type=\"text/css\">"+
					".eo_zoom_in_cur {{cursor:url(\"{0}\"),auto;}}\r\n"+
					".eo_zoom_out_cur {{cursor:url(\"{1}\"),auto;}}</style>";
				style=string.Format(style,
					GetStyleName("00104033"),
					GetStyleName("00104034"));
				StyleHelpers.RegisterStyleBlock(HostControl.Page,"eo_image_zoom",style,false,null);
			}
			
		}
		
		
		private VELTELIX.Web.ImageZoom Zoom
		{
			get
			{
				return (VELTELIX.Web.ImageZoom)HostControl;
			}
		}
		
		private void RenderZoomPanel(HtmlTextWriter writer,string idSuffix,string content)
		{
			// The panel starts hidden with display:none. Its id is the ClientID joined to the
			// suffix, for example "Zoom1_zp" when the suffix is "zp".
			writer.Write(
				"<table id=\"{0}_{1}\" style=\"display:none;\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td>"
				,HostControl.ClientID,idSuffix
				);
			
			RenderTemplate(writer,true,Zoom.ZoomPanelTemplate,content);
			writer.Write("</td></tr></table>");
		}
		
		public void Render(System.Web.UI.HtmlTextWriter writer,string content)
		{
			RenderHeader(writer);
			
			RenderZoomPanel(writer,"zp",content);//zoom panel
			
			bool registered;
			registered=mbki(writer);
			
			ClientScripts.RenderControl(this,registered,true,writer,null,null,"ImageZoom",GetScriptBuffer());
		}
	}
}

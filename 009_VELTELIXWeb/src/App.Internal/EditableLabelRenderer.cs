/*
 * Renders an EditableLabel host and applies its postbacks. Render writes the header markup, then
 * the client script for the "EditableLabel" type, inline when mbki(writer) is true. ApplyPostback
 * takes the "v" child of the posted state entry and sends it to the label through IMessageSink.
 */
namespace App.Internal
{
	using System.Web ;
	using System.Web.UI ;
	using System.Web.UI.HtmlControls ;
	using System.Web.UI.WebControls ;
	using System.Xml.XPath ;
	using System.Xml.Xsl ;
	using System.Resources ;
	using System.Security.Permissions ;

	using VELTELIX.Base ;
	using VELTELIX.Base.UI ;
	// (VELTELIX.Base.UI.Design: a namespace of the designer assembly, not used here)
	using VELTELIX.Web ;

	internal class EditableLabelRenderer : WebControlAdapter , IFooterRenderer, IStyledRenderer {
		
		private VELTELIX.Web.EditableLabel LabelControl
		{
			get
			{
				return (VELTELIX.Web.EditableLabel) HostControl ;
			}
		}

		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();
			AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
			AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
			AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97") ;
			AddScriptFeature("FCB78576-04BD-4176-99E0-0719180291E0");
			AddScriptFeature("47519DC0-86F0-4328-ACCB-CFF0498A08D1") ;
			AddScriptFeature("EF99E94C-559D-4B5C-ADF1-968FDD61E5BB");
		}

		public void Render( System.Web.UI.HtmlTextWriter writer )
		{
			RenderHeader( writer ) ;

			bool inline = mbki( writer ) ;
			ClientScripts.RenderControl(
				this , inline
				, true
				, writer
				, null
				, null
				, "EditableLabel"
				, GetScriptBuffer()
			) ;
			
		}

		protected override void ApplyPostback( StateEntry entry )
		{
			string value = string.Empty ;
			// If several children are named "v", the last one wins. If none is present, an empty
			// string is sent.
			foreach( StateEntry prop in entry.Children )
			{
				if( prop.Name == "v" )
				{
					value = prop.Value ;
				}
			}
			((IMessageSink)LabelControl).Send( value ) ;
		}
	}
}

/*
 * Renders a list box control and its client script. ConfigureScripts adds the script features.
 * ApplyPostback hands the posted state value to the list box's filter after the base processing.
 * Render with renderScript false resolves the background image of every style and renders the
 * children. With renderScript true, it renders the children and then emits the "ListBox" script
 * call with a height argument.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;

namespace App.Internal
{
	internal class ListBoxControl : WebControlAdapter,IBorderRenderer,IStyledRenderer
	{
		
		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();
			
			AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
			AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
			
			AddScriptFeature("BE4FC493-3396-4151-BB41-B6BB20E37BCF");
			AddScriptFeature("6BD178B6-ED62-4836-9564-1342A738C5D9");
			AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
			AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
			AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
			AddScriptFeature("CD7F9078-1AAD-471F-9A56-F7BE109CE206");
			
			
		}
		
		
		private VELTELIX.Web.ListBox ListBox
		{
			get
			{
				return (VELTELIX.Web.ListBox)HostControl;
			}
		}
		
		protected override void ApplyPostback(StateEntry entry)
		{
			base.ApplyPostback(entry);
			((IValueSink)ListBox).SetFilter(entry.Value);
		}
		
		public void Render(HtmlTextWriter writer,bool renderScript)
		{
			// Background images are resolved only on the non-script pass, before the children
			// render.
			if(!renderScript)
			{
				VELTELIX.Web.ListBox listBox;
				listBox=ListBox;
				ResolveBackgroundImage(listBox.ListBoxStyle);
				ResolveBackgroundImage(listBox.HeaderStyle);
				ResolveBackgroundImage(listBox.BodyStyle);
				ResolveBackgroundImage(listBox.ItemListStyle);
				ResolveBackgroundImage(listBox.FooterStyle);
				ResolveBackgroundImage(listBox.ItemStyle);
				ResolveBackgroundImage(listBox.AlternateItemStyle);
				ResolveBackgroundImage(listBox.SelectedItemStyle);
				ResolveBackgroundImage(listBox.DisabledItemStyle);
			}
			
			((IContainerControl)ListBox).RenderChildren2(writer);
			
			if(renderScript)
			{
				bool registered;
				string script,height=null;
				registered=mbki(writer);
				script=GetScriptBuffer();
				
				// A pixel height passes the whole pixel count, so 250.7px truncates to "250". Any
				// other non-empty unit passes "true". An empty height leaves the argument null.
				if(ListBox.Height.Type==UnitType.Pixel)
				{
					height=((int)ListBox.Height.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if(!ListBox.Height.IsEmpty)
				{
					height="true";
				}
				
				ClientScripts.RenderControl(this,registered,true,writer,null,height,"ListBox",script);
			}
		}
		
	}
}

/*
 * Binds a VELTELIX.Web.MaskedEdit host control to segment parsing, value extraction and HTML
 * output. ScrollTo passes text to MaskSegmentProcessor.FillSegments from segment 0.
 * GetScrollOffset reads a number from the control's Text using the separator from
 * GetDecimalSeparator, which MaskSegmentProcessor also uses for number segments. Render writes the
 * input element; outside design mode it also writes the hidden field and client script.
 * ApplyPostback sends the posted value back to the host through ITextSink.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Globalization;

namespace App.Internal
{
	internal class MaskEditControl : WebControlAdapter,IScrollRenderer,IStyledRenderer
	{
		private VELTELIX.Web.MaskedEdit MaskedEdit
		{
			get
			{
				return (VELTELIX.Web.MaskedEdit)HostControl;
			}
		}
		
		public void ScrollTo(string text)
		{
			// This is a real pass (testOnly false), so each segment is assigned its parsed part of
			// the text; the returned match count is ignored.
			MaskSegmentProcessor.FillSegments(MaskedEdit.Segments,text,0,false);
			return;
		}
		
		public static char GetDecimalSeparator()
		{
			string separator;
			separator=".";
			string current;
			current=CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
			// Only a one-character currency separator is used, because callers compare it char by
			// char; otherwise "." is used.
			if(current!=null && current.Length==1)separator=current;
			return separator[0];
		}
		
		public double GetScrollOffset()
		{
			string text;
			text=MaskedEdit.Text;
			if(text==null)return 0.0;
			char separator;
			separator=GetDecimalSeparator();
			StringBuilder number;
			number=new StringBuilder();
			// Only digits and the culture separator survive, and the separator becomes '.', so
			// signs are dropped; with separator ',' the text "1.234,5" yields "1234.5".
			for(int i=0;i<text.Length;i++)
			{
				char ch;
				ch=text[i];	
				if(Char.IsDigit(ch))
				{
					number.Append(ch);
				}
				else if(ch==separator)
				{
					number.Append('.');
				}
			}
			// Text with no digits, such as "" or only separators, returns 0 instead of being
			// parsed.
			if(number.ToString().Replace(".","").Length==0)return 0.0;
			return double.Parse(number.ToString(),CultureInfo.InvariantCulture);
		}
		
		#region Property Setting
		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();
			// CSS and script features are registered when the host is not attached to the property
			// filter host, or when the active render host has output.
			if(!DesignerServices.PropertyFilterHost.IsAttached(HostControl) || 
				DesignerServices.ActiveRenderHost.Output!=null)
			{
				RenderCssFile(MaskedEdit,false);
				AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
				AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
				AddScriptFeature("4AD5CEBA-0FCB-4F63-BE9F-27A5F1AA9D65");
			}
		}
		#endregion
		
		#region Rendering
		public void Render(System.Web.UI.HtmlTextWriter writer,bool designMode)
		{
			VELTELIX.Web.ElementStyle style;
			style=MaskedEdit.TextBoxStyle;
			
			writer.Write(GetId());
			
			if(StringHelpers.IsNonEmpty(style.CssText))
			{
				// Design mode inlines the style text, while runtime output refers to it by the
				// style's Caption as a class name.
				if(designMode)
				{
					writer.AddAttribute("style",style.CssText);
				}
				else
				{
					writer.AddAttribute("class",((ICaptionedItem)style).Caption);
				}
			}
			
			ResourceHost.Render2(writer);
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
			
			writer.Write(GetCssText());
			
			// The hidden field and client script registration are written only at runtime, after
			// the input markup and CSS text.
			if(!designMode)
			{
				RenderHiddenField(writer);
				bool registered;
				string script;
				registered=mbki(writer);
				script=GetScriptBuffer();
				
				ClientScripts.RenderControl(this,registered,true,writer,null,null,"MaskEdit",script);
			}
		}
		
		
		protected override void ApplyPostback(StateEntry entry)
		{
			ITextSink sink;
			sink=HostControl as ITextSink;
			sink.WriteText(entry.Value);
		}
		#endregion
	}
}

/*
 * Turns a string sent from the browser into typed values and a server Command event. Values arrive
 * by two routes. INameSink.SetName parses the string and keeps array results in ClientData. A
 * postback argument is split on 's' into an event name and a payload, and both are decoded before
 * the payload is parsed. Render writes a target div plus header and scripts only when the control
 * has no state.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace VELTELIX.Web
{
	/// <summary>
	/// Provides a conveinent way to trigger server side event from JavaScript.
	/// </summary>
	[ToolboxData("<{0}:ScriptEvent runat=\"server\"></{0}:ScriptEvent>")]
	[ToolboxBitmap(typeof(ScriptEvent), "ScriptEvent.bmp")]
	[DefaultEvent("Command")]
	[System.ComponentModel.Description("Provides a conveinent way to trigger server side event from JavaScript.")]
	[System.Web.UI.ValidationProperty("SelectedDateStringInvariant")]
	public class ScriptEvent : Control, IPostBackEventHandler, INameSink {
		object[] _data;
		CommandEventHandler _command;
		
		public ScriptEvent():base(typeof(IStyledRenderer)) {
			MarkViewStateChanged();
		}
		
		[Browsable(false)]
		public object[] ClientData {
			get{ return _data;}
		}
		
		public event CommandEventHandler Command {
			add{ _command += value;}
			remove{ _command -= value;}
		}
		
		protected override void Render(HtmlTextWriter writer) {
			UpdateDesignModeFlag();
			
			// When HasState is true nothing at all is written.
			if(!HasState()) {
				writer.Write("<div id=\"{0}\" data-eo-target=\"{1}\"></div>", ClientID, UniqueID);
		
				GetImplementationState().RenderHeader(writer);
				GetImplementationState().RenderScripts(writer);
			}
	  }
		
		void INameSink.SetName(string data) {
			// Only array results are stored, so any other parsed kind leaves ClientData as it was.
			object obj = ParseData(data);
			if(obj is object[]) {
				_data = (object[])obj;
			}
		}
		
		private object ParseData(string data) {
			// The first character is a type tag and the rest is the value. An empty string throws
			// here, and an unknown tag throws ArgumentException.
			char mark = data[0];
			data = data.Substring(1);
			
			switch(mark) {
				case '-':{
					return null;
				}
				case 'N':{
					return Int32.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
				}
				case 'F':{
					return Single.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
				}
				case 'S':{
					return data;
				}
				// For "A2sN5sSab" the split gives "2", "N5", "Sab", so count 2 reads the two
				// elements after the count. A negative count or one above the element count
				// throws. Surplus elements are ignored.
				case 'A':{
					string[] pp = data.Split(new char[] { 's' });
					int count = Int32.Parse(pp[0]);
					if(count < 0 || count > pp.Length - 1) {
						throw new ArgumentException();
					}
					object[] objs = new object[count];
					for(int i = 0; i < objs.Length; i++) {
						string element = pp[i + 1];
						element = new CharEscaper(new char[] { 's' }).Decode(element);
						// Each element is unescaped before the recursive parse, so nested arrays
						// are possible.
						objs[i] = ParseData(element);
					}
					return objs;
				}
				default:{
					throw new ArgumentException();
				}
			}
		}
		
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) {
			// Without a handler the argument is never parsed. Only parts[0] and parts[1] are used.
			if(_command != null) {
				string[] parts = eventArgument.Split(new char[] { 's'});
				string eventName = new CharEscaper(new char[] { 's' }).Decode(parts[0]);
				object data = ParseData(new CharEscaper(new char[] { 's' }).Decode(parts[1]));
				CommandEventArgs ea = new CommandEventArgs(eventName, data);
				_command(this, ea);
			}
		}
	}
}

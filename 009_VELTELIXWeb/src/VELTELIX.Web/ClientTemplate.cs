using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Web.UI;

namespace VELTELIX.Web {
	/// <summary>
	/// Represents HTML test of a client template.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Templates are HTML strings that embeds special tags to generate data values
	/// during client rendering. This class does not support parsing. 
	/// </para>
	/// </remarks>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	[TypeConverter(typeof(ClientTemplateConverter))]
	[ParseChildren(false)]
	public class ClientTemplate :System.Web.UI.Control, App.Internal.IEnabledState{
		private string _Markup;
		private string _Text;
		/// <summary>
		/// Gets or sets the template string.
		/// </summary>
		[Browsable(false)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public string Text{
			get{return _Text;}
			set{_Text=value;}
		}

		#region IEnabledState Members
		[EditorBrowsable(EditorBrowsableState.Never)]
			public static ClientTemplate FromText(string template){
			ClientTemplate ct=new ClientTemplate();
			ct.Text=template;
			return ct;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
			public static ClientTemplate Copy(ClientTemplate obj){
			if(obj==null)return null;
			return FromText(obj.Text) ;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
			public void SetMarkup(string markup){
			_Markup=markup;
		}

		bool App.Internal.IEnabledState.IsEnabled{
			get{return !App.Internal.StringHelpers.IsNonEmpty(Text);}
		}
		#endregion

		/// <summary>
		/// Outputs content of this control to the specified writer.
		/// </summary>
		/// <param name="output">The writer that receives the rendered content.</param>
		protected override void Render(HtmlTextWriter output){
			output.Write("<span id=\"{0}\">",ClientID);
			output.Write(_Markup);
			output.Write("</span>");
		}
		/// <summary>
		/// Gets called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		/// <param name="obj">The child object added to the System.Web.UI.ControlCollection object.</param>
		protected override void AddParsedSubObject(object obj) {
			if(obj is LiteralControl){
				Text=((LiteralControl)obj).Text;
			}
			base.AddParsedSubObject (obj);
		}
		#region Type Converter
		internal class ClientTemplateConverter:App.Internal.BorderImagesConverter
		{ 
			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return false;
			}
		}
		internal class ClientTemplateEditor : System.Drawing.Design.UITypeEditor
		{ 
			public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			}
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				bool changed=false;
				object result=App.Internal.DesignerServices.DesignerEditor.EditClientTemplate(context,provider,value as ClientTemplate, ref changed);
				if(changed)
				{
					context.OnComponentChanged();
				}
				return result;
			}
		}
		#endregion

	}

	/// <summary>
	/// Allows the developer to specify a default client template for the server control, usually is used by server control to specify the default appearence.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
		public class DefaultClientTemplateAttribute : Attribute{
		private string templateText;
		/// <summary>
		/// Initializes a new instance of the DefaultClientTemplateAttribute class using the specified client template.
		/// </summary>
		/// <param name="template">The template string.</param>
		public DefaultClientTemplateAttribute(string template){
			templateText=template;
		}
		/// <summary>
		/// Gets the client template of this attribute.
		/// </summary>
		public string Value{
			get{return templateText;}
		}
	}


}

/*
 * Base for the library's web controls. Most appearance and behavior properties are kept in a
 * SerializableStateBag under integer keys. The bag is reached through a ControlStateBridge node
 * created in the constructor and chained to the base class's node. Whenever the bridge hands out
 * its state, it first writes computed entries into it: the disabled flag, the registered CSS
 * classes and a callback marker. IPanelControl is implemented explicitly to expose rendering and
 * style hooks. ICustomTypeDescriptor routes every property query through FilterProperties, which
 * hides properties at design time.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using App.Internal;

namespace VELTELIX.Web{
public abstract class WebControl : global::VELTELIX.Web.WebControlBase,IDesignOptionsProvider,ICustomTypeDescriptor,IPanelControl
{
	bool skinOverridden;
	String skinOverride;
	ArrayList cssClasses;
	DesignOptions designOptions;
	BorderImages borderImages;
	String jsFile;
	PairedStateNode stateNode;
	/// <summary>
	/// Getters pass the read bag to static SerializableStateBag helpers together with a default
	/// value. Setters index the bag returned by EnsuredState directly.
	/// </summary>
	private SerializableStateBag ReadState(){return stateNode.State;}
	private SerializableStateBag WriteState(){return stateNode.EnsuredState;}
	protected override PairedStateNode GetPart(){return stateNode;}
	private PairedStateNode CreateStateNode(){return new ControlStateBridge(this,base.GetPart());}
	private void PopulateState(SerializableStateBag state)
	{
		// Key 7 holds 1 for a disabled control and 0 for an enabled one; the last argument is the
		// default value.
		state.SetInt(7,!IsEnabled?1:0,0);
		if(cssClasses!=null)
		{
			// Key 0 is written only after at least one class has been registered through
			// RegisterCssClass.
			state[0]=(string[])cssClasses.ToArray(typeof(string));
		}
		// Walks the ancestors up to the root. The first Callback or CallbackPanel whose
		// IsCallbackByMe is true sets key 10 to 1 and ends the walk. If none matches, key 10 is
		// left as it was.
		for(System.Web.UI.Control parent=this.Parent;parent!=null;parent=parent.Parent)
		{
			if(parent is Callback)
			{
				Callback callback=(Callback)parent;
				if(callback.IsCallbackByMe)
				{
					state[10]=1;
					return;
				}
			}
			else if(parent is CallbackPanel)
			{
				CallbackPanel callbackPanel=(CallbackPanel)parent;
				if(callbackPanel.IsCallbackByMe)
				{
					state[10]=1;
					return;
				}
			}
		}
	}
	[Category("Appearance")]
	[Description("Gets or sets the folder that contains images for the control, must start with \"~\\\" or \"~/\".")]
	[DefaultValue((string)null)]
	public  String  ImageBaseDirectory { get{return SerializableStateBag.GetString(ReadState(),-1);} set{Control.ValidateVirtualPath("ImageBaseDirectory",value); WriteState()[-1]=value;} }
	[Category("Appearance")]
	[Description("Specifies the path of an external CSS file that provides CSS styles used by this control. ")]
	[Editor(typeof(CssFileEditor),typeof(UITypeEditor))]
	[DefaultValue((string)null)]
	public  String  CssFile { get{return SerializableStateBag.GetString(ReadState(),1);} set{WriteState()[1]=value;} }
	[Category("Appearance")]
	[Description("Specifies the CSS style definition used by this control. ")]
	[DefaultValue((string)null)]
	[Editor(typeof(TextDialogEditor),typeof(UITypeEditor))]
	public  String  CssBlock { get{return SerializableStateBag.GetString(ReadState(),-2);} set{WriteState()[-2]=value;} }
	[Category("Appearance")]
	[Description("Specifies the ID of the skin. You can use one of the built-in skin IDs or a custom skin ID.")]
	[Editor(typeof(ControlValueListEditor),typeof(UITypeEditor))]
	[DefaultValue((string)null)]
	[Browsable(false)]
	public  virtual  String  ControlSkinID { get{return SerializableStateBag.GetString(ReadState(),3);} set{WriteState()[3]=value;} }
	[Description("Specifies the keyboard shortcut used by this control. You can use Ctrl, Shift and Alt combining with any single character or Insert, Delete, Home and End. For example, \"Ctrl+A\" or \"Shift+Insert\".")]
	[Category("Behavior")]
	[DefaultValue(typeof(Shortcut),"")]
	public  Shortcut  Shortcut { get{return new Shortcut(SerializableStateBag.GetInt(ReadState(),4,0));} set{WriteState().SetInt(4,value.RawValue,0);} }
	[Description("Sepcfies whether keyboard navigation should be enabled.")]
	[Category("Behavior")]
	[DefaultValue(false)]
	public  Boolean  EnableKeyboardNavigation { get{return SerializableStateBag.GetInt(ReadState(),5,0)!=0;} set{WriteState().SetInt(5,value?1:0,0);} }
	[Description("Gets or sets a value indicating whether the control should renders as right to left.")]
	[Category("Appearance")]
	[DefaultValue(false)]
	[DesignMarker]
	public  Boolean  RightToLeft { get{return SerializableStateBag.GetInt(ReadState(),6,0)!=0;} set{WriteState().SetInt(6,value?1:0,0);} }
	[Category("Behavior")]
	[Description("Gets or sets a value indicating whether the server should work as if it were always running on a secure server (https).")]
	[DefaultValue(false)]
	public  Boolean  ForceSSL { get{return SerializableStateBag.GetInt(ReadState(),-3,0)!=0;} set{WriteState().SetInt(-3,value?1:0,0);} }
	[Category("Appearance")]
	[Description("Provides a list of images used to create customized borders for the control.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[RefreshProperties(RefreshProperties.All)]
	[NotifyParentProperty(true)]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	public  virtual  BorderImages  BorderImages { get{return this.borderImages;} }
	[Category("Behavior")]
	[Description("Specifies the name of client side JavaScript function when a variable needs to be evaluated in a client template.")]
	[DefaultValue((string)null)]
	public  String  ClientSideOnEvalVar { get{return SerializableStateBag.GetString(ReadState(),9);} set{WriteState()[9]=value;} }
	[Browsable(false)]
	public  String  JSFile { get{return jsFile;} set{this.jsFile=value;} }
String IPanelControl.Title { get{return JSFile;} set{this.JSFile=value;} }
	[Category("Design")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Contains options used for design time preview.")]
	public  DesignOptions  DesignOptions { get{return this.designOptions;} }
DesignOptions IDesignOptionsProvider.Options{get{return this.DesignOptions;}}
string IPanelControl.Caption
{
	// With a live HttpContext and Server this returns MapPath("~/"), the physical application
	// root. Otherwise it returns designOptions.ApplicationRoot. The setter only writes to
	// designOptions.
	get{return this.Context!=null&&this.Context.Server!=null?this.Context.Server.MapPath("~/"):designOptions.ApplicationRoot;}
	set{designOptions.ApplicationRoot=value;}
}
string IPanelControl.Key{get{return this.skinOverride;}}
bool IPanelControl.HasTitle{get{return this.IsEnabled;}}
void IPanelControl.Register(String value)
{
	// Order matters: the default is set first, then subclasses refresh their styles, and finally
	// CssBlock is replaced by the result of GetDefault applied to the current CssBlock.
	DesignerServices.CssHelpers.SetDefault(value);
	this.OnStyleRefresh();
	this.CssBlock=DesignerServices.CssHelpers.GetDefault(this.CssBlock);
}
protected virtual void OnStyleRefresh() {}
/// <summary>
/// Key 2 holds a string array. SetGroups below stores a jagged array at key 8.
/// </summary>
void IPanelControl.SetValues(String[] value) {WriteState()[2]=value; }
void IPanelControl.Clear(){ OnPrepareRender(true);}
protected virtual void OnPrepareRender(bool forceDataBind){}
protected virtual void RenderControlContent(HtmlTextWriter writer,bool designMode) {}
void IPanelControl.Render2(HtmlTextWriter writer)
{
	// The content is written first. AddAttributesToRender and AddIdAttribute only queue attributes
	// on the writer, so they apply to the next tag the caller begins.
	RenderControlContent(writer,false);	
	AddAttributesToRender(writer);
	this.AddIdAttribute(writer);
}
	string IPanelControl.GetContent()
	{
		StringBuilder sb=new StringBuilder();
		StringWriter sw=new StringWriter(sb);
		HtmlTextWriter writer=new HtmlTextWriter(sw);
		// Renders an empty span carrying the control style only to capture the style attribute
		// that ASP.NET produces for it.
		this.ControlStyle.AddAttributesToRender(writer,(System.Web.UI.WebControls.WebControl)this);
		writer.RenderBeginTag("span");
		writer.RenderEndTag();
		writer.Flush();
		sw.Flush();
		// The lazy match takes the first style="..." value. With no style attribute, such as when
		// the control style sets nothing, the result is an empty string.
		Regex re=new Regex("style=\"([\\w\\W]+?)\"");
		Match m=re.Match(sb.ToString());
		if(m.Success)
		{
			InlineStyle inlineStyle=new InlineStyle(m.Groups[1].Value);
			// Only the color and font properties listed here are passed on to the returned style
			// text.
			inlineStyle=inlineStyle.SelectProperties(new string[]{"color","font-family","font-size","font-weight","font-style"});
			string style=inlineStyle.ToString();
			return style;
		}
		else
			return string.Empty;
	}
void IPanelControl.RenderContent(HtmlTextWriter writer)
{
	base.RenderChildren(writer);
}
void IPanelControl.SetGroups(String[][] value) {WriteState()[8]=value;}
void IPanelControl.Notify(String arg, EventArgs e) {this.AddServerEvent(arg,e);}
#region ICustomTypeDescriptor
TypeConverter ICustomTypeDescriptor.GetConverter(){ return TypeDescriptor.GetConverter(this,true);}
EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes){return TypeDescriptor.GetEvents(this,attributes,true);}
EventDescriptorCollection ICustomTypeDescriptor.GetEvents(){return TypeDescriptor.GetEvents(this,true);}
String ICustomTypeDescriptor.GetComponentName(){return TypeDescriptor.GetComponentName(this,true);}
Object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd){return this;}
System.ComponentModel.AttributeCollection ICustomTypeDescriptor.GetAttributes(){return TypeDescriptor.GetAttributes(this,true);}
PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) { return FilterProperties(TypeDescriptor.GetProperties(this,attributes,true));}
PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return FilterProperties(TypeDescriptor.GetProperties(this,true));}
Object ICustomTypeDescriptor.GetEditor(Type editorBaseType){ return TypeDescriptor.GetEditor(this,editorBaseType,true);}
PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty(){return TypeDescriptor.GetDefaultProperty(this,true);}
EventDescriptor ICustomTypeDescriptor.GetDefaultEvent(){return TypeDescriptor.GetDefaultEvent(this,true);}
String ICustomTypeDescriptor.GetClassName(){return TypeDescriptor.GetClassName(this,true);}
protected virtual PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection props)
{
	UpdateDesignMode();
	// Each descriptor is passed through FilterProperty2, and a null result means hidden. The array
	// is then compacted in its original order. Example: 10 properties with 2 hidden give an
	// 8-element collection. An empty input gives an empty collection.
	PropertyDescriptor[] descs=new PropertyDescriptor[props.Count];
	if(descs.Length>0)
	{
		props.CopyTo(descs,0);
		int nullCount=0;
		for(int loop_0=0;loop_0<descs.Length;++loop_0)
		{
			descs[loop_0]=FilterProperty2(descs[loop_0]);
			if(descs[loop_0]==null)nullCount++;
		}
		if(nullCount>0)
		{
			PropertyDescriptor[] newDescs=new PropertyDescriptor[descs.Length-nullCount];
			for(int loop_1=0,loop_2=0;loop_1<descs.Length;++loop_1)
			{
				if(descs[loop_1]!=null)
				{
					newDescs[loop_2]=descs[loop_1];
					loop_2++;
				}
			}
			descs=newDescs;
		}
	}
	return new PropertyDescriptorCollection(descs);
}
/// <devdoc>	
///  Determines if the specified property should be visible, in which case it
///  will return a descriptor for it. Returns null if the property should not
///  be visible.
/// </devdoc>
protected virtual PropertyDescriptor FilterProperty2(PropertyDescriptor desc)
{
	// Outside design mode every property stays visible.
	if(!DesignerServices.PropertyFilterHost.IsDesignMode()) return desc;
	string propFilter=GetBaseFilterNames();
	// The filter lists end with "|", and a leading "|" is added here so only whole names match.
	// Example: "|Name|" matches Name but not NameX.
	propFilter="|"+propFilter;
	if(propFilter.IndexOf("|"+desc.Name+"|")>=0) return null;
	// The extended list is applied only when the control reports children through
	// IContainerControl.
	if(((IContainerControl)this).HasChildren)
	{
		propFilter=GetExtendedFilterNames();
		propFilter="|"+propFilter;
		if(propFilter.IndexOf("|"+desc.Name+"|")>=0) return null;
		if(!WebControlBase.IsRuntimeActive())
		{
			// Border image properties are hidden only while the runtime is inactive.
			if(BorderImagesConverter.IsHiddenProperty(desc)) return null;
		}
	}
	return desc;
}
protected virtual String GetBaseFilterNames(){return "Name|";}
protected virtual String GetExtendedFilterNames(){return "ID|Modifiers|DataSourceID|";}
#endregion
protected WebControl(HtmlTextWriterTag tag,System.Type implType):base(tag,implType)
{
	// The state node must exist first, because BorderImages is built over its ensured state.
	stateNode=CreateStateNode();
	designOptions=new DesignOptions();
	borderImages=new BorderImages(this,stateNode.EnsuredState,-20);
}
internal void ApplySkinOverride(String parentJSFile)
{
	// Sets IsDirty, exposes the parent file string through IPanelControl.Key and forces
	// ControlSkinID to "None".
	skinOverridden=true;
	skinOverride=parentJSFile;
	this.ControlSkinID="None";
}
internal void ApplySkinOverride() {ApplySkinOverride(null);}
bool IPanelControl.IsDirty { get{return skinOverridden;} }
void IPanelControl.RenderHeader(HtmlTextWriter output){base.RenderBeginTag(output);}
void IPanelControl.RenderFooter(HtmlTextWriter output){base.RenderEndTag(output);}
protected static bool HasNonEmptyStyle(SerializableStateBag styles,int[] names)
{
	// Returns true at the first index whose style is present and not empty. A null bag, null names
	// or an empty list give false.
	if(styles!=null && names!=null && names.Length>0)
	{
		for(int loop_0=0;loop_0<names.Length;++loop_0)
		{
			ElementStyle style=(ElementStyle)styles[names[loop_0]];
			if(style!=null && !style.IsEmpty)
			{
				return true;
			}
		}
	}
	return false;
}
bool IPanelControl.IsReady{get{ return this.HasStyleSettings();}}
protected virtual bool HasStyleSettings() {return false;}
protected virtual int[] GetStyleIndices (){return null;}
internal virtual string[] GetStyleClasses (){return null;}
internal string ResolveImagePath (String skinPart){return GetLifecycle().GetStyleName(skinPart);}
internal string ResolveImagePath (String skinPart,bool fromGlobal){return GetLifecycle().GetStyleName(skinPart,fromGlobal);}
internal void RegisterCssClass(String value)
{
	if(cssClasses==null)
	{
		cssClasses=new ArrayList();
	}
	// Duplicates are skipped by string value comparison, and insertion order is kept.
	// PopulateState later writes the list to key 0.
	for(int loop_0=0;loop_0<cssClasses.Count;++loop_0)
	{
		if((String)cssClasses[loop_0]==value)return;
	}
	cssClasses.Add(value);
}
protected void RenderStyleSheet(HtmlTextWriter output)
{
	EnsureReady();
	// When the runtime is inactive and include mode is off, the page must confirm the control
	// renders inside a server form.
	if(!WebControlBase.IsRuntimeActive()&&!Runtime.IncludeMode) {Page.VerifyRenderingInServerForm(this);}
	GetLifecycle().RenderFooter(output);
}
protected override void OnPreRender(System.EventArgs e)
{
	// CssBlock is passed to the lifecycle before base pre-render runs.
	if(StringHelpers.IsNonEmpty(CssBlock))
	{
		GetLifecycle().SetClientScript(CssBlock);
	}
	base.OnPreRender(e);
}
protected void FireUnload(HtmlTextWriter output)
{
	// OnUnload is raised only while the runtime is active.
	if(WebControlBase.IsRuntimeActive())
		this.OnUnload(EventArgs.Empty);
}
protected internal void ApplyElementStyle(SerializableStateBag styleCollection,int styleIndex,String cssBlock)
{
	// A null collection, or no style at the index, applies nothing. Otherwise the background image
	// is applied with false, then the lifecycle applies the style with the optional CSS block.
	if( styleCollection!=null)
	{
		ElementStyle elementStyle=(ElementStyle)styleCollection[styleIndex];
		if(elementStyle!=null)
		{
			elementStyle.ApplyBackgroundImage(this,false);
			GetLifecycle().ApplyElementStyle(elementStyle,cssBlock);
		}
	}
}
protected void ApplyElementStyle(SerializableStateBag styleCollection,int styleIndex)
{
	ApplyElementStyle(styleCollection,styleIndex,null);
}
internal void ApplyStyleAt(SerializableStateBag styleCollection,int styleIndex)
{
	ElementStyle elementStyle=(ElementStyle)styleCollection[styleIndex];
	if(elementStyle!=null)
	{
		// Unlike ApplyElementStyle, this passes true and does not involve the lifecycle.
		elementStyle.ApplyBackgroundImage(this,true);
	}
}
internal void ApplyStylesAt(SerializableStateBag styleCollection,int[] styles)
{
	if(styleCollection!=null)
	{
		for(int loop_0=0;loop_0<styles.Length;++loop_0)
		{
			ApplyStyleAt(styleCollection,styles[loop_0]);
		}
	}
}
protected bool IsSecureRequest()
{
	// ForceSSL short-circuits to true. Without an HttpContext the result is false.
	if(this.ForceSSL)return true;
	return HttpContext.Current!=null && HttpContext.Current.Request.IsSecureConnection;
}
protected bool HasCustomControlStyle()
{
	// Checking ControlStyleCreated first avoids creating the style just by reading it. Only the
	// six listed settings count, and any one of them returns true.
	if(this.ControlStyleCreated)
	{
		System.Web.UI.WebControls.Style controlStyle=this.ControlStyle;
		if(controlStyle.BackColor!=System.Drawing.Color.Empty)return true;
		if(controlStyle.BorderColor!=System.Drawing.Color.Empty)return true;
		if(controlStyle.BorderStyle!=System.Web.UI.WebControls.BorderStyle.NotSet)return true;
		if(controlStyle.BorderWidth!=System.Web.UI.WebControls.Unit.Empty)return true;
		if(StringHelpers.IsNonEmpty(controlStyle.CssClass))return true;
		if(controlStyle.ForeColor!=System.Drawing.Color.Empty)return true;
	}
	return false;
}
protected void CopyBorderImages(WebControl child,bool force)
{
	// Without force, the child's images are copied only when this control has none of its own.
	// With force, its images are always overwritten by the child's.
	if(!force)
	{
		if(!this.borderImages.IsEmpty)
		{
			return;
		}
	}
	this.borderImages.CopyFrom(child.borderImages);
}
protected override void RegisterClientState()
{
	base.RegisterClientState();
	// Each non-empty border image is resolved through the lifecycle and registered as a CSS class.
	// This puts the resolved names into key 0 the next time state is populated.
	if(!this.borderImages.IsEmpty)
	{
		string[] images=this.borderImages.ImageArray;
		for(int loop_0=0;loop_0<images.Length;++loop_0)
		{
			if(StringHelpers.IsNonEmpty(images[loop_0]))
			{
				RegisterCssClass(ResolveImagePath(images[loop_0]));
			}
		}
	}
}
private class ControlStateBridge : PairedStateNode
{
	private WebControl owner;
	public ControlStateBridge(WebControl owner,PairedStateNode parent):base(parent,-20,11)
	{
		this.owner=owner;
	}
	/// <summary>
	/// Every call refreshes the computed entries in the ensured bag before returning it, so these
	/// values reflect the control's current enabled flag, classes and ancestors.
	/// </summary>
	public override SerializableStateBag GetState()
	{
		SerializableStateBag state=EnsuredState;
		owner.PopulateState(state);
		return state;
	}
}
}}

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELTELIX.Web
{
/// <summary>
/// Captcha is an asp.net server control control that can be used in a web registration form
/// to test whether the client is a human or a computer.
/// </summary>
[Designer(typeof(App.Internal.CaptchaDesigner))]
[ToolboxData("<{0}:Captcha runat=\"server\"></{0}:Captcha>")]
[Description("Automatically generates an image that can be used to test whether the client is a human or a computer.")]
[TypeConverter(typeof(App.Internal.BorderImagesConverter))]
[ParseChildren(true)]
[PersistChildren(false)]
[ToolboxBitmap(typeof(Captcha), "Captcha.bmp")]
public class Captcha : WebControl, IValidator, App.Internal.IStringSink
{
	private const int WIDTH=150;
	private const int HEIGHT=50;
	private const int LIFESPAN=180;
	private const int LENGTH=6;
	private const string REFRESH="Refresh";
	private const string AUDIO="Audio";
	private const string PROMPT="Enter the text in the image.";
	private const string ERROR="Incorrect CAPTCHA.";

	private App.Internal.PairedStateNode PropertyMap;

	#region Constructor.
	/// <summary>
	/// Creates a new instance of the Captcha class with default values.
	/// </summary>
	public Captcha() : base(HtmlTextWriterTag.Div, typeof(App.Internal.IFadeRenderer))
	{
		PropertyMap=new ElementStateStore(this, base.GetPart());
		MarkStateChanged();
	}
	#endregion

	private App.Internal.SerializableStateBag IStylePropertyMap()
	{
		return PropertyMap.State;
	}
	private App.Internal.SerializableStateBag IInlineStyle()
	{
		return PropertyMap.EnsuredState;
	}
	protected override App.Internal.PairedStateNode GetPart()
	{
		return PropertyMap;
	}
	/// <summary>
	/// Retrieves the style interface.
	/// </summary>
	private App.Internal.IFadeRenderer IStyle()
	{
		return (App.Internal.IFadeRenderer)GetState();
	}
	private bool _IsValid=true;

	#region ReInitialize
	private string _ImageText=null;
	private string _ImageUrl=null;
	/// <summary>
	/// Reinitializes all of the instance variables back to their defaults, preparing the control for reuse.
	/// </summary>
	public void Reset()
	{
		_ImageText=null;
		_ImageUrl=null;
		_TryInvalidTestText=null;
		_IsValid=true;
		IStyle().Stop();
	}
	#endregion

	protected override void RegisterClientState()
	{
		base.RegisterClientState();
		IStyle().ResetClientScript();
	}
	Callback _RefreshCallback;
	CaptchaValidator Validator;

	#region OnInit,OnPreRender
	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);
		EnsureChildControls();
		UpdateDesignMode();
		if(!HasState() && (!Page.IsPostBack || _RefreshCallback.IsCallbackByMe))
		{
			App.Internal.DesignerServices.CaptchaImages.CreateChallenge(this, out _ImageUrl, out _ImageText);
		}
	}
	protected override void LoadViewState( object savedState )
	{
		base.LoadViewState (savedState);
		if(_ImageUrl==null)
		{
			_ImageUrl=StoredImageUrl;
			if(!string.IsNullOrEmpty(_ImageUrl))
			{
				if(App.Internal.DesignerServices.CaptchaImages.FindChallenge(_ImageUrl)==null)
				{
					_ImageUrl=null;
					IInlineStyle()[(int)StyleSlot.Text]=null;
				}
			}
		}
		if(_ImageText==null)_ImageText=Text;
	}

	protected override void OnPreRender( EventArgs e)
	{
		base.OnPreRender (e);
		for (int index = 0; index<StyleIndexes.Length; index++)
			ApplyElementStyle(StyleIndexes[index]);
		IStyle().Validate();
		if(_ImageUrl==null)
			App.Internal.DesignerServices.CaptchaImages.CreateChallenge(this, out _ImageUrl, out _ImageText);
		IInlineStyle()[(int)StyleSlot.ImageUrl]=_ImageUrl;
		IInlineStyle()[(int)StyleSlot.AudioUrl]=_ImageUrl+"&a=1";
	}
	private static int[] StyleIndexes=new int[]{-22,-10,-8,-6,-5,-2};
	private void ApplyElementStyle(int index){ApplyElementStyle(PropertyMap.State,index);}
	protected override void OnStyleRefresh()
	{ ApplyStylesAt(PropertyMap.State,StyleIndexes); }
	#endregion

	protected internal override string GetFallbackContent()
	{
		App.Internal.DesignerServices.PropertyFilterHost.RegisterRenderer(this, (App.Internal.IStyledRenderer)GetState());
		Captcha cloned=(Captcha)App.Internal.DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
		CopyStyleAndId(this,cloned);
		cloned.UpdateDesignMode();
		string result=cloned.IStyle().GetTagName2();
		return result;
	}
	private ElementStyle GetStyle(int nSlot){return App.Internal.StateNode.GetOrCreateElementStyle(this, IInlineStyle(), nSlot);}
	private ElementStyle GetStyle(StyleSlot nSlot){return GetStyle((int)nSlot);}

	#region CreateChildControls
	/// <summary>
	/// Called by the System.Web.UI.Control.EnsureChildControls method to create any child controls the control contains.
	/// </summary>
	protected override void CreateChildControls()
	{
		base.CreateChildControls();
		_RefreshCallback=IStyle().CreateCallback();
		App.Internal.ClientIdModeHelper.ForceAutoClientIdMode(this);
		App.Internal.ClientIdModeHelper.ForceAutoClientIdMode(_RefreshCallback);
		this.Controls.Add(_RefreshCallback);
		_RefreshCallback.Execute += new CallbackEventHandler(_RefreshCallback_Execute);
		IInlineStyle()[0]=_RefreshCallback.ClientID;
		if(!HasState())
		{
			Validator=new	CaptchaValidator(this);
			this.Controls.Add(Validator);
		}
	}
	private void _RefreshCallback_Execute(object sender, CallbackEventArgs e)
	{
		e.Data=string.Format("{0}|{0}&a=1",StoredImageUrl);
	}
	/// <summary>
	/// Outputs content of this control to the specified writer.
	/// </summary>
	protected override void RenderBody(HtmlTextWriter output)
	{
		IStyle().RenderHeader(output);
		RenderStyleSheet(output);
		AddIdAttribute(output);
		IStyle().Render(output, StoredImageUrl);
		FireUnload(output);
	}
	private void CaptchaHelpScript(HtmlTextWriter s)
	{
		UpdateDesignMode();
		IStyle().RenderFade(s, !HasState());
	}
	#endregion

	#region Properties,CAPTCHA related
	private string StoredImageUrl{get{return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.ImageUrl);}}
	/// <summary>
	/// Gets or sets the background color for the CAPTCHA image.
	/// </summary>
	[Description("Gets or sets the background color for the CAPTCHA image.")]
	[DefaultValue(typeof(Color), "")]
	public Color ImageBackColor
	{
		get 
		{ 
			string colorString=App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.ImageBackColor);
			return InlineStyle.ParseColor(colorString);
		}
		set {IInlineStyle()[(int)StyleSlot.ImageBackColor]=InlineStyle.ColorToString(value); }
	}
	/// <summary>
	/// Gets or sets the amount of background noise in the CAPTCHA image.
	/// </summary>
	[DefaultValue(CaptchaNoiseLevel.Medium)]
	[Description("Gets or sets the amount of background noise in the CAPTCHA image.")]
	public CaptchaNoiseLevel ImageNoiseLevel
	{
		get {return (CaptchaNoiseLevel)App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.ImageNoiseLevel, 2);}
		set {IInlineStyle().SetInt((int)StyleSlot.ImageNoiseLevel, (int)value, 2);}
	}
	/// <summary>
	/// Gets or sets the style properties for the CAPTCHA image.
	/// </summary>
	[Description("Gets or sets the style properties for the CAPTCHA image.")]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[NotifyParentProperty(true)]
	[RefreshProperties(RefreshProperties.Repaint)]
	[Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
	public ElementStyle ImageStyle{get{return GetStyle(StyleSlot.ImageStyle);} set{ ImageStyle.Assign(value); }}
	
	/// <summary>
	/// Gets or sets the CAPTCHA image width.
	/// </summary>
	[DefaultValue(WIDTH)]
	[Description("Gets or sets the CAPTCHA image width.")]
	public int ImageWidth
	{
		get {return App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.ImageWidth, WIDTH );}
		set {if(value<10)value=WIDTH;IInlineStyle().SetInt((int)StyleSlot.ImageWidth, value, WIDTH);}
	}
	/// <summary>
	/// Gets or sets the CAPTCHA image height.
	/// </summary>
	[DefaultValue(HEIGHT)]
	[Description("Gets or sets the CAPTCHA image height.")]
	public int ImageHeight
	{
		get {return App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.ImageHeight, HEIGHT);}
		set {if(value<10)value=HEIGHT;IInlineStyle().SetInt((int)StyleSlot.ImageHeight, value, HEIGHT);}
	}
	/// <summary>
	/// Gets or sets the CAPTCHA image alternative text.
	/// </summary>
	[DefaultValue(null)]	
	[Description("Gets or sets the CAPTCHA image alternative text.")]
	public string ImageAlternativeText
	{
		get {return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.ImageAlternativeText);}
		set {IInlineStyle()[(int)StyleSlot.ImageAlternativeText]=value;}
	}
	/// <summary>
	/// Gets or sets where image should be stored.
	/// </summary>
	[DefaultValue(CaptchaImageStorage.Cache)]
	[Description("Gets or sets where image should be stored.")]
	public CaptchaImageStorage ImageStorage
	{
		get {return (CaptchaImageStorage)App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.ImageStorage2, 1);}
		set {IInlineStyle().SetInt((int)StyleSlot.ImageStorage2, (int)value, 1);}
	}
	/// <summary>
	/// Gets or sets the image life time in seconds.
	/// </summary>
	[DefaultValue(LIFESPAN)]
	[Description("Gets or sets the image life time in seconds.")]
	public int ImageLifeSpan
	{
		get {return App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.ImageLifeSpan, LIFESPAN);}
		set {IInlineStyle().SetInt((int)StyleSlot.ImageLifeSpan, value, LIFESPAN);}
	}
	/// <summary>
	/// Gets the auto-generated text in the image.
	/// </summary>
	[DefaultValue(null)]
	public string Text
	{
		get {App.Internal.CaptchaChallenge challenge=string.IsNullOrEmpty(StoredImageUrl)?null:App.Internal.DesignerServices.CaptchaImages.FindChallenge(StoredImageUrl); return challenge==null?null:challenge.Answer;}
	}
	/// <summary>
	/// Gets or sets the font name used to generate text in the CAPTCHA image.
	/// </summary>
	[DefaultValue("Tahoma")]
	[Description("Gets or sets the font name used to generate text in the CAPTCHA image.")]
	public string TextFontFamily
	{
		get {return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.TextFontFamily);}
		set {IInlineStyle()[(int)StyleSlot.TextFontFamily]=value;}
	}
	/// <summary>
	/// Gets or sets the warp level of the text in the image.
	/// </summary>
	[DefaultValue(CaptchaNoiseLevel.Medium)]
	[Description("Gets or sets the warp level of the text in the image.")]
	public CaptchaNoiseLevel TextNoiseLevel
	{
		get {return (CaptchaNoiseLevel)App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.TextNoiseLevel, 2);}
		set {IInlineStyle().SetInt((int)StyleSlot.TextNoiseLevel, (int)value, 2);}
	}
	/// <summary>
	/// Gets or sets color of the text in the CAPTCHA image.
	/// </summary>
	[Description("Gets or sets color of the text in the CAPTCHA image.")]
	[DefaultValue(typeof(Color), "")]
	public Color TextColor
	{
		get 
		{ 
			string colorString=App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.TextColor);
			return InlineStyle.ParseColor(colorString);
		}
		set {IInlineStyle()[(int)StyleSlot.TextColor]=InlineStyle.ColorToString(value); }
	}
	/// <summary>
	/// Gets or sets the character set of the text in the CAPTCHA image.
	/// </summary>
	[DefaultValue(CaptchaCharSet.NumbersAndLetters)]
	[Description("Gets or sets the character set of the text in the CAPTCHA image.")]
	public CaptchaCharSet TextCharSet
	{
		get {return (CaptchaCharSet)App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.TextCharSet, 2);}
		set {IInlineStyle().SetInt((int)StyleSlot.TextCharSet, (int)value, 2);}
	}

	/// <summary>
	/// Gets or sets the text length.
	/// </summary>
	[DefaultValue(LENGTH)]
	[Description("Gets or sets the text length.")]
	public int TextLength
	{
		get {return App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.TextLength, LENGTH);}
		set {if(value<3)value=3;IInlineStyle().SetInt((int)StyleSlot.TextLength, value, LENGTH);}
	}
	/// <summary>
	/// Gets or sets the complexity level of the lines in the image.
	/// </summary>
	[DefaultValue(CaptchaNoiseLevel.Medium)]
	[Description("Gets or sets the complexity level of the lines in the image.")]
	public CaptchaNoiseLevel LineNoiseLevel
	{
		get {return (CaptchaNoiseLevel)App.Internal.SerializableStateBag.GetInt(IStylePropertyMap(), (int)StyleSlot.LineNoiseLevel, 2);}
		set {IInlineStyle().SetInt((int)StyleSlot.LineNoiseLevel, (int)value, 2);}
	}
	/// <summary>
	/// Gets or sets color of the lines in the CAPTCHA image.
	/// </summary>
	[Description("Gets or sets color of the lines in the CAPTCHA image.")]
	[DefaultValue(typeof(Color), "")]
	public Color LineColor
	{
		get 
		{ 
			string colorString=App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.LineColor);
			return InlineStyle.ParseColor(colorString);
		}
		set {IInlineStyle()[(int)StyleSlot.LineColor]=InlineStyle.ColorToString(value); }
	}
	/// <summary>
	/// Gets or sets the style properties for the refresh link button.
	/// </summary>
	[Description("Gets or sets the style properties for the refresh link button.")]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[NotifyParentProperty(true)]
	[RefreshProperties(RefreshProperties.Repaint)]
	[Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
	public ElementStyle RefreshLinkStyle{get{return GetStyle(StyleSlot.RefreshLinkStyle);} set{ RefreshLinkStyle.Assign(value); }}
	/// <summary>
	/// Gets or sets the HTML for the refresh link button.
	/// </summary>
	[DefaultValue(REFRESH)]
	[Description("Gets or sets the HTML for the refresh link button.")]
	public string RefreshLinkHtml
	{
		get {return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.RefreshLinkHtml, REFRESH);}
		set {IInlineStyle().SetString((int)StyleSlot.RefreshLinkHtml, value, REFRESH);}
	}
	/// <summary>
	/// Gets or sets the style properties for the audio link button.
	/// </summary>
	[Description("Gets or sets the style properties for the audio link button.")]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[NotifyParentProperty(true)]
	[RefreshProperties(RefreshProperties.Repaint)]
	[Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
	public ElementStyle AudioLinkStyle{get{return GetStyle(StyleSlot.AudioLinkStyle2);} set{ AudioLinkStyle.Assign(value); }}
	/// <summary>
	/// Gets or sets the HTML for the audio link button.
	/// </summary>
	[DefaultValue(AUDIO)]
	[Description("Gets or sets the HTML for the audio link button.")]
	public string AudioLinkHtml
	{
		get {return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.AudioLinkHtml, AUDIO);}
		set {IInlineStyle().SetString((int)StyleSlot.AudioLinkHtml, value, AUDIO);}
	}

	/// <summary>
	/// Gets or sets the style properties for the textbox.
	/// </summary>
	[Description("Gets or sets the style properties for the textbox.")]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[NotifyParentProperty(true)]
	[RefreshProperties(RefreshProperties.Repaint)]
	[Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
	public ElementStyle TextBoxStyle{get{return GetStyle(StyleSlot.TextBoxStyle);} set{ TextBoxStyle.Assign(value); }}
	/// <summary>
	/// Gets or sets the style properties for the prompt text.
	/// </summary>
	[Description("Gets or sets the style properties for the prompt text.")]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[NotifyParentProperty(true)]
	[RefreshProperties(RefreshProperties.Repaint)]
	[Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
	public ElementStyle PromptStyle{get{return GetStyle(StyleSlot.PromptStyle);} set{ PromptStyle.Assign(value); }}

	/// <summary>
	/// Gets or sets the prompt text.
	/// </summary>
	[DefaultValue(PROMPT)]
	[Description("Gets or sets the prompt text.")]
	public string PromptHtml
	{
		get {return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.PromptHtml2, PROMPT);}
		set {IInlineStyle().SetString((int)StyleSlot.PromptHtml2, value, PROMPT);}
	}
	/// <summary>
	/// Gets or sets the error message to be displayed when user input is invalid.
	/// </summary>
	[DefaultValue(ERROR)]
	[Description("Gets or sets the error message to be displayed when user input is invalid.")]
	public string ErrorMessage
	{
		get {return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.ErrorMessage, ERROR);}
		set {IInlineStyle().SetString((int)StyleSlot.ErrorMessage, value, ERROR);}
	}

	/// <summary>
	/// Gets or sets the style properties for the error message.
	/// </summary>
	[Description("Gets or sets the style properties for the error message.")]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[NotifyParentProperty(true)]
	[RefreshProperties(RefreshProperties.Repaint)]
	[Editor(typeof(App.Internal.StyleEditor), typeof(UITypeEditor))]
	public ElementStyle ErrorMessageStyle{get{return GetStyle(StyleSlot.ErrorMessageStyle2);} set{ ErrorMessageStyle.Assign(value); }}

	#endregion

	#region Vaidation related.
	/// <summary>
	/// Gets or sets the group of controls for which this control causes validation when it posts back to the server.
	/// </summary>
	[DefaultValue("")]
	[Description("Gets or sets the group of controls for which this control causes validation when it posts back to the server.")]
	public string ValidationGroup
	{
		get {return App.Internal.SerializableStateBag.GetString(IStylePropertyMap(), (int)StyleSlot.ValidationGroup2, string.Empty);}
		set {IInlineStyle().SetString((int)StyleSlot.ValidationGroup2, value, string.Empty);}
	}
	/// <summary>
	/// Gets or sets whether user input is valid.
	/// </summary>
	/// <remarks>
	/// Default value is true.
	/// </remarks>
	[DefaultValue(true)]
	[Description("Gets or sets whether user input is valid.")]
	public bool IsValid
	{
		get {return _IsValid;}
		set {_IsValid=value;}
	}

	void App.Internal.IStringSink.WriteText(string val)
	{
		_TryInvalidTestText=val;
	}
	private string _TryInvalidTestText;
	/// <summary>
	/// Checks whether the user input matches the text in the image.
	/// </summary>
	public void Validate()
	{
		_IsValid=(Text!=null && string.Compare(_TryInvalidTestText, Text,true)==0);
	}
	#endregion

	private class ElementStateStore : App.Internal.PairedStateNode
	{
		public ElementStateStore(Captcha captcha, App.Internal.PairedStateNode parent) : base(parent, -26, 3)
		{
			this.captcha=captcha;
		}
		public override App.Internal.SerializableStateBag GetState()
		{
			App.Internal.SerializableStateBag state=base.GetState();
			if(state!=null)
			{
				for (int index = 0; index<Captcha.StyleIndexes.Length; index++)
					App.Internal.StateNode.ResolveEntry(state, Captcha.StyleIndexes[index]);
			}
			return state;
		}
		protected override App.Internal.IPartProvider[] GetChildren()
		{
			App.Internal.SerializableStateBag state=State;
			App.Internal.IPartProvider[] children=new App.Internal.IPartProvider[Captcha.StyleIndexes.Length];
			if(state!=null)
			{
				for (int index = 0; index<Captcha.StyleIndexes.Length; index++)
					children[index]=(App.Internal.IPartProvider)state[Captcha.StyleIndexes[index]];
			}
			return children;
		}
		protected override App.Internal.IPartProvider CreateChild(int index)
		{
			if(index<Captcha.StyleIndexes.Length)
				return captcha.GetStyle(Captcha.StyleIndexes[index]);
			return null;
		}
		private Captcha captcha;
	}

	private class CaptchaValidator : CustomValidator
	{
		public CaptchaValidator(Captcha captcha)
		{
			this.captcha=captcha;
		}
		public override string ValidationGroup 
		{
			get { return captcha.ValidationGroup; }
			set 
			{ 
				base.ValidationGroup=value; 
			}
		}
		protected override void Render(HtmlTextWriter writer)
		{
			captcha.CaptchaHelpScript(writer);
		}
		protected override bool EvaluateIsValid()
		{
			captcha.Validate();
			return captcha._IsValid;
		}
		private Captcha captcha;
	}

	private enum StyleSlot : int
	{
		ImageStorageAlias = -26,
		ImageStorage2 = -26,
		ImageLifeSpan = -25,
		ImageBackColor = -24,
		ImageNoiseLevel = -23,
		ImageStyle = -22,
		ImageWidth = -21,
		ImageHeight = -20,
		ImageAlternativeText = -19,
		Text = -18,
		TextFontFamily = -17,
		TextNoiseLevel = -16,
		TextColor = -15,
		TextCharSet = -14,
		TextLength = -13,
		LineNoiseLevel = -12,
		LineColor = -11,
		RefreshLinkStyle = -10,
		RefreshLinkHtml = -9,
		AudioLinkStyle2 = -8,
		AudioLinkHtml = -7,
		TextBoxStyle = -6,
		PromptStyle = -5,
		PromptHtml2 = -4,
		ErrorMessage = -3,
		ErrorMessageStyle2 = -2,
		ValidationGroup2 = -1,
		Unset = 0,
		ImageUrl = 1,
		AudioUrl = 2,
		ReservedThree = 3,
	}
}
}

using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Collections;
using App.Internal;
using System.Drawing.Design;

namespace VELTELIX.Web {
	/// <summary>
	/// The Dialog class is an ASP.net server control. In ASP.net markup language, the Dialog control is created with the Dialog tag.
	/// Dialog class offers dialog functionality:
	/// 1. Dialog class can be used to create a MsgBox. A MsgBox is a dialog that is modal, used for displaying a message to the user, and get user input.
	/// </summary>
	[
	ParseChildren(true),
	PersistChildren(false),
	ToolboxBitmap(typeof(Dialog), "Dialog.bmp"),
	Designer(typeof(DialogDesigner)),
	TypeConverter(typeof(BorderImagesConverter)),
	ToolboxData("<{0}:Dialog runat=\"server\" BackColor=\"White\" Width=\"300px\" Height=\"200px\"></{0}:Dialog>"),
	Description("Dialog control offers modal and modaless dialog functionality.")
	]
	public class Dialog : WebControl, INamingContainer, IRenderableBlock {
		#region Dialog properties
		const int DefaultShadowDepth = 5;
		const string DefaultConfineElementID = "window";
		const int DefaultHeaderImageHeight = 24;
		internal const int DefaultOpacityLevel = 5;

		private PairedStateNode _stateNode;
		private Effect _showEffect;
		private Effect _closeEffect;
		private ITemplate _contentTemplate;
		private ITemplate _footerTemplate;
		private MessageBoxSpec _msgBoxButtonSetup;

		private SerializableStateBag ReadState() {
			return _stateNode.State;
		}

		private SerializableStateBag WriteState() {
			return _stateNode.EnsuredState;
		}

		/// <summary>
		/// Overridden. Returns the state node of the dialog.
		/// </summary>
		protected override PairedStateNode GetPart() {
			return _stateNode;
		}

		ArrayList _cmdButtons = new ArrayList();

		/// <summary>
		/// Creates a new Dialog.
		/// </summary>
		public Dialog() : base(HtmlTextWriterTag.Table, typeof(ITextRenderer)) {
			_stateNode = new DialogStateHost(this, base.GetPart());
		}

		private ITextRenderer GetRenderer() {
			return (ITextRenderer)GetState();
		}

		/// <summary>
		/// Overridden. Renders a copy of the dialog and returns its HTML.
		/// </summary>
		protected internal override string GetFallbackContent() {
			DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)GetState());
			Dialog copy = (Dialog)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
			CopyStyleAndId(this, copy);
			_cmdButtons.Clear();
			copy.UpdateDesignMode();
			string html = copy.GetRenderer().GetTagName5();
			_cmdButtons.Clear();
			_cmdButtons.AddRange(copy._cmdButtons);
			return html;
		}

		/// <summary>
		/// Gets or sets the color of the background when a modal dialog is active.
		/// </summary>
		[Description("Specifies the shade of color for the background when a modal dialog is active."),
		DefaultValue(typeof(Color), "")
		]
		public Color BackShadeColor {
			get { return InlineStyle.ParseColor(SerializableStateBag.GetString(ReadState(), (int)StyleSlot.BackShadeColor)); }
			set { WriteState()[(int)StyleSlot.BackShadeColor] = InlineStyle.ColorToString(value); }
		}

		/// <summary>
		/// Gets or sets the opacity level (in percentage, 0 to 100) of a modal dialog's background when it is visible. 
		/// Program can get or set this value anytime on client.
		/// </summary>
		[DefaultValue(DefaultOpacityLevel),
		Description("Gets or sets the opacity level for the BackShade color.")]
		public int BackShadeOpacity {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.BackShadeOpacity, DefaultOpacityLevel); }
			set { WriteState().SetInt((int)StyleSlot.BackShadeOpacity, value, DefaultOpacityLevel); }
		}

		/// <summary>
		/// Gets or sets the color of the shadow of the Dialog.
		/// </summary>
		[Description("Gets or sets the color of the shadow of a Dialog."),
		DefaultValue(typeof(Color), "")
		]
		public Color ShadowColor {
			get { return InlineStyle.ParseColor(SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ShadowColor)); }
			set { WriteState()[(int)StyleSlot.ShadowColor] = InlineStyle.ColorToString(value); }
		}

		/// <summary>
		/// Gets or sets the depth (in pixel) of the shadow of the Dialog.
		/// </summary>
		[DefaultValue(int.MinValue),
		TypeConverter(typeof(PixelValueConverter)),
		Description("Gets or sets the depth (in pixel) of the shadow of a Dialog.")
		]
		public int ShadowDepth {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.ShadowDepth); }
			set { if (value < 0 && value !=  int.MinValue) value = 0; WriteState().SetInt((int)StyleSlot.ShadowDepth, value); }
		}

		/// <summary>
		/// Gets or sets a boolean indicating if a Dialog can be moved around on screen. Default is true.
		/// </summary>
		[DefaultValue(true),
		Description("Gets or sets a boolean indicating if a Dialog can be moved. Default is true.")]
		public bool AllowMove {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.AllowMove, 1) != 0; }
			set { WriteState().SetInt((int)StyleSlot.AllowMove, value? 1 : 0, 1); }
		}

		/// <summary>
		/// Gets or sets a boolean indicating if a Dialog can be resized (by dragging the resize handle the user is able to change the size of the dialog). Default is false.
		/// </summary>
		[DefaultValue(false),
		Description("Gets or sets a boolean indicating if a Dialog can be resized. Default is false.")]
		public bool AllowResize {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.AllowResize, 0) != 0; }
			set { WriteState().SetInt((int)StyleSlot.AllowResize, value? 1 : 0, 0); }
		}

		/// <summary>
		/// Gets a Effect that controls the effect to display the dialog.
		/// </summary>		
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets the Effect object that controls the effect to show a dialog."),
		DefaultValue(typeof(Effect), "NotSet"),
		Editor(typeof(Effect.EffectDeserializer), typeof(UITypeEditor)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public Effect ShowEffect {
			get {
				if (_showEffect == null) {
					_showEffect = new Effect();
					WriteState()[(int)StyleSlot.ShowEffect] = _showEffect;
					StateNode.EnableTrackingFor(_stateNode, _showEffect);
				}
				return _showEffect;
			}
			set { ShowEffect.CopyFrom(value); }
		}

		/// <summary>
		/// Gets a Effect that controls the effect to close the dialog.
		/// </summary>		
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets the Effect object that controls the effect when closing a dialog."),
		DefaultValue(typeof(Effect), "NotSet"),
		Editor(typeof(Effect.EffectDeserializer), typeof(UITypeEditor)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public Effect CloseEffect {
			get {
				if (_closeEffect == null) {
					_closeEffect = new Effect();
					WriteState()[(int)StyleSlot.CloseEffect] = _closeEffect;
					StateNode.EnableTrackingFor(_stateNode, _closeEffect);
				}
				return _closeEffect;
			}
			set { CloseEffect.CopyFrom(value); }
		}

		/// <summary>
		/// Gets or sets the style of the header area of the dialog when it is active.
		/// </summary>		
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets or sets the style of the header area of a Dialog when it is active."),
		Editor(typeof(StyleEditor), typeof(UITypeEditor)),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ElementStyle HeaderStyleActive {
			get { return GetStyle(StyleSlot.HeaderStyleActive); }
			set { HeaderStyleActive.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the style of the header area of the dialog when it is inactive.
		/// </summary>		
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets or sets the style of the header area of a Dialog when it is inactive."),
		Editor(typeof(StyleEditor), typeof(UITypeEditor)),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ElementStyle HeaderStyleInactive {
			get { return GetStyle(StyleSlot.HeaderStyleInactive); }
			set { HeaderStyleInactive.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the style of the content area of the dialog when it is active.
		/// </summary>		
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets or sets the style for the content area of a Dialog when it is active."),
		Editor(typeof(StyleEditor), typeof(UITypeEditor)),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ElementStyle ContentStyleActive {
			get { return GetStyle(StyleSlot.ContentStyleActive); }
			set { ContentStyleActive.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the style of the content area of the dialog when it is inactive.
		/// </summary>		
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets or sets the style for the content area of a Dialog when it is inactive."),
		Editor(typeof(StyleEditor), typeof(UITypeEditor)),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ElementStyle ContentStyleInactive {
			get { return GetStyle(StyleSlot.ContentStyleInactive); }
			set { ContentStyleInactive.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the URL of the Dialog's icon.
		/// </summary>		
		[
		DefaultValue(null),
		Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor)),
		Description("Gets or sets the Dialog icon's URL.")
		]
		public string IconUrl {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.IconUrl); }
			set { WriteState()[(int)StyleSlot.IconUrl] = value; }
		}

		/// <summary>
		/// Gets or sets the style of the frame that hosts ContentUrl.
		/// </summary>		
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets or sets the style of the frame that hosts ContentUrl."),
		Editor(typeof(StyleEditor), typeof(UITypeEditor)),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ElementStyle ContentFrameStyle {
			get { return GetStyle(StyleSlot.ContentFrameStyle); }
			set { ContentFrameStyle.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the URL of the dialog's close button.
		/// </summary>		
		[
		DefaultValue(null),
		Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor)),
		Description("Gets or sets the URL of the dialog's close button.")
		]
		public string CloseButtonUrl {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.CloseButtonUrl); }
			set { WriteState()[(int)StyleSlot.CloseButtonUrl] = value; }
		}

		/// <summary>
		/// Gets or sets the URL of the dialog's minimize button.
		/// </summary>		
		[
		DefaultValue(null),
		Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor)),
		Description("Gets or sets the URL of the dialog's minimize button.")
		]
		public string MinimizeButtonUrl {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.MinimizeButtonUrl); }
			set { WriteState()[(int)StyleSlot.MinimizeButtonUrl] = value; }
		}

		/// <summary>
		/// Gets or sets the URL of the dialog's restore button.
		/// </summary>		
		[
		DefaultValue(null),
		Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor)),
		Description("Gets or sets the URL of the dialog's restore button.")
		]
		public string RestoreButtonUrl {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.RestoreButtonUrl); }
			set { WriteState()[(int)StyleSlot.RestoreButtonUrl] = value; }
		}

		/// <summary>
		/// Gets or sets the image URL which is used to indicate the dialog is resizable.
		/// </summary>		
		[
		DefaultValue(null),
		Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor)),
		Description("Gets or sets the URL of the image that is used to indicate the dialog is resizable.")
		]
		public string ResizeImageUrl {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ResizeImageUrl); }
			set { WriteState()[(int)StyleSlot.ResizeImageUrl] = value; }
		}

		/// <summary>
		/// Gets or sets the HTML to be displayed at the header area of the dialog.
		/// </summary>
		[
		DefaultValue(null),
		Description("Gets or sets the HTML of a dialog's title which is displayed at the dialog's header area.")
		]
		public string HeaderHtml {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.HeaderHtml); }
			set { WriteState()[(int)StyleSlot.HeaderHtml] = value; }
		}

		/// <summary>
		/// Gets or sets the HTML that shows inside the content area. If ContentHtml is set, ContentTemplate or ContentUrl will be ignored.
		/// </summary>
		[
		DefaultValue(null),
		Description("Specifies the HTML to be displayed in a dialog's content area.")
		]
		public virtual string ContentHtml {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ContentHtml); }
			set { WriteState().SetString((int)StyleSlot.ContentHtml, value, null); }
		}

		/// <summary>
		/// Gets or sets the HTML that shows inside the footer area. If FooterHtml is set, FooterTemplate will be ignored.
		/// </summary>
		[
		DefaultValue(null),
		Description("Specifies the HTML to be displayed in a dialog's footer area.")
		]
		public virtual string FooterHtml {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.FooterHtml); }
			set { WriteState().SetString((int)StyleSlot.FooterHtml, value, null); }
		}

		/// <summary>
		/// Gets or sets the ID of the confining element which defines the boundary the dialog can be displayed. 
		/// Once set, the dialog cannot be moved outside of the boundary of the confining element.
		/// </summary>
		[
		DefaultValue(DefaultConfineElementID),
		Description("Gets or sets the ID of the confining element which defines the boundary the dialog can be displayed. Once set, the dialog cannot be moved outside of the boundary of the confining element.")
		]
		public string ConfineElementID {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ConfineElementID, DefaultConfineElementID); }
			set { WriteState().SetString((int)StyleSlot.ConfineElementID, value, DefaultConfineElementID); }
		}

		/// <summary>
		/// Gets or sets the image URL for the Dialog header
		/// </summary>
		[
		DefaultValue(null),
		Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor)),
		Description("Gets or sets the Dialog's header image URL")
		]
		public string HeaderImageUrl {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.HeaderImageUrl); }
			set { WriteState()[(int)StyleSlot.HeaderImageUrl] = value; }
		}

		/// <summary>
		/// Gets or sets the height of the header image
		/// </summary>
		[
		DefaultValue(DefaultHeaderImageHeight),
		TypeConverter(typeof(PixelValueConverter)),
		Description("Gets or sets the header image height.")
		]
		public int HeaderImageHeight {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.HeaderImageHeight, DefaultHeaderImageHeight); }
			set { WriteState().SetInt((int)StyleSlot.HeaderImageHeight, value, DefaultHeaderImageHeight); }
		}

		/// <summary>
		/// Gets or sets the format string used to format HeaderHtml before it is used.
		/// By default, HeaderHtmlFormat is null, which means no formatting.
		/// </summary>
		[
		DefaultValue(null),
		Description("String used to format HeaderHtml before it is used.")
		]
		public string HeaderHtmlFormat {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.HeaderHtmlFormat); }
			set { WriteState()[(int)StyleSlot.HeaderHtmlFormat] = value; }
		}

		/// <summary>
		/// Gets or sets the minimum width of the dialog.
		/// </summary>
		[
		DefaultValue(int.MinValue),
		TypeConverter(typeof(PixelValueConverter)),
		Description("Gets or sets the minimum width of the dialog.")
		]
		public int MinWidth {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.MinWidth); }
			set { if (value < 0 && value != int.MinValue) value = 0; WriteState().SetInt((int)StyleSlot.MinWidth, value); }
		}

		/// <summary>
		/// Gets or sets the maximum width of the dialog.
		/// </summary>
		[
		DefaultValue(int.MinValue),
		TypeConverter(typeof(PixelValueConverter)),
		Description("Gets or sets the maximum width of the dialog.")
		]
		public int MaxWidth {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.MaxWidth); }
			set { if (value < 0 && value != int.MinValue) value = 0; WriteState().SetInt((int)StyleSlot.MaxWidth, value); }
		}

		/// <summary>
		/// Gets or sets the minimum height of the dialog.
		/// </summary>
		[
		DefaultValue(int.MinValue),
		TypeConverter(typeof(PixelValueConverter)),
		Description("Gets or sets the minimum height of the dialog.")
		]
		public int MinHeight {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.MinHeight); }
			set { if (value < 0 && value != int.MinValue) value = 0; WriteState().SetInt((int)StyleSlot.MinHeight, value); }
		}

		/// <summary>
		/// Gets or sets the maximum height of the dialog.
		/// </summary>
		[
		DefaultValue(int.MinValue),
		TypeConverter(typeof(PixelValueConverter)),
		Description("Gets or sets the maximum height of the dialog.")
		]
		public int MaxHeight {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.MaxHeight); }
			set { if (value < 0 && value != int.MinValue) value = 0; WriteState().SetInt((int)StyleSlot.MaxHeight, value); }
		}

		/// <summary>
		/// Gets or sets the height of the dialog.
		/// </summary>
		[ Description("Gets or sets the height of the dialog.") ]
		public override Unit Height {
			get { return base.Height; }
			set { base.Height = value; }
		}

		/// <summary>
		/// Gets or sets the content template
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		TemplateInstance(TemplateInstance.Single),
		TemplateContainer(typeof(Dialog)),		
		Description("Gets or sets the template for the content area.")
		]
		public ITemplate ContentTemplate {
			get { return _contentTemplate; }
			set {
				if (this is MsgBox) return;
				_contentTemplate = value;
				ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets the container for the content template
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public System.Web.UI.Control ContentContainer {
			get {
				if (_contentTemplate != null) {					
					EnsureChildControls();					
					return Controls[0];					
				}
				return null;
			}
		}
		
		/// <summary>
		/// Gets or sets the footer template
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		TemplateInstance(TemplateInstance.Single),
		TemplateContainer(typeof(Dialog)),		
		Description("Gets or sets the template for the footer area.")
		]
		public ITemplate FooterTemplate {
			get { return _footerTemplate; }
			set {
				if (this is MsgBox) return;
				_footerTemplate = value;
				ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets the container for the footer template
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public System.Web.UI.Control FooterContainer {
			get {
				if (_footerTemplate != null) {				
					EnsureChildControls();					
					return Controls[1];					
				}
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the style for the footer area when the Dialog is active.
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets or sets the style of the footer area when the dialog is active."),
		Editor(typeof(StyleEditor), typeof(UITypeEditor)),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ElementStyle FooterStyleActive {
			get { return GetStyle(StyleSlot.FooterStyleActive); }
			set { FooterStyleActive.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the style for the footer area when the Dialog is inactive.
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		Description("Gets or sets the style of the footer area when the dialog is inactive."),
		Editor(typeof(StyleEditor), typeof(UITypeEditor)),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ElementStyle FooterStyleInactive {
			get { return GetStyle(StyleSlot.FooterStyleInactive); }
			set { FooterStyleInactive.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the URL the user wants to load into content area of the dialog.
		/// </summary>
		[
		DefaultValue(null),
		Description("Gets or sets the URL to be displayed in content area.")
		]
		public string ContentUrl {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ContentUrl); }
			set { WriteState()[(int)StyleSlot.ContentUrl] = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating how UI elements in content area are aligned horizontally.
		/// </summary>
		[
		DefaultValue(HorizontalAlign.NotSet),
		Description("Specifies how UI elements in content area are aligned horizontally.")
		]
		public HorizontalAlign HorizontalAlign {
			get { return (HorizontalAlign)SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.HorizontalAlign, (int)HorizontalAlign.NotSet); }
			set { WriteState().SetInt((int)StyleSlot.HorizontalAlign, (int)value, (int)HorizontalAlign.NotSet); }
		}

		/// <summary>
		/// Gets or sets the value indicating how UI elements in content area are aligned vertically.
		/// </summary>
		[
		DefaultValue(VerticalAlign.NotSet),
		Description("Specifies how UI elements in content area are aligned vertically.")
		]
		public VerticalAlign VerticalAlign {
			get { return (VerticalAlign)SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.VerticalAlign, (int)VerticalAlign.NotSet); }
			set { WriteState().SetInt((int)StyleSlot.VerticalAlign, (int)value, (int)VerticalAlign.NotSet); }
		}

		/// <summary>
		/// Gets or sets the ID of a page element at which the dialog displays.
		/// </summary>
		[
		DefaultValue(null),
		Description("Specifies the anchor element's ID at which the dialog displays.")
		]
		public string AnchorElementID {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.AnchorElementID); }
			set { WriteState().SetString((int)StyleSlot.AnchorElementID, value, null); }
		}		

		/// <summary>
		/// Gets or sets the position (direction) of the dialog when it is displayed at certain location.
		/// Setting this property in conjunction with OffsetX and OffsetY properties, users can control 
		/// exactly where a dialog should be displayed. 
		/// </summary>
		[Editor(typeof(ExpandDirectionEditor), typeof(UITypeEditor))]
		[DefaultValue(ExpandDirection.Auto)]
		public ExpandDirection ShowDirection {
			get { return (ExpandDirection)SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.ShowDirection, 0); }
			set { WriteState().SetInt((int)StyleSlot.ShowDirection, (int)value, 0); }
		}		

		/// <summary>
		/// Gets or sets the horizontal distance (in pixel) between the position the dialog should display and the left edge of the page element
		/// specified at AnchorElementID property. 
		/// </summary>
		[TypeConverter(typeof(OffsetConverter))]
		[DefaultValue(0)]
		[Description("Gets or sets the horizontal offset between the position of the page element specified at AnchorElementID property, and the position the dialog will display.")]
		public int OffsetX {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.OffsetX, 0); }
			set { WriteState().SetInt((int)StyleSlot.OffsetX, value, 0); }
		}

		/// <summary>
		/// Gets or sets the vertical distance (in pixel) between the position the dialog should display and the top edge of the page element
		/// specified at AnchorElementID property.
		/// </summary>
		[TypeConverter(typeof(OffsetConverter))]
		[DefaultValue(0)]
		[Description("Gets or sets the vertical offset (in pixel) between the position of the page element specified at AnchorElementID property, and the position the dialog will display.")]
		public int OffsetY {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.OffsetY, 0); }
			set { WriteState().SetInt((int)StyleSlot.OffsetY, value, 0); }
		}

		/// <summary>
		/// Gets or sets the ID of a button on the content or footer area that, if clicked, closes dialog and sets the dialog's return result.
		/// </summary>
		[
		DefaultValue(null),
		Editor(typeof(AcceptButtonEditor), typeof(UITypeEditor)),
		Description("Gets or sets the ID of a button on the content or footer area of a dialog that can be used to close the dialog and set the return result of the dialog. ")
		]
		public string AcceptButton {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.AcceptButton); }
			set { WriteState().SetString((int)StyleSlot.AcceptButton, value, null); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether clicking AcceptButton causes the page to post back.
		/// </summary>
		[
		DefaultValue(false),		
		Description("Gets or set a value indicating whether clicking AcceptButton causes the page to post back. Default is false.")
		]
		public bool AcceptButtonPostBack {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.AcceptButtonPostBack, 0) != 0; }
			set { WriteState().SetInt((int)StyleSlot.AcceptButtonPostBack, value? 1 : 0, 0); }
		}

		/// <summary>
		/// Gets or sets the ID of a page element the user clicks on to open the pop-up dialog.
		/// </summary>
		[
		DefaultValue(null),		
		Editor(typeof(ShowButtonEditor), typeof(UITypeEditor)),
		Description("Gets or sets the ID of a button that would display the dialog when clicked.")
		]
		public string ShowButton {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ShowButton); }
			set { WriteState().SetString((int)StyleSlot.ShowButton, value, null); }
		}

		/// <summary>
		/// Gets or sets a boolean indicating if by default a dialog is displayed in modal mode. Default is true.		
		/// </summary>
		[
		DefaultValue(true),
		Description("Gets or sets a value indicating whether the default displaying mode for the dialog is modal.")
		]
		public bool IsModal {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.IsModal, 1) != 0; }
			set { WriteState().SetInt((int)StyleSlot.IsModal, value? 1 : 0, 1); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the dialog should be top most.
		/// </summary>
		[
		DefaultValue(false),
		Description("Gets or sets a value indicating whether the dialog should be top most.")
		]
		public bool TopMost {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.TopMost, 0) != 0; }
			set { WriteState().SetInt((int)StyleSlot.TopMost, value? 1 : 0, 0); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the dialog should save its location after the dialog is closed.
		/// </summary>
		[
		DefaultValue(false),
		Description("Gets or sets a value indicating whether the dialog should save its location after the dialog is closed.")
		]
		public bool SaveLocation {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.SaveLocation, 0) != 0; }
			set { WriteState().SetInt((int)StyleSlot.SaveLocation, value? 1 : 0, 0); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether clicking CancelButton causes the page to post back.
		/// </summary>
		[
		DefaultValue(false),		
		Description("Gets or set a value indicating whether clicking CancelButton causes the page to post back. Default is false.")
		]
		public bool CancelButtonPostBack {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.CancelButtonPostBack, 0) != 0; }
			set { WriteState().SetInt((int)StyleSlot.CancelButtonPostBack, value? 1 : 0, 0); }
		}

		/// <summary>
		/// Gets or sets the ID of a button on the content or footer area that, if clicked, closes dialog and sets the dialog's return result.
		/// </summary>
		[
		DefaultValue(null),
		Editor(typeof(AcceptButtonEditor), typeof(UITypeEditor)),
		Description("Gets or sets the ID of a button on the content or footer area of a dialog that can be used to close the dialog and set the return result of the dialog. ")
		]
		public string CancelButton {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.CancelButton); }
			set { WriteState().SetString((int)StyleSlot.CancelButton, value, null); }
		}

		/// <summary>
		/// Gets or sets the client side JavaScript function to call when dialog minimize button is clicked. The target will be this dialog object. Params will be (sender, eventArgs), the sender is the dialog object.
		/// </summary>
		[
		DefaultValue(null),
		Description("Specifies the name of the client side JavaScript function to be executed when the minimize button located at dialog's header area is clicked.")
		]
		public string ClientSideOnMinimize {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ClientSideOnMinimize); }
			set { WriteState().SetString((int)StyleSlot.ClientSideOnMinimize, value, null); }
		}

		/// <summary>
		/// Gets or sets the client side JavaScript function to call when dialog is restored from minimization. The target will be this dialog object. Params will be (sender, eventArgs), the sender is the dialog object.
		/// </summary>
		[
		DefaultValue(null),
		Description("Specifies the name of the client side JavaScript function to be executed when the restore button located at dialog's header area is clicked.")
		]
		public string ClientSideOnRestore {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ClientSideOnRestore); }
			set { WriteState().SetString((int)StyleSlot.ClientSideOnRestore, value, null); }
		}

		/// <summary>
		/// Gets or sets the client side JavaScript function to call when the button on content area that's specified by AcceptButton property is clicked. The target will be this dialog object. Params will be (sender, eventArgs), the sender is the dialog object.
		/// </summary>		
		[
		DefaultValue(null),
		Description("Specifies the name of the client side JavaScript function to be executed when the button that is specified by AcceptButton property is clicked.")
		]
		public string ClientSideOnAccept {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ClientSideOnAccept); }
			set { WriteState().SetString((int)StyleSlot.ClientSideOnAccept, value, null); }
		}

		/// <summary>
		/// Gets or sets the client side JavaScript function to call when the button that's specified by CancelButton property or the close button is clicked. 
		/// The target will be this dialog object. Params will be (sender, eventArgs), the sender is the dialog object.
		/// </summary>		
		[
		DefaultValue(null),
		Description("Specifies the name of the client side JavaScript function to be executed when the button that is specified by CancelButton property or the close button located at dialog's title area is clicked.")
		]
		public string ClientSideOnCancel {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ClientSideOnCancel); }
			set { WriteState().SetString((int)StyleSlot.ClientSideOnCancel, value, null); }
		}

		/// <summary>
		/// Gets or sets the client side JavaScript function to call right before the dialog is displayed.
		/// </summary>		
		[
		DefaultValue(null),
		Description("Specifies the name of the client side JavaScript function to be executed right before a dialog is displayed.")
		]
		public string ClientSideOnInitDialog {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ClientSideOnInitDialog); }
			set { WriteState().SetString((int)StyleSlot.ClientSideOnInitDialog, value, null); }
		}

		/// <summary>
		/// Gets or sets the client side JavaScript function to call when the dialog is closed (either by user or programmatically). 
		/// The target will be this dialog object. Params will be (sender, eventArgs), the sender is the dialog object.
		/// </summary>		
		[
		DefaultValue(null),
		Description("Specifies the name of the client side JavaScript function to be executed when the dialog closes.")
		]
		public string ClientSideOnEnd {
			get { return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ClientSideOnEnd); }
			set { WriteState().SetString((int)StyleSlot.ClientSideOnEnd, value, null); }
		}

		
		/// <summary>
		/// Gets or sets a boolean indicating if a modeless dialog should be activated when user clicks on it. Default is true.
		/// </summary>
		[
		DefaultValue(true),
		Description("Gets or sets a boolean indicating if a modeless dialog should be activated when user clicks on it.")
		]
		public bool ActivateOnClick {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.ActivateOnClick, 1) != 0; }
			set { WriteState().SetInt((int)StyleSlot.ActivateOnClick, value? 1 : 0, 1); }
		}

		/// <summary>
		/// Gets or sets the initial state (hidden, minimized, or visible) that the Dialog should be in when the page finishes loading.
		/// </summary>
		[
		DefaultValue(DialogState.Hidden),
		Description("Specified the state of a dialog when the page contains the dialog is just loaded.")
		]
		public DialogState InitialState {
			get { return (DialogState)SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.InitialState, 0); }
			set { WriteState().SetInt((int)StyleSlot.InitialState, (int)value, 40); }
		}		
		#endregion

		
		/// <summary>
		/// Causes the Dialog to be shown on page.
		/// </summary>
		public void Show() {
			if (this is MsgBox) throw new InvalidOperationException("This overloaded version of Show method cannot be used on MsgBox class. Please use the version that takes message box title, text and button arguments.");
			
			InitialState = DialogState.Visible;
		}


		/// <summary>
		/// Overridden. Ensures the child controls are created.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			EnsureChildControls();
		}
        
		/// <summary>
		/// Overridden. Creates the containers for the content and footer templates.
		/// </summary>
		protected override void CreateChildControls() {
			UpdateDesignMode();
			Controls.Clear();

			if (!(this is MsgBox)) {
				System.Web.UI.Control cc = new NamingContainerControl2();
				Controls.Add(cc);
				if (!StringHelpers.IsNonEmpty(ContentUrl)) {
					if (ContentTemplate != null) {
						ContentTemplate.InstantiateIn(cc);
						if (HasState()) {
							_cmdButtons.AddRange(ControlSearch.FindControlsOfType(cc, typeof(System.Web.UI.WebControls.Button)));
							_cmdButtons.AddRange(ControlSearch.FindControlsOfType(cc, typeof(System.Web.UI.WebControls.LinkButton)));
							_cmdButtons.AddRange(ControlSearch.FindControlsOfType(cc, typeof(ImageButtonInfo)));
						}
					}
				}
				if (FooterTemplate != null) {
					cc = new NamingContainerControl2();
					Controls.Add(cc);
					FooterTemplate.InstantiateIn(cc);
					if (HasState()) {
						_cmdButtons.AddRange(ControlSearch.FindControlsOfType(cc, typeof(System.Web.UI.WebControls.Button)));
						_cmdButtons.AddRange(ControlSearch.FindControlsOfType(cc, typeof(System.Web.UI.WebControls.LinkButton)));
						_cmdButtons.AddRange(ControlSearch.FindControlsOfType(cc, typeof(ImageButtonInfo)));
					}
				}
			}
		}



		#region Style handling
		/// <summary>
		/// Gets an ElementStyle object
		/// </summary>		
		private ElementStyle GetStyle(int k) {
			return StateNode.GetOrCreateElementStyle(this, WriteState(), k);
		}

		private ElementStyle GetStyle(StyleSlot k) {
			return GetStyle((int)k);
		}

		/// <summary>
		/// Gets or sets the style of the backdrop of the dialog.
		/// </summary>
		protected ElementStyle BackdropStyle {
			get { return GetStyle(StyleSlot.BackdropStyle); }
			set { BackdropStyle.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the style of the body of the dialog.
		/// </summary>		
		protected ElementStyle BodyStyle {
			get { return GetStyle(StyleSlot.BodyStyle); }
			set { BodyStyle.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the style of the dialog's buttons.
		/// </summary>		
		protected ElementStyle ButtonStyle {
			get { return GetStyle(StyleSlot.ButtonStyle); }
			set { ButtonStyle.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the style of the dialog's disabled buttons.
		/// </summary>		
		protected ElementStyle ButtonStyleDisabled {
			get { return GetStyle(StyleSlot.ButtonStyleDisabled); }
			set { ButtonStyleDisabled.Assign(value); }
		}

		/// <summary>
		/// Gets or sets the padding of the content area. Default is 5.
		/// </summary>
		protected int ContentPadding {
			get { return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.ContentPadding, 5); }
			set { WriteState().SetInt((int)StyleSlot.ContentPadding, value, 5); }
		}
		#endregion
	
		/// <summary>
		/// Overridden.
		/// </summary>		
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			
			OnPrepareRender(false);
			
			((IRenderableBlock)this).Finish();
			
			GetRenderer().Validate();
		}

		private void RenderDialog(HtmlTextWriter w) {
			RenderStyleSheet(w);
			GetRenderer().Render(w);
			FireUnload(w);
		}

		/// <summary>
		/// Overridden. Renders the Dialog
		/// </summary>
		/// <summary>Client data for Dialog.js: the initial state, the show button's client id, the post back target.</summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer) {
			base.AddAttributesToRender(writer);
			if (!HasState()) {
				writer.AddAttribute("data-eo-dialog", ((int)InitialState).ToString());
				if (StringHelpers.IsNonEmpty(ShowButton))
					writer.AddAttribute("data-eo-show", ShowButton);
				if (Page != null)
					writer.AddAttribute("data-eo-postback", UniqueID);
			}
		}

		protected override void RenderBody(HtmlTextWriter w) {
			if (!DesignerServices.PropertyFilterHost.IsAttached(this))
			{
				GetRenderer().RenderHeader(w);
				RenderDialog(w);
				return;
			}

			RenderDialog(w);			
		}

		#region Skin Handling
		/// <summary>
		/// Apply skin properties
		/// </summary>
		protected override void OnPrepareRender(bool controlSkinChanged) {
			string s = ControlSkinID;
			if (!StringHelpers.IsNonEmpty(s)) return;
			
			if (s != "None") {
				Dialog skin = DialogPresets.GetPreset(s);
				if (skin != null) {
					if (controlSkinChanged) {
						// the skin fills only what the page has not set: its own slots and control style stay
						object[] own = WriteState().GetValues();
						System.Web.UI.WebControls.Style ownStyle = new System.Web.UI.WebControls.Style();
						ownStyle.CopyFrom(ControlStyle);
						CopyFrom(skin, false);
						for (int i = 0; i < own.Length; i++)
							if (own[i] != null) WriteState()[i + WriteState().Offset] = own[i];
						ControlStyle.CopyFrom(ownStyle);
					}
					else ApplySkinProperties(this, skin, false);
				}
			}
		}

		private void ApplySkinProperties(Dialog me, Dialog skin, bool restore) {
			SerializableStateBag moreAttrs = skin._stateNode.EnsuredState;
			for (int i = 0; i < StyleIndices.Length; i++) {
				ElementStyle skinStyle = StateNode.GetOrCreateElementStyle(skin, moreAttrs, StyleIndices[i]);
				ElementStyle style = me.GetStyle(StyleIndices[i]);

				if (restore)
					style.Assign(skinStyle);
				else {
					if (style.IsEmpty)
						if (!skinStyle.IsEmpty)
							style.Assign(skinStyle);
				}
			}          
		}

		private static int[] StyleIndices = { 9,10,12,13,30,31,-6,-11,-12,51,52};

		/// <summary>
		/// Applies the skin and prepares the values that are sent to the client.
		/// </summary>		
		protected override void RegisterClientState() {		
			OnPrepareRender(true);

			base.RegisterClientState();

			IconUrl = ResolveImagePath(IconUrl);
			ResizeImageUrl = ResolveImagePath(ResizeImageUrl);
			CloseButtonUrl = ResolveImagePath(CloseButtonUrl);
			MinimizeButtonUrl = ResolveImagePath(MinimizeButtonUrl);
			RestoreButtonUrl = ResolveImagePath(RestoreButtonUrl);
			HeaderImageUrl = ResolveImagePath(HeaderImageUrl);
			
			if (_contentTemplate != null)
				WriteState().SetString((int)StyleSlot.ContentTemplateContainerID, ContentContainer.ClientID, null);

			if (_footerTemplate != null)
				WriteState().SetString((int)StyleSlot.FooterTemplateContainerID, FooterContainer.ClientID, null);

			//AcceptButton is the original ID of the button in the ContentTemplate
			string _acceptButton, _cancelButton, _showButton;
			_acceptButton = AcceptButton;
			_cancelButton = CancelButton;
			_showButton = ShowButton;
			string command;


			if (StringHelpers.IsNonEmpty(_acceptButton)) {
				AcceptButton = ObtainButtonInfoInContentOrFooter(_acceptButton, out command);//after this, AcceptButton is the real id of the button that was generated

				if (command != null)
					WriteState().SetString((int)StyleSlot.AcceptButtonCommandName, command, null);
			}

			if (StringHelpers.IsNonEmpty(_cancelButton)) {
				CancelButton = ObtainButtonInfoInContentOrFooter(_cancelButton, out command);//after this, CancelButton is the real id of the button that was generated

				if (command != null)
					WriteState().SetString((int)StyleSlot.CancelButtonCommandName, command, null);
			}

			if (StringHelpers.IsNonEmpty(_showButton)) {
				System.Web.UI.Control realOne = NamingContainer.FindControl(_showButton);
				if (realOne is System.Web.UI.WebControls.WebControl) {
					System.Web.UI.WebControls.WebControl wc = (System.Web.UI.WebControls.WebControl)realOne;
					wc.Attributes["onclick"] = "return false;";
					WriteState().SetString((int)StyleSlot.ShowButton, realOne.ClientID, null);
				}
			}

			GetRenderer().ResetClientScript();

			if (IsSecureRequest() || StringHelpers.IsNonEmpty(ContentUrl)) {
				if (StringHelpers.IsNonEmpty(ContentUrl) && ContentUrl.IndexOf("_cmd=blank") > 0)
					WriteState()[(int)StyleSlot.RenderedContentUrl] = ContentUrl;
				else
					WriteState()[(int)StyleSlot.RenderedContentUrl] = GetRenderer().GetTagName();
			}

			if (this is MsgBox) {
				WriteState()[(int)StyleSlot.IsMsgBox] = 1;
				if (_msgBoxButtonSetup != null) {
					string[] arr = new string[_msgBoxButtonSetup.Buttons.Length*3 + 1];
					MsgBox msgbox = this as MsgBox;
					arr[arr.Length-1] = "1";
					for (int i = 0; i < _msgBoxButtonSetup.Buttons.Length; i++) {
						arr[i*3] = _msgBoxButtonSetup.Buttons[i].ClientSideHandler;
						arr[i*3 + 1] = _msgBoxButtonSetup.Buttons[i].CommandName;
						string text = _msgBoxButtonSetup.Buttons[i].Text;
						if (msgbox != null && msgbox.MsgBoxButtonType == MsgBoxButtonType.ImageButton)
							text = ResolveUrl(text);
						arr[i*3 + 2] = text;						
					}
					WriteState()[(int)StyleSlot.MsgBoxButtonSetupInfo] = arr;
				}
			}
		}

		private string ObtainButtonInfoInContentOrFooter(string id, out string commandName) {
			commandName = null;
			System.Web.UI.Control me = Controls[0];
			System.Web.UI.Control sub = me.FindControl(id);
			if (sub != null) {
				commandName = ObtainCommandName(sub);
				return sub.ClientID;
			}

			if (FooterTemplate != null) {
				me = Controls[1];
				sub = me.FindControl(id);
				if (sub != null) {
					commandName = ObtainCommandName(sub);
					return sub.ClientID;
				}
			}
			
			return null;
        }

		private string ObtainCommandName(System.Web.UI.Control b) {
			if (b is System.Web.UI.WebControls.Button) return ((System.Web.UI.WebControls.Button)b).CommandName;
			if (b is System.Web.UI.WebControls.LinkButton) return ((System.Web.UI.WebControls.LinkButton)b).CommandName;			
			if (b is System.Web.UI.WebControls.ImageButton) return ((System.Web.UI.WebControls.ImageButton)b).CommandName;
			return null;
		}
		#endregion

		#region IRenderableBlock Members

		void IRenderableBlock.RenderStart(HtmlTextWriter w) {
			System.Web.UI.Control me = Controls[0];			
			OnRenderContent(me, w);			
			me.RenderControl(w);
		}

		/// <summary>
		/// Overridden by derived classes. Called when it is about to render the content area.
		/// </summary>
		protected virtual void OnRenderContent(System.Web.UI.Control content, HtmlTextWriter w) {
			
		}

		void IRenderableBlock.RenderEnd(HtmlTextWriter w) {
			Controls[1].RenderControl(w);
		}

		void IRenderableBlock.RenderBody2(HtmlTextWriter w) {
			RenderDialog(w);
		}

		void IRenderableBlock.Finish() {
			Finish();
		}

		/// <summary>
		/// Overridden by derived classes. Called to finish the element styles before the dialog is rendered.
		/// </summary>
		protected virtual void Finish() {
			for (int i = 0; i < StyleIndices.Length; i++) {
				MoveBkgdImagePos(StyleIndices[i]);
				ApplyElementStyle(_stateNode.State, StyleIndices[i]);
			}
		}
		
		private void MoveBkgdImagePos(int k) {
			SerializableStateBag state = _stateNode.State;
			if (state != null) {
				ElementStyle style = (ElementStyle)state[k];
				if (style != null)
					InlineStyle.ApplyBackground(style, "top", "left", "repeat");
			}
		}

		MessageBoxSpec IRenderableBlock.GetStateProvider() {
			return _msgBoxButtonSetup;
		}
		#endregion

		/// <summary>
		/// Overridden. Returns true if any style setting is used.
		/// </summary>
		protected override bool HasStyleSettings() {
			if (base.HasStyleSettings()) return true;
			if (HasCustomControlStyle()) return true;
			return WebControl.HasNonEmptyStyle(ReadState(), StyleIndices);
		}


		/// <summary>
		/// Copies properties and sub properties 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CopyFrom(Dialog skin, bool restore) {
			ApplySkinProperties(this, skin, restore);

			BorderImages.CopyFrom(skin.BorderImages);
			ContentHtml = skin.ContentHtml;
			FooterHtml = skin.FooterHtml;
			HorizontalAlign = skin.HorizontalAlign;
			VerticalAlign = skin.VerticalAlign;
			HeaderHtml = skin.HeaderHtml;
			HeaderHtmlFormat = skin.HeaderHtmlFormat;
			IconUrl = skin.IconUrl;
			CloseButtonUrl = skin.CloseButtonUrl;
			BackShadeColor = skin.BackShadeColor;
			BackShadeOpacity = skin.BackShadeOpacity;
			ShadowColor = skin.ShadowColor;
			ShadowDepth = skin.ShadowDepth;
			AllowMove = skin.AllowMove;
			AllowResize = skin.AllowResize;
			ResizeImageUrl = skin.ResizeImageUrl;
			ShowEffect.CopyFrom(skin.ShowEffect);
			CloseEffect.CopyFrom(skin.CloseEffect);
			ContentUrl = skin.ContentUrl;
			ConfineElementID = skin.ConfineElementID;
			MinWidth = skin.MinWidth;
			MaxWidth = skin.MaxWidth;
			MinHeight = skin.MinHeight;
			MaxHeight = skin.MaxHeight;
			MinimizeButtonUrl = skin.MinimizeButtonUrl;
			RestoreButtonUrl = skin.RestoreButtonUrl;

			AnchorElementID = skin.AnchorElementID;
			OffsetX = skin.OffsetX;
			OffsetY = skin.OffsetY;
			ShowDirection = skin.ShowDirection;

			AcceptButton = skin.AcceptButton;
			CancelButton = skin.CancelButton;
			ActivateOnClick = skin.ActivateOnClick;
			ClientSideOnMinimize = skin.ClientSideOnMinimize;
			ClientSideOnAccept = skin.ClientSideOnAccept;
			ClientSideOnRestore = skin.ClientSideOnRestore;
			ClientSideOnCancel = skin.ClientSideOnCancel;
			InitialState = skin.InitialState;
			BackColor = skin.BackColor;
			BorderColor = skin.BorderColor;
			BorderStyle = skin.BorderStyle;
			BorderWidth = skin.BorderWidth;
			CssClass = skin.CssClass;
			ForeColor = skin.ForeColor;
			Width = skin.Width;
			Height = skin.Height;
			HeaderImageUrl = skin.HeaderImageUrl;
			HeaderImageHeight = skin.HeaderImageHeight;
		}

		/// <summary>
		/// Resolves a value. Returns null unless overridden.
		/// </summary>
		internal virtual string ResolveValue(string value) {
			return null;
		}

		/// <summary>
		/// Sets the buttons of a message box and recreates the child controls.
		/// </summary>		
		protected void SetMsgBoxButtons(MessageBoxSpec btnSetup) {
			_msgBoxButtonSetup = btnSetup;
			ChildControlsCreated = false;
			EnsureChildControls();
		}


		/// <summary>
		/// Gets or sets the type of the button displayed: text, image, or samebutton as dialog.
		/// </summary>
		protected MsgBoxButtonType ButtonType {
			get { return (MsgBoxButtonType)SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.ButtonType, 0); }
			set { WriteState().SetInt((int)StyleSlot.ButtonType, (int)value, 0); }
		}

		/// <summary>
		/// Overridden. Handle state persistence.
		/// </summary>
		/// <param name="savedState"></param>
		protected override void LoadViewState(object savedState) {
			base.LoadViewState(savedState);
			InitialState = DialogState.Hidden;
		}



		private class DialogStateHost : PairedStateNode {
			private Dialog _owner;
			public DialogStateHost(Dialog owner, PairedStateNode parent) : base(parent, -12, 56) {
				_owner = owner;
			}

			public override SerializableStateBag GetState() {
				SerializableStateBag tb = base.GetState();

				if (tb != null) {
					for (int i = 0; i < StyleIndices.Length; i++)
						StateNode.ResolveEntry(tb, StyleIndices[i]);
				}

				return tb;
			}

			protected override IPartProvider[] GetChildren() {
				SerializableStateBag tb = State;

				IPartProvider[] styles = new IPartProvider[StyleIndices.Length + 2];
				if (tb != null) {
					for (int i = 0; i < StyleIndices.Length; i++)
						styles[i] = (IPartProvider)tb[StyleIndices[i]];
				}
				return styles;
			}

			protected override IPartProvider CreateChild(int index) {
				if (index < StyleIndices.Length) {
					return _owner.GetStyle(StyleIndices[index]);
				}
				return null;
			}
		}

		internal class AcceptButtonEditor : SortedDropDownEditor {
			protected override void PopulateItems(TypeEditContext context, ArrayList values) {
				Dialog dw = context.Component as Dialog;
				if (dw == null) return;

				values.Add(new DropDownListEditor.ListItem("(None)", null));
				foreach (System.Web.UI.Control c in dw._cmdButtons) {
					string id = c.ID;
					if (StringHelpers.IsNonEmpty(id))
						values.Add(id);
				}
			}
		}


		internal class ShowButtonEditor : SortedDropDownEditor {
			protected override void PopulateItems(TypeEditContext context, ArrayList values) {
				Dialog dw = context.Component as Dialog;
				if (dw == null) return;

				System.Web.UI.Control p = dw.NamingContainer;
				ArrayList l = new ArrayList();
				l.AddRange(ControlSearch.FindControlsOfType(p, typeof(System.Web.UI.WebControls.Button)));
				l.AddRange(ControlSearch.FindControlsOfType(p, typeof(System.Web.UI.WebControls.LinkButton)));
				l.AddRange(ControlSearch.FindControlsOfType(p, typeof(ImageButtonInfo)));

				foreach (System.Web.UI.Control c in l) {					
					if (!dw._cmdButtons.Contains(c)) {						
						string id = c.ID;
						if (StringHelpers.IsNonEmpty(id))
							values.Add(id);
					}
				}
			}
		}

		private enum StyleSlot : int {
			BodyStyle = -12,
			MinIndex = -12,
			BackdropStyle = -11,
			HeaderImageUrl = -10,
			HeaderImageHeight = -9,
			ContentHtml = -8,
			FooterHtml = -7,
			ContentFrameStyle = -6,
			HorizontalAlign = -5,
			VerticalAlign = -4,
			HeaderHtml = -3,
			IconUrl = -2,
			BackShadeColor = 0,
			BackShadeOpacity = 1,
			ShadowColor = 2,
			ShadowDepth = 3,
			AllowMove = 4,
			AllowResize = 5,
			ResizeImageUrl = 6,
			ShowEffect = 7,
			CloseEffect = 8,
			HeaderStyleActive = 9,
			HeaderStyleInactive = 10,
			ContentUrl = 11,
			ContentStyleActive = 12,
			ContentStyleInactive = 13,
			ConfineElementID = 14,
			MinWidth = 15,
			MaxWidth = 16,
			MinHeight = 17,
			MaxHeight = 18,
			MinimizeButtonUrl = 19,
			RestoreButtonUrl = 20,
			AnchorElementID = 21,
			ShowDirection = 22,
			OffsetX = 23,
			OffsetY = 24,
			AcceptButton = 25,
			AcceptButtonCommandName = 26,
			CancelButton = 27,
			CancelButtonCommandName = 28,
			ActivateOnClick = 29,
			FooterStyleActive = 30,
			FooterStyleInactive = 31,
			ClientSideOnMinimize = 32,
			ClientSideOnRestore = 33,
			ClientSideOnAccept = 34,
			ClientSideOnCancel = 35,
			ClientSideOnInitDialog = 36,
			ClientSideOnEnd = 37,
			AcceptButtonPostBack = 38,
			CancelButtonPostBack = 39,
			InitialState = 40,
			ShowButton = 41,
			IsModal = 42,
			SaveLocation = 43,
			RenderedContentUrl = 44,
			TopMost = 45,
			ContentTemplateContainerID = 46,
			FooterTemplateContainerID = 47,
			HeaderHtmlFormat = 48,
			CloseButtonUrl = 49,
			IsMsgBox = 50,
			ButtonStyle = 51,
			ButtonStyleDisabled = 52,
			ContentPadding = 53,
			MsgBoxButtonSetupInfo = 54,
			ButtonType = 55,
			MaxIndex = 56,
		}
	}
}

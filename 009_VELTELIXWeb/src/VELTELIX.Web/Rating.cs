#pragma warning restore 1591
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELTELIX;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Design;
using App.Internal;

namespace VELTELIX.Web
{
  /// <summary>
  /// A control that is composed of multiple small images or controls to represent a rating.
  /// </summary>
  [ToolboxData("<{0}:Rating runat=\"server\"></{0}:Rating>")]
  [ToolboxBitmap(typeof(Rating), "Rating.bmp")]
  [DefaultEvent("Changed")]
  [Designer(typeof(RatingDesigner))]
  public class Rating : WebControl, IIndexSink, IPostBackDataHandler {
    //**内部值
    private const int _INNER_FLOAT_MULTIPLIER = 10;
		private enum RatingSlot{
			Unset = -1,
			StarSpacing2 = -1,
			MaxStarCount = 0,
			FullStarImageUrl2,
			FullStarHoverImageUrl2,
			EmptyStarImageUrl2,
			EmptyStarHoverImageUrl2,
			StarWidth2,
			StarHeight2,
			Precision2,
			Orientation2,
			Value5,
			Reverse2,
			ClientSideOnValueChange2,
			ClientSideOnHoverValueChange2,
			AutoPostBack4,
			SlotCount
		}
    //**默认值
    private const int _DEFAULT_MAX_STARCOUNT = 5;
    private const int _DEFAULT_STAR_WIDTH= 16;
    private const int _DEFAULT_STAR_HEIGHT = 16;
    private const int _DEFAULT_STAR_SPACING = 2;
		//**Fields
    private event EventHandler _changed;
	
    private PairedStateNode _propAgent;
    private bool _inPostBack;
		private SerializableStateBag _GetPropHolder() {
			return _propAgent.State;
		}
		private SerializableStateBag _GetPropHolderDef() {
			return _propAgent.EnsuredState;
		}
		protected override PairedStateNode GetPart() {
			return _propAgent;
		}
    //**Constructor
    public Rating():base(HtmlTextWriterTag.Div, typeof(IImageRenderer)) {
			_propAgent = new PairedStateNode(base.GetPart(), -1, (int)RatingSlot.SlotCount);
      MarkStateChanged();
		}
    //* Properties -----------------------------------------//
		
    /// <summary>
    /// Gets or sets the maximum number of stars.
    /// </summary>
    [DefaultValue(_DEFAULT_MAX_STARCOUNT)]
    [System.ComponentModel.Description("Gets or sets the maximum number of stars.")]
    public int MaxStarCount{
			get{ return SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.MaxStarCount, _DEFAULT_MAX_STARCOUNT);}
      set{ _GetPropHolderDef().SetInt((int)RatingSlot.MaxStarCount, value, _DEFAULT_MAX_STARCOUNT);}
    }
    
    /// <summary>
    /// Gets the Url of the image that is used to represent a full star.
    /// </summary>
    [DefaultValue(null)]
    [System.ComponentModel.Description("Gets the Url of the image that is used to represent a full star.")]
    public string FullStarImageUrl{
			get{ return SerializableStateBag.GetString(_GetPropHolder(), (int)RatingSlot.FullStarImageUrl2);}
      set{ _GetPropHolderDef()[(int)RatingSlot.FullStarImageUrl2] = value;}
    }
    
    /// <summary>
    /// Gets the Url of the image that is used to represent a full star when mouse is over the star.
    /// </summary>
    [DefaultValue(null)]
    [System.ComponentModel.Description("Gets the Url of the image that is used to represent a full star when mouse is over the star.")]
    public string FullStarHoverImageUrl{
			get{ return SerializableStateBag.GetString(_GetPropHolder(), (int)RatingSlot.FullStarHoverImageUrl2);}
      set{ _GetPropHolderDef()[(int)RatingSlot.FullStarHoverImageUrl2] = value;}
    }
    
    /// <summary>
    /// Gets the Url of the image that is used to represent an empty star.
    /// </summary>
    [DefaultValue(null)]
    [System.ComponentModel.Description("Gets the Url of the image that is used to represent an empty star.")]
    public string EmptyStarImageUrl{
			get{ return SerializableStateBag.GetString(_GetPropHolder(), (int)RatingSlot.EmptyStarImageUrl2);}
      set{ _GetPropHolderDef()[(int)RatingSlot.EmptyStarImageUrl2] = value;}
    }
    
    /// <summary>
    /// Gets the Url of the image that is used to represent an empty star when mouse is over the star.
    /// </summary>
    [DefaultValue(null)]
    [System.ComponentModel.Description("Gets the Url of the image that is used to represent an empty star when mouse is over the star.")]
    public string EmptyStarHoverImageUrl{
			get{ return SerializableStateBag.GetString(_GetPropHolder(), (int)RatingSlot.EmptyStarHoverImageUrl2);}
      set{ _GetPropHolderDef()[(int)RatingSlot.EmptyStarHoverImageUrl2] = value;}
    }
    
    /// <summary>
    /// Gets or sets the width of a star in pixel.
    /// </summary>
    [DefaultValue(_DEFAULT_STAR_WIDTH)]
    [System.ComponentModel.Description("Gets or sets the width of a star in pixel.")]
		public int StarWidth {
			get{ return SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.StarWidth2, _DEFAULT_STAR_WIDTH);}
			set{ _GetPropHolderDef().SetInt((int)RatingSlot.StarWidth2, value, _DEFAULT_STAR_WIDTH);}
		}
    
    /// <summary>
    /// Gets or sets the height of a star in pixel.
    /// </summary>
    [DefaultValue(_DEFAULT_STAR_HEIGHT)]
    [System.ComponentModel.Description("Gets or sets the height of a star in pixel.")]
		public int StarHeight {
			get{ return SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.StarHeight2, _DEFAULT_STAR_HEIGHT);}
			set{ _GetPropHolderDef().SetInt((int)RatingSlot.StarHeight2, value, _DEFAULT_STAR_HEIGHT);}
		}
    
    /// <summary>
    /// Gets or sets the spacing between stars in pixel.
    /// </summary>
    [DefaultValue(_DEFAULT_STAR_SPACING)]
    [System.ComponentModel.Description("Gets or sets the spacing between stars in pixel.")]
    public int StarSpacing {
			get{ return SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.StarSpacing2, _DEFAULT_STAR_SPACING);}
      set{ _GetPropHolderDef().SetInt((int)RatingSlot.StarSpacing2, value, _DEFAULT_STAR_SPACING);}
    }
    
    /// <summary>
    /// Gets or sets the precision of the rating control.
    /// </summary>
    [DefaultValue(RatingPrecision.Whole)]
    [System.ComponentModel.Description("Gets or sets the precision of the rating control.")]
    public RatingPrecision Precision{
			get{ return (RatingPrecision)SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.Precision2, (int)RatingPrecision.Whole);}
      set{ _GetPropHolderDef().SetInt((int)RatingSlot.Precision2, (int)value, (int)RatingPrecision.Whole);}
    }
    
    /// <summary>
    /// Gets or sets the orientation of the rating control.
    /// </summary>
    [DefaultValue(VELTELIX.Web.Orientation.Horizontal)]
		[System.ComponentModel.Description("Gets or sets the orientation of the rating control.")]
		public Orientation Orientation {
			get{ return (Orientation)SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.Orientation2, (int)VELTELIX.Web.Orientation.Horizontal);}
			set{ _GetPropHolderDef().SetInt((int)RatingSlot.Orientation2, (int)value, (int)VELTELIX.Web.Orientation.Horizontal);}
		}
        /// <summary>
        /// Gets or sets the value of the rating control.
        /// </summary>
        [DefaultValue(0)]
        [System.ComponentModel.Description("Gets or sets the value of the rating control.")]
        public float Value{
			get{
				float result = 0;
				string strValue = SerializableStateBag.GetString(_GetPropHolder(), (int)RatingSlot.Value5);
				if(!String.IsNullOrEmpty(strValue)) {
					result = float.Parse(strValue,  System.Globalization.CultureInfo.InvariantCulture);
				}
				if(result < 0) {
					result = 0;
				}
				if(result > this.MaxStarCount) {
					result = this.MaxStarCount;
				}
				return result;
			}
			set{
				if(value < 0){
					value = 0;
				}
				if(value > this.MaxStarCount) {
					value = this.MaxStarCount;
				}
				
				string strValue = null;
				if(value != 0) {
					 strValue = value.ToString("N1", System.Globalization.CultureInfo.InvariantCulture);
				}
				_GetPropHolderDef()[(int)RatingSlot.Value5] = strValue;
			}
		}
        /// <summary>
        /// Gets or sets a value indicating whether the rating should be in reverse mode.
        /// </summary>
        [DefaultValue(false)]
        [System.ComponentModel.Description("Gets or sets a value indicating whether the rating should be in reverse mode.")]
        public bool Reverse{
			get{ return (SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.Reverse2, 0) != 0);}
			set{ _GetPropHolderDef().SetInt((int)RatingSlot.Reverse2, value?1:0);}
		}
        /// <summary>
        /// Gets or sets a value indicating whether the page should automatically post back when user changes the rating.
        /// </summary>
        [DefaultValue(false)]
        [System.ComponentModel.Description("Gets or sets a value indicating whether the page should automatically post back when user changes the rating.")]
        public bool AutoPostBack{
			get{ return (SerializableStateBag.GetInt(_GetPropHolder(), (int)RatingSlot.AutoPostBack4, 0) != 0);}
			set{ _GetPropHolderDef().SetInt((int)RatingSlot.AutoPostBack4, value?1:0);}
		}
        /// <summary>
        /// A client script that will be invoked when user changes the rating.
        /// </summary>
        public string ClientSideOnValueChange {
			get{return SerializableStateBag.GetString(_GetPropHolder(), (int)RatingSlot.ClientSideOnValueChange2);}
			set{_GetPropHolderDef()[(int)RatingSlot.ClientSideOnValueChange2] = value;}
		}
		
		/// <summary>
        /// A client script that will be invoked when user hover over a star.
        /// </summary>
        public string ClientSideOnHoverValueChange {
			get{ return SerializableStateBag.GetString(_GetPropHolder(), (int)RatingSlot.ClientSideOnHoverValueChange2);}
			set{ _GetPropHolderDef()[(int)RatingSlot.ClientSideOnHoverValueChange2] = value;}
		}
    //* Events ---------------------------------------------//
    /// <summary>
    /// Occurs when user changes the value of this rating control.
    /// </summary>
    public event EventHandler Changed {
      add{ _changed += value;}
      remove{ _changed -= value;}
    }
    //* Implementation of IPostBackDataHandler -------------//
		
		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) {
			return true;
		}
		
		void IPostBackDataHandler.RaisePostDataChangedEvent() {
			if(_inPostBack){
				if(_changed != null){
					_changed(this, EventArgs.Empty);
				}
			}
		}
    //* Implementation of IIndexSink ----------------------------//
		void IIndexSink.SetLevel(int newValue) {
			int nowValue = (int)Math.Round(this.Value * _INNER_FLOAT_MULTIPLIER);
			if(nowValue != newValue) {
				_inPostBack = true;
				
				this.Value = newValue / (float)_INNER_FLOAT_MULTIPLIER;
			}
		}
		
        protected override bool HasStyleSettings() {
			if(String.IsNullOrEmpty(this.FullStarImageUrl)){
				return false;
			}
			if(String.IsNullOrEmpty(this.EmptyStarImageUrl)){
				return false;
			}
			if(base.HasStyleSettings()) {
				return true;
			}
			
			if(base.ControlStyleCreated){
				Style style = this.ControlStyle;
				
				if(style.BackColor != System.Drawing.Color.Empty) {
					return true;
				}
				
				if(style.BorderColor != System.Drawing.Color.Empty) {
					return true;
				}
				
				if(style.BorderStyle != BorderStyle.NotSet) {
					return true;
				}
				
				if(style.BorderWidth != System.Web.UI.WebControls.Unit.Empty) {
					return true;
				}
				
				if(!String.IsNullOrEmpty(style.CssClass)) {
					return true;
				}
				
				if(style.ForeColor != System.Drawing.Color.Empty) {
					return true;
				}
			}
			
			return false;
		}
    //* Hidden properties -----------------------------------//
    /// <summary>
    /// Do not use, this method is provided for design-time support.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
		public void CopyFrom(Rating source){
			this.MaxStarCount = source.MaxStarCount;
			this.FullStarImageUrl = source.FullStarImageUrl;
			this.FullStarHoverImageUrl = source.FullStarHoverImageUrl;
			this.EmptyStarImageUrl = source.EmptyStarImageUrl;
			this.EmptyStarHoverImageUrl = source.EmptyStarHoverImageUrl;
			this.StarWidth = source.StarWidth;
			this.StarHeight= source.StarHeight;
			this.StarSpacing= source.StarSpacing;
			this.Precision= source.Precision;
			this.Orientation= source.Orientation; 
			this.Value = source.Value;
			this.BorderImages.CopyFrom(source.BorderImages);
			if(this.BorderColor == System.Drawing.Color.Empty) {
				this.BorderColor = source.BorderColor;
			}
			if(this.BorderWidth == System.Web.UI.WebControls.Unit.Empty) {
				this.BorderWidth = source.BorderWidth;
			}
			if(this.BorderStyle == System.Web.UI.WebControls.BorderStyle.NotSet) {
				this.BorderStyle = source.BorderStyle;
			}
		}
		
		internal IImageRenderer GetLifecycle() {
			return (IImageRenderer)GetState();
		}
	  protected internal override string GetFallbackContent() {
	    DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)GetState());
	    
		Rating tempRate = (Rating)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
			CopyStyleAndId(this, tempRate);
      tempRate.UpdateDesignMode();
			string result = tempRate.GetLifecycle().GetTagName9();
      return result;
	  }
		protected override void OnPrepareRender(bool apply) {
			if(!apply) {
				return;
			}
			string skinID = this.ControlSkinID;
			if(!String.IsNullOrEmpty(skinID) && (skinID != "None")) {
				Rating skinControl = RatingPresets.GetRating(skinID);
				if(skinControl != null) {
					this.FullStarImageUrl = StringHelpers.FillProp(this.FullStarImageUrl, skinControl.FullStarImageUrl);
					this.EmptyStarImageUrl = StringHelpers.FillProp(this.EmptyStarImageUrl, skinControl.EmptyStarImageUrl);
					this.FullStarHoverImageUrl = StringHelpers.FillProp(this.FullStarHoverImageUrl, skinControl.FullStarHoverImageUrl);
					this.EmptyStarHoverImageUrl = StringHelpers.FillProp(this.EmptyStarHoverImageUrl, skinControl.EmptyStarHoverImageUrl);
				}
			}
	  }
		protected override void RegisterClientState() {
			OnPrepareRender(true);
			base.RegisterClientState();
			this.FullStarImageUrl = ResolveImagePath(this.FullStarImageUrl);
			this.EmptyStarImageUrl = ResolveImagePath(this.EmptyStarImageUrl);
			this.FullStarHoverImageUrl = ResolveImagePath(this.FullStarHoverImageUrl);
			this.EmptyStarHoverImageUrl = ResolveImagePath(this.EmptyStarHoverImageUrl);
		}
    /// <summary>
    /// Overridden to register the control to receive postback data.
    /// </summary>
    /// <remarks>
    /// Do not call this method directly.
    /// </remarks>
    /// <param name="e"></param>
    protected override void OnPreRender(EventArgs e) {            
        base.OnPreRender(e);            
            if(this.Page != null) {
				this.Page.RegisterRequiresPostBack(this);
			}
	  }
		protected override void RenderBody(HtmlTextWriter writer) {
      GetLifecycle().RenderHeader(writer);
			RenderStyleSheet(writer);
			AddIdAttribute(writer);
      GetLifecycle().Render(writer);
			FireUnload(writer);
	  }
	}
}

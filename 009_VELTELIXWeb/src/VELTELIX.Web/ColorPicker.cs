using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// VELTELIX.Web ColorPicker offers an Adobe Photoshop style popup color picker for ASP.NET.
	/// </summary>
	[
	ParseChildren(true),
	PersistChildren(false),
	Designer(typeof(ColorPickerDesigner)),
	TypeConverter(typeof(BorderImagesConverter)),
	ToolboxData("<{0}:ColorPicker runat=\"server\" Width=\"30px\" Height=\"20px\"></{0}:ColorPicker>"),
	Description("VELTELIX.Web ColorPicker offers an Adobe Photoshop style popup color picker for ASP.NET."),
	ToolboxBitmap(typeof(ColorPicker), "ColorPicker.bmp")
	]
	public class ColorPicker : WebControl , INamingContainer , IPostBackDataHandler
		, IColorTarget
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the ColorPicker class.
		/// </summary>
		public ColorPicker()
			: base( HtmlTextWriterTag.Table, typeof( IToolRenderer ) )
		{
			_State = new ColorPicker.ColorPickerStore( this , base.GetPart() );
			_State.InitializeState();

			BorderColor = Color.LightGray;
			BorderWidth = new Unit( "1px" );
			BorderStyle = BorderStyle.Solid;

			MarkStateChanged();
		}
		#endregion

		#region Private Fields

		private const string PROP_APPEARANCE = "Appearance";
		private const string PROP_BEHAVIOR = "Behavior";
		private const string PROP_SELECTCOLOR = "Select color:";
		private const string PROP_HUE = "Hue:";
		private const string PROP_SAT = "Sat:";
		private const string PROP_BRT = "Brt:";
		private const string PROP_R = "R:";
		private const string PROP_G = "G:";
		private const string PROP_B = "B:";
		private const string PROP_C = "C:";
		private const string PROP_M = "M:";
		private const string PROP_Y = "Y:";
		private const string PROP_K = "K:";
		private const string PROP_WEBCOLO = "#";
		private const string PROP_WEBSAFECOLOR = "Only web safe colors";
		private const string PROP_INVERT = "Invert";
		private const string PROP_DESATURATE = "Desaturate";
		private const string PROP_OK = "OK";
		private Effect m_PopupExpandEffect;
		private Effect m_PopupCollapseEffect;
		private ITemplate m_PopupLayoutTemplate;
		private bool m_ValueChanged;
		internal bool clientChanged;

		#endregion

		#region Control State

		private readonly static int[] _ControlState = new int[]
		{
			(int)PropertyKey.TextBoxStyleKey,
			(int)PropertyKey.ButtonStyleKey,
			(int)PropertyKey.PopupStyleKey,
		};

		private PairedStateNode _State;

		private SerializableStateBag StateBag()
		{
			return _State.State;
		}

		private SerializableStateBag EnsuredStateBag()
		{
			return _State.EnsuredState;
		}

		protected override PairedStateNode GetPart() { return _State; }

		private IToolRenderer GetRenderer()
		{
			return (IToolRenderer)GetState();
		}

		private class ColorPickerStore : PairedStateNode
		{
			public ColorPickerStore( ColorPicker target , PairedStateNode next )
				: base( next , (int)PropertyKey.BaseOffset , (int)PropertyKey.SlotCount )
			{
				this.m_Owner = target;
			}
			
			public override SerializableStateBag GetState() { SerializableStateBag state = base.GetState(); if ( state != null ) for ( int i = 0 ; i < _ControlState.Length ; ++i ) StateNode.ResolveEntry( state , _ControlState[ i ] ); return state; }

			protected override IPartProvider[] GetChildren() { SerializableStateBag state = this.State; IPartProvider[] ret = new IPartProvider[ _ControlState.Length ]; if ( state != null ) for ( int i = 0 ; i < _ControlState.Length ; ++i ) ret[ i ] = (IPartProvider)state[ _ControlState[ i ] ]; return ret; }
			
			protected override IPartProvider CreateChild( int index ) { return index < _ControlState.Length ? this.m_Owner.GetElementStyle( _ControlState[ index ] ) : null; }

			private ColorPicker m_Owner;
		}

		#endregion

		#region Base overridings

		/// <summary>
		/// Gets or sets the web control border color.
		/// </summary>
		[DefaultValue( typeof( Color ), "LightGray" )]
		public override Color BorderColor
		{
			get { return base.BorderColor; }
			set { base.BorderColor = value; }
		}

		/// <summary>
		/// Gets or sets the web control border width.
		/// </summary>
		[DefaultValue( typeof( Unit ) , "1px" )]
		public override Unit BorderWidth
		{
			get { return base.BorderWidth; }
			set { base.BorderWidth = value;	}
		}

		/// <summary>
		/// Gets or sets the web control border style.
		/// </summary>
		[DefaultValue( BorderStyle.Solid )]
		public override BorderStyle BorderStyle
		{
			get { return base.BorderStyle; }
			set
			{
				base.BorderStyle = value;
			}
		}

		protected override void CreateChildControls()
		{
			if ( !ChildControlsCreated )
			{
				UpdateDesignMode();
				GetRenderer().Reset2();
				ChildControlsCreated = true;
			}
		}

		protected internal override string GetFallbackContent()
		{
			DesignerServices.PropertyFilterHost.RegisterRenderer( this , (IStyledRenderer)GetState() );
			ColorPicker copy = (ColorPicker)DesignerServices.ActiveRenderHost.CreatePreviewCopy( this );
			CopyStyleAndId( this , copy );
			copy.UpdateDesignMode();
			return copy.GetRenderer().GetTagName3();
		}

		protected override void OnPreRender( EventArgs e )
		{
			base.OnPreRender( e );
			for ( int i = 0 ; i < _ControlState.Length ; ++i )
			{
				ResetStyleBackground( _ControlState[ i ] );
				ApplyElementStyle( _State.State , _ControlState[ i ] );
			}
			Page.RegisterRequiresPostBack( this );
			GetRenderer().Validate();
		}

		protected override void RenderBody( HtmlTextWriter writer )
		{
			UpdateDesignMode();
			if ( HasState() && !WebControlBase.IsRuntimeActive() )
				return;
			GetRenderer().RenderHeader( writer );
			RenderStyleSheet( writer );
			GetRenderer().Render( writer );
			FireUnload( writer );
		}

		protected override bool HasStyleSettings()
		{
			return WebControl.HasNonEmptyStyle( StateBag() , _ControlState );
		}

		protected override void RegisterClientState()
		{
			base.RegisterClientState();
			if ( !CompactMode )
			{
				EnsuredStateBag().SetString( (int)PropertyKey.LocalizedKeyZero , ( (IStyledRenderer)GetRenderer() ).GetStyleName( "00090001" ) , null );
				EnsuredStateBag().SetString( (int)PropertyKey.LocalizedKeyOne , ( (IStyledRenderer)GetRenderer() ).GetStyleName( "00090002" ) , null );
				EnsuredStateBag().SetString( (int)PropertyKey.LocalizedKeyTwo , ( (IStyledRenderer)GetRenderer() ).GetStyleName( "00090003" ) , null );
			}
			else
			{
				EnsuredStateBag().SetString( (int)PropertyKey.LocalizedKeyZero , ( (IStyledRenderer)GetRenderer() ).GetStyleName( "00090004" ) , null );
				EnsuredStateBag().SetString( (int)PropertyKey.LocalizedKeyOne , ( (IStyledRenderer)GetRenderer() ).GetStyleName( "00090005" ) , null );
				EnsuredStateBag().SetString( (int)PropertyKey.LocalizedKeyTwo , ( (IStyledRenderer)GetRenderer() ).GetStyleName( "00090006" ) , null );
			}

			Color color = Value;
			if ( color != Color.Empty )
			{
				EnsuredStateBag()[ (int)PropertyKey.RedKey ] = (int)color.R;
				EnsuredStateBag()[ (int)PropertyKey.GreenKey ] = (int)color.G;
				EnsuredStateBag()[ (int)PropertyKey.BlueKey ] = (int)color.B;
			}
			else
			{
				EnsuredStateBag()[ (int)PropertyKey.RedKey ] = -1;
				EnsuredStateBag()[ (int)PropertyKey.GreenKey ] = -1;
				EnsuredStateBag()[ (int)PropertyKey.BlueKey ] = -1;
			}

			PopupImageUrl = ResolveImagePath( PopupImageUrl );
			PopupDownImageUrl = ResolveImagePath( PopupDownImageUrl );
			PopupHoverImageUrl = ResolveImagePath( PopupHoverImageUrl );
			ColorFieldMarkerImageUrl = ResolveImagePath( ColorFieldMarkerImageUrl );
			SpectrumSliderArrowImageUrl = ResolveImagePath( SpectrumSliderArrowImageUrl );
			GetRenderer().ResetClientScript();

			string target = TargetControl;
			if ( StringHelpers.IsNonEmpty( target ) )
			{
				System.Web.UI.Control control = NamingContainer.FindControl( target );
				if ( !( control is System.Web.UI.WebControls.TextBox )
					&& !( control is System.Web.UI.WebControls.Label )
					&& !( control is System.Web.UI.WebControls.Panel ) )
					throw new Exception( string.Format( "TargetControl '{0}' must be either a TextBox, a Label or a Panel control.", target ) );
				TargetControl = control.ClientID;
			}
		}

		#endregion

		#region UI

		/// <summary>
		/// Specifies the Effect object that controls the effect to expand the color picker popup.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the Effect object that controls the effect to expand the color picker popup." ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		DefaultValue( typeof( Effect ) , "NotSet" ),
		NotifyParentProperty( true ),
		Editor( typeof( Effect.EffectDeserializer ) , typeof( UITypeEditor ) )
		]
		public Effect PopupExpandEffect
		{
			get
			{
				if ( m_PopupExpandEffect == null )
				{
					m_PopupExpandEffect = new Effect();
					EnsuredStateBag()[ (int)PropertyKey.PopupExpandEffectKey ] = m_PopupExpandEffect;
					StateNode.EnableTrackingFor( _State , m_PopupExpandEffect );
				}
				return m_PopupExpandEffect;
			}
			set
			{
				PopupExpandEffect.CopyFrom( value );
			}
		}

		/// <summary>
		/// Specifies the Effect object that controls the effect to collapse the color picker popup.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the Effect object that controls the effect to collapse the color picker popup." ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		DefaultValue( typeof( Effect ) , "NotSet" ),
		Editor( typeof( Effect.EffectDeserializer ) , typeof( UITypeEditor ) )
		]
		public Effect PopupCollapseEffect
		{
			get
			{
				if ( m_PopupCollapseEffect == null )
				{
					m_PopupCollapseEffect = new Effect();
					EnsuredStateBag()[ (int)PropertyKey.PopupCollapseEffectKey ] = m_PopupCollapseEffect;
					StateNode.EnableTrackingFor( _State , m_PopupCollapseEffect );
				}
				return m_PopupCollapseEffect;
			}
			set
			{
				PopupCollapseEffect.CopyFrom( value );
			}
		}

		/// <summary>
		/// Specifies the direction to which the color picker popup displays.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the direction to which the color picker popup displays." ),
		DefaultValue( ExpandDirection.Bottom ),
		Editor( typeof( ExpandDirectionEditor ) , typeof( UITypeEditor ) )
		]
		public ExpandDirection PopupExpandDirection
		{
			get { return (ExpandDirection)SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.PopupExpandDirectionKey , 4 ); }
			set { EnsuredStateBag().SetInt( (int)PropertyKey.PopupExpandDirectionKey , (int)value , 4 ); }
		}

		/// <summary>
		/// Specifies the horizontal offset of the position to display the color picker popup.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the horizontal offset of the position to display the color picker popup." ),
		DefaultValue( int.MinValue ),
		TypeConverter( typeof( PixelValueConverter ) )
		]
		public int PopupOffsetX
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.PopupOffsetXKey ); }
			set
			{
				if ( value < -10000 )
					value = int.MinValue;
				else
					if ( value > 10000 )
						value = 10000;
				EnsuredStateBag()[ (int)PropertyKey.PopupOffsetXKey ] = value;
			}
		}

		/// <summary>
		/// Specifies the vertical offset of the position to display this color picker popup.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the vertical offset of the position to display this color picker popup." ),
		DefaultValue( int.MinValue ),
		TypeConverter( typeof( PixelValueConverter ) )
		]
		public int PopupOffsetY
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.PopupOffsetYKey ); }
			set
			{
				if ( value < -10000 )
					value = int.MinValue;
				else
					if ( value > 10000 )
						value = 10000;
				EnsuredStateBag()[ (int)PropertyKey.PopupOffsetYKey ] = value;
			}
		}

		/// <summary>
		/// Specifies the popup shadow color.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the popup shadow color." ),
		TypeConverter( typeof( WebColorConverter ) ),
		DefaultValue( typeof( Color ) , "" )
		]
		public Color PopupShadowColor
		{
			get { return InlineStyle.ParseColor( SerializableStateBag.GetString( StateBag() , (int)PropertyKey.PopupShadowColorKey ) ); }
			set { EnsuredStateBag()[ (int)PropertyKey.PopupShadowColorKey ] = InlineStyle.ColorToString( value ); }
		}

		/// <summary>
		/// Specifies the popup shadow depth in pixel.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the popup shadow depth in pixel." ),
		TypeConverter( typeof( PixelValueConverter ) ),
		DefaultValue( int.MinValue )
		]
		public int PopupShadowDepth
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.PopupShadowDepthKey ); }
			set
			{
				if ( value < -100 )
					value = int.MinValue;
				else
					if ( value > 100 )
						value = 100;
				EnsuredStateBag()[ (int)PropertyKey.PopupShadowDepthKey ] = value;
			}
		}

		/// <summary>
		/// Specifies the URL of the image displayed for the picker button.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the URL of the image displayed for the picker button." ),
		DefaultValue( null ),
		Editor( typeof( ImagePreviewEditor ) , typeof( UITypeEditor ) )
		]
		public string PopupImageUrl
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.PopupImageUrlKey , null ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.PopupImageUrlKey , value , null ); }
		}

		/// <summary>
		/// Specifies the URL of the image to be displayed when mouse is position over the picker button.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the URL of the image to be displayed when mouse is position over the picker button." ),
		DefaultValue( null ),
		Editor( typeof( ImagePreviewEditor ) , typeof( UITypeEditor ) )
		]
		public string PopupHoverImageUrl
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.PopupHoverImageUrlKey , null ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.PopupHoverImageUrlKey , value , null ); }
		}

		/// <summary>
		/// Specifies the URL of the image to be displayed when mouse is pressed down over the picker button.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Specifies the URL of the image to be displayed when mouse is pressed down over the picker button." ),
		DefaultValue( null ),
		Editor( typeof( ImagePreviewEditor ) , typeof( UITypeEditor ) )
		]
		public string PopupDownImageUrl
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.PopupDownImageUrlKey , null ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.PopupDownImageUrlKey , value , null ); }
		}

		/// <summary>
		/// Gets or sets the URL of the image used to indicate the current selected color on the color field.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the URL of the image used to indicate the current selected color on the color field." ),
		DefaultValue( null ),
		Editor( typeof( ImagePreviewEditor ) , typeof( UITypeEditor ) )
		]
		public string ColorFieldMarkerImageUrl
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.ColorFieldMarkerImageUrlKey , null ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.ColorFieldMarkerImageUrlKey , value , null ); }
		}

		/// <summary>
		/// Gets or sets the URL of the image used to indicate the current position on the color slider.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the URL of the image used to indicate the current position on the color slider." ),
		DefaultValue( null ),
		Editor( typeof( ImagePreviewEditor ) , typeof( UITypeEditor ) )
		]
		public string SpectrumSliderArrowImageUrl
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.SpectrumSliderArrowImageUrlKey , null ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.SpectrumSliderArrowImageUrlKey , value , null ); }
		}

		/// <summary>
		/// Gets or sets the current color of the color picker.
		/// </summary>
		[
		Category( "Data" ),
		Description( "Gets or sets the current color of the color picker." ),
		DefaultValue( typeof( Color ) , "" )
		]
		public Color Value
		{
			get
			{
				string rgba = SerializableStateBag.GetString( StateBag() , (int)PropertyKey.ValueKey );
				return InlineStyle.ParseColor( rgba );
			}
			set { EnsuredStateBag()[ (int)PropertyKey.ValueKey ] = InlineStyle.ColorToString( value ); }
		}

		#endregion

		#region Design Time UI

		/// <summary>
		/// Gets or sets the template that is used to define the color picker popup layout.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the template that is used to define the color picker popup layout." ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		TemplateContainer( typeof( ColorPicker ) ),
		Browsable( false )
		]
		public ITemplate PopupLayoutTemplate
		{
			get { return m_PopupLayoutTemplate; }
			set
			{
				m_PopupLayoutTemplate = value;
				ChildControlsCreated = false;
			}
		}

		/// <summary>
		/// Gets or sets the text for the popup title.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the popup title." ),
		DefaultValue( PROP_SELECTCOLOR )
		]
		public string TitleText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.TitleTextKey , PROP_SELECTCOLOR ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.TitleTextKey , value , PROP_SELECTCOLOR ); }
		}


		/// <summary>
		/// Gets or sets the text for the cyan text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the cyan text box label." ),
		DefaultValue( PROP_C )
		]
		public string CLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.CLabelTextKey , PROP_C ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.CLabelTextKey , value , PROP_C ); }
		}

		/// <summary>
		/// Gets or sets the text for the magenta text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the magenta text box label." ),
		DefaultValue( PROP_M )
		]
		public string MLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.MLabelTextKey , PROP_M ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.MLabelTextKey , value , PROP_M ); }
		}

		/// <summary>
		/// Gets or sets the text for the yellow text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the yellow text box label." ),
		DefaultValue( PROP_Y )
		]
		public string YLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.YLabelTextKey , PROP_Y ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.YLabelTextKey , value , PROP_Y ); }
		}

		/// <summary>
		/// Gets or sets the text for the black text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the black text box label." ),
		DefaultValue( PROP_K )
		]
		public string KLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.KLabelTextKey , PROP_K ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.KLabelTextKey , value , PROP_K ); }
		}

		/// <summary>
		/// Gets or sets the text for the hue text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the hue text box label." ),
		DefaultValue( PROP_HUE )
		]
		public string HueLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.HueLabelTextKey , PROP_HUE ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.HueLabelTextKey , value , PROP_HUE ); }
		}

		/// <summary>
		/// Gets or sets the text for the saturation text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the saturation text box label." ),
		DefaultValue( PROP_SAT )
		]
		public string SatLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.SatLabelTextKey , PROP_SAT ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.SatLabelTextKey , value , PROP_SAT ); }
		}

		/// <summary>
		/// Gets or sets the text for the brightness text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the brightness text box label." ),
		DefaultValue( PROP_BRT )
		]
		public string BrtLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.BrtLabelTextKey , PROP_BRT ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.BrtLabelTextKey , value , PROP_BRT ); }
		}

		/// <summary>
		/// Gets or sets the text for the red component text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the red component text box label." ),
		DefaultValue( PROP_R )
		]
		public string RLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.RLabelTextKey , PROP_R ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.RLabelTextKey , value , PROP_R ); }
		}

		/// <summary>
		/// Gets or sets the text for the green component text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the green component text box label." ),
		DefaultValue( PROP_G )
		]
		public string GLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.GLabelTextKey , PROP_G ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.GLabelTextKey , value , PROP_G ); }
		}

		/// <summary>
		/// Gets or sets the text for the blue component text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the blue component text box label." ),
		DefaultValue( PROP_B )
		]
		public string BLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.BLabelTextKey , PROP_B ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.BLabelTextKey , value , PROP_B ); }
		}

		/// <summary>
		/// Gets or sets the text for the web color text box label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the web color text box label." ),
		DefaultValue( PROP_WEBCOLO )
		]
		public string WebColorLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.WebColorLabelTextKey , PROP_WEBCOLO ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.WebColorLabelTextKey , value , PROP_WEBCOLO ); }
		}

		/// <summary>
		/// Gets or sets the text for the web safe colors option label.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the red component text box label." ),
		DefaultValue( PROP_WEBSAFECOLOR )
		]
		public string WebSafeLabelText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.WebSafeLabelTextKey , PROP_WEBSAFECOLOR ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.WebSafeLabelTextKey , value , PROP_WEBSAFECOLOR ); }
		}

		/// <summary>
		/// Gets or sets the text for the desaturate button.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the saturation component text box label." ),
		DefaultValue( PROP_DESATURATE ),
		Browsable( false )
		]
		public string DesaturateButtonText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.DesaturateButtonTextKey , PROP_DESATURATE ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.DesaturateButtonTextKey , value , PROP_DESATURATE ); }
		}

		/// <summary>
		/// Gets or sets the text for the invert button.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the invert button." ),
		DefaultValue( PROP_INVERT ),
		Browsable( false )
		]
		public string InvertButtonText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.InvertButtonTextKey , PROP_INVERT ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.InvertButtonTextKey , value , PROP_INVERT ); }
		}

		/// <summary>
		/// Gets or sets the text for the OK button.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the text for the OK button." ),
		DefaultValue( PROP_OK )
		]
		public string OKButtonText
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.OkButtonTextKey , PROP_OK ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.OkButtonTextKey , value , PROP_OK ); }
		}

		/// <summary>
		/// Gets or sets the style used by textboxes in the color picker popup.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the style used by textboxes in the color picker popup." ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		NotifyParentProperty( true ),
		RefreshProperties( RefreshProperties.Repaint ),
		Editor( typeof( StyleEditor ) , typeof( UITypeEditor ) )
		]
		public ElementStyle TextBoxStyle
		{
			get { return StateNode.GetOrCreateElementStyle( this , StateBag() , (int)PropertyKey.TextBoxStyleKey ); }
			set { TextBoxStyle.Assign( value ); }
		}

		/// <summary>
		/// Gets or sets the style applied to the popup window.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the style applied to the popup window." ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		NotifyParentProperty( true ),
		RefreshProperties( RefreshProperties.Repaint ),
		Editor( typeof( StyleEditor ) , typeof( UITypeEditor ) )
		]
		public ElementStyle PopupStyle
		{
			get { return StateNode.GetOrCreateElementStyle( this , StateBag() , (int)PropertyKey.PopupStyleKey ); }
			set { PopupStyle.Assign( value ); }
		}

		/// <summary>
		/// Gets or sets the styles applied to all buttons in the popup window.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the styles applied to all buttons in the popup window." ),
		PersistenceMode( PersistenceMode.InnerProperty ),
		NotifyParentProperty( true ),
		RefreshProperties( RefreshProperties.Repaint ),
		Editor( typeof( StyleEditor ) , typeof( UITypeEditor ) )
		]
		public ElementStyle ButtonStyle
		{
			get { return StateNode.GetOrCreateElementStyle( this , StateBag() , (int)PropertyKey.ButtonStyleKey ); }
			set { ButtonStyle.Assign( value ); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the color picker is in compact mode.
		/// </summary>
		[
		Browsable( false ),
		DefaultValue( true ),
		Description( "Gets or sets a value indicating whether the color picker is in compact mode." )
		]
		public bool CompactMode
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.CompactModeKey , 1 ) != 0; }
			set { EnsuredStateBag().SetInt( (int)PropertyKey.CompactModeKey , value ? 1 : 0 , 1 ); }
		}

		/// <summary>
		/// Gets or sets the default color model.
		/// </summary>
		[
		Category( PROP_APPEARANCE ),
		Description( "Gets or sets the default color model." ),
		DefaultValue( ColorModel.RGB )
		]
		public ColorModel ColorModel
		{
			get { return (ColorModel)SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.ColorModelKey , 0 ); }
			set { EnsuredStateBag().SetInt( (int)PropertyKey.ColorModelKey , (int)value , 0 ); }
		}

		#endregion

		#region Behavior

		/// <summary>
		/// Gets or sets a boolean indicating whether the color picker automatically posts back.
		/// </summary>
		[
		Category( PROP_BEHAVIOR ),
		Description( "Gets or sets a boolean indicating whether AJAXUploader automatically posts back when uploading process is finished. " ),
		DefaultValue( false )
		]
		public bool AutoPostBack
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.AutoPostBackKey , 0 ) == 1; }
			set { EnsuredStateBag().SetInt( (int)PropertyKey.AutoPostBackKey , value ? 1 : 0 , 0 ); }
		}

		/// <summary>
		/// Gets or sets a boolean indicating whether the color picker should only accept web safe colors.
		/// </summary>
		[
		Category( PROP_BEHAVIOR ),
		Description( "Gets or sets a boolean indicating whether the color picker should only accept web safe colors." ),
		DefaultValue( false )
		]
		public bool WebColorOnly
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.WebColorOnlyKey , 0 ) == 1; }
			set { EnsuredStateBag().SetInt( (int)PropertyKey.WebColorOnlyKey , value ? 1 : 0 , 0 ); }
		}

		/// <summary>
		/// Gets or sets the ID of the target control of this color picker. The target control must be a Label, TextBox or Panel control.
		/// </summary>
		[
		Category( PROP_BEHAVIOR ),
		Description( "Gets or sets the ID of the target control of this color picker. The target control must be a Label or TextBox control." ),
		DefaultValue( null ),
		Editor( typeof( TargetControlTypeFilter ) , typeof( UITypeEditor ) )
		]
		public string TargetControl
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.TargetControlKey , null ); }
			set { EnsuredStateBag().SetString( (int)PropertyKey.TargetControlKey , value , null ); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the color picker automatically updates the target control's text when user selects a color.
		/// </summary>
		[
		Category( PROP_BEHAVIOR ),
		Description( "Gets or sets a value indicating whether the color picker automatically updates the target control's text when user selects a color." ),
		DefaultValue( true )
		]
		public bool UpdateTargetText
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.UpdateTargetTextKey , 1 ) != 0; }
			set { EnsuredStateBag().SetInt( (int)PropertyKey.UpdateTargetTextKey , value ? 1 : 0 , 1 ); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the color picker automatically updates the target control's background color when user selects a color.
		/// </summary>
		[
		Category( PROP_BEHAVIOR ),
		Description( "Gets or sets a value indicating whether the color picker automatically updates the target control's background color when user selects a color." ),
		DefaultValue( false )
		]
		public bool UpdateTargetColor
		{
			get { return SerializableStateBag.GetInt( StateBag() , (int)PropertyKey.UpdateTargetColorKey , 0 ) != 0; }
			set { EnsuredStateBag().SetInt( (int)PropertyKey.UpdateTargetColorKey , value ? 1 : 0 , 0 ); }
		}

		/// <summary>
		/// Gets or sets the name of the client side JavaScript function to be called when user selects a color.
		/// </summary>
		[
		Category( PROP_BEHAVIOR ),
		Description( "Gets or sets the name of the client side JavaScript function to be called when user selects a color." ),
		DefaultValue( null )
		]
		public string ClientSideOnChange
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.ClientSideOnChangeKey ); }
			set { EnsuredStateBag()[ (int)PropertyKey.ClientSideOnChangeKey ] = value; }
		}

		/// <summary>
		/// Gets or sets the name of the client side JavaScript function to be called when the current color changes.
		/// </summary>
		[
		Category( PROP_BEHAVIOR ),
		Description( "Gets or sets the name of the client side JavaScript function to be called when the current color changes." ),
		DefaultValue( null )
		]
		public string ClientSideOnAdjust
		{
			get { return SerializableStateBag.GetString( StateBag() , (int)PropertyKey.ClientSideOnAdjustKey ); }
			set { EnsuredStateBag()[ (int)PropertyKey.ClientSideOnAdjustKey ] = value; }
		}

		/// <summary>
		/// The change event occurs whenever the value of a color picker changes between the client post backs.
		/// </summary>
		[Description( "Occurs when the color picker's Value property changes between posts to the server." )]
		public event System.EventHandler Change;

		void IColorTarget.SetColor( Color color )
		{
			if ( color != Value )
			{
				Value = color;
				m_ValueChanged = true;
			}
		}

		bool IColorTarget.IsVisible()
		{
			return clientChanged;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			if ( m_ValueChanged && Change != null )
				Change( this , EventArgs.Empty );
		}

		bool IPostBackDataHandler.LoadPostData( string postDataKey , NameValueCollection postCollection )
		{
			return true;
		}

		#endregion

		#region Internal

		internal class TargetControlTypeFilter : ControlIdEditor
		{
			public TargetControlTypeFilter() : base( new Type[] { typeof( System.Web.UI.WebControls.TextBox ) , typeof( System.Web.UI.WebControls.Label ) , typeof( System.Web.UI.WebControls.Panel ) } )
			{
			}
		}

		private enum PropertyKey
		{
			BaseOffset = -22,
			ColorModelKey = -21,
			PopupStyleKey = -20,
			ValueKey = -19,
			TitleTextKey = -18,
			CLabelTextKey = -17,
			MLabelTextKey = -16,
			YLabelTextKey = -15,
			KLabelTextKey = -14,
			HueLabelTextKey = -13,
			SatLabelTextKey = -12,
			BrtLabelTextKey = -11,
			RLabelTextKey = -10,
			GLabelTextKey = -9,
			BLabelTextKey = -8,
			WebColorLabelTextKey = -7,
			WebSafeLabelTextKey = -6,
			InvertButtonTextKey = -5,
			DesaturateButtonTextKey = -4,
			OkButtonTextKey = -3,
			ReservedNegativeTwo = -2,
			ReservedNegativeOne = -1,
			LocalizedKeyZero = 0,
			LocalizedKeyOne = 1,
			LocalizedKeyTwo = 2,
			PopupImageUrlKey = 3,
			PopupHoverImageUrlKey = 4,
			PopupDownImageUrlKey = 5,
			PopupExpandDirectionKey = 6,
			PopupExpandEffectKey = 7,
			PopupCollapseEffectKey = 8,
			PopupOffsetXKey = 9,
			PopupOffsetYKey = 10,
			PopupShadowColorKey = 11,
			PopupShadowDepthKey = 12,
			ColorFieldMarkerImageUrlKey = 13,
			SpectrumSliderArrowImageUrlKey = 14,
			CompactModeKey = 15,
			TargetControlKey = 16,
			UpdateTargetTextKey = 17,
			UpdateTargetColorKey = 18,
			RedKey = 19,
			GreenKey = 20,
			BlueKey = 21,
			TextBoxStyleKey = 22,
			ClientSideOnChangeKey = 23,
			ClientSideOnAdjustKey = 24,
			ButtonStyleKey = 25,
			AutoPostBackKey = 26,
			WebColorOnlyKey = 27,
			SlotCount = 28
		}

		private ElementStyle GetElementStyle( int key )
		{
			return StateNode.GetOrCreateElementStyle( this , EnsuredStateBag() , key );
		}

		private ElementStyle GetElementStyle( PropertyKey key )
		{
			return GetElementStyle( (int)key );
		}

		private void ResetStyleBackground( int key )
		{
			SerializableStateBag state = _State.State;
			if ( state != null )
			{
				ElementStyle style = (ElementStyle)state[ key ];
				if ( style != null )
					InlineStyle.ApplyBackground( style , null , null , null );
			}
		}

		#endregion

		#region Client side coloring

		internal void AddChildControl( System.Web.UI.Control control )
		{
			GetRenderer().AddControl( control );
		}

		#endregion
		#region MACROMethods

		public void CopyFrom( ColorPicker ctrl )
		{
			BackColor = ctrl.BackColor;
			BorderColor = ctrl.BorderColor;
			BorderStyle = ctrl.BorderStyle;
			BorderWidth = ctrl.BorderWidth;
			CssClass = ctrl.CssClass;
			ForeColor = ctrl.ForeColor;
			Width = ctrl.Width;
			Height = ctrl.Height;
			BorderImages.CopyFrom( ctrl.BorderImages );

			Value = ctrl.Value;
			TextBoxStyle.Assign( ctrl.TextBoxStyle );
			ButtonStyle.Assign( ctrl.ButtonStyle );

			TitleText = ctrl.TitleText;
			HueLabelText = ctrl.HueLabelText;
			SatLabelText = ctrl.SatLabelText;
			BrtLabelText = ctrl.BrtLabelText;
			RLabelText = ctrl.RLabelText;
			GLabelText = ctrl.GLabelText;
			BLabelText = ctrl.BLabelText;
			CLabelText = ctrl.CLabelText;
			MLabelText = ctrl.MLabelText;
			YLabelText = ctrl.YLabelText;
			KLabelText = ctrl.KLabelText;
			WebColorLabelText = ctrl.WebColorLabelText;
			WebSafeLabelText = ctrl.WebSafeLabelText;
			InvertButtonText = ctrl.InvertButtonText;
			DesaturateButtonText = ctrl.DesaturateButtonText;
			OKButtonText = ctrl.OKButtonText;

			PopupStyle.Assign( ctrl.PopupStyle );

			//popup button
			PopupImageUrl = ctrl.PopupImageUrl;
			PopupHoverImageUrl = ctrl.PopupHoverImageUrl;
			PopupDownImageUrl = ctrl.PopupDownImageUrl;
			PopupExpandDirection = ctrl.PopupExpandDirection;
			PopupExpandEffect = ctrl.PopupExpandEffect;
			PopupCollapseEffect = ctrl.PopupCollapseEffect;
			PopupOffsetX = ctrl.PopupOffsetX;
			PopupOffsetY = ctrl.PopupOffsetY;
			PopupShadowColor = ctrl.PopupShadowColor;
			PopupShadowDepth = ctrl.PopupShadowDepth;

			WebColorOnly = ctrl.WebColorOnly;
			ColorFieldMarkerImageUrl = ctrl.ColorFieldMarkerImageUrl;
			SpectrumSliderArrowImageUrl = ctrl.SpectrumSliderArrowImageUrl;

			CompactMode = ctrl.CompactMode;
			TargetControl = ctrl.TargetControl;
			ColorModel = ctrl.ColorModel;

			PopupLayoutTemplate = ctrl.PopupLayoutTemplate;
		}

		#endregion
	}
}

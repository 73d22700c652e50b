using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Design;

using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// Displays an image and let user dynamically zoom in and out the image using a JavaScript function.
	/// </summary>
	[
	ToolboxData("<{0}:ImageZoom runat=\"server\" Width=\"200px\" Height=\"150px\"></{0}:ImageZoom>"),
    PersistChildren(false), ParseChildren(true),
    Description("Dynamically zooms in and out an image."),
	ToolboxBitmap(typeof(ImageZoom), "ImageZoom.bmp")
	]
	public class ImageZoom : WebControl
	{
		const int c_nDefaultBackShadeOpacity = 20;
		const int c_nDefaultEffectDuration = 300;
		const string c_strDefaultZoomPanelFormat = "<div>{var:big_image}</div>\r\n<div style=\"text-align:center;padding-top:5px;\">{var:description}</div>";

		private PairedStateNode m_state;

		private enum ImageZoomKey
		{
			// --------- Web properties  ------------

			// string: the alternate text.
			AlternateTextAlias = -3,		
			AlternateText2 = -3,

			// string: The URL of the small image initially displayed
			SmallImageUrl2 = -2,

			// enum: The alignemnt of the image.
			ImageAlign2 = -1,

			// --------- Data properties  ------------

			// string: The URL for the big image.
			BigImageUrl2 = 0,

			// string:The background shade color.
			BackShadeColor = 1,

			// int: The opacity of the background shade color when zoom panel is displayed.
			BackShadeOpacity2 = 2,

			// string: The text shown below the zoomed image. 
			DescriptionText = 3,

			// enum: ImageZoomEffectType. The effect type.
			EffectType2 = 4,

			// int: The effect duration in millisecond.
			EffectDuration2 = 5,

			//- string: the client side JavaScript function to be called before zoom in.
			ClientSideBeforeZoomIn2 = 6,

			//- string: the client side JavaScript function to be called after zoomed in.
			ClientSideAfterZoomIn2 = 7,

			//- string: the client side JavaScript function to be called before zoom out.
			ClientSideBeforeZoomOut2 = 8,

			//- string: the client side JavaScript function to be called after zoomed out.
			ClientSideAfterZoomOut2 = 9,

			//- enum: the way to position the zoom panel horizontally.
			PositionX2 = 10,

			//- enum: the way to position the zoom panel vertically.
			PositionY2 = 11,

			//- int: the offset when PositionX is set to Relative.
			OffsetX2 = 12,

			//- int: the offset when PositionY is set to Relative.
			OffsetY = 13,

			//- string: ID of the panel that should be shown while the big image is loading.
			LoadingPanelId = 14,

			//- The cached value for ZoomPanelTemplate.
			ZoomPanelTemplateCache = 15,

			//- object: ZoomPanelStyle
			ZoomPanelStyle2 = 16,

			// Number of properties.
			PropertyCount = 17
		}

		private SerializableStateBag GetValues()
		{
			return m_state.State;
		}

		private SerializableStateBag GetValuesForWrite()
		{
			return m_state.EnsuredState;
		}

		/// <summary>
		/// Returns the state node of this control.
		/// </summary>
		protected override PairedStateNode GetPart()
		{
			return m_state;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ImageZoom() : base(HtmlTextWriterTag.Img, typeof(ICaptionRenderer))
		{
			m_state = new ImageZoomState(this, base.GetPart());
		}

		private ICaptionRenderer GetRenderer()
		{
			return (ICaptionRenderer)GetState();
		}

		/// <summary>
		/// Adds HTML attributes and styles that need to be rendered to the specified HtmlTextWriter instance.
		/// </summary>
		/// <param name="writer">
		/// An HtmlTextWriter that represents the output stream to render HTML content on the client.
		/// </param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			if (StringHelpers.IsNonEmpty(BigImageUrl))
				writer.AddAttribute("data-eo-big", ResolveUrl(BigImageUrl));
			string strSmallImageUrl = SmallImageUrl;
			if (StringHelpers.IsNonEmpty(strSmallImageUrl))
			{
				strSmallImageUrl = ResolveUrl(strSmallImageUrl);
				writer.AddAttribute(HtmlTextWriterAttribute.Src, strSmallImageUrl);
			}
			string strAlternateText = AlternateText;
			if (StringHelpers.IsNonEmpty(strAlternateText))
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, strAlternateText);
			else
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);

            string strAlign = null;
            switch (ImageAlign)
            {
                case System.Web.UI.WebControls.ImageAlign.Left: strAlign = "left"; break;
                case System.Web.UI.WebControls.ImageAlign.Right: strAlign = "right"; break;
                case System.Web.UI.WebControls.ImageAlign.Baseline: strAlign = "baseline"; break;
                case System.Web.UI.WebControls.ImageAlign.Top: strAlign = "top"; break;
                case System.Web.UI.WebControls.ImageAlign.Middle: strAlign = "middle"; break;
                case System.Web.UI.WebControls.ImageAlign.Bottom: strAlign = "absbottom"; break;
                case System.Web.UI.WebControls.ImageAlign.AbsMiddle: strAlign = "absmiddle"; break;
                case System.Web.UI.WebControls.ImageAlign.NotSet: break;
                default: strAlign = "texttop"; break;
            }
            if (strAlign != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Align, strAlign);
            }
		}

		/// <summary>
		/// Renders the HTML content for the control by calling the RenderContents method
		/// and optionally the RenderBeginTag and RenderEndTag methods.
		/// </summary>
		/// <param name="writer">
		/// An HtmlTextWriter that represents the output stream to render HTML content
		/// on the client.
		/// </param>
		protected override void Render(HtmlTextWriter writer)
		{
			base.RenderBeginTag(writer);
			base.RenderContents(writer);
			base.RenderEndTag(writer);

			UpdateDesignMode();
			if (!HasState())
				GetRenderer().Render(writer, c_strDefaultZoomPanelFormat);
		}

		/// <summary>
		/// Gets or sets the alternate text for the image.
		/// </summary>
		[DefaultValue(null), Description("Gets or sets the alternate text to display when an image is not available for the device. The default value is an empty string (\"\").")]
		public string AlternateText
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.AlternateTextAlias);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.AlternateTextAlias] = value;
			}
		}

		/// <summary>
		/// Gets or sets the alignment setting of the image.
		/// </summary>
		[DefaultValue(System.Web.UI.WebControls.ImageAlign.NotSet), Description("Gets or sets the alignment of the image.")]
		public System.Web.UI.WebControls.ImageAlign ImageAlign
		{
			get
			{
				return (System.Web.UI.WebControls.ImageAlign)SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.ImageAlign2, 0);
			}
			set
			{
				GetValuesForWrite().SetInt((int)ImageZoomKey.ImageAlign2, (int)value, 0);
			}
		}

		/// <summary>
		/// Gets or sets the url to small image.
		/// </summary>
		[DefaultValue(null), Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)), Description("Gets or sets the URL of the small image initially displayed.")]
		public string SmallImageUrl
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.SmallImageUrl2);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.SmallImageUrl2] = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the url to big image.
		/// </summary>
		[DefaultValue(null), Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)), Description("Gets or set the big image URL.")]
		public string BigImageUrl
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.BigImageUrl2);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.BigImageUrl2] = value;
			}
		}

		/// <summary>
		/// Gets or sets the color desplayed as a mask over the background when
		/// zoom in.
		/// </summary>
		[DefaultValue(typeof(Color), ""), Description("Specifies the shade of color for the background when the zoomed out image is shown.")]
		public Color BackShadeColor
		{
			get
			{
				string str = SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.BackShadeColor);
				return InlineStyle.ParseColor(str);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.BackShadeColor] = InlineStyle.ColorToString( value );
			}
		}

		/// <summary>
		/// Gets or sets the opacity level for the color based element that
		/// will be displayed as the background when zoom in.
		/// </summary>
		[DefaultValue(c_nDefaultBackShadeOpacity), Description("Gets or sets the opacity level for the back shade color.")]
		public int BackShadeOpacity
		{
			get
			{
				return SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.BackShadeOpacity2, 
					c_nDefaultBackShadeOpacity);
			}
			set
			{
				GetValuesForWrite().SetInt((int)ImageZoomKey.BackShadeOpacity2, value, 
					c_nDefaultBackShadeOpacity);
			}
		}

		/// <summary>
		/// Gets or sets the description desplayed below the zoomed image.
		/// </summary>
		[DefaultValue(null), Description("Gets or sets the text to be displayed below the large image.")]
		public string Description
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.DescriptionText);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.DescriptionText] = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of effect to be played when zoom in and out.
		/// </summary>
		[DefaultValue(VELTELIX.Web.ImageZoomEffectType.Zoom), Description("Gets or sets the type of zoom in/out effect to be played.")]
		public ImageZoomEffectType EffectType
		{
			get
			{
				return (ImageZoomEffectType)SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.EffectType2, 0);
			}
			set
			{
				GetValuesForWrite().SetInt((int)ImageZoomKey.EffectType2, (int)value, 0);
			}
		}

		/// <summary>
		/// Gets or sets the duration of the zoom in/out effect play.
		/// </summary>
		[DefaultValue(c_nDefaultEffectDuration), Description("Gets or sets the effect duration in millisecond.")]
		public int EffectDuration
		{
			get
			{
				return SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.EffectDuration2, 
					c_nDefaultEffectDuration);
			}
			set
			{
				if (value < 0)
					value = c_nDefaultEffectDuration;
				GetValuesForWrite().SetInt((int)ImageZoomKey.EffectDuration2, value, 
					c_nDefaultEffectDuration);
			}
		}

		/// <summary>
		/// Gets or sets the name of a JavaScript function that will be called before zoom in.
		/// </summary>
		[DefaultValue(null), Description("Gets or sets the name of the client side JavaScript function to be called before zooming in.")]
		public string ClientSideBeforeZoomIn
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.ClientSideBeforeZoomIn2);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.ClientSideBeforeZoomIn2] = value;
			}
		}
		/// <summary>
		/// Gets or sets the name of a JavaScript function that will be called after zoomed in.
		/// </summary>
		[DefaultValue(null), Description("Gets or sets the name of the client side JavaScript function to be called after zoomed in.")]
		public string ClientSideAfterZoomIn
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.ClientSideAfterZoomIn2);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.ClientSideAfterZoomIn2] = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the name of a JavaScript function that will be called before zoom out.
		/// </summary>
		[DefaultValue(null), Description("Gets or sets the name of the client side JavaScript function to be called before zoom out.")]
		public string ClientSideBeforeZoomOut
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.ClientSideBeforeZoomOut2);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.ClientSideBeforeZoomOut2] = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the name of a JavaScript function that will be called after zoomed out.
		/// </summary>
		[DefaultValue(null), Description("Gets or sets the name of the client side JavaScript function to be called after zoomed out.")]
		public string ClientSideAfterZoomOut
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.ClientSideAfterZoomOut2);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.ClientSideAfterZoomOut2] = value;
			}
		}

		/// <summary>
		/// Gets or sets X position keyword of the zoom panel.
		/// </summary>
		[DefaultValue(ImageZoomPosition.ScreenCenter), Description("Gets or sets the horizontal positioning mode.")]
		public ImageZoomPosition PositionX
		{
			get
			{
				return (ImageZoomPosition)SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.PositionX2, 0);
			}
			set
			{
				GetValuesForWrite().SetInt((int)ImageZoomKey.PositionX2, (int)value, 0);
			}
		}

		/// <summary>
		/// Gets or sets Y position keyword of the zoom panel.
		/// </summary>
		[DefaultValue(ImageZoomPosition.ScreenCenter), Description("Gets or sets the vertical positioning mode.")]
		public ImageZoomPosition PositionY
		{
			get
			{
				return (ImageZoomPosition)SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.PositionY2, 0);
			}
			set
			{
				GetValuesForWrite().SetInt((int)ImageZoomKey.PositionY2, (int)value, 0);
			}
		}
		
		
		/// <summary>
		/// Gets or sets the panel horizontal offset when PositionX is set to Relative.
		/// </summary>
		[DefaultValue(0), Description("Gets or sets the horizontal offset in pixel when PositionX is set to Relative.")]
		public int OffsetX
		{
			get
			{
				return SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.OffsetX2, 0);
			}
			set
			{
				GetValuesForWrite().SetInt((int)ImageZoomKey.OffsetX2, value, 0);
			}
		}
		
		/// <summary>
		/// Gets or sets the panel vertical offset when PositionY is set to Relative.
		/// </summary>
		[DefaultValue(0), Description("Gets or sets the horizontal offset in pixel when PositionY is set to Relative.")]
		public int OffsetY
		{
			get
			{
				return SerializableStateBag.GetInt(GetValues(), (int)ImageZoomKey.OffsetY, 0);
			}
			set
			{
				GetValuesForWrite().SetInt((int)ImageZoomKey.OffsetY, value, 0);
			}
		}

		/// <summary>
		/// Gets or sets the ID of a control that will be shown while the big image is loading.
		/// </summary>
		[DefaultValue(null), Editor(typeof(ControlIdValuesProvider), typeof(UITypeEditor)), 
		Category("\t\tBehavior"), Description("Gets or sets the ID of a control that will be displayed when the image is loading.")]
		public string LoadingPanelID
		{
			get
			{
				return SerializableStateBag.GetString(GetValues(), (int)ImageZoomKey.LoadingPanelId);
			}
			set
			{
				GetValuesForWrite()[(int)ImageZoomKey.LoadingPanelId] = value;
			}
		}

		/// <summary>
		/// Gets or sets the client side template for the zoom panel.
		/// </summary>
		[DefaultClientTemplate(c_strDefaultZoomPanelFormat),
		PersistenceMode(PersistenceMode.InnerProperty),
		RefreshProperties(RefreshProperties.Repaint), NotifyParentProperty(true),
		Description("Gets or sets custom zoom panel template."),
		Editor(typeof(ClientTemplate.ClientTemplateEditor), typeof(UITypeEditor))]
		public ClientTemplate ZoomPanelTemplate
		{
			get
			{
				return m_templateZoomPanel;
			}
			set
			{
				m_templateZoomPanel = value;
			}
		}
		ClientTemplate m_templateZoomPanel;

        /// <summary>
        /// Gets or sets the style of the zoom panel.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), 
		RefreshProperties(RefreshProperties.Repaint), NotifyParentProperty(true),
		Description("Gets or sets the style of the zoom panel.")]
		[Editor(typeof(StyleEditor), typeof(UITypeEditor))]
		public ElementStyle ZoomPanelStyle
		{
			get
			{
				return StateNode.GetOrCreateElementStyle(this, GetValuesForWrite(), (int)ImageZoomKey.ZoomPanelStyle2);
			}
			set
			{
				ZoomPanelStyle.Assign(value);
			}
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			SerializableStateBag controlProperties = m_state.State;
			if (controlProperties != null)
			{
				ElementStyle style = 
					(ElementStyle)controlProperties[
						(int)ImageZoom.ImageZoomKey.ZoomPanelStyle2];
				if (style != null)
				{
					InlineStyle.ApplyBackground(style, "top", "left", "repeat");
				}
				ApplyElementStyle(controlProperties, (int)ImageZoomKey.ZoomPanelStyle2);
			}

			GetRenderer().Validate();
		}

		/// <summary>
		/// Prepares the values sent to the client.
		/// </summary>
		protected override void RegisterClientState()
		{
			base.RegisterClientState();

			string strBigImageUrl = BigImageUrl;
			if (StringHelpers.IsNonEmpty(strBigImageUrl))
				GetValuesForWrite()[(int)ImageZoom.ImageZoomKey.BigImageUrl2] = ResolveUrl(strBigImageUrl);

			string strLoadingPanelID = LoadingPanelID;
			if (StringHelpers.IsNonEmpty(strLoadingPanelID))
			{
				System.Web.UI.WebControls.WebControl p;
				p = this.NamingContainer.FindControl(strLoadingPanelID) as System.Web.UI.WebControls.WebControl;

				if (p != null)
				{
					p.Style["display"] = "none";

					LoadingPanelID = p.ClientID;
				}

			}

			GetValuesForWrite()[(int)ImageZoom.ImageZoomKey.ZoomPanelTemplateCache] = 
				GetRenderer().BuildTemplateScript(m_templateZoomPanel,
					c_strDefaultZoomPanelFormat);
			GetRenderer().ResetClientScript();
		}

		/// <summary>
		/// Holds the state of the control and creates the zoom panel style on demand.
		/// </summary>
		private class ImageZoomState : PairedStateNode
		{
			private ImageZoom m_control;
			public ImageZoomState(ImageZoom control, PairedStateNode parent) 
				: base(parent, 
					(int)ImageZoomKey.AlternateTextAlias, (int)ImageZoomKey.PropertyCount)
			{
				m_control = control;
			}
			public override SerializableStateBag GetState()
			{
				SerializableStateBag controlProperties = base.GetState();
				if (controlProperties != null)
				{
					StateNode.ResolveEntry(controlProperties, (int)ImageZoomKey.ZoomPanelStyle2);
				}
				return controlProperties;
			}
			protected override IPartProvider[] GetChildren()
			{
				SerializableStateBag controlProperties = State;
				IPartProvider[] styles = new IPartProvider[1];
				if (controlProperties != null)
				{
					styles[0] = (IPartProvider)controlProperties[(int)ImageZoomKey.ZoomPanelStyle2];
				}
				return styles;
			}
			protected override IPartProvider CreateChild(int nElementIndex)
			{
				if (nElementIndex < 1)
					return m_control.ZoomPanelStyle;
				return null;
			}
		}

		/// <summary>
		/// Select the panel that should be displayed when image is loading while zoom-in.
		/// </summary>
		internal class ControlIdValuesProvider : SortedDropDownEditor
		{
			protected override void PopulateItems(TypeEditContext context, ArrayList alValues)
			{
				if (context.Container != null)
				{
					foreach (object obj in context.Container.Components)
					{
						System.Web.UI.WebControls.WebControl ctInChild = obj as System.Web.UI.WebControls.WebControl;
						if (ctInChild != null)
							alValues.Add(ctInChild.ID);
					}
				}
			}
		}
	}
}

/*
 * Implements a server-side WYSIWYG HTML editor control. Nearly every setting lives in one
 * SerializableStateBag owned by the nested EditorState node and keyed by PropertyIndex values:
 * getters read it with a default, and setters, along with getters that create style objects, go
 * through the ensured bag. CreateChildControls builds the header (a template, a custom item list
 * or a preset tool bar set), the footer, and a hidden Dialog for each command that needs one.
 * OnPreRender applies the styles, and RegisterClientState then reads the dialog list that
 * CreateChildControls stored, resolves control IDs and URLs to client form, and writes the client
 * data.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Web.UI.WebControls;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// A feature rich WYSIWYG HTML editor.
    /// </summary>
    [Description("A feature rich WYSIWYG HTML editor.")]
    [ParseChildren(true)]
	[PersistChildren(false)]
	[ValidationProperty("Html")]
	[ToolboxData("<{0}:Editor runat=\"server\"></{0}:Editor>")]
	[Designer(typeof(EditorDesigner))]
	[TypeConverter(typeof(BorderImagesConverter))]
	[ToolboxBitmap(typeof(Editor),"Editor.bmp")]
	public class Editor : WebControl, INamingContainer, IControlHost, IControlInitializer, IPostBackEventHandler, IPostedValueSource
	{

		/// <summary>
		/// Skin ID used by ToolBarSkin when none is stored; CreateToolBar looks the current skin up
		/// in ToolBarPresets and copies its settings into each new tool bar.
		/// </summary>
		const string DefaultToolBarSkin = "Office2003";
        /// <summary>
        /// Declares the default value of the IndentWidth property.
        /// </summary>
		const int DefaultIndentWidth = 20;

        /// <summary>
        /// Fallback for HtmlIndentWidth, counted in characters rather than pixels.
        /// </summary>
        const int DefaultHtmlIndentWidth = 2;
        /// <summary>
        /// Declares the default value of the DesignTabButtonText property.
        /// </summary>
        const string DefaultDesignTabButtonText = "Design";
        /// <summary>
        /// Declares the default value of the HtmlTabButtonText property.
        /// </summary>
        const string DefaultHtmlTabButtonText = "HTML";
        /// <summary>
        /// Declares the default value of the PreviewTabButtonText property.
        /// </summary>
        const string DefaultPreviewTabButtonText = "Preview";
        /// <summary>
        /// Declares the default value of the BreadcrumbText property.
        /// </summary>
        const string DefaultBreadcrumbLabelText = "Path:";

        const string PreviewWaitText = "Generating preview, please wait...";

        const string BehaviorCategory = "Behavior";

        const int DefaultEmoticonSpacing = 3;


		/// <summary>
		/// The state-bag slots that hold ElementStyle objects (eleven entries). Finish,
		/// HasStyleSettings and OnStyleRefresh walk this list, and EditorState uses each entry's
		/// position as a child's local index, so reordering it changes which style every child
		/// index maps to.
		/// </summary>
		static int[] mPropertyIndices = new int[]
		{
			(int)PropertyIndex.HeaderStyle2,
			(int)PropertyIndex.EditAreaStyle2,
			(int)PropertyIndex.FooterStyle2,
			(int)PropertyIndex.ToolBarStyle,
			(int)PropertyIndex.BreadcrumbLabelStyle2,
			(int)PropertyIndex.BreadcrumbItemStyle2,
			(int)PropertyIndex.BreadcrumbItemHoverStyle2,
			(int)PropertyIndex.BreadcrumbItemSeparatorStyle2,
			(int)PropertyIndex.EmoticonDropDownStyle2,
			(int)PropertyIndex.EmoticonStyle2,
			(int)PropertyIndex.BreadcrumbDropDownStyle2
		};

		/// <summary>
		/// The EditorState created in the constructor. Every property below reads and writes
		/// through its State or EnsuredState bag, so it must exist before any property is touched.
		/// </summary>
		PairedStateNode mbehavior;

		/// <summary>
		/// Header template; when set, it replaces the generated tool bars entirely, and ToolBarSet
		/// then reports Custom.
		/// </summary>
		System.Web.UI.ITemplate	mHeaderTemplate;
		/// <summary>
		/// Footer template; when set, it replaces the generated view tabs and breadcrumb
		/// placeholders.
		/// </summary>
		System.Web.UI.ITemplate	mFooterTemplate;

		/// <summary>
		/// Created lazily by IControlHost.GetHeader and set back to null at the start of each
		/// CreateChildControls run, so it always points at a control inside the current Controls
		/// collection.
		/// </summary>
		System.Web.UI.Control	mHeaderContainer;
		/// <summary>
		/// Footer counterpart of mHeaderContainer, managed the same way by GetFooter and
		/// CreateChildControls.
		/// </summary>
		System.Web.UI.Control	mFooterContainer;
		/// <summary>
		/// Created on the first read of Styles, which also stores it in the bag and turns on
		/// tracking for it.
		/// </summary>
		EditorStyleCollection	mStyles;

		/// <include file='EditorDialogTemplates.xml' path='doc/members[@name="editor"]/DialogTemplates/*'/>
		EditorDialogTemplateCollection	mDialogTemplates;

		/// <include file='EditorDialogTemplates.xml' path='doc/members[@name="editor"]/DialogContents/*'/>
		EditorDialogContentCollection	mDialogContents;
		/// <summary>
		/// The full set of dialog contents (declared plus generated) from the last
		/// CreateChildControls run. RegisterClientState turns it into the DialogCommandData array,
		/// four strings per entry.
		/// </summary>
		ArrayList mDialogContentList;

        /// <summary>
        /// The "dc" container that holds every editor dialog; built by IControlHost.GetBody.
        /// </summary>
        System.Web.UI.Control mDialogContainer;

        /// <summary>
        /// The four tab button style sets stay null until their property is first read. Finish and
        /// CopyFrom skip null ones, and EditorState.GetChildren reports null for them.
        /// </summary>
        EditorTabButtonStyles mTabButtonStyles;
        EditorTabButtonStyles mDesignTabButtonStyles;
        EditorTabButtonStyles mHtmlTabButtonStyles;
        EditorTabButtonStyles mPreviewTabButtonStyles;

		/// <summary>
		/// Occurs when user has decided to save an editor.
		/// </summary>
		public event EventHandler Save;

		/// <summary>
		/// Can be null; EditorState.GetState guards against that case. Read-only getters pass it to
		/// the static SerializableStateBag helpers together with a default value, so a plain read
		/// does not go through EnsuredState.
		/// </summary>
		private SerializableStateBag GetStateBag()
		{
			return mbehavior.State;
		}

		/// <summary>
		/// Used by every setter and by getters that must store a newly created object, such as the
		/// element styles and style collections.
		/// </summary>
		private SerializableStateBag GetEnsuredStateBag()
		{
			return mbehavior.EnsuredState;
		}

		/// <summary>
		/// Exposes the editor's own state node in place of the base one, which mbehavior wraps.
		/// </summary>
		protected override PairedStateNode GetPart()
		{
			return mbehavior;
		}

		/// <summary>
		/// Passes IMenuRenderer to the base; GetRenderer later casts GetState() to that same
		/// interface.
		/// </summary>
		public Editor() : base(HtmlTextWriterTag.Div, typeof(IMenuRenderer))
		{
			// Wraps the base part so that the editor's slots and the base control's state form one
			// node chain; this must run before any property access.
			mbehavior = new EditorState(this,base.GetPart());
			MarkStateChanged();
		}

        /// <summary>
		/// Gets a collection of EditorStyle objects that are used to fill the style 
		/// list on the tool bar
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Description( "Get a collection of EditorStyle objects that are used to fill the style list on the tool bar")]
		public EditorStyleCollection Styles
		{
			// Lazily creates the collection, stores it in slot Styles2, and enables tracking under
			// mbehavior, so later changes are recorded with the editor's state.
			get
			{
				if ( mStyles == null )
				{
					mStyles = new EditorStyleCollection(this);
					GetEnsuredStateBag()[(int)PropertyIndex.Styles2] = mStyles;
					StateNode.EnableTrackingFor(mbehavior, mStyles);
				}
				return mStyles;
			}
		}


        /// <summary>
        /// Gets or sets the style applied to the header area.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the style applied to the header area." )]
		public ElementStyle HeaderStyle
		{
			// Reading creates the style in the ensured bag if it is missing, so this getter never
			// returns null.
			get
			{
				return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.HeaderStyle2);
			}
			set
			{
				// Assign copies the values into the existing style object instead of replacing it,
				// so the instance held in the bag and in any tracking stays the same.
				HeaderStyle.Assign(value);
			}
		}

        /// <summary>
        /// Gets or sets the style applied to the edit area.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the style applied to the edit area." )]
		public ElementStyle EditAreaStyle
		{
			get
			{
				return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.EditAreaStyle2);
			}
			set
			{
				EditAreaStyle.Assign(value);
			}
		}

        /// <summary>
		/// Specifies the path of an external CSS file that provides CSS styles
		/// for text in the editing area.
        /// </summary>
		[Category("Appearance")]
		[Description( "Specifies the path of an external CSS file that provides CSS styles for text in the editing area." )]
		[DefaultValue(null)]
		public string TextAreaCssFile
		{
			get
			{
				// Stored without a default. RegisterClientState checks the path and writes back
				// the resolved client URL, so after that call this returns the resolved form.
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.TextAreaCssFile2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.TextAreaCssFile2] = value;
			}
		}


        /// <summary>
        /// Gets or sets the style applied to the body element of the text area.
        /// </summary>
		[DefaultValue(null)]
		[Description("Gets or sets the style applied to the body element of the text area.")]
		public string HtmlBodyCssClass
		{
			get
			{
				// Unlike most string getters here, this one reads through the ensured bag, so a
				// read can create the bag.
				return SerializableStateBag.GetString(GetEnsuredStateBag(), (int)PropertyIndex.HtmlBodyCssClass2, null);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.HtmlBodyCssClass2, value, null);
			}
		}


        /// <summary>
        /// Gets or sets the style applied to the footer area.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the style applied to the footer area." )]
		public ElementStyle FooterStyle
		{
			get
			{
				return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.FooterStyle2);
			}
			set
			{
				FooterStyle.Assign(value);
			}
		}


        /// <summary>
        /// Gets or sets a value indicating whether footer is visible.
        /// </summary>
		[DefaultValue(true)]
		[Description("Gets or sets a value indicating whether footer is visible.")]
		public bool FooterVisible
		{
			get
			{
				// Stored as an int flag, 1 or 0; an unset slot yields 1, which means visible.
				return SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.FooterVisible2, 1) != 0;
			}
			set
			{
				// The bool is converted to 1 or 0 to match the getter's int comparison.
				GetEnsuredStateBag().SetInt((int)PropertyIndex.FooterVisible2, value == false ? 0 : 1, 1);
			}
		}



		/// <summary>
		/// Gets or sets the style to be applied to the Design/HTML/Preview tab
		/// button when a tab is selected.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Gets or sets the style to be applied to the Design/HTML/Preview tab button when a tab is selected.")]
		public EditorTabButtonStyles TabButtonStyles
		{
			get
			{
				// Same lazy pattern as Styles: create, store in slot TabButtonStyles2, then track,
				// so the collection takes part in state saving from its first use.
				if ( mTabButtonStyles == null )
				{
					mTabButtonStyles = new EditorTabButtonStyles(this);
					GetEnsuredStateBag()[(int)PropertyIndex.TabButtonStyles2] = mTabButtonStyles;
					StateNode.EnableTrackingFor(mbehavior, mTabButtonStyles);
				}
				return mTabButtonStyles;
			}
		}



        /// <summary>
        /// Gets or sets the styles for the design tab button.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Gets or sets the styles for the design tab button.")]
		public EditorTabButtonStyles DesignTabButtonStyles
		{
			get
			{
				// Lazily created and stored in slot DesignTabButtonStyles2;
				// EditorState.CreateChild returns this property for local index 12.
				if ( mDesignTabButtonStyles == null )
				{
					mDesignTabButtonStyles = new EditorTabButtonStyles(this);
					GetEnsuredStateBag()[(int)PropertyIndex.DesignTabButtonStyles2] = mDesignTabButtonStyles;
					StateNode.EnableTrackingFor(mbehavior, mDesignTabButtonStyles);
				}
				return mDesignTabButtonStyles;
			}
		}




        /// <summary>
        /// Gets or sets the styles for the HTML tab button.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Gets or sets the styles for the HTML tab button.")]
		public EditorTabButtonStyles HtmlTabButtonStyles
		{
			get
			{
				// Lazily created and stored in slot HtmlTabButtonStyles2; it maps to EditorState
				// child index 13.
				if ( mHtmlTabButtonStyles == null )
				{
					mHtmlTabButtonStyles = new EditorTabButtonStyles(this);
					GetEnsuredStateBag()[(int)PropertyIndex.HtmlTabButtonStyles2] = mHtmlTabButtonStyles;
					StateNode.EnableTrackingFor(mbehavior, mHtmlTabButtonStyles);
				}
				return mHtmlTabButtonStyles;
			}
		}




        /// <summary>
        /// Gets or sets the styles for the preview tab button.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Gets or sets the styles for the preview tab button.")]
		public EditorTabButtonStyles PreviewTabButtonStyles
		{
			get
			{
				// Lazily created and stored in slot PreviewTabButtonStyles2; it maps to
				// EditorState child index 14.
				if ( mPreviewTabButtonStyles == null )
				{
					mPreviewTabButtonStyles = new EditorTabButtonStyles(this);
					GetEnsuredStateBag()[(int)PropertyIndex.PreviewTabButtonStyles2] = mPreviewTabButtonStyles;
					StateNode.EnableTrackingFor(mbehavior, mPreviewTabButtonStyles);
				}
				return mPreviewTabButtonStyles;
			}
		}


        /// <summary>
        /// Gets or sets the style applied to the bread crumb label.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the style applied to the bread crumb label." )]
		public ElementStyle BreadcrumbLabelStyle
		{
			get
			{
				// One of the eleven mPropertyIndices style slots; like every one of them, it is
				// created on first read through the ensured bag.
				return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.BreadcrumbLabelStyle2);
			}
			set
			{
				BreadcrumbLabelStyle.Assign(value);
			}
		}



        /// <summary>
        /// Gets or sets the style applied to bread crumb buttons.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the style applied to bread crumb buttons." )]
		public ElementStyle BreadcrumbItemStyle
		{
			get
			{
				return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.BreadcrumbItemStyle2);
			}
			set
			{
				BreadcrumbItemStyle.Assign(value);
			}
		}




        /// <summary>
        /// Gets or sets the style applied to a bread crumb button when mouse hovers over
        /// the button.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the style applied to a bread crumb button when mouse hovers over the button." )]
		public ElementStyle BreadcrumbItemHoverStyle
		{
			get
			{
				return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.BreadcrumbItemHoverStyle2);
			}
			set
			{
				BreadcrumbItemHoverStyle.Assign(value);
			}
		}





        /// <summary>
        /// Gets or sets the style applied to bread crumb button separators.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the style applied to bread crumb button separators." )]
		public ElementStyle BreadcrumbItemSeparatorStyle
		{
			get
			{
				return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.BreadcrumbItemSeparatorStyle2);
			}
			set
			{
				BreadcrumbItemSeparatorStyle.Assign(value);
			}
		}




        /// <summary>
        /// Gets or sets the style applied to the emoticon drop down.
        /// </summary>
	    [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
        [Description( "Gets or sets the style applied to the emoticon drop down." )]
        public ElementStyle EmoticonDropDownStyle
        {
            get
            {
                // The emoticon styles follow the same create-on-read pattern; the drop-down and
                // per-item styles occupy separate slots.
                return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.EmoticonDropDownStyle2);
            }
            set
            {
                EmoticonDropDownStyle.Assign(value);
            }
        }


        /// <summary>
        /// Gets or sets the style applied to the breadcrumb drop down.
        /// </summary>
	    [PersistenceMode(PersistenceMode.InnerProperty)]
	    [NotifyParentProperty(true)]
	    [RefreshProperties(RefreshProperties.Repaint)]
	    [Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
	    [Description( "Gets or sets the style applied to the breadcrumb drop down." )]
	    public ElementStyle BreadcrumbDropDownStyle
	    {
		    get
		    {
                // The breadcrumb drop-down style is the last entry in mPropertyIndices, so it
                // becomes EditorState child index 10.
                return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.BreadcrumbDropDownStyle2);
		    }
		    set
		    {
			    BreadcrumbDropDownStyle.Assign(value);
		    }
	    }


        /// <summary>
        /// Gets or sets the style applied to each emoticon in the emoticon drop down.
        /// </summary>
	    [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor( typeof(StyleEditor), typeof(System.Drawing.Design.UITypeEditor) )]
        [Description( "Gets or sets the style applied to each emoticon in the emoticon drop down." )]
        public ElementStyle EmoticonStyle
        {
            get
            {
                return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),(int)PropertyIndex.EmoticonStyle2);
            }
            set
            {
                EmoticonStyle.Assign(value);
            }
        }


        /// <summary>
        /// Gets or sets name of the custom emoticon set to be used.
        /// </summary>
		[DefaultValue(null)]
        [Description( "Gets or sets name of the custom emoticon set to be used." )]
        public string EmoticonSet
        {
            get
            {
                // Like HtmlBodyCssClass, this reads through the ensured bag. The name refers to a
                // set registered through RegisterEmoticonSet.
                return SerializableStateBag.GetString(GetEnsuredStateBag(), (int)PropertyIndex.EmoticonSet2, null);
            }
            set
            {
                GetEnsuredStateBag().SetString((int)PropertyIndex.EmoticonSet2, value, null);
            }
        }

        /// <summary>
        /// Gets or sets the spacing between emoticons in pixel.
        /// </summary>
        [DefaultValue(3)]
		[Description("Gets or sets the spacing between emoticons in pixel.")]
        public int EmoticonSpacing
        {
            get
            {
                // Unset reads as 3, matching the DefaultValue attribute.
                return SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.EmoticonSpacing2, 3);

            }
            set
            {
                GetEnsuredStateBag().SetInt((int)PropertyIndex.EmoticonSpacing2, value, 3);

            }
        }


        /// <summary>
        /// Gets or sets the bread crumb highlight color.
        /// </summary>
		[Description("Gets or sets the bread crumb highlight color.")]
		[DefaultValue( typeof(System.Drawing.Color), "" )]
		public System.Drawing.Color HighlightColor
		{
			get
			{
				// The color is kept as a string produced by InlineStyle.ColorToString and
				// converted back by InlineStyle.ParseColor on every read.
				string value = SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.HighlightColor2);
				return InlineStyle.ParseColor(value);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.HighlightColor2] = InlineStyle.ColorToString( value );
			}
		}


        /// <summary>
        /// Gets or sets the unit type used by the font drop down box
        /// </summary>
		[DefaultValue( UnitType.Pixel)]
		[Description( "Gets or sets the unit type used by the font drop down box" )]
		public UnitType FontUnit
		{
			get
			{
				// The UnitType is stored as its int value, with Pixel as the fallback when the
				// slot is empty.
				return (UnitType)SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.FontUnit2, (int)UnitType.Pixel);
			}
			set
			{
				GetEnsuredStateBag().SetInt((int)PropertyIndex.FontUnit2, (int)value, (int)UnitType.Pixel);
			}
		}





		/// <summary>
		/// Gets or sets the tool bar set to be used.
		/// </summary>
		[DefaultValue(EditorToolBarSet.Standard)]
		[Description("Gets or sets the tool bar set to be used.")]
		public EditorToolBarSet ToolBarSet
		{
			get
			{
				// The effective set: a header template or a non-empty ToolBarItems forces Custom,
				// whatever value is stored. The stored int is used only when neither is present.
				if ( mHeaderTemplate != null || StringHelpers.IsNonEmpty(ToolBarItems) )
					return EditorToolBarSet.Custom;

				return (EditorToolBarSet)SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.ToolBarSet2, 1);
			}
			set
			{
				// Compares against the effective value. With ToolBarItems set to "Bold", assigning
				// Full still stores Full and resets the child controls, but the getter keeps
				// returning Custom until ToolBarItems is cleared.
				if ( ToolBarSet != value )
				{
					GetEnsuredStateBag().SetInt((int)PropertyIndex.ToolBarSet2, (int)value, 1);
					// Rebuilding is needed because the tool bars are created in
					// CreateChildControls.
					ResetChildControls();
				}
			}
		}


		/// <summary>
		/// Gets or sets the ID of the skin to be used by toolbars.
		/// </summary>
		[DefaultValue( DefaultToolBarSkin )]
		[Description( "Gets or sets the ID of the skin to be used by toolbars." )]
		[Editor( typeof(ToolBarSkinConverter), typeof(System.Drawing.Design.UITypeEditor) )]
		public string ToolBarSkin
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ToolBarSkin2, DefaultToolBarSkin);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.ToolBarSkin2, value, DefaultToolBarSkin);
			}
		}



        /// <summary>
        /// Gets or sets the list of tool bar items.
        /// </summary>
        [DefaultValue( null )]
		[Description("Gets or sets the list of tool bar items.")]
		public string ToolBarItems
		{
			get
			{
				// Format read by AddCustomToolBars: ';' separates tool bars, ',' separates items,
				// an empty item becomes a separator, and "Command:tip" overrides the tool tip. For
				// example, "Bold,Italic,,Undo;Fonts" gives two bars.
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ToolBarItems2, null);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.ToolBarItems2, value, null);
			}
		}



        /// <summary>
        /// Gets or sets the editor contents.
        /// </summary>
		[Editor( typeof(TextDialogEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description("Gets or sets the editor contents.")]
		[DefaultValue(null)]
		public string Html
		{
			get
			{
				// The raw HTML; IPostedValueSource.GetPostedValue hands out an escaped copy.
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.Html2, null);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.Html2, value, null);
			}
		}




		/// <summary>
		/// Gets or sets the text for the design tab button.
		/// </summary>
		[Description("Gets or sets the text for the design tab button.")]
		[DefaultValue(DefaultDesignTabButtonText)]
		public string DesignTabButtonText
		{
			get
			{
				// Each tab label falls back to its Default...Text constant when the slot is empty.
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.DesignTabButtonText2, DefaultDesignTabButtonText );
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.DesignTabButtonText2, value, DefaultDesignTabButtonText);
			}
		}




		/// <summary>
		/// Gets or sets the text for the preview tab button.
		/// </summary>
		[Description("Gets or sets the text for the preview tab button.")]
		[DefaultValue(DefaultPreviewTabButtonText)]
		public string PreviewTabButtonText
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.PreviewTabButtonText2, DefaultPreviewTabButtonText );
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.PreviewTabButtonText2, value, DefaultPreviewTabButtonText);
			}
		}






		/// <summary>
		/// Gets or sets the text for the HTML tab button.
		/// </summary>
		[Description("Gets or sets the text for the HTML tab button.")]
		[DefaultValue(DefaultHtmlTabButtonText)]
		public string HtmlTabButtonText
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.HtmlTabButtonText2, DefaultHtmlTabButtonText );
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.HtmlTabButtonText2, value, DefaultHtmlTabButtonText);
			}
		}




		/// <summary>
		/// Gets or sets the text for the bread crumb label.
		/// </summary>
		[Description("Gets or sets the text for the bread crumb label.")]
		[DefaultValue(DefaultBreadcrumbLabelText)]
		public string BreadcrumbLabelText
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.BreadcrumbLabelText2, DefaultBreadcrumbLabelText );
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.BreadcrumbLabelText2, value, DefaultBreadcrumbLabelText);
			}
		}



        /// <summary>
        /// Gets or sets the list of font names displayed in the font drop down.
        /// </summary>
        [DefaultValue( null )]
		[Description("Gets or sets the list of font names displayed in the font drop down.")]
		public string FontNames
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.FontNames2, null);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.FontNames2, value, null);
			}
		}




		/// <summary>
		/// Gets or sets the font sizes to be displayed in the font size drop down.
		/// </summary>
        [DefaultValue( null )]
		[Description("Gets or sets the font sizes to be displayed in the font size drop down.")]
		public string FontSizes
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.FontSizes2, null);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.FontSizes2, value, null);
			}
		}

		/// <summary>
		/// Gets or sets the current mode for the Editor control.
		/// </summary>
		[DefaultValue( EditorMode.Design )]
		[Description("Gets or sets the current mode for the Editor control.")]
		public EditorMode ActiveMode
		{
			get
			{
				// Stored as the int value of EditorMode, with 0 as the fallback.
				return (EditorMode)SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.ActiveMode2, 0);
			}
			set
			{
				GetEnsuredStateBag().SetInt((int)PropertyIndex.ActiveMode2, (int)value, 0);
			}
		}





        /// <summary>
        /// Gets or sets the type of element to be inserted when user presses enter key.
        /// </summary>
		[DefaultValue( VELTELIX.Web.LineBreakMode.P)]
		[Description("Gets or sets the type of element to be inserted when user presses enter key.")]
		public LineBreakMode LineBreakMode
		{
			get
			{
				// Stored as an int with fallback 0; the property shares its name with its enum
				// type, hence the fully qualified name in the attribute.
				return (LineBreakMode)SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.LineBreakMode2, 0);
			}
			set
			{
				GetEnsuredStateBag().SetInt((int)PropertyIndex.LineBreakMode2, (int)value, 0);
			}
		}





        /// <summary>
        /// Gets or sets the custom header template.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[TemplateContainer( typeof(NamingContainerControl2) )]
		[Description("Gets or sets the custom header template.")]
		public ITemplate CustomHeaderTemplate
		{
			get
			{
				// Setting this resets the child controls, so the next EnsureChildControls clears
				// Controls and instantiates the new template.
				return mHeaderTemplate;
			}
			set
			{
				mHeaderTemplate = value;
				// Without this reset, the old header would stay in place until something else
				// forced a rebuild.
				ResetChildControls();
			}
		}



		/// <summary>
		/// Forces CreateChildControls first, so the value is the live header container and not
		/// null.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Web.UI.Control HeaderContainer
		{
			get
			{
				EnsureChildControlsCreated();
				return mHeaderContainer;
			}
		}

        /// <summary>
        /// Gets or sets the custom footer template.
        /// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[TemplateContainer( typeof(NamingContainerControl2) )]
		[Description("Gets or sets the custom footer template.")]
		public ITemplate CustomFooterTemplate
		{
			get
			{
				return mFooterTemplate;
			}
			set
			{
				mFooterTemplate = value;
				// The footer template swap takes effect on the next child-control build, as with
				// the header.
				ResetChildControls();
			}
		}



		/// <summary>
		/// Returns the footer container after ensuring that the child controls exist.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Web.UI.Control FooterContainer
		{
			get
			{
				EnsureChildControlsCreated();
				return mFooterContainer;
			}
		}




		/// <summary>
		/// Not kept in the state bag or tracked; CreateDialog searches this list by name. CopyFrom
		/// clones each entry into the target editor.
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
		[Description("Gets a collection of EditorDialogTemplate objects used by the editor.")]
		public EditorDialogTemplateCollection DialogTemplates
		{
			get
			{
				if ( mDialogTemplates == null )
				{
					mDialogTemplates = new EditorDialogTemplateCollection(this);
				}
				return mDialogTemplates;
			}
		}



		/// <summary>
		/// Entries the page declares. CreateChildControls requires a CommandName on each entry and
		/// adds generated contents next to them.
		/// </summary>
		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Description("Gets a collection of EditorDialogContent objects used by the editor.")]
		public EditorDialogContentCollection DialogContents
		{
			get
			{
				if ( mDialogContents == null )
				{
					mDialogContents = new EditorDialogContentCollection(this);
				}
				return mDialogContents;
			}
		}


        /// <summary>
        /// Gets or sets the ID of the ColorPicker control used by the editor.
        /// </summary>
		[Editor( typeof(ColorPickerIdEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the ID of the ColorPicker control used by the editor." )]
		[DefaultValue( null )]
		public string ColorPickerID
		{
			// Holds the server ID the page author set until RegisterClientState swaps it for the
			// found control's ClientID.
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ColorPickerID2);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.ColorPickerID2, value, null);
			}
		}


        /// <summary>
        /// Gets or sets the ID of the SpellChecker control used by the editor.
        /// </summary>
		[Editor( typeof(SpellCheckerIdEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the ID of the SpellChecker control used by the editor." )]
		[DefaultValue( null )]
		public string SpellCheckerID
		{
			get
			{
				// Also resolved to a ClientID in RegisterClientState; AddAttributesToRender emits
				// whatever value is present.
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.SpellCheckerID2);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.SpellCheckerID2, value, null);
			}
		}


        /// <summary>
        /// Gets or sets the ID of the ContextMenu control used by the editor.
        /// </summary>
		[Editor( typeof(ContextMenuIdEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the ID of the ContextMenu control used by the editor." )]
		[DefaultValue( null )]
		public string ContextMenuID
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ContextMenuID2);
			}
			set
			{
				GetEnsuredStateBag().SetString((int)PropertyIndex.ContextMenuID2, value, null);
			}
		}


        /// <summary>
        /// Gets or sets the indent width in pixel.
        /// </summary>
        [DefaultValue(Editor.DefaultIndentWidth)]
		[Description("Gets or sets the indent width in pixel.")]
		public int IndentWidth
		{
			get
			{
				// Stored in pixels, with 20 used when unset.
				return SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.IndentWidth2, DefaultIndentWidth);
			}
			set
			{
				GetEnsuredStateBag().SetInt((int)PropertyIndex.IndentWidth2, value, DefaultIndentWidth);
				
			}
		}



        /// <summary>
        /// Gets or sets the indent amount in character for inner HTML elements
        /// while formatting editor contents into HTML.
        /// </summary>
        [DefaultValue(DefaultHtmlIndentWidth)]
		[Description("Gets or sets the indent amount in character for inner HTML elements while formatting editor contents into HTML.")]
		public int HtmlIndentWidth
		{
			get
			{
				return SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.HtmlIndentWidth2, DefaultHtmlIndentWidth);
			}
			set
			{
				GetEnsuredStateBag().SetInt((int)PropertyIndex.HtmlIndentWidth2, value, DefaultHtmlIndentWidth);
			}
		}



        /// <summary>
        /// Gets or sets the name of the client side JavaScript function to be called
        /// when when the editor is about to display a context menu.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the name of the client side JavaScript function to be called when when the editor is about to display a context menu.")]
        [DefaultValue(null)]
		public string ClientSideOnContextMenu
		{
			get
			{
				// Client callback names are stored with the plain indexer and have no default, so
				// unset reads as whatever GetString returns for an empty slot.
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ClientSideOnContextMenu2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.ClientSideOnContextMenu2] = value;
			}
		}

        /// <summary>
        /// Gets or sets the name of the client side JavaScript function to be called
        /// when the current element has changed.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the name of the client side JavaScript function to be called when the current element has changed.")]
        [DefaultValue(null)]
		public string ClientSideOnContextChanged
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ClientSideOnContextChanged2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.ClientSideOnContextChanged2] = value;
			}
		}


        /// <summary>
        /// Gets or sets the name of the client side JavaScript function to be called
        /// when the editor contents changes.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the name of the client side JavaScript function to be called when the editor contents changes.")]
        [DefaultValue(null)]
		public string ClientSideOnChange
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ClientSideOnChange2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.ClientSideOnChange2] = value;
			}
		}


        /// <summary>
        /// Gets or sets a value indicating whether relative paths are preserved.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Gets or sets a value indicating whether relative paths are preserved.")]
        public bool PreserveRelativePaths
        {
            get
            {
                // Same 1/0 encoding as FooterVisible, so unset means true.
                return SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.PreserveRelativePaths2, 1) != 0;
            }
            set
            {
                GetEnsuredStateBag().SetInt((int)PropertyIndex.PreserveRelativePaths2, value == false ? 0 : 1, 1);
            }
        }


        /// <summary>
        /// Gets or sets a value indicating how pasted text is processed.
        /// </summary>
        [Category("Behavior")]
		[DefaultValue(VELTELIX.Web.EditorPasteFilter.MsWordAuto )]
		[Description("Gets or sets a value indicating how pasted text is processed.")]
		public EditorPasteFilter PasteFilter
		{
			get
			{
				// The enum is stored as an int, with 1 as the fallback value.
				return (EditorPasteFilter)SerializableStateBag.GetInt(GetStateBag(), (int)PropertyIndex.PasteFilter2, 1);
			}
			set
			{
				GetEnsuredStateBag().SetInt((int)PropertyIndex.PasteFilter2, (int)value, 1);
			}
		}



        /// <summary>
        /// Gets or sets the name of the client side JavaScript function to be called
        /// to process pasted text.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(null)]
        [Description("Gets or sets the name of the client side JavaScript function to be called to process pasted text.")]
		public string ClientSideOnPaste
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.ClientSideOnPaste2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.ClientSideOnPaste2] = value;
			}
		}


        /// <summary>
        /// Gets or sets the ID of the file browsing dialog.
        /// </summary>
		[Editor( typeof(FileExplorerDialogIdEditor), typeof(System.Drawing.Design.UITypeEditor) )]
		[Description( "Gets or sets the ID of the file browsing dialog." )]
		[DefaultValue( null )]
		public string FileExplorerDialogID
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.FileExplorerDialogID2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.FileExplorerDialogID2] = value;
			}
		}


        /// <summary>
		/// Gets or sets the URL of the page that contains the FileExplorer control
		/// used to browse file.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(null)]
        [Description("Gets or sets the URL of the page that contains the FileExplorer control used to browse file.")]
		public string FileExplorerUrl
		{
			get
			{
				// RegisterClientState replaces a non-empty value with the result of ResolveUrl, so
				// "~/" paths become application-rooted.
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.FileExplorerUrl2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.FileExplorerUrl2] = value;
			}
		}


        /// <summary>
        /// Gets or sets the base URL for the editor content.
        /// </summary>
		[Description( "Gets or sets the base URL for the editor content." )]
		public string BaseUrl
		{
			get
			{
				return SerializableStateBag.GetString(GetStateBag(), (int)PropertyIndex.BaseUrl2);
			}
			set
			{
				GetEnsuredStateBag()[(int)PropertyIndex.BaseUrl2] = value;
			}
		}



        /// <summary>
        /// Insert or update a set of emoticon images to be used by editors.
        /// </summary>
		/// <param name="name">The name of the emoticon set, used by
		/// EmoticonSet property</param>
		/// <param name="icons">Emoticons to be included in set</param>
		public static void RegisterEmoticonSet( string name, params Emoticon[] icons )
		{
			// Registers into the shared EmoticonRegistry, so a set becomes available to every
			// editor by name through EmoticonSet.
			EmoticonRegistry.RegisterSet(name, icons);
		}

        /// <summary>
		/// Insert or update a set of emoticon images to be used by editors.
        /// </summary>
		/// <param name="name">Name of the emoticon set. This name is used as the value
		/// of Text property of EmoticonSet element in config file.
		/// </param>
		/// <param name="folder">The path to folder that contains emoticon images.
		/// This represents the value of Value property of EmoticonSet element
		/// Value property in config file.
		/// </param>
		/// <param name="icons">Emoticons to be included in set</param>
		public static void RegisterEmoticonSet( string name, string folder, params string[] icons )
		{
			// Builds one Emoticon per file name by joining it to folder with Path.Combine; for
			// example, folder "~/icons/" and "smile.gif" give "~/icons/smile.gif". With no icons
			// the array is empty and an empty set is registered.
			Emoticon[] arr = new Emoticon[icons.Length];
			for ( int i = 0; i < arr.Length;i++ )
			{
				string url = System.IO.Path.Combine( folder, icons[i] );
				arr[i] = new Emoticon( url );
			}

			RegisterEmoticonSet( name, arr );
		}




		/// <summary>
		/// Clearing ChildControlsCreated makes the next EnsureChildControls call run
		/// CreateChildControls again, which rebuilds the header, footer and dialogs.
		/// </summary>
		internal void ResetChildControls()
		{
			ChildControlsCreated = false;
		}

		/// <summary>
		/// Exposes the protected EnsureChildControls to the HeaderContainer and FooterContainer
		/// getters and to other code in the assembly.
		/// </summary>
		internal void EnsureChildControlsCreated()
		{
			EnsureChildControls();
		}

		/// <summary>
		/// The state object is the renderer created for the IMenuRenderer type passed to the base
		/// constructor.
		/// </summary>
		private IMenuRenderer GetRenderer()
		{
			return (IMenuRenderer)GetState();
		}

		/// <summary>
		/// Designer path: registers this editor's renderer, renders a preview copy that carries
		/// this editor's style and ID, and returns the tag name its renderer reports, leaving this
		/// instance's state untouched.
		/// </summary>
		protected internal override string GetFallbackContent()
        {
            DesignerServices.PropertyFilterHost.RegisterRenderer( this, (IStyledRenderer)GetState() );

            Editor tmp = (Editor)DesignerServices.ActiveRenderHost.CreatePreviewCopy( this );
            CopyStyleAndId( this, tmp );

            tmp.UpdateDesignMode();
            return tmp.GetRenderer().GetTagName6();
		}


		/// <summary>
		/// Pushes each stored element style into effect, then refreshes only the tab button style
		/// sets that were ever created, so none is created here.
		/// </summary>
		void IControlHost.Finish()
		{
			for ( int i = 0;i < mPropertyIndices.Length;i++ )
			{
				ApplyElementStyle(mbehavior.State,mPropertyIndices[i]);
			}

			if ( mTabButtonStyles != null )
				mTabButtonStyles.RefreshStyles();

			if ( mDesignTabButtonStyles != null )
				mDesignTabButtonStyles.RefreshStyles();

			if ( mHtmlTabButtonStyles != null )
				mHtmlTabButtonStyles.RefreshStyles();

			if ( mPreviewTabButtonStyles != null )
				mPreviewTabButtonStyles.RefreshStyles();
		}

        /// <include file='classdoc.xml' path='Class/Members[@name="WebControlBase"]/OnPreRender/*'/>
		protected override void OnPreRender(EventArgs e)
		{
			// Styles are finished before the renderer validates, so validation sees the applied
			// styles.
			base.OnPreRender(e);
			((IControlHost)this).Finish();
			GetRenderer().Validate();
		}


		/// <summary>
		/// Updates design mode before anything is written so that both the stylesheet and the body
		/// use the current mode.
		/// </summary>
		protected override void RenderBody(System.Web.UI.HtmlTextWriter writer)
		{
			UpdateDesignMode();

			RenderStyleSheet(writer);

            // Header and body are emitted only in this case; otherwise only the stylesheet and the
            // unload output are written. AddAttributesToRender uses the same test.
            if ( !HasState() || WebControlBase.IsRuntimeActive() )
            {
			    GetRenderer().RenderHeader(writer);
			    GetRenderer().Render(writer);
            }

			// Runs on both branches.
			FireUnload(writer);
		}

		/// <summary>
		/// Used by EditorState.CreateChild to build a missing style slot on demand.
		/// </summary>
		private ElementStyle GetStyle(int index)
		{
			return StateNode.GetOrCreateElementStyle(this,GetEnsuredStateBag(),index);
		}

		private ElementStyle GetStyle(PropertyIndex index)
		{
			return GetStyle((int)index);
		}


		/// <summary>
		/// Turns server-side settings into the client state. It must run after CreateChildControls,
		/// because it reads mDialogContentList.
		/// </summary>
		protected override void RegisterClientState()
		{
			base.RegisterClientState ();
			GetRenderer().Open();


			// Dialog data, CSS path checks and control ID lookups happen only when the active
			// render host has no Output set.
			if ( DesignerServices.ActiveRenderHost.Output == null )
			{
				// Build dialog content info
				ArrayList	infoList = mDialogContentList;
				// Four strings per dialog content: command name, the client ID of the containing
				// dialog, title and edit title. Two contents, for example, fill eight entries.
				string[]	contentTitles = new string[ infoList.Count * 4 ];
				for ( int i = 0; i < infoList.Count; i++ )
				{
					EditorDialogContent	content = (EditorDialogContent)infoList[i];

					string commandName = content.CommandName;
					contentTitles[ i*4 ] = commandName;
					contentTitles[ i*4+1 ] = content.ContainingDialog.ClientID;
					contentTitles[ i*4+2 ] = content.Title;
					contentTitles[ i*4+3 ] = content.EditTitle;
					
					// The check comes after the entries are written, but the throw still prevents
					// the array from being stored in DialogCommandData.
					if ( StringHelpers.IsNonEmpty(commandName) == false )
					{
						throw new Exception( "Every EditorDialogContent must have CommandName property set." );
					}
				}
				
				GetEnsuredStateBag()[(int)PropertyIndex.DialogCommandData] = contentTitles;

				// Process text area CSS file path
				string	textAreaCssFile = TextAreaCssFile;
				if ( textAreaCssFile != null )
				{
					// Only "~/"-relative or absolute paths are accepted; a plain relative path
					// such as "styles/editor.css" throws here.
					if ( PathHelper.IsAppRelative( textAreaCssFile ) == false
						&& PathHelper.IsAbsoluteUrlOrPath( textAreaCssFile ) == false )
					{
						throw new Exception( "TextAreaCssFile property must be an absolute path (for example, http://yourside/styles/editor.css) or root-relative path starting with '~'(For example, '~/styles/editor.css')." );
					}
					textAreaCssFile = PathHelper.ResolveClientUrl( this, null, textAreaCssFile );

					// Writing the resolved URL back makes the value placed in client state the
					// client-usable path.
					TextAreaCssFile = textAreaCssFile;
				}


				string colorPickerID = ColorPickerID;
				if ( StringHelpers.IsNonEmpty(colorPickerID) )
				{
					// The lookup runs in this editor's naming container, so the picker must share
					// that container; a missing control or a control of another type both throw.
					ColorPicker temp = this.NamingContainer.FindControl( colorPickerID ) as ColorPicker;
					if ( temp == null )
					{
						throw new Exception( string.Format( 
							"ColorPickerID for Editor '{0}' must be set to the ID of a ColorPicker control.", 
							colorPickerID ) );
					}
					// From here on the property holds the client ID, which is what the client
					// script needs.
					ColorPickerID = temp.ClientID;
					temp.clientChanged = true;
				}


				string contextMenuID = ContextMenuID;
				if ( StringHelpers.IsNonEmpty(contextMenuID) )
				{
					// Same resolution as the color picker: look up in the naming container, throw
					// if the control is missing or of another type, then store its ClientID.
					ContextMenu temp = this.NamingContainer.FindControl( contextMenuID ) as ContextMenu;
					if ( temp == null )
					{
						throw new Exception( string.Format( 
							"ContextMenuID for Editor '{0}' must be set to the ID of a ContextMenu control.", 
							contextMenuID ) );
					}
					ContextMenuID = temp.ClientID;
				}

				string spellCheckerID = SpellCheckerID;
				if ( StringHelpers.IsNonEmpty(spellCheckerID) )
				{
					SpellChecker temp = this.NamingContainer.FindControl( spellCheckerID ) as SpellChecker;
					if ( temp == null )
					{
						throw new Exception( string.Format( 
							"SpellCheckerID for Editor '{0}' must be set to the ID of a SpellChecker control.", 
							spellCheckerID ) );
					}
					SpellCheckerID = temp.ClientID;
				}
            }


			// Stored on every call, whatever the Output check decided above.
			GetEnsuredStateBag()[(int)PropertyIndex.ClientState] = GetRenderer().GetDisplayText(true);

			if ( StringHelpers.IsNonEmpty(FileExplorerUrl) )
			{
				// ResolveUrl maps "~/" to the application root; for example, "~/files/browse.aspx"
				// in an application at "/site" becomes "/site/files/browse.aspx".
				FileExplorerUrl = this.ResolveUrl( FileExplorerUrl );
			}

			GetRenderer().ResetClientScript();
		}

		/// <summary>
		/// True as soon as the base control, a custom control style, or any of the eleven element
		/// style slots has a non-empty setting.
		/// </summary>
		protected override bool HasStyleSettings()
		{
			if ( base.HasStyleSettings() )
				return true;

			if ( HasCustomControlStyle() )
				return true;

			if ( WebControl.HasNonEmptyStyle(GetStateBag(), mPropertyIndices ) )
				return true;

			return false;
		}

		/// <summary>
		/// Adds the wrapper attributes only under the same condition RenderBody uses to emit the
		/// editor, so the attributes appear together with the editor markup.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);

			if ( !HasState() || WebControlBase.IsRuntimeActive() )
			{
				writer.AddStyleAttribute( "position", "relative" );
				// client data for Editor.js: the editor element and its SpellChecker's client id
				writer.AddAttribute( "data-eo-editor", "1" );
				if ( StringHelpers.IsNonEmpty( SpellCheckerID ) )
					writer.AddAttribute( "data-eo-spellchecker", SpellCheckerID );
			}
		}

		/// <summary>The HTML the editor's hidden field carries ('&lt;' and '&gt;' escaped as EditorAdapter.ApplyPostback reads them).</summary>
		string IPostedValueSource.GetPostedValue()
		{
			// A null Html becomes an empty string before escaping, so the posted value is never
			// null.
			return new CharEscaper( new char[]{ '<', '>' } ).Encode( Html ?? string.Empty );
		}


		/// <summary>
		/// Lazily adds a NamingContainerControl2 with the fixed ID "hc". The fixed ID keeps the
		/// client IDs of the tool bars inside it stable between requests.
		/// </summary>
		System.Web.UI.Control IControlHost.GetHeader()
		{
			if ( mHeaderContainer == null )
			{
                System.Web.UI.Control temp = new NamingContainerControl2();
				temp.ID = "hc";
				this.Controls.Add( temp );
				mHeaderContainer = temp;
			}
			return mHeaderContainer;
		}


		/// <summary>
		/// Footer counterpart, with the fixed ID "fc".
		/// </summary>
		System.Web.UI.Control IControlHost.GetFooter()
		{
			if ( mFooterContainer == null )
			{
                System.Web.UI.Control temp = new NamingContainerControl2();
				temp.ID = "fc";
				this.Controls.Add( temp );
				mFooterContainer = temp;
			}
			return mFooterContainer;
		}


		/// <summary>
		/// Body container for dialogs, with the fixed ID "dc"; CreateChildControls asks for it only
		/// when it builds dialogs.
		/// </summary>
		System.Web.UI.Control IControlHost.GetBody()
		{
			if ( mDialogContainer == null )
			{
                System.Web.UI.Control temp = new NamingContainerControl2();
				temp.ID = "dc";
				this.Controls.Add( temp );
				mDialogContainer = temp;
			}
			return mDialogContainer;
		}




		/// <summary>
		/// Builds header, footer and dialogs from scratch; ResetChildControls causes it to run
		/// again after a template or tool bar set change.
		/// </summary>
		protected override void CreateChildControls()
		{
			// The container fields must be nulled together with the Clear; otherwise the Get...
			// methods would return controls that are no longer children.
			Controls.Clear();

			mHeaderContainer = null;
			mFooterContainer = null;
			mDialogContainer = null;




			// Header container
			System.Web.UI.Control		headerContainer = ((IControlHost)this).GetHeader();
			// Precedence: header template, then the custom ToolBarItems list, then the preset set
			// chosen by ToolBarSet.
			if ( mHeaderTemplate != null )
			{
				mHeaderTemplate.InstantiateIn( headerContainer );
			}
			else
			{
				if ( ToolBarSet == EditorToolBarSet.Custom )
				{
					AddCustomToolBars( headerContainer, ToolBarItems );
				}
				else
				{
					BuildToolBars( headerContainer );
				}
			}




			// Footer container
			System.Web.UI.Control		footerContainer = ((IControlHost)this).GetFooter();
			if ( mFooterTemplate != null )
			{
				mFooterTemplate.InstantiateIn( footerContainer );
			}
			else
			{
				// mFooterContainer is the same control as footerContainer, since GetFooter has
				// just set it.
				AddViewTabsAndBreadcrumb( mFooterContainer );
			}




			// Create visual components

			// Create child controls and dialogs that are required by the tool bar.
			
			// 1. Search for any tool bar belonging to the editor
			System.Web.UI.Control[]	toolBars = ControlSearch.FindControlsOfType(headerContainer, typeof(ToolBar) );

			// 2. Record names of all commands required by tool bars
			Hashtable	requiredCommandNames = new Hashtable();
			// The declared contents come first; generated ones are appended after them.
			ArrayList	infoList = new ArrayList();
			infoList.AddRange( DialogContents );
			bool		hasPaste = false;

			// The hashtable acts as a set, and its values are unused. A declared content for a
			// command stops a built-in dialog from being generated for it.
			foreach ( EditorDialogContent content in  DialogContents )
			{
				if ( StringHelpers.IsNonEmpty(content.CommandName) == false )
				{
					throw new Exception( "CommandName property must be set for each EditorDialogContent." );
				}
                requiredCommandNames[content.CommandName] = string.Empty;

				if ( content.CommandName == "Paste" )
					hasPaste = true;
			}

			// Each distinct command is handled once. With Find twice and Bold on the bars, the
			// first Find generates a Find dialog, the second is skipped through the set, and Bold
			// is recorded without a dialog.
			for ( int i = 0; i < toolBars.Length; i++ )
			{
				ToolBar	toolBar = (ToolBar)toolBars[i];

				for (int j = 0; j<toolBar.Items.Count;j++)
				{
					ToolBarItem		item = toolBar.Items[j];
					string			commandName = item.CommandName;
					if ( StringHelpers.IsNonEmpty(commandName) &&
						requiredCommandNames.Contains( commandName ) == false )
					{
						EditorDialogContent		content = null;
						// Only these five commands have built-in dialog builders; any other
						// command is just recorded in the set.
						switch ( commandName )
						{
							case "Find":
								content = CreateEditorDialogContent( new ControlAction(EditorDialogContent.AddFindDialog), commandName );
								break;

							case "InsertOrEditImage":
								content = CreateEditorDialogContent( new ControlAction(EditorDialogContent.AddInsertImageDialog), commandName );
								break;

							case "InsertOrEditLink":
								content = CreateEditorDialogContent( new ControlAction(EditorDialogContent.AddInsertLinkDialog), commandName );
								break;

							case "InsertOrEditAnchor":
								content = CreateEditorDialogContent( new ControlAction(EditorDialogContent.AddInsertAnchorDialog), commandName );
								break;

							case "InsertOrEditTable":
								content = CreateEditorDialogContent( new ControlAction(EditorDialogContent.AddInsertTableDialog), commandName );
								break;
						}

						if ( content != null )
							infoList.Add( content );

						requiredCommandNames[commandName] = string.Empty;
					}
				}
			}
			// A Paste dialog is always present: the declared one, or this generated one whether or
			// not a Paste button exists.
			if ( hasPaste == false )
			{
				infoList.Add( CreateEditorDialogContent( new ControlAction(EditorDialogContent.AddPasteDialog), "Paste" ) );
			}


			// Dialogs and mDialogContentList are set up only in this branch; RegisterClientState
			// relies on that list.
			if ( HasState() == false && WebControlBase.IsRuntimeActive() == false )
			{
				// Create sub controls belonging to dialog controls
                System.Web.UI.Control		dialogContainer = ((IControlHost)this).GetBody();
				foreach ( EditorDialogContent content in infoList )
				{
					// Generated contents already have titles from CreateEditorDialogContent; this
					// call fills in the titles of declared ones.
					SetDefaultTitles(content);
					// TemplateID picks the dialog template by name. If the instantiated template
					// has no Dialog, the result is null and content.dialog is left unset.
					Dialog	userDialog = CreateDialog( dialogContainer, content.TemplateID );
					if ( userDialog != null )
					{
						userDialog.ContentTemplate = content.ContentTemplate;
						userDialog.HeaderHtml = content.Title;

						if ( content.FooterTemplate != null )
						{
							userDialog.FooterTemplate = content.FooterTemplate;
						}

						content.dialog = userDialog;
					}
				}
				mDialogContentList = infoList;

				
			}
		}

		
		/// <summary>
		/// An empty Title gets a default based on the command, and only then does an empty
		/// EditTitle get one too. For example, InsertOrEditLink becomes "Insert Link" and "Edit
		/// Link"; Title "Add photo" with no EditTitle gives EditTitle "Add photo". An unknown
		/// command keeps its empty Title.
		/// </summary>
		private void SetDefaultTitles(EditorDialogContent content)
		{
			if ( StringHelpers.IsNonEmpty(content.Title) == false )
			{
				switch ( content.CommandName )
				{
					case "Find":
						content.Title = "Find";
						break;
					case "InsertOrEditImage":
						content.Title = "Insert Image";
						break;
					case "InsertOrEditLink":
						content.Title = "Insert Link";
						break;
					case "InsertOrEditAnchor":
						content.Title = "Insert Anchor";
						break;
					case "InsertOrEditTable":
						content.Title = "Insert Table";
						break;
				}

				if ( StringHelpers.IsNonEmpty(content.EditTitle) == false )
				{
					switch ( content.CommandName )
					{
						case "Find":
							content.EditTitle = "Find";
							break;
						case "InsertOrEditImage":
							content.EditTitle = "Edit Image";
							break;
						case "InsertOrEditLink":
							content.EditTitle = "Edit Link";
							break;
						case "InsertOrEditAnchor":
							content.EditTitle = "Edit Anchor";
							break;
						case "InsertOrEditTable":
							content.EditTitle = "Edit Table";
							break;
					}
				}
			}
			else if ( StringHelpers.IsNonEmpty(content.EditTitle) == false )
			{
				content.EditTitle = content.Title;
			}
		}

		/// <summary>
		/// The content template is an ActionTemplateBuilder that runs the given action for this
		/// editor when the dialog instantiates it.
		/// </summary>
		private EditorDialogContent CreateEditorDialogContent( 
			ControlAction action, 
			string commandName )
		{
			EditorDialogContent	content = new EditorDialogContent();

			content.CommandName = commandName;
			content.ContentTemplate = new ActionTemplateBuilder( action, this );

			SetDefaultTitles(content);
			

			return content;
		}

		/// <summary>
		/// Basic, Standard and Full each add their bars; any other value adds none.
		/// </summary>
		internal void BuildToolBars(System.Web.UI.Control parent)
		{
			EditorToolBarSet	toolBarSet =  ToolBarSet;
			switch ( toolBarSet )
			{
				case EditorToolBarSet.Basic:
					AddBasicToolBar( parent );
					break;
				case EditorToolBarSet.Standard:
					AddStandardToolBars( parent );
					break;
				case EditorToolBarSet.Full:
					AddFullToolBars( parent );
					break;
			}


			// Name all tool bars
			System.Web.UI.Control[]	toolBars = ControlSearch.FindControlsOfType(parent, typeof(ToolBar), false );
			// IDs follow child order: a Standard set yields HeaderToolBar0 and HeaderToolBar1.
			// Bars from AddCustomToolBars do not pass through here.
			for ( int i = 0; i<toolBars.Length;i++ )
			{
				toolBars[i].ID = "HeaderToolBar" + i.ToString();
			}
		}


		internal static void AddViewTabsAndBreadcrumb( System.Web.UI.Control parent )
		{
			// Splitting on '|' gives three HTML chunks: before, between and after the two
			// placeholders. View tabs go into the 200px floated div, and the breadcrumb goes into
			// the second div.
			string html = "<div style=\"width:200px;float:left\">\r\n" +
				"\t\t\t|\r\n" +
				"\t\t</div>\r\n" +
				"\t\t<div>\r\n" +
				"\t\t\t|\r\n" +
				"\t\t</div>";
			string[] arr = html.Split( '|' );

			// add leading html
			Literal literal = new Literal();
			literal.Text = arr[0];
			parent.Controls.Add( literal );

			// add view tabs
			PlaceHolder ph = new PlaceHolder();
			// These fixed placeholder IDs are what the view tabs and breadcrumb are attached to.
			ph.ID = "ViewTabs";
			parent.Controls.Add( ph );

			literal = new Literal();
			literal.Text = arr[1];
			parent.Controls.Add( literal );

			// add breadcrumb
			ph = new PlaceHolder();
			ph.ID = "Breadcrumb";
			parent.Controls.Add( ph );

			// add closing html
			literal = new Literal();
			literal.Text = arr[2];
			parent.Controls.Add( literal );
		}




		/// <summary>
		/// Starts from the ToolBarSkin preset when ToolBarPresets finds one and otherwise leaves
		/// the bar unskinned; every bar spans the full width.
		/// </summary>
		private ToolBar CreateToolBar()
		{
			ToolBar	toolBar = new ToolBar();

			ToolBar	skinToolBar = ToolBarPresets.FindToolBar( ToolBarSkin );
			if ( skinToolBar != null )
			{
				toolBar.CopyFrom( skinToolBar, false );
			}

			toolBar.Width = new System.Web.UI.WebControls.Unit("100%");
			return toolBar;
		}

		private void AddStyleDropDown( System.Web.UI.Control parent )
		{
			// An instance method, unlike the font drop-downs, because it is bound through
			// this.AddStyleDropDown.
			DropDownList	dropDown = new DropDownList();
			dropDown.ID = "StyleDropDown";
			dropDown.Attributes["style"] = "width:80px";
			parent.Controls.Add( dropDown );
		}

		internal static void AddFontDropDown( System.Web.UI.Control parent )
		{
			DropDownList	dropDown = new DropDownList();
			dropDown.ID = "FontDropDown";
			dropDown.Attributes["style"] = "width:110px";
			parent.Controls.Add( dropDown );
		}

		internal static void AddFontSizeDropDown( System.Web.UI.Control parent )
		{
			DropDownList	dropDown = new DropDownList();
			dropDown.ID = "FontSizeDropDown";
			dropDown.Attributes["style"] = "width:50px";
			parent.Controls.Add( dropDown );
		}


		/// <summary>
		/// Splits off an optional tool tip: "Bold:Make bold" gives command "Bold" and tip "Make
		/// bold". With extra colons, as in "A:b:c", only "b" is kept. The item is returned without
		/// being added to any bar.
		/// </summary>
		internal static ToolBarItem CreateToolBarItem( ToolBar parent, string commandName, string toolTip )
		{
			string[]	arr = commandName.Split( ':' );
			if ( arr.Length > 1 )
			{
				commandName = arr[0];
				toolTip = arr[1];
			}

			ToolBarItem	toolBarItem = new ToolBarItem();
			toolBarItem.CommandName = commandName;
			toolBarItem.ToolTip = toolTip;

			return toolBarItem;
		}


		/// <summary>
		/// Custom items render through the supplied template, such as the drop-down builders, and
		/// are appended to the bar.
		/// </summary>
		internal static ToolBarItem CreateCustomToolBarItem( ToolBar parent, string commandName, string toolTip, System.Web.UI.ITemplate builder )
		{
			ToolBarItem	toolBarItem = CreateToolBarItem( parent, commandName, toolTip );
			toolBarItem.Type = ToolBarItemType.Custom;
			toolBarItem.CustomItem = builder;

			parent.Items.Add( toolBarItem );

			return toolBarItem;
		}

		/// <summary>
		/// Creates a button item, sets its image URL, and appends it to the bar.
		/// </summary>
		internal static ToolBarItem CreateButtonToolBarItem( ToolBar parent, string commandName, string toolTip, string imageUrl )
		{
			ToolBarItem	toolBarItem = CreateToolBarItem( parent, commandName, toolTip );
			toolBarItem.Type = ToolBarItemType.Button;
			toolBarItem.ImageUrl = imageUrl;

			parent.Items.Add( toolBarItem );

			return toolBarItem;
		}


		internal static void AddSeparator( ToolBar parent )
		{
			// Separators carry no command, so CreateChildControls skips them when collecting
			// commands.
			ToolBarItem	toolBarItem = new ToolBarItem();
			toolBarItem.Type = ToolBarItemType.Separator;
			parent.Items.Add( toolBarItem );
		}




		/// <summary>
		/// Create a tool bar that only contains standard commands.
		/// </summary>
		private ToolBar CreateToolBar(params string[] items)
		{

			ToolBar	toolBar = CreateToolBar();

			foreach ( string item in items )
			{
				if ( StringHelpers.IsNonEmpty(item) == false )
				{
					AddSeparator( toolBar );
					continue;
				}

				string[]	arr = item.Split(':');
				switch ( arr[0] )
				{
					case "Styles":
						CreateCustomToolBarItem( toolBar, item, "Styles", new ActionTemplateBuilder( new ControlAction(this.AddStyleDropDown), this ) );
						break;
					case "Fonts":
						CreateCustomToolBarItem( toolBar, item, "Fonts", new ActionTemplateBuilder( new ControlAction(AddFontDropDown), this ) );
						break;
					case "FontSizes":
						CreateCustomToolBarItem( toolBar, item, "Font Sizes", new ActionTemplateBuilder( new ControlAction(AddFontSizeDropDown), this ) );
						break;
					case "Bold":
						CreateButtonToolBarItem( toolBar, item, "Bold", "00101011" );
						break;
					case "Italic":
						CreateButtonToolBarItem( toolBar, item, "Italic", "00101012" );
						break;
					case "Underline":
						CreateButtonToolBarItem( toolBar, item, "Underline", "00101013" );
						break;
					case "AlignLeft":
						CreateButtonToolBarItem( toolBar, item, "Align Left", "00101014" );
						break;
					case "AlignCenter":
						CreateButtonToolBarItem( toolBar, item, "Align Center", "00101015" );
						break;
					case "AlignRight":
						CreateButtonToolBarItem( toolBar, item, "Align Right", "00101016" );
						break;
					case "AlignJustify":
						CreateButtonToolBarItem( toolBar, item, "Align Justify", "00101017" );
						break;
					case "BulletList":
						CreateButtonToolBarItem( toolBar, item, "Bullet List", "00101019" );
						break;
					case "NumberedList":
						CreateButtonToolBarItem( toolBar, item, "Numbered List", "00101020" );
						break;
					case "InsertOrEditLink":
						CreateButtonToolBarItem( toolBar, item, "Insert Link", "00101021" );
						break;
					case "SpellCheck":
						CreateButtonToolBarItem( toolBar, item, "Spell Check", "00101018" );
						break;
					case "New":
						CreateButtonToolBarItem( toolBar, item, "New", "00101022" );
						break;
					case "Copy":
						CreateButtonToolBarItem( toolBar, item, "Copy", "00101007" );
						break;
					case "Cut":
						CreateButtonToolBarItem( toolBar, item, "Cut", "00101008" );
						break;
					case "Paste":
						CreateButtonToolBarItem( toolBar, item, "Paste", "00101009" );
						break;
					case "Undo":
						CreateButtonToolBarItem( toolBar, item, "Undo", "00101023" );
						break;
					case "Redo":
						CreateButtonToolBarItem( toolBar, item, "Redo", "00101024" );
						break;
					case "Find":
						CreateButtonToolBarItem( toolBar, item, "Find", "00101032" );
						break;
					case "InsertOrEditImage":
						CreateButtonToolBarItem( toolBar, item, "Insert Image", "00101033" );
						break;
					case "InsertOrEditAnchor":
						CreateButtonToolBarItem( toolBar, item, "Insert Anchor", "00101025" );
						break;
					case "RemoveLink":
						CreateButtonToolBarItem( toolBar, item, "Remove Link", "00101026" );
						break;
					case "InsertOrEditTable":
						CreateButtonToolBarItem( toolBar, item, "Insert Table", "00101031" );
						break;
					case "Indent":
						CreateButtonToolBarItem( toolBar, item, "Indent", "00101027" );
						break;
					case "Outdent":
						CreateButtonToolBarItem( toolBar, item, "Outdent", "00101028" );
						break;
					case "ForeColor":
						// The color items start as buttons and are then switched to drop-down
						// menus.
						CreateButtonToolBarItem( toolBar, item, "Fore Color", "00101029" ).Type = ToolBarItemType.DropDownMenu;
						break;
					case "BackColor":
						CreateButtonToolBarItem( toolBar, item, "Back Color", "00101030" ).Type = ToolBarItemType.DropDownMenu;
						break;
					case "Table_DeleteColumn":
						CreateButtonToolBarItem( toolBar, item, "Delete Column", "00101034" );
						break;
					case "Table_DeleteRow":
						CreateButtonToolBarItem( toolBar, item, "Delete Row", "00101035" );
						break;
					case "Table_InsertColumnLeft":
						CreateButtonToolBarItem( toolBar, item, "Insert Column Left", "00101036" );
						break;
					case "Table_InsertColumnRight":
						CreateButtonToolBarItem( toolBar, item, "Insert Column Right", "00101037" );
						break;
					case "Table_InsertRowAbove":
						CreateButtonToolBarItem( toolBar, item, "Insert Row Above", "00101038" );
						break;
					case "Table_InsertRowBelow":
						CreateButtonToolBarItem( toolBar, item, "Insert Row Below", "00101039" );
						break;
					case "Table_MergeCellsDown":
						CreateButtonToolBarItem( toolBar, item, "Merge Cells Down", "00101040" );
						break;
					case "Table_MergeCellsRight":
						CreateButtonToolBarItem( toolBar, item, "Merge Cells Right", "00101041" );
						break;
					case "Table_SplitCellHorz":
						CreateButtonToolBarItem( toolBar, item, "Split Cells Horizontal", "00101042" );
						break;
					case "Table_SplitCellVert":
						CreateButtonToolBarItem( toolBar, item, "Split Cells Vertically", "00101043" );
						break;
					case "Save":
						CreateButtonToolBarItem( toolBar, item, "Save", "00101003" );
						break;
					case "ClearFormat":
						CreateButtonToolBarItem( toolBar, item, "Clear Format", "00101044" );
						break;
					case "ClearWordFormat":
						CreateButtonToolBarItem( toolBar, item, "Clear Word Format", "00101045" );
						break;
					case "PasteAsText":
						CreateButtonToolBarItem( toolBar, item, "Paste As Text", "00101046" );
						break;
					case "SuperScript":
						CreateButtonToolBarItem( toolBar, item, "Super Script", "00101047" );
						break;
					case "SubScript":
						CreateButtonToolBarItem( toolBar, item, "Sub Script", "00101048" );
						break;
					case "InsertLine":
						CreateButtonToolBarItem( toolBar, item, "Insert Line", "00101049" );
						break;
					case "InsertEmoticon":
						CreateButtonToolBarItem( toolBar, item, "Insert Emoticon", "00101050" );
						break;
					case "DesignMode":
						CreateButtonToolBarItem( toolBar, item, "Design Mode", "00101051" );
						break;
					case "HTMLMode":
						CreateButtonToolBarItem( toolBar, item, "HTML Mode", "00101052" );
						break;
					case "PreviewMode":
						CreateButtonToolBarItem( toolBar, item, "Preview Mode", "00101006" );
						break;

					default:
						// Any unrecognised command throws. For example, "Bold, Italic" fails on "
						// Italic" because the space is not trimmed.
						throw new Exception(string.Format( "Unrecongized tool bar command '{0}'.", item ));
				}
			}

			return toolBar;
		}


		private void AddBasicToolBar( System.Web.UI.Control parent )
		{
			// A single bar; each null marks a separator position.
			ToolBar	toolBar = CreateToolBar( "Fonts", "FontSizes", "Bold", "Italic", "Underline", null, 
				"AlignLeft", "AlignCenter", "AlignRight", "AlignJustify", null, 
				"BulletList", "NumberedList", null, "InsertOrEditLink", "InsertOrEditImage" );

			parent.Controls.Add( toolBar );
		}






        /// <summary>
        /// Two bars: editing and insert commands first, then text formatting.
        /// </summary>
        private void AddStandardToolBars( System.Web.UI.Control parent )
		{
			parent.Controls.Add( CreateToolBar( "New", null, "Copy", "Cut", "Paste", null, 
				"Undo", "Redo", null, 
				"Find", null, "InsertOrEditImage", "InsertOrEditLink", "InsertOrEditAnchor", "RemoveLink", null, 
				"InsertOrEditTable", null, "Indent", "Outdent", null, 
				"ForeColor", "BackColor", null, "SpellCheck" ) );

			parent.Controls.Add( CreateToolBar( "Styles", "Fonts", "FontSizes", "Bold", "Italic", "Underline", null, 
				"AlignLeft", "AlignCenter", "AlignRight", "AlignJustify", null, 
				"BulletList", "NumberedList" ) );
		}

		/// <summary>
		/// Three bars; the third holds colors, the line and emoticon inserts, script styles, table
		/// editing and spell check.
		/// </summary>
		private void AddFullToolBars( System.Web.UI.Control parent )
		{
			parent.Controls.Add( CreateToolBar( "New", "Save", null, "Copy", "Cut", "Paste", "PasteAsText", 
				"ClearFormat", "ClearWordFormat", 
				null, "Undo", "Redo", 
				null, "InsertOrEditImage", 
				"InsertOrEditLink", "InsertOrEditAnchor", "RemoveLink", 
				null, "BulletList", "NumberedList", 
				null, "Indent", "Outdent" ) );

			parent.Controls.Add( CreateToolBar( 
				"Styles", "Fonts", "FontSizes", "Bold", "Italic", "Underline", 
				null, "AlignLeft", "AlignCenter", "AlignRight", "AlignJustify", 
				null, "Find" ) );

			parent.Controls.Add( CreateToolBar( "ForeColor", "BackColor", null, 
				// popups
				"InsertLine", "InsertEmoticon", null, 
				// arbituary
				"SuperScript", "SubScript", null, 
				// tables
				"InsertOrEditTable", "Table_InsertRowAbove", "Table_InsertRowBelow", "Table_DeleteRow",
				"Table_InsertColumnLeft", "Table_InsertColumnRight", "Table_DeleteColumn", 
				"Table_MergeCellsDown", "Table_MergeCellsRight", "Table_SplitCellHorz", 
				"Table_SplitCellVert", null, "SpellCheck" ) );
		}


		/// <summary>
		/// Empty input adds no bars. For "Bold;", the trailing empty segment still becomes a bar
		/// holding a single separator.
		/// </summary>
		private void AddCustomToolBars( System.Web.UI.Control parent, string toolBarItems )
		{
			if ( StringHelpers.IsNonEmpty(toolBarItems) == false )
				return;

			string[]	arr = toolBarItems.Split(';');
			foreach ( string item in arr )
			{
				string[]	array2 = item.Split(',');
				parent.Controls.Add( CreateToolBar( array2 ) );
			}
		}

		/// <include file='EditorDialogTemplates.xml' path='doc/members[@name="editor"]/CreateDialog/*'/>
		protected Dialog CreateDialog( System.Web.UI.Control parent, string dialogName )
		{
			// Create editor dialog control
            System.Web.UI.Control		editorDialogControl = new NamingContainerControl2();
			parent.Controls.Add( editorDialogControl );


			System.Web.UI.ITemplate	dialogTemplate = null;
			System.Web.UI.ITemplate	defaultDialogTemplate = null;


			// Search for dialog template information
			if ( mDialogTemplates != null )
			{
				// An exact name match stops the loop, so a "Default" entry later in the list is
				// not seen. With templates [A, Default], name "A" picks A and name "X" picks
				// Default.
				foreach ( EditorDialogTemplate dialogTemplateInfo in mDialogTemplates )
				{
					if ( dialogTemplateInfo.Name == "Default" )
					{
						defaultDialogTemplate = dialogTemplateInfo.DialogTemplate;
					}

					if ( dialogName == dialogTemplateInfo.Name )
					{
						dialogTemplate = dialogTemplateInfo.DialogTemplate;
						break;
					}
				}
			}


			// Select default dialog template
			if ( defaultDialogTemplate == null )
			{
				// Use the only dialog template if there is no setting for default
				// dialog template or we can't find default dialog template info object.
				if ( mDialogTemplates != null && mDialogTemplates.Count == 1 )
				{
					defaultDialogTemplate = mDialogTemplates[0].DialogTemplate;
				}
			}

			if ( dialogTemplate == null )
				dialogTemplate = defaultDialogTemplate;


			// Instantiate dialog template
			if ( dialogTemplate != null )
			{
				dialogTemplate.InstantiateIn( editorDialogControl );
			}
			else
			{
				// Without any usable template, a preset-based dialog is built in its place.
				AddTemplateDialog( editorDialogControl );
			}


			// Search for created dialog
			System.Web.UI.Control[]	dialogs = ControlSearch.FindControlsOfType( editorDialogControl, typeof(Dialog) );
			if ( dialogs.Length != 0 )
			{
				// The first Dialog found inside the wrapper is the one returned, and it starts
				// hidden.
				Dialog	dialogControl = (Dialog)dialogs[0];
				dialogControl.InitialState = DialogState.Hidden;

				return dialogControl;
			}
			return null;
		}

		/// <summary>
		/// Create default dialog for case when there are no template defined for
		/// any dialogs.
		/// </summary>
		/// <param name="parent">Parent control of the dialog to be created</param>
		internal void AddTemplateDialog(System.Web.UI.Control parent)
		{
			// Copies a named preset and then overrides its content, footer and size (150 by 80).
			Dialog	dialog = new Dialog();

			// Clone skin dialog
			Dialog	skin = DialogPresets.GetPreset( "Windows_Vista" );
			dialog.CopyFrom( skin, true );

			// Update with default settings
			dialog.ContentHtml = "";
			dialog.FooterHtml = null;
			dialog.Width = new System.Web.UI.WebControls.Unit(150);
			dialog.Height = new System.Web.UI.WebControls.Unit(80);
	

			// Must give id
			dialog.ID = "Template";


			// Add the dialog
			if ( parent != null )
				parent.Controls.Add(dialog);
		}

		/// <summary>
		/// Copies the settings of another editor into this editor.
		/// </summary>
		/// <param name="src">The editor to copy from.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CopyFrom(Editor src)
		{
			Width = src.Width;
			Height = src.Height;
			BackColor = src.BackColor;
			BorderColor = src.BorderColor;
			BorderStyle = src.BorderStyle;
			BorderWidth = src.BorderWidth;
			CssBlock = src.CssBlock;
			CssClass = src.CssClass;
			CssFile = src.CssFile;
			EnableKeyboardNavigation = src.EnableKeyboardNavigation;
			Font.Name = src.Font.Name;
			Font.Bold = src.Font.Bold;
			Font.Italic = src.Font.Italic;
			Font.Overline = src.Font.Overline;
			Font.Size = src.Font.Size;
			Font.Strikeout = src.Font.Strikeout;
			Font.Underline = src.Font.Underline;
			BreadcrumbLabelStyle.Assign( src.BreadcrumbLabelStyle );
			BreadcrumbItemStyle.Assign( src.BreadcrumbItemStyle );
			BreadcrumbItemHoverStyle.Assign( src.BreadcrumbItemHoverStyle );
			BreadcrumbItemSeparatorStyle.Assign( src.BreadcrumbItemSeparatorStyle );
			HeaderStyle.Assign( src.HeaderStyle );
			EditAreaStyle.Assign( src.EditAreaStyle );
			HtmlBodyCssClass = src.HtmlBodyCssClass;
			FooterStyle.Assign( src.FooterStyle );
			EmoticonDropDownStyle.Assign( src.EmoticonDropDownStyle );
			BreadcrumbDropDownStyle.Assign( src.BreadcrumbDropDownStyle );
			EmoticonStyle.Assign( src.EmoticonStyle );
			TextAreaCssFile = src.TextAreaCssFile;

			// The source fields are tested instead of its properties, so a style set that src
			// never created is not created by this copy.
			if ( src.mTabButtonStyles != null )
				TabButtonStyles.CopyStylesFrom( src.TabButtonStyles );

			if ( src.mDesignTabButtonStyles != null )
				DesignTabButtonStyles.CopyStylesFrom( src.DesignTabButtonStyles );

			if ( src.mHtmlTabButtonStyles != null )
				HtmlTabButtonStyles.CopyStylesFrom( src.HtmlTabButtonStyles );

			if ( src.mPreviewTabButtonStyles != null )
				PreviewTabButtonStyles.CopyStylesFrom( src.PreviewTabButtonStyles );

			FontSizes = src.FontSizes;
			FontNames = src.FontNames;
			PreviewTabButtonText = src.PreviewTabButtonText;
			DesignTabButtonText = src.DesignTabButtonText;
			HtmlTabButtonText = src.HtmlTabButtonText;
			BreadcrumbLabelText = src.BreadcrumbLabelText;
			// Copies the effective value, so a source showing Custom copies as Custom; this may
			// reset the child controls.
			ToolBarSet = src.ToolBarSet;
			ToolBarSkin = src.ToolBarSkin;
			ToolBarItems = src.ToolBarItems;
			HighlightColor = src.HighlightColor;
			Html = src.Html;
			ColorPickerID = src.ColorPickerID;
			SpellCheckerID = src.SpellCheckerID;
			ContextMenuID = src.ContextMenuID;
			IndentWidth = src.IndentWidth;
			CustomHeaderTemplate = src.CustomHeaderTemplate;
			CustomFooterTemplate = src.CustomFooterTemplate;
			ClientSideOnContextMenu = src.ClientSideOnContextMenu;
			ClientSideOnContextChanged = src.ClientSideOnContextChanged;
			PasteFilter = src.PasteFilter;
			FooterVisible = src.FooterVisible;
			this.BorderImages.CopyFrom( src.BorderImages );

			// Collections are cleared and refilled with copies, so the two editors share no
			// collection items.
			Styles.Clear();
			foreach ( EditorStyle style in src.Styles )
			{
				Styles.Add( style.Clone() );
			}

			DialogTemplates.Clear();
			foreach ( EditorDialogTemplate template in src.DialogTemplates )
			{
				DialogTemplates.Add( template.Clone() );
			}

			DialogContents.Clear();
			foreach ( EditorDialogContent content in src.DialogContents )
			{
				DialogContents.Add( content.CreateCopy() );
			}
		}

		/// <summary>
		/// The three IControlHost setters each write one string slot, with null as the default.
		/// </summary>
		void IControlHost.SetTitle(string value)
		{
			GetEnsuredStateBag().SetString((int)PropertyIndex.ClientSideOnInit, value, null);
		}


		void IControlHost.SetStyle(string value)
		{
			GetEnsuredStateBag().SetString((int)PropertyIndex.ClientSideOnLoad, value, null);
		}


		void IControlHost.SetScript(string value)
		{
			GetEnsuredStateBag().SetString((int)PropertyIndex.ClientSideOnSave, value, null);
		}

		/// <summary>
		/// Returns null for any argument.
		/// </summary>
		string IControlHost.GetValue(string value)
		{
			return null;
		}


		protected override void OnAttached()
		{
			// The cast throws InvalidCastException when ParentControl is not an Editor; otherwise
			// every setting copied by CopyFrom is taken from it.
			Editor			t = (Editor)ParentControl;

			CopyFrom( t );

		}

		void IControlInitializer.Initialize(System.Web.UI.Control src)
		{
			// The direction is reversed from OnAttached: this editor's settings are copied into
			// src.
			Editor e = (Editor)src;
			e.CopyFrom(this);
		}

		protected override void OnStyleRefresh()
		{
			// Reapplies the eleven element style slots from the current state.
			ApplyStylesAt( mbehavior.State, mPropertyIndices );
		}

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // Only the "Save" argument raises Save; any other argument, or no subscriber, does
            // nothing.
            if (eventArgument == "Save")
            {
                // Forwards the event to host event delegate.
                if (Save != null)
                {
                    Save(this, EventArgs.Empty);
                }
            }
        }














		/// <summary>
		/// Declares enumeration values used on server side.
		/// </summary>
		enum PropertyIndex : int
		{
			/// <summary>
			/// FooterVisibleFlag and FooterVisible2 share -13, the lowest value; EditorState hands
			/// FooterVisibleFlag and Count to its base constructor, so slots run from -13 to 40.
			/// </summary>
			FooterVisibleFlag = -13,
			FooterVisible2 = -13,
			FontSizes2 = -12,
			FontNames2 = -11,
			PreviewTabButtonText2 = -10,
			DesignTabButtonText2 = -9,
			HtmlTabButtonText2 = -8,
			BreadcrumbLabelText2 = -7,
			ToolBarSet2 = -6,
			ToolBarSkin2 = -5,
			ToolBarItems2 = -4,
			HeaderStyle2 = -3,
			EditAreaStyle2 = -2,
			FooterStyle2 = -1,
			TabButtonStyles2 = 0,
			DesignTabButtonStyles2 = 1,
			HtmlTabButtonStyles2 = 2,
			PreviewTabButtonStyles2 = 3,
			ToolBarStyle = 4,
			BreadcrumbLabelStyle2 = 5,
			BreadcrumbItemStyle2 = 6,
			BreadcrumbItemHoverStyle2 = 7,
			BreadcrumbItemSeparatorStyle2 = 8,
			HighlightColor2 = 9,
			Html2 = 10,
			DialogCommandData = 11,
			HtmlBodyCssClass2 = 12,
			ColorPickerID2 = 13,
			SpellCheckerID2 = 14,
			ContextMenuID2 = 15,
			TextAreaCssFile2 = 16,
			IndentWidth2 = 17,
			Styles2 = 18,
			ClientSideOnInit = 19,
			ClientSideOnLoad = 20,
			ClientSideOnSave = 21,
			ClientSideOnContextMenu2 = 22,
			ClientSideOnContextChanged2 = 23,
			ClientSideOnChange2 = 24,
			ClientState = 25,
			EmoticonDropDownStyle2 = 26,
			EmoticonSpacing2 = 27,
			EmoticonStyle2 = 28,
			BreadcrumbDropDownStyle2 = 29,
			HtmlIndentWidth2 = 30,
			EmoticonSet2 = 31,
			PreserveRelativePaths2 = 32,
			PasteFilter2 = 33,
			ClientSideOnPaste2 = 34,
			FileExplorerDialogID2 = 35,
			FileExplorerUrl2 = 36,
			LineBreakMode2 = 37,
			BaseUrl2 = 38,
			FontUnit2 = 39,
			ActiveMode2 = 40,
			/// <summary>
			/// One past the highest slot. A new property needs a value below Count, and Count must
			/// then be raised.
			/// </summary>
			Count = 41

		};



		/// <summary>
		/// Adds this editor's slots on top of the base control's node and exposes the style objects
		/// as child parts.
		/// </summary>
		private class EditorState : PairedStateNode
		{
			private Editor mOwner;

			public EditorState(Editor owner,PairedStateNode baseBehavior) : base( baseBehavior, (int)(PropertyIndex.FooterVisibleFlag), (int)(PropertyIndex.Count) )
			{
				mOwner = owner;
			}


			override public SerializableStateBag GetState()
			{
				// Each style slot is resolved before the bag is handed out; a null bag is returned
				// as is.
				SerializableStateBag	properties = base.GetState();

				if ( properties != null )
				{
					for ( int i = 0; i<Editor.mPropertyIndices.Length;i++ )
					{
						StateNode.ResolveEntry( properties, Editor.mPropertyIndices[i] );
					}
				}
				return properties;
			}



			protected override IPartProvider[] GetChildren()
			{
				int			propCount = Editor.mPropertyIndices.Length;
				SerializableStateBag	properties = this.State;

				// Eleven style slots, Styles, then the four tab button style sets: 16 entries.
				// When the bag is null, all of them stay null.
				IPartProvider[]	subs = new IPartProvider[propCount+5];


				// Copy built-in properties
				if ( properties != null )
				{
					for ( int i = 0;i < Editor.mPropertyIndices.Length; i++ )
					{
						subs[i] = (IPartProvider)properties[Editor.mPropertyIndices[i]];
					}

					// Collections never created are still null here.
					subs[propCount] = mOwner.mStyles;

                    subs[propCount+1] = mOwner.mTabButtonStyles;
                    subs[propCount+2] = mOwner.mDesignTabButtonStyles;
                    subs[propCount+3] = mOwner.mHtmlTabButtonStyles;
                    subs[propCount+4] = mOwner.mPreviewTabButtonStyles;
				}

				return subs;

			}






			/// <summary>
			/// Index mapping: 0 to 10 are the mPropertyIndices styles (3 is ToolBarStyle), 11 is
			/// Styles, and 12 to 15 are the general, design, HTML and preview tab styles. Anything
			/// higher returns null. The owner's getters create the object and register it.
			/// </summary>
			protected override IPartProvider CreateChild(int subResLocalIndex)
			{
				if ( subResLocalIndex < Editor.mPropertyIndices.Length)
				{
					return mOwner.GetStyle(Editor.mPropertyIndices[subResLocalIndex]);
				}

				if ( subResLocalIndex == Editor.mPropertyIndices.Length )
				{
					// styles
					return mOwner.Styles;
				}
				
				if (subResLocalIndex == Editor.mPropertyIndices.Length+1)
				{
					// tab styles
					return mOwner.TabButtonStyles;
				}

				if (subResLocalIndex == Editor.mPropertyIndices.Length+2)
				{
					// design tab styles
					return mOwner.DesignTabButtonStyles;
				}
				
				if (subResLocalIndex == Editor.mPropertyIndices.Length+3)
				{
					// html tab styles
					return mOwner.HtmlTabButtonStyles;
				}
				
				if (subResLocalIndex == Editor.mPropertyIndices.Length+4)
				{
					// preview tab styles
					return mOwner.PreviewTabButtonStyles;
				}

				return null;
			}


		}




		internal class ToolBarSkinConverter : DropDownListEditor
		{
			/// <summary>
			/// Gives the designer drop-down "None" followed by every preset tool bar name.
			/// </summary>
			protected override void PopulateItems(TypeEditContext context,System.Collections.ArrayList values)
			{
				values.Add( "None" );
				string[]	arr = ToolBarPresets.GetToolBarNames();
				values.AddRange( arr );
			}
		}

		internal class ColorPickerIdEditor : ControlIdEditor
		{
			/// <summary>
			/// Each ID editor below limits the designer's choices to controls of one type.
			/// </summary>
			public ColorPickerIdEditor() : base( new Type[]{typeof(ColorPicker)} )
			{
			}
		}

		internal class SpellCheckerIdEditor : ControlIdEditor
		{
			public SpellCheckerIdEditor() : base( new Type[]{typeof(SpellChecker)} )
			{
			}
		}


		internal class ContextMenuIdEditor : ControlIdEditor
		{
			public ContextMenuIdEditor() : base( new Type[]{typeof(ContextMenu)} )
			{
			}
		}




		internal class FileExplorerDialogIdEditor : ControlIdEditor
		{
			public FileExplorerDialogIdEditor() : base( new Type[]{typeof(Dialog)} )
			{
			}
		}

	}
}

/*
 * Renders a two-pane splitter as a table, keeping its divider images, button images, orientation
 * and sizing options in a state node indexed by SplitterSettingIndex. Its control collection
 * accepts only SplitterPane children; while parsing without a page, literal text is dropped
 * silently. RegisterClientState requires two panes, resolves the image paths, makes one pane
 * visible, and writes the pane sizes and control dimensions into the state bag. When the runtime
 * is active, RenderBody adds placeholder panes for any that are missing, then renders through the
 * lifecycle object used as an ILinkRenderer.
 */
using System;
using System.Drawing;
using System.Text;
using System.Drawing.Design;
using System.Web;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace VELTELIX.Web
{
    /// <summary>
    /// Represents a splitter control that allows user to resize splitter panes.
	/// </summary>
	[ParseChildren(false),
	PersistChildren(true),
	ToolboxData("<{0}:Splitter runat=\"server\" Width='300px' Height='180px'></{0}:Splitter>"),
    Description("Represents a splitter control that allows user to resize splitter panes."),
    ToolboxBitmap(typeof(Splitter),"Splitter.bmp"),
    Designer(typeof(App.Internal.SplitterDesigner))]
    public class Splitter:WebControl
    {
		//control children
		class SplitterPaneCollection:ControlCollection
		{
			/// <summary>
			/// Child collection that filters what a Splitter can contain.
			/// </summary>
			internal SplitterPaneCollection(Splitter owner):base(owner)
			{
			}

            /// <summary>
            /// Calls base.Add directly, skipping the validation in the overridden Add.
            /// </summary>
            internal void AddPane(SplitterPane item)
            {
				base.Add(item);
            }

			/// <summary>
			/// Validates silently when the owner has no Page. In that case a LiteralControl passes
			/// validation but is then discarded by the pane check below, so markup whitespace
			/// between panes is dropped. When a Page exists, a literal throws instead.
			/// </summary>
			public override void Add(System.Web.UI.Control child)
			{
                ValidateChild(child,Owner.Page==null);

				if(!(child is SplitterPane))
					return;

                base.Add(child);
			}

			public override void AddAt(int index, System.Web.UI.Control child)
			{
                // Always strict, so any child other than a SplitterPane (literals included) throws
                // an HttpException.
                ValidateChild(child);
                base.AddAt(index, child);
			}
		}

        //PROPERTY ARRAY
        enum SplitterSettingIndex
        {
            /// <summary>
            /// Slot indices into the splitter's state bag, and Count (19) sizes the node.
            /// LeftPaneSize, RightPaneSize, ControlWidth and ControlHeight have no public property;
            /// only RegisterClientState writes them.
            /// </summary>
            Unset = 0,
            ClientSideOnResized2 = 1,
            DividerSize2 = 2,
            DividerImage2 = 3,
            DividerCenterImage2 = 4,
            CollapseButtonImage2 = 5,
            CollapseButtonHoverImage2 = 6,
            ExpandButtonImage2 = 7,
            ExpandButtonHoverImage2 = 8,
            ExpandCollapseButtonAlign2 = 9,
            Orientation4 = 10,
            LeftPaneSize = 11,
            RightPaneSize = 12,
            ControlWidth = 13,
            ControlHeight = 14,
            AutoFillWindow2 = 15,
            WidthMargin2=16,
            HeightMargin2=17,
            CollapseLeft2=18,
            Count=19
        }

        /// <summary>
        /// Created in the constructor over the base control's node and returned from GetPart.
        /// </summary>
        App.Internal.PairedStateNode _Data;

        /// <summary>
        /// Read path used by most getters.
        /// </summary>
        App.Internal.SerializableStateBag PropertyArray
        {
            get
            {
                return _Data.State;
            }
        }

        /// <summary>
        /// Write path used by the setters.
        /// </summary>
        App.Internal.SerializableStateBag MyPropertyArray
        {
            get
            {
                return _Data.EnsuredState;
            }
        }

        protected override App.Internal.PairedStateNode GetPart()
        {
            return _Data;
        }

        public Splitter():base(HtmlTextWriterTag.Table,typeof(App.Internal.ILinkRenderer))
        {
            // The node covers slots 0 to Count-1 on top of the base control's state.
            _Data = new App.Internal.PairedStateNode(base.GetPart(), 0, (int)SplitterSettingIndex.Count);
            MarkStateChanged();
        }

        #region Properties

		/// <summary>
		/// Gets or sets the name of the client side JavaScript function to
		/// be called when user has resized the splitter pane.
		/// </summary>
        [
        DefaultValue(null),
		Description("Gets or sets the name of the client side JavaScript function to be called when user has resized the splitter pane.")
        ]
		public string ClientSideOnResized
		{
			get
			{
				return App.Internal.SerializableStateBag.GetString(PropertyArray,(int)SplitterSettingIndex.ClientSideOnResized2);
			}
			set
			{
				MyPropertyArray.SetString((int)SplitterSettingIndex.ClientSideOnResized2,value,null);
			}
		}

        /// <summary>
        /// Gets or sets the width or height of the divider.
        /// </summary>
        [
        DefaultValue(int.MinValue),
        Description("Gets or sets the width or height of the divider."),
        TypeConverter(typeof(App.Internal.PixelValueConverter))
        ]
        public int DividerSize
        {
            get
            {
                // int.MinValue is the designer default. The DividerImage setter writes it back
                // when no image size can be found.
                return App.Internal.SerializableStateBag.GetInt(PropertyArray, (int)SplitterSettingIndex.DividerSize2);
            }
            set
            {
                MyPropertyArray.SetInt((int)SplitterSettingIndex.DividerSize2, value);
            }
        }

        /// <summary>
        /// Gets or sets the image of the divider bar background.
        /// </summary>
        [
        DefaultValue((string)null),
        Description("Gets or sets the image of the divider bar background."),
        Editor(typeof(App.Internal.ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor)),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint),
        ]
        public string DividerImage
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(PropertyArray, (int)SplitterSettingIndex.DividerImage2);
            }
            set
            {
                // After storing the path, and only when the control has state and the active
                // render host has no output, this sizes the divider from the image. A horizontal
                // splitter takes the image height and a vertical one its width: a 6x200 image on a
                // vertical splitter gives DividerSize 6. RegisterClientState assigns this property
                // again, which reruns the measurement with the resolved path.
                MyPropertyArray.SetString((int)SplitterSettingIndex.DividerImage2, value, null);
                UpdateDesignMode();

                if (HasState())
                {
                    if (App.Internal.DesignerServices.ActiveRenderHost.Output == null)
                    {
                        //we need to set the size of the divider to match the images size as close as possible.
                        Size s = Control.GetImageSize(HostBrowserWriter, value);
                        if (s.IsEmpty)
                        {
                            DividerSize = int.MinValue;
                        }
                        else
                        {
                            if (Orientation == Orientation.Horizontal)
                                DividerSize = s.Height;
                            else
                                DividerSize = s.Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the image to be displayed at the center of the divider.
        /// </summary>
        [
        DefaultValue((string)null),
        Description("Gets or sets the image to be displayed at the center of the divider."),
        Editor(typeof(App.Internal.ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor)),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint)
        ]
        public string DividerCenterImage
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(PropertyArray,(int)SplitterSettingIndex.DividerCenterImage2);
            }
            set
            {
                MyPropertyArray.SetString((int)SplitterSettingIndex.DividerCenterImage2,value,null);
            }
        }

        /// <summary>
        /// Gets or sets the image of the collapse button.
        /// </summary>
        [
        DefaultValue((string)null),
        Description("Gets or sets the image of the collapse button."),
        Editor(typeof(App.Internal.ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor)),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint)
        ]
        public string CollapseButtonImage
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(PropertyArray,(int)SplitterSettingIndex.CollapseButtonImage2);
            }
            set
            {
                MyPropertyArray.SetString((int)SplitterSettingIndex.CollapseButtonImage2,value,null);
            }
        }

        /// <summary>
        /// Gets or sets the image of the expand button.
        /// </summary>
        [
        DefaultValue((string)null),
        Description("Gets or sets the image of the expand button."),
        Editor(typeof(App.Internal.ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor)),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint)
        ]
        public string ExpandButtonImage
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(PropertyArray,(int)SplitterSettingIndex.ExpandButtonImage2);
            }
            set
            {
                MyPropertyArray.SetString((int)SplitterSettingIndex.ExpandButtonImage2,value,null);
            }
        }

        /// <summary>
        /// Gets or sets the image of the collapse button when mouse hovers the button.
        /// </summary>
        [
        DefaultValue((string)null),
        Description("Gets or sets the image of the collapse button when mouse hovers the button."),
        Editor(typeof(App.Internal.ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor)),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint)
        ]
        public string CollapseButtonHoverImage
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(PropertyArray,(int)SplitterSettingIndex.CollapseButtonHoverImage2);
            }
            set
            {
                MyPropertyArray.SetString((int)SplitterSettingIndex.CollapseButtonHoverImage2,value,null);
            }
        }

        /// <summary>
        /// Gets or sets the image of the expand button when mouse hovers the button.
        /// </summary>
        [
        DefaultValue((string)null),
        Description("Gets or sets the image of the expand button when mouse hovers the button."),
        Editor(typeof(App.Internal.ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor)),
        NotifyParentProperty(true),
        RefreshProperties(RefreshProperties.Repaint)
        ]
        public string ExpandButtonHoverImage
        {
            get
            {
                return App.Internal.SerializableStateBag.GetString(PropertyArray,(int)SplitterSettingIndex.ExpandButtonHoverImage2);
            }
            set
            {
                MyPropertyArray.SetString((int)SplitterSettingIndex.ExpandButtonHoverImage2,value,null);
            }
        }

        /// <summary>
        /// Gets or sets the position alignment of the collapse/expand button.
        /// </summary>
        [
        DefaultValue(SplitterButtonAlignment.Auto),
        Description("Gets or sets the position alignment of the collapse/expand button.")
        ]
        public SplitterButtonAlignment ExpandCollapseButtonAlign
        {
            get
            {
                // Reads through MyPropertyArray rather than PropertyArray, unlike the other
                // getters.
                return (SplitterButtonAlignment)App.Internal.SerializableStateBag.GetInt(MyPropertyArray, (int)SplitterSettingIndex.ExpandCollapseButtonAlign2, 0);
            }
            set
            {
                MyPropertyArray.SetInt((int)SplitterSettingIndex.ExpandCollapseButtonAlign2,(int)value,0);
            }
        }

        /// <summary>
        /// Returns the which-th SplitterPane, counting panes only. For children [literal, paneA,
        /// paneB] and which=1, paneA lowers which to 0 and paneB is returned. Returns null if there
        /// are fewer panes than that.
        /// </summary>
        SplitterPane _GetChildPane(int which)
        {
            for (int pos = 0; pos < Controls.Count; pos++)
            {
                SplitterPane pane = Controls[pos] as SplitterPane;
                if (pane != null)
                {
                    if (which == 0)
                        return pane;
                    which -= 1;
                }
            }
            return null;
        }

		/// <summary>
		/// Returns a SplitterPane object that represents the left or top pane of the splitter.
		/// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Description("Returns a SplitterPane object that represents the left or top pane of the splitter.")
        ]
        public SplitterPane LeftPane
        {
            get
            {
                return _GetChildPane(0);
            }
        }

		/// <summary>
		/// Returns a SplitterPane object that represents the right or bottom pane of the splitter.
		/// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Description("Returns a SplitterPane object that represents the right or bottom pane of the splitter.")
        ]
        public SplitterPane RightPane
        {
            get
            {
                return _GetChildPane(1);
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the splitter.
        /// </summary>
        [
        DefaultValue(VELTELIX.Web.Orientation.Vertical),
        Description("Gets or sets the orientation of the splitter.")
        ]
        public Orientation Orientation
        {
            get
            {
                // Stored as an int with 2 as the fallback when the slot is unset.
                return (Orientation)App.Internal.SerializableStateBag.GetInt(PropertyArray,(int)SplitterSettingIndex.Orientation4,2);
            }
            set
            {
                MyPropertyArray.SetInt((int)SplitterSettingIndex.Orientation4,(int)value,2);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the clicking the collapse button would collapse the top/left pane
        /// or the right/bottom pane.
        /// </summary>
        [
        DefaultValue(true),
        Description("Gets or sets a value indicating whether clicking the collapse button would collapse the top/left pane or the right/bottom pane.")
        ]
        public bool CollapseLeft
        {
            get
            {
                // Booleans are stored as 1 or 0. CollapseLeft falls back to 1 (true);
                // AutoFillWindow below falls back to 0.
                return App.Internal.SerializableStateBag.GetInt(PropertyArray,(int)SplitterSettingIndex.CollapseLeft2,1)!=0;
            }
            set
            {
                MyPropertyArray.SetInt((int)SplitterSettingIndex.CollapseLeft2,value?1:0,1);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the splitter should automatically fills the browser window.
        /// </summary>
        [
        DefaultValue(false),
        Description("Gets or sets a value indicating whether the splitter should automatically fills the browser window.")
        ]
        public bool AutoFillWindow
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(PropertyArray,(int)SplitterSettingIndex.AutoFillWindow2,0)!=0;
            }
            set
            {
                MyPropertyArray.SetInt((int)SplitterSettingIndex.AutoFillWindow2,value?1:0,0);
            }
        }

        /// <summary>
        /// Gets or sets the extra width margin to consider when automatically resize the splitter.
        /// </summary>
        [
        DefaultValue(0),
        Description("Gets or sets the extra width margin to consider when automatically resize the splitter.")
        ]
        public int WidthMargin
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(PropertyArray,(int)SplitterSettingIndex.WidthMargin2,0);
            }
            set
            {
                MyPropertyArray.SetInt((int)SplitterSettingIndex.WidthMargin2,value,0);
            }
        }

        /// <summary>
        /// Gets or sets the extra height margin to consider when automatically resize the splitter.
        /// </summary>
        [
        DefaultValue(0),
        Description("Gets or sets the extra height margin to consider when automatically resize the splitter.")
        ]
        public int HeightMargin
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(PropertyArray,(int)SplitterSettingIndex.HeightMargin2,0);
            }
            set
            {
                MyPropertyArray.SetInt((int)SplitterSettingIndex.HeightMargin2,value,0);
            }
        }

        /// <summary>
        /// Overridden only to persist BorderImages as a markup attribute; the value comes from the
        /// base.
        /// </summary>
        [
        PersistenceMode(PersistenceMode.Attribute)
        ]
        public override BorderImages BorderImages
        {
            get
            {
                return base.BorderImages;
            }
        }

        #region attribute validation
        /// <summary>
        /// A null child is invalid and a SplitterPane is always valid. A LiteralControl is valid
        /// only when fSilent is true; anything else is invalid.
        /// </summary>
        static bool _IsValidChild(System.Web.UI.Control child, bool fSilent)
        {
            if (child == null)
                return false;

            if (child is SplitterPane)
                return true;

            if (fSilent)
            {
                if (child is LiteralControl)
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Throws an HttpException naming the rejected child's type.
		/// </summary>
		static internal void ValidateChild(System.Web.UI.Control child,bool fSilent)
		{
            if (!_IsValidChild(child, fSilent))
				throw new System.Web.HttpException(string.Format("Splitter can not have children of type '{0}'. It can only have children of type 'SplitterPane'.",child.GetType().Name));
		}

		static internal void ValidateChild(System.Web.UI.Control child)
		{
			ValidateChild(child,false);
		}
        #endregion
        #endregion

        /// <summary>
        /// Makes a preview copy of this splitter, copies its style and ID, updates the copy's
        /// design mode, and returns the tag name produced by the copy's renderer.
        /// </summary>
        protected internal override string GetFallbackContent()
        {
            Splitter clone = (Splitter)App.Internal.DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);

            CopyStyleAndId(this, clone);
            clone.UpdateDesignMode();

            App.Internal.ILinkRenderer browser = clone.HostBrowserWriter;
            string ret = browser.GetTagName10();
            return ret;
        }

        protected override void RegisterClientState()
        {
            // The base registration runs first; the pane check and state writes follow.
            base.RegisterClientState();

            SplitterPane pane1 = LeftPane;
            SplitterPane pane2 = RightPane;

            // Both LeftPane and RightPane must exist, or registration throws.
            if (pane1 == null || pane2 == null)
                throw new System.Exception(string.Format("Splitter '{0}' must have at least two panes.",ID));

            // Each image is reassigned with its resolved path. The DividerImage assignment also
            // reruns that setter's divider measurement.
            DividerImage = ResolveImagePath(DividerImage);
            DividerCenterImage = ResolveImagePath(DividerCenterImage);
            CollapseButtonImage = ResolveImagePath(CollapseButtonImage);
            ExpandButtonImage = ResolveImagePath(ExpandButtonImage);
            CollapseButtonHoverImage = ResolveImagePath(CollapseButtonHoverImage);
            ExpandButtonHoverImage = ResolveImagePath(ExpandButtonHoverImage);

            // If the right pane has a positive InitialSize, the left pane is made visible;
            // otherwise the right one is. With InitialSize 0 on the right, the right pane becomes
            // visible.
            SplitterPane pane = (pane2.InitialSize > 0 ? pane1 : pane2);
            pane.State = SplitterPaneState.Visible;

            App.Internal.SerializableStateBag propertyArray = MyPropertyArray;
            // Pane arguments and the control's Width and Height strings (for example "300px") are
            // written straight into their slots through the write path.
            propertyArray[(int)SplitterSettingIndex.LeftPaneSize] = pane1.GetClientArgs();
            propertyArray[(int)SplitterSettingIndex.RightPaneSize] = pane2.GetClientArgs();
            propertyArray[(int)SplitterSettingIndex.ControlWidth] = Width.ToString();
            propertyArray[(int)SplitterSettingIndex.ControlHeight] = Height.ToString();
        }

        App.Internal.ILinkRenderer HostBrowserWriter
        {
            get
            {
                // The cast assumes the lifecycle object implements ILinkRenderer, the type the
                // constructor passes to the base.
                return (App.Internal.ILinkRenderer)base.GetLifecycle();
            }
        }

        /// <summary>
        /// Builds a placeholder pane, 100px wide and/or 100px high as requested, with a small
        /// styled label. It is added through Controls, so it passes through
        /// SplitterPaneCollection.Add.
        /// </summary>
        void _AddPanel(bool showWidth,bool showHeight,string info)
        {
            SplitterPane pane = new SplitterPane();

            if (showWidth)
                pane.Width = new Unit("100px");

            if (showHeight)
                pane.Height = new Unit("100px");

            Literal literal = new Literal();
            literal.Text = string.Format("<span style=\"FONT-SIZE:12px; FONT-FAMILY:Tahoma; padding: 5px 5px 5px 5px;\">{0}</span>", info);
            pane.Controls.Add(literal);

            Controls.Add(pane);
        }

        protected override void RenderBody(HtmlTextWriter output)
        {
            // Design mode is updated before the pane checks and rendering below.
            UpdateDesignMode();

            #region layout touch-ups for design mode
            // Fills in missing panes. In a horizontal splitter the first pane gets a fixed height;
            // otherwise it gets a width. The second pane gets no size.
            if (WebControlBase.IsRuntimeActive())
            {
                if (LeftPane == null)
                {
                    if (Orientation == Orientation.Horizontal)
                        _AddPanel(false, true, "Left/Top Pane");
                    else
                        _AddPanel(true, false, "Left/Top Pane");
                }
                if (RightPane == null)
                    _AddPanel(false, false, "Right/Bottom Pane");
            }
            #endregion

            // Renders in a fixed order: style sheet, renderer header, renderer body, then
            // FireUnload.
            RenderStyleSheet(output);
            HostBrowserWriter.RenderHeader(output);
            HostBrowserWriter.Render(output);
            FireUnload(output);
        }

        /// <summary>
        /// Copies settings from src through the public setters. DividerImage runs its own
        /// measurement, but DividerSize is assigned later, so src's divider size replaces the
        /// measured one.
        /// </summary>
        public void CopyFrom(Splitter src,bool clear)
        {
            DividerImage = src.DividerImage;
            DividerCenterImage = src.DividerCenterImage;
            ExpandButtonImage = src.ExpandButtonImage;
            ExpandButtonHoverImage = src.ExpandButtonHoverImage;
            CollapseButtonImage = src.CollapseButtonImage;
            CollapseButtonHoverImage = src.CollapseButtonHoverImage;
            AutoFillWindow = src.AutoFillWindow;
            HeightMargin = src.HeightMargin;
            WidthMargin = src.WidthMargin;
            Orientation = src.Orientation;

            ClientSideOnError = src.ClientSideOnError;
            ClientSideOnLoad = src.ClientSideOnLoad;
            ClientSideOnEvalVar = src.ClientSideOnEvalVar;
            ClientSideOnResized = src.ClientSideOnResized;

            DividerSize = src.DividerSize;
            ExpandCollapseButtonAlign = src.ExpandCollapseButtonAlign;

            BackColor = src.BackColor;
            BorderColor = src.BorderColor;
            BorderStyle = src.BorderStyle;
            BorderWidth = src.BorderWidth;
            CssClass = src.CssClass;
            ForeColor = src.ForeColor;
            Width = src.Width;
            Height = src.Height;
        }

        /// <summary>
        /// Every child added through Controls goes through SplitterPaneCollection's pane checks.
        /// </summary>
        protected override ControlCollection CreateControlCollection()
        {
            return new SplitterPaneCollection(this);
        }
    }
}

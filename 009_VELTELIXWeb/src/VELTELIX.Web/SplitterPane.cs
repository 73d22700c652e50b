using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Design;

using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// Represents a resizable pane is a <see cref="Splitter"/> control.
    /// </summary>
    [Designer(typeof(PlaceholderTextDesigner))]
    [PersistChildren(true)]
    [ParseChildren(false)]
    [Description("Represents a resizable pane is a splitter control.")]
    [ToolboxData(@"<{0}:SplitterPane runat=""server"" Width='100px' Height='180px'></{0}:SplitterPane>")]
    [ToolboxBitmap(typeof(SplitterPane), "SplitterPane.bmp")]
    public class SplitterPane : System.Web.UI.WebControls.WebControl, ISplitterPane
    {
        private int _inputWidth = 0, _inputHeight = 0;
        private SplitterPaneState _state = SplitterPaneState.Visible;
        private int _defaultSize = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitterPane"/> class.
        /// </summary>
        public SplitterPane() : base("div") { }

        #region View state stores

        private int ReadViewState(string key, int defaultValue)
        {
            object v = ViewState[key];
            if (v == null) return defaultValue;
            return (int)v;
        }

        private void WriteViewState(string key, int value)
        {
            ViewState[key] = value;
        }

        #endregion

        #region Control properties

        /// <summary>
        /// Gets/sets the border outline color of the panel.
        /// Not applicable to a SplitterPane object.
        /// </summary>
        [Browsable(false)]
        public override Color BorderColor
        {
            get
            {
                return base.BorderColor;
            }
            set
            {
                base.BorderColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the border outline style of the panel.
        /// Not applicable to a SplitterPane object.
        /// </summary>
        [Browsable(false)]
        public override BorderStyle BorderStyle
        {
            get
            {
                return base.BorderStyle;
            }
            set
            {
                base.BorderStyle = value;
            }
        }

        /// <summary>
        /// Gets/sets the border outline width of the panel.
        /// Not applicable to a SplitterPane object.
        /// </summary>
        [Browsable(false)]
        public override Unit BorderWidth
        {
            get
            {
                return base.BorderWidth;
            }
            set
            {
                base.BorderWidth = value;
            }
        }

        /// <summary>
        /// Gets/sets the minimum width of the panel.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets the minimum width of the panel.")]
        public int MinWidth
        {
            get
            {
                return this.ReadViewState("MinWidth", 0);
            }
            set
            {
                if (value < 0) value = 0;
                this.WriteViewState("MinWidth", value);
            }
        }

        /// <summary>
        /// Gets/sets the minimum height of the panel.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets the minimum height of the panel.")]
        public int MinHeight
        {
            get
            {
                return this.ReadViewState("MinHeight", 0);
            }
            set
            {
                if (value < 0) value = 0;
                this.WriteViewState("MinHeight", value);
            }
        }

        /// <summary>
        /// Gets/sets the maximum width of the panel. Zero means unlimited.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets the maximum width of the panel.")]
        public int MaxWidth
        {
            get
            {
                return this.ReadViewState("MaxWidth", 0);
            }
            set
            {
                if (value < 0) value = 0;
                this.WriteViewState("MaxWidth", value);
            }
        }

        /// <summary>
        /// Gets/sets the maximum height of the panel. Zero means unlimited.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets the maximum height of the panel.")]
        public int MaxHeight
        {
            get
            {
                return this.ReadViewState("MaxHeight", 0);
            }
            set
            {
                if (value < 0) value = 0;
                this.WriteViewState("MaxHeight", value);
            }
        }

        /// <summary>
        /// Gets/sets the initial width/height of the pane in pixels (default: auto).
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets the initial width/height of the pane.")]
        public int InitialSize
        {
            get
            {
                return _defaultSize;
            }
            set
            {
                if (value < 0) value = 0;
                _defaultSize = value;
            }
        }

        /// <summary>
        /// Gets/sets the initial state of the pane.
        /// </summary>
        [DefaultValue(SplitterPaneState.Visible)]
        [Description("Gets or sets the initial state of the pane.")]
        public SplitterPaneState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to persit scroll position over
        /// postbacks. Default value: false.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether to persit scroll position over postbacks.")]
        public bool PersistScrollPosition
        {
            get
            {
                bool b = this.ReadViewState("PersistScrollPosition", (int)0)
                != 0;
                return b;

            }
            set
            {
                this.WriteViewState("PersistScrollPosition", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Gets or sets the type of scroll bars to display for the splitter pane.
        /// Default value: Auto.
        /// </summary>
        [DefaultValue(ScrollBars.Auto)]
        [Description("Gets or sets the type of scroll bars to display for the splitter pane.")]
        public ScrollBars ScrollBars
        {
            get
            {
                return (ScrollBars)this.ReadViewState("ScrollBars", 0);
            }
            set
            {
                this.WriteViewState("ScrollBars", (int)value);
            }
        }
        #endregion

        #region Splitter reference

        /// <summary>
        /// Gets the splitter control for this splitter pane.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets the splitter control for this splitter pane.")]
        public Splitter Splitter
        {
            get { return Parent as Splitter; }
        }
        #endregion

        #region Client arguments

        internal object[] GetClientArgs()
        {
            object[] args = new string[] {       ClientID.ToString()
                                            ,    MinWidth.ToString()
                                            ,    MinHeight.ToString()
                                            ,    MaxWidth.ToString()
                                            ,    MaxHeight.ToString()
                                            ,    ((int)State).ToString()
                                            ,    null
                                            ,    InitialSize > 0 ? 
                                                    InitialSize.ToString() : null
                                            ,    PersistScrollPosition ? "1" : "0"
                                            ,    ((int)ScrollBars).ToString()
                                            ,    this._inputWidth.ToString()
                                            ,    this._inputHeight.ToString()};
            return args;
        }
        #endregion
        
        #region Control methods
        /// <summary>
        /// Adds HTML attributes and styles that need to be rendered.
        /// </summary>
        /// <param name="writer">An <see cref="HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (this.ID == null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
            base.AddAttributesToRender(writer);
        }

        /// <summary>
        /// Outputs control content to a provided HtmlTextWriter output stream.
        /// </summary>
        /// <param name="writer">An <see cref="HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (this.Splitter == null)
            {
                throw new Exception(string.Format(
                     "SplitterPane '{0}' must be placed inside a " +
                     "Splitter control.", this.ID));
            }

            StringBuilder sb = new StringBuilder();
            StringWriter stringWriter = new StringWriter(sb);
            HtmlTextWriter htw = new HtmlTextWriter(stringWriter);

            this.AddAttributesToRender(htw);
            htw.RenderBeginTag(HtmlTextWriterTag.Div);
            this.RenderContents(htw);
            
            htw.RenderEndTag();
            htw.Flush();

            stringWriter.Flush();
            writer.Write(sb.ToString());
        }
        #endregion

        void ISplitterPane.SetSize(int width, int height)
        {
            _inputWidth = width;
            _inputHeight = height;
        }

        void ISplitterPane.SetState(SplitterPaneState state)
        {
            _state = state;
        }
    }
}

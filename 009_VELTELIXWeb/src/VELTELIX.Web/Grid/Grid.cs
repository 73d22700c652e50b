using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// A data grid: columns (GridColumn and its kinds), items bound from a data source, paging, sorting and
    /// editing. Its renderer (App.Internal.GridRenderer) writes the items and their values into hidden fields;
    /// the client script posts the changes (edited cells, deleted rows, sort, page) back, the renderer applies
    /// them to the items and queues the item events this control raises on the postback.
    /// </summary>
    [ToolboxData("<{0}:Grid runat=\"server\"></{0}:Grid>")]
    [DefaultEvent("ItemCommand")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [Designer(typeof(GridDesigner))]
    public partial class Grid : WebControl, IGridRenderer, IPostBackEventHandler, INamingContainer
    {
        private enum GridSlot : int
        {
            AllowPaging = 0,
            AllowNewItem = 1,
            ColumnHeaderVisible = 2,
            GroupBoxVisible = 3,
            GoToBoxVisible = 4,
            ShowRowNumbers = 5,
            PageSize = 6,
            CurrentPageIndex = 7,
            RecordCountValue = 8,
            PagerSize = 9,
            ItemHeight = 10,
            FixedTopItemCount = 11,
            FixedBottomItemCount = 12,
            FixedTopItemHeight = 13,
            FixedBottomItemHeight = 14,
            FixedColumnCount = 15,
            ColumnHeaderHeight = 16,
            ColumnHeaderDividerOffset = 17,
            ColumnHeaderSortImageOffset = 18,
            GroupBoxHeight = 19,
            EditItemIndex = 20,
            EditCellIndex = 21,
            SelectedItemIndex = 22,
            SelectedCellIndex = 23,
            GridLines = 24,
            ScrollBars = 25,
            RunningMode = 26,
            GroupBoxAlign = 27,
            ItemCountPolicy = 28,
            GridLineColor = 29,
            DataKeyField = 30,
            ColumnHeaderAscImage = 31,
            ColumnHeaderDescImage = 32,
            ColumnHeaderDividerImage = 33,
            GroupBoxText = 34,
            GoToLabelText = 35,
            GoToButtonText = 36,
            PageButtonFormat = 37,
            CurrentPageButtonFormat = 38,
            FirstPageButtonHtml = 39,
            PrevPageButtonHtml = 40,
            NextPageButtonHtml = 41,
            LastPageButtonHtml = 42,
            SlotCount = 43
        }

        private static readonly object ItemCommandKey = new object();
        private static readonly object ItemChangedKey = new object();
        private static readonly object ItemAddedKey = new object();
        private static readonly object ItemDeletedKey = new object();
        private static readonly object ColumnSortKey = new object();
        private static readonly object PageIndexChangedKey = new object();

        private PairedStateNode stateNode;
        private ElementStyle[] styles = new ElementStyle[8];
        private GridColumnCollection columns;
        private GridColumnCollection columnTemplates;
        private GridItemCollection items;
        private GridItemStyleSetCollection itemStyles;
        private ClientTemplate pagerLabelTemplate;
        private ITemplate pagerTemplate;
        private NamingContainerControl pager;
        private NamingContainerControl emptyGrid;
        private ArrayList boundData;
        private string[] pagerHeaders;
        private Hashtable colSpans;
        private Hashtable columnContainers;
        private GridCommandEventArgs pendingCommand;
        private bool pageChanged;
        internal int _first_column_index_in_collection;

        public Grid()
            : base(HtmlTextWriterTag.Div, typeof(INavigationRenderer))
        {
            stateNode = new PairedStateNode(base.GetPart(), 0, (int)GridSlot.SlotCount);
            columns = new GridColumnCollection(this, false);
            columnTemplates = new GridColumnCollection(this, true);
            items = new GridItemCollection(this);
            itemStyles = new GridItemStyleSetCollection(this);
        }

        private SerializableStateBag ReadState()
        {
            return stateNode.State;
        }

        private SerializableStateBag WriteState()
        {
            return stateNode.EnsuredState;
        }

        protected override PairedStateNode GetPart()
        {
            return stateNode;
        }

        internal new IStyledRenderer GetLifecycle()
        {
            return base.GetLifecycle();
        }

        internal GridRenderer GetRenderer()
        {
            return (GridRenderer)GetState();
        }

        private ElementStyle GetStyle(int index)
        {
            if (styles[index] == null)
                styles[index] = new ElementStyle(this);
            return styles[index];
        }

        [Category("Behavior")]
        [Description("Gets or sets whether the grid shows its items page by page.")]
        [DefaultValue(false)]
        public bool AllowPaging
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.AllowPaging, 0) != 0; }
            set { WriteState().SetInt((int)GridSlot.AllowPaging, value ? 1 : 0, 0); }
        }

        [Category("Behavior")]
        [Description("Gets or sets whether the grid shows a row for a new item.")]
        [DefaultValue(false)]
        public bool AllowNewItem
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.AllowNewItem, 0) != 0; }
            set { WriteState().SetInt((int)GridSlot.AllowNewItem, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the column headers show.")]
        [DefaultValue(true)]
        public bool ColumnHeaderVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ColumnHeaderVisible, 1) != 0; }
            set { WriteState().SetInt((int)GridSlot.ColumnHeaderVisible, value ? 1 : 0, 1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the group box shows.")]
        [DefaultValue(false)]
        public bool GroupBoxVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.GroupBoxVisible, 0) != 0; }
            set { WriteState().SetInt((int)GridSlot.GroupBoxVisible, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether the pager shows the go-to box.")]
        [DefaultValue(false)]
        public bool GoToBoxVisible
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.GoToBoxVisible, 0) != 0; }
            set { WriteState().SetInt((int)GridSlot.GoToBoxVisible, value ? 1 : 0, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets whether a row number column shows.")]
        [DefaultValue(false)]
        public bool ShowRowNumbers
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ShowRowNumbers, 0) != 0; }
            set { WriteState().SetInt((int)GridSlot.ShowRowNumbers, value ? 1 : 0, 0); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the number of items on a page.")]
        [DefaultValue(20)]
        public int PageSize
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.PageSize, 20); }
            set { WriteState().SetInt((int)GridSlot.PageSize, value, 20); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the number of page buttons the pager shows.")]
        [DefaultValue(10)]
        public int PagerSize
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.PagerSize, 10); }
            set { WriteState().SetInt((int)GridSlot.PagerSize, value, 10); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of an item in pixels.")]
        [DefaultValue(20)]
        public int ItemHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ItemHeight, 20); }
            set { WriteState().SetInt((int)GridSlot.ItemHeight, value, 20); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the number of items fixed at the top.")]
        [DefaultValue(0)]
        public int FixedTopItemCount
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.FixedTopItemCount, 0); }
            set { WriteState().SetInt((int)GridSlot.FixedTopItemCount, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the number of items fixed at the bottom.")]
        [DefaultValue(0)]
        public int FixedBottomItemCount
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.FixedBottomItemCount, 0); }
            set { WriteState().SetInt((int)GridSlot.FixedBottomItemCount, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of the items fixed at the top (0: ItemHeight).")]
        [DefaultValue(0)]
        public int FixedTopItemHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.FixedTopItemHeight, 0); }
            set { WriteState().SetInt((int)GridSlot.FixedTopItemHeight, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of the items fixed at the bottom (0: ItemHeight).")]
        [DefaultValue(0)]
        public int FixedBottomItemHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.FixedBottomItemHeight, 0); }
            set { WriteState().SetInt((int)GridSlot.FixedBottomItemHeight, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the number of columns that do not scroll.")]
        [DefaultValue(0)]
        public int FixedColumnCount
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.FixedColumnCount, 0); }
            set { WriteState().SetInt((int)GridSlot.FixedColumnCount, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of the column headers in pixels.")]
        [DefaultValue(22)]
        public int ColumnHeaderHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ColumnHeaderHeight, 22); }
            set { WriteState().SetInt((int)GridSlot.ColumnHeaderHeight, value, 22); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the offset of the column divider image.")]
        [DefaultValue(0)]
        public int ColumnHeaderDividerOffset
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ColumnHeaderDividerOffset, 0); }
            set { WriteState().SetInt((int)GridSlot.ColumnHeaderDividerOffset, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the offset of the sort image.")]
        [DefaultValue(0)]
        public int ColumnHeaderSortImageOffset
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ColumnHeaderSortImageOffset, 0); }
            set { WriteState().SetInt((int)GridSlot.ColumnHeaderSortImageOffset, value, 0); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the height of the group box.")]
        [DefaultValue(28)]
        public int GroupBoxHeight
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.GroupBoxHeight, 28); }
            set { WriteState().SetInt((int)GridSlot.GroupBoxHeight, value, 28); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the index of the item in edit mode.")]
        [DefaultValue(-1)]
        public int EditItemIndex
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.EditItemIndex, -1); }
            set { WriteState().SetInt((int)GridSlot.EditItemIndex, value, -1); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the index of the cell in edit mode.")]
        [DefaultValue(-1)]
        public int EditCellIndex
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.EditCellIndex, -1); }
            set { WriteState().SetInt((int)GridSlot.EditCellIndex, value, -1); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the index of the selected item.")]
        [DefaultValue(-1)]
        public int SelectedItemIndex
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.SelectedItemIndex, -1); }
            set { WriteState().SetInt((int)GridSlot.SelectedItemIndex, value, -1); }
        }

        [Category("Behavior")]
        [Description("Gets or sets the index of the selected cell.")]
        [DefaultValue(-1)]
        public int SelectedCellIndex
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.SelectedCellIndex, -1); }
            set { WriteState().SetInt((int)GridSlot.SelectedCellIndex, value, -1); }
        }

        [Category("Appearance")]
        [Description("Gets or sets which grid lines show.")]
        public GridLines GridLines
        {
            get { return (GridLines)SerializableStateBag.GetInt(ReadState(), (int)GridSlot.GridLines, (int)GridLines.None); }
            set { WriteState().SetInt((int)GridSlot.GridLines, (int)value, (int)GridLines.None); }
        }

        [Category("Appearance")]
        [Description("Gets or sets which scroll bars the grid shows.")]
        public VELTELIX.Web.ScrollBars ScrollBars
        {
            get { return (VELTELIX.Web.ScrollBars)SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ScrollBars, (int)VELTELIX.Web.ScrollBars.Auto); }
            set { WriteState().SetInt((int)GridSlot.ScrollBars, (int)value, (int)VELTELIX.Web.ScrollBars.Auto); }
        }

        [Category("Behavior")]
        [Description("Gets or sets where paging, sorting and editing take effect (Server: on the postback).")]
        public RunningMode RunningMode
        {
            get { return (RunningMode)SerializableStateBag.GetInt(ReadState(), (int)GridSlot.RunningMode, (int)RunningMode.Server); }
            set { WriteState().SetInt((int)GridSlot.RunningMode, (int)value, (int)RunningMode.Server); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the alignment of the group box text.")]
        public HorizontalAlign GroupBoxAlign
        {
            get { return (HorizontalAlign)SerializableStateBag.GetInt(ReadState(), (int)GridSlot.GroupBoxAlign, (int)HorizontalAlign.Left); }
            set { WriteState().SetInt((int)GridSlot.GroupBoxAlign, (int)value, (int)HorizontalAlign.Left); }
        }

        [Category("Behavior")]
        [Description("Gets or sets how blank rows fill the height of the grid.")]
        public Kind ItemCountPolicy
        {
            get { return (Kind)SerializableStateBag.GetInt(ReadState(), (int)GridSlot.ItemCountPolicy, (int)Kind.None); }
            set { WriteState().SetInt((int)GridSlot.ItemCountPolicy, (int)value, (int)Kind.None); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the color of the grid lines.")]
        public Color GridLineColor
        {
            get { return SerializableStateBag.GetValue<Color>(ReadState(), (int)GridSlot.GridLineColor, Color.Empty); }
            set { WriteState().SetOrClear((int)GridSlot.GridLineColor, value, Color.Empty); }
        }

        [Category("Data")]
        [Description("Gets or sets the data field whose value becomes the item's Key.")]
        [DefaultValue(null)]
        public string DataKeyField
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.DataKeyField, null); }
            set { WriteState().SetString((int)GridSlot.DataKeyField, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of an ascending sorted column.")]
        [DefaultValue(null)]
        public string ColumnHeaderAscImage
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.ColumnHeaderAscImage, null); }
            set { WriteState().SetString((int)GridSlot.ColumnHeaderAscImage, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image of a descending sorted column.")]
        [DefaultValue(null)]
        public string ColumnHeaderDescImage
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.ColumnHeaderDescImage, null); }
            set { WriteState().SetString((int)GridSlot.ColumnHeaderDescImage, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the image between column headers.")]
        [DefaultValue(null)]
        public string ColumnHeaderDividerImage
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.ColumnHeaderDividerImage, null); }
            set { WriteState().SetString((int)GridSlot.ColumnHeaderDividerImage, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the text of the group box.")]
        [DefaultValue(null)]
        public string GroupBoxText
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.GroupBoxText, null); }
            set { WriteState().SetString((int)GridSlot.GroupBoxText, value, null); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the label of the go-to box.")]
        [DefaultValue("Go to page:")]
        public string GoToLabelText
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.GoToLabelText, "Go to page:"); }
            set { WriteState().SetString((int)GridSlot.GoToLabelText, value, "Go to page:"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the text of the go-to button.")]
        [DefaultValue("Go")]
        public string GoToButtonText
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.GoToButtonText, "Go"); }
            set { WriteState().SetString((int)GridSlot.GoToButtonText, value, "Go"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the format of a page button.")]
        [DefaultValue("{0}")]
        public string PageButtonFormat
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.PageButtonFormat, "{0}"); }
            set { WriteState().SetString((int)GridSlot.PageButtonFormat, value, "{0}"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the format of the current page button.")]
        [DefaultValue("[{0}]")]
        public string CurrentPageButtonFormat
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.CurrentPageButtonFormat, "[{0}]"); }
            set { WriteState().SetString((int)GridSlot.CurrentPageButtonFormat, value, "[{0}]"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the first page button.")]
        [DefaultValue("|&lt;")]
        public string FirstPageButtonHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.FirstPageButtonHtml, "|&lt;"); }
            set { WriteState().SetString((int)GridSlot.FirstPageButtonHtml, value, "|&lt;"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the previous page button.")]
        [DefaultValue("&lt;")]
        public string PrevPageButtonHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.PrevPageButtonHtml, "&lt;"); }
            set { WriteState().SetString((int)GridSlot.PrevPageButtonHtml, value, "&lt;"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the next page button.")]
        [DefaultValue("&gt;")]
        public string NextPageButtonHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.NextPageButtonHtml, "&gt;"); }
            set { WriteState().SetString((int)GridSlot.NextPageButtonHtml, value, "&gt;"); }
        }

        [Category("Appearance")]
        [Description("Gets or sets the HTML of the last page button.")]
        [DefaultValue("&gt;|")]
        public string LastPageButtonHtml
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)GridSlot.LastPageButtonHtml, "&gt;|"); }
            set { WriteState().SetString((int)GridSlot.LastPageButtonHtml, value, "&gt;|"); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle ColumnHeaderStyle
        {
            get { return GetStyle(0); }
            set { GetStyle(0).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle ColumnHeaderHoverStyle
        {
            get { return GetStyle(1); }
            set { GetStyle(1).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle ContentPaneStyle
        {
            get { return GetStyle(2); }
            set { GetStyle(2).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle FooterStyle
        {
            get { return GetStyle(3); }
            set { GetStyle(3).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle FixedTopItemStyle
        {
            get { return GetStyle(4); }
            set { GetStyle(4).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle FixedBottomItemStyle
        {
            get { return GetStyle(5); }
            set { GetStyle(5).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle GoToBoxStyle
        {
            get { return GetStyle(6); }
            set { GetStyle(6).Assign(value); }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle GroupBoxStyle
        {
            get { return GetStyle(7); }
            set { GetStyle(7).Assign(value); }
        }

        [Category("Data")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets the columns of the grid.")]
        public GridColumnCollection Columns
        {
            get { return columns; }
        }

        [Category("Data")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets the column templates (the kinds of columns the designer offers).")]
        public GridColumnCollection ColumnTemplates
        {
            get { return columnTemplates; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets the items of the grid (the current page's when the grid pages on the server).")]
        public GridItemCollection Items
        {
            get { return items; }
        }

        [Category("Appearance - Styles")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets the style sets of the items.")]
        public GridItemStyleSetCollection ItemStyles
        {
            get { return itemStyles; }
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets or sets the template of the pager's label.")]
        public ClientTemplate PagerLabelTemplate
        {
            get { return pagerLabelTemplate; }
            set { pagerLabelTemplate = value; }
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Gets or sets the template of the pager.")]
        public ITemplate PagerTemplate
        {
            get { return pagerTemplate; }
            set { pagerTemplate = value; }
        }

        internal ITemplate ycws
        {
            get { return pagerTemplate; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets the data source (a DataTable, DataView or any IEnumerable) the items are bound from.")]
        public object DataSource { get; set; }

        [Browsable(false)]
        [Description("Gets or sets the zero based index of the current page.")]
        public int CurrentPage
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)GridSlot.CurrentPageIndex, 0); }
            set
            {
                int page = Math.Max(0, value);
                if (page == CurrentPage)
                    return;
                WriteState().SetInt((int)GridSlot.CurrentPageIndex, page, 0);
                pageChanged = true;
            }
        }

        [Browsable(false)]
        [Description("Gets or sets the total number of records (all pages).")]
        public int RecordCount
        {
            get
            {
                int count = SerializableStateBag.GetInt(ReadState(), (int)GridSlot.RecordCountValue, -1);
                return count >= 0 ? count : items.Count;
            }
            set { WriteState().SetInt((int)GridSlot.RecordCountValue, value, -1); }
        }

        [Browsable(false)]
        [Description("Gets the number of pages.")]
        public int TotalPages
        {
            get
            {
                if (!AllowPaging || PageSize <= 0)
                    return 1;
                return Math.Max(1, (RecordCount + PageSize - 1) / PageSize);
            }
        }

        /// <summary>Occurs when a ButtonColumn's button is clicked.</summary>
        public event GridCommandEventHandler ItemCommand { add { Events.AddHandler(ItemCommandKey, value); } remove { Events.RemoveHandler(ItemCommandKey, value); } }

        /// <summary>Occurs on the postback for every item whose cells were edited on the client.</summary>
        public event GridItemEventHandler ItemChanged { add { Events.AddHandler(ItemChangedKey, value); } remove { Events.RemoveHandler(ItemChangedKey, value); } }

        /// <summary>Occurs on the postback for every item added on the client.</summary>
        public event GridItemEventHandler ItemAdded { add { Events.AddHandler(ItemAddedKey, value); } remove { Events.RemoveHandler(ItemAddedKey, value); } }

        /// <summary>Occurs on the postback for every item deleted on the client.</summary>
        public event GridItemEventHandler ItemDeleted { add { Events.AddHandler(ItemDeletedKey, value); } remove { Events.RemoveHandler(ItemDeletedKey, value); } }

        /// <summary>Occurs on the postback when a column was sorted on the client.</summary>
        public event GridColumnEventHandler ColumnSort { add { Events.AddHandler(ColumnSortKey, value); } remove { Events.RemoveHandler(ColumnSortKey, value); } }

        /// <summary>Occurs on the postback when the client switched to another page.</summary>
        public event EventHandler PageIndexChanged { add { Events.AddHandler(PageIndexChangedKey, value); } remove { Events.RemoveHandler(PageIndexChangedKey, value); } }

        /// <summary>The client function the command links of the columns and the pager buttons call (see Grid.js).</summary>
        internal static string FindScriptHandleToCall(bool newClientScriptSystem)
        {
            return ScriptLibrary.GetFunctionSymbol("_fx_eo_Grid_Dispatcher");
        }

        internal bool UseNewClientScriptSystem()
        {
            return true;
        }

        /// <summary>
        /// Copies another grid's settings (the designer's builder and the grid presets): its appearance and behaviour
        /// settings, styles, item style sets and column templates; copyAll also takes its columns and its paging and
        /// selection state, copyItems its items.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CopyFromEx(Grid source, bool copyAll, bool copyItems)
        {
            SerializableStateBag sourceState = source.ReadState();
            int[] stateSlots = { (int)GridSlot.CurrentPageIndex, (int)GridSlot.RecordCountValue, (int)GridSlot.EditItemIndex,
                (int)GridSlot.EditCellIndex, (int)GridSlot.SelectedItemIndex, (int)GridSlot.SelectedCellIndex };
            for (int i = 0; sourceState != null && i < (int)GridSlot.SlotCount; i++)
            {
                if (copyAll || Array.IndexOf(stateSlots, i) < 0)
                    WriteState()[i] = sourceState[i];
            }
            for (int i = 0; i < styles.Length; i++)
            {
                if (source.styles[i] != null)
                    GetStyle(i).Assign(source.styles[i]);
            }
            source.itemStyles.CopyItemsTo(itemStyles);
            CopyColumns(source.columnTemplates, columnTemplates);
            if (copyAll)
                CopyColumns(source.columns, columns);
            if (copyItems)
            {
                items.Clear();
                foreach (GridItem item in source.items)
                    items.Add(new GridItem(this, -1, (object[])item.values.Clone(), item.styleSetIds == null ? new string[columns.Count] : (string[])item.styleSetIds.Clone(), null));
            }
        }

        private static void CopyColumns(GridColumnCollection from, GridColumnCollection to)
        {
            to.Clear();
            foreach (GridColumn column in from)
            {
                GridColumn copy = (GridColumn)Activator.CreateInstance(column.GetType());
                GridColumn.CopyFrom(copy, column);
                to.Add(copy);
            }
        }

        #region Data binding

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            boundData = ReadDataSource();
            CreateItems();
        }

        private ArrayList ReadDataSource()
        {
            ArrayList data = new ArrayList();
            object source = DataSource;
            if (source is DataSet && ((DataSet)source).Tables.Count > 0)
                source = ((DataSet)source).Tables[0];
            if (source is DataTable)
                source = ((DataTable)source).DefaultView;
            if (source is IListSource)
                source = ((IListSource)source).GetList();
            if (source is IEnumerable)
            {
                foreach (object item in (IEnumerable)source)
                    data.Add(item);
            }
            return data;
        }

        /// <summary>
        /// Creates the items of the current page (all items without paging, or when the grid pages in the browser:
        /// RunningMode Client) from the bound data.
        /// </summary>
        private void CreateItems()
        {
            SortBoundData();
            if (SerializableStateBag.GetInt(ReadState(), (int)GridSlot.RecordCountValue, -1) < 0 || boundData.Count > 0)
                RecordCount = boundData.Count;
            int start = 0, count = boundData.Count;
            if (AllowPaging && PageSize > 0 && RunningMode != RunningMode.Client)
            {
                if (CurrentPage >= TotalPages)
                    WriteState().SetInt((int)GridSlot.CurrentPageIndex, TotalPages - 1, 0);
                start = CurrentPage * PageSize;
                count = Math.Max(0, Math.Min(PageSize, boundData.Count - start));
            }
            items.Clear();
            for (int i = 0; i < count; i++)
            {
                object dataItem = boundData[start + i];
                object[] values = new object[columns.Count + 3];
                values[0] = StringHelpers.IsNonEmpty(DataKeyField) && dataItem != null ? DataBinder.Eval(dataItem, DataKeyField) : (object)(start + i);
                for (int col = 0; col < columns.Count; col++)
                {
                    string field = columns[col].DataField;
                    if (dataItem != null && StringHelpers.IsNonEmpty(field))
                        values[col + 3] = DataBinder.Eval(dataItem, field);
                }
                items.Add(new GridItem(this, -1, values, new string[columns.Count], null));
            }
        }

        /// <summary>
        /// Sorts the bound data by the column the client sorted (its SortOrder), before the page is cut; a column
        /// sorted now takes the sort over from the one sorted before.
        /// </summary>
        private void SortBoundData()
        {
            foreach (GridColumn sorted in columns)
            {
                if (!sorted.DataSorted)
                    continue;
                foreach (GridColumn column in columns)
                {
                    if (column != sorted)
                        column.SortOrder = SortOrder.None;
                }
            }
            foreach (GridColumn column in columns)
            {
                if (column.SortOrder != SortOrder.None && StringHelpers.IsNonEmpty(column.DataField))
                {
                    string field = column.DataField;
                    int sign = column.SortOrder == SortOrder.Descending ? -1 : 1;
                    object[] keys = new object[boundData.Count];
                    object[] rows = boundData.ToArray();
                    for (int i = 0; i < rows.Length; i++)
                        keys[i] = rows[i] == null ? null : DataBinder.Eval(rows[i], field);
                    int[] order = new int[rows.Length];
                    for (int i = 0; i < order.Length; i++)
                        order[i] = i;
                    Array.Sort(order, delegate (int a, int b)
                    {
                        int result = Comparer.Default.Compare(keys[a] is DBNull ? null : keys[a], keys[b] is DBNull ? null : keys[b]);
                        return result != 0 ? sign * result : a - b;
                    });
                    boundData.Clear();
                    foreach (int i in order)
                        boundData.Add(rows[i]);
                    return;
                }
            }
        }

        #endregion

        #region Columns, items and cells

        internal void OnColumnAdded(GridColumn column)
        {
            int index = columns.IndexOf(column);
            foreach (GridItem item in items)
            {
                if (item.values != null && item.values.Length < columns.Count + 3)
                {
                    ArrayList values = new ArrayList(item.values);
                    values.Insert(Math.Min(index + 3, values.Count), null);
                    item.values = values.ToArray();
                }
            }
        }

        internal void ResetColumnData(int index)
        {
            foreach (GridItem item in items)
            {
                if (item.values != null && index + 3 < item.values.Length)
                    item.values[index + 3] = null;
            }
        }

        internal void OnColumnRemoved(int index)
        {
            foreach (GridItem item in items)
            {
                if (item.values != null && item.values.Length > columns.Count + 3)
                {
                    object[] values = new object[columns.Count + 3];
                    int at = index >= 0 && index <= columns.Count ? index + 3 : values.Length;
                    Array.Copy(item.values, values, at);
                    Array.Copy(item.values, at + 1, values, at, values.Length - at);
                    item.values = values;
                }
            }
        }

        /// <summary>Items were added, removed or moved: cell spans kept by position no longer apply.</summary>
        internal void OnItemsChanged()
        {
            colSpans = null;
        }

        internal int GetCellColSpan(GridCell cell)
        {
            if (colSpans == null)
                return 1;
            object span = colSpans[cell.OwnerItem.Index + ":" + cell.Column.Index];
            return span == null ? 1 : (int)span;
        }

        internal void SetCellColSpan(GridCell cell, int span)
        {
            if (colSpans == null)
                colSpans = new Hashtable();
            colSpans[cell.OwnerItem.Index + ":" + cell.Column.Index] = span;
        }

        /// <summary>The container control of a column's template content (CustomColumn), created on first use.</summary>
        internal object FindChildObject(GridColumn column)
        {
            if (columnContainers == null)
                columnContainers = new Hashtable();
            GridColumn.ColumnContainer container = (GridColumn.ColumnContainer)columnContainers[column];
            if (container == null)
            {
                container = new GridColumn.ColumnContainer(column);
                columnContainers[column] = container;
                Controls.Add(container);
            }
            return container;
        }

        internal void ApplyCellRelatedStyleShortcut(SerializableStateBag styles, int index, string cssBlock)
        {
            ApplyElementStyle(styles, index, cssBlock);
        }

        internal void ClearCellRelatedStyleShortcutSettingsFor(SerializableStateBag styles, int index)
        {
            StateNode.ResolveEntry(styles, index);
        }

        internal void RefreshElementStyle(SerializableStateBag styles, int index)
        {
            ApplyStyleAt(styles, index);
        }

        #endregion

        #region IGridRenderer (what the renderer asks of the grid)

        private int blankRowCount;
        private int estimatedRowCount;
        private int contextRow = -1, contextColumn = -1;

        void IGridRenderer.Refresh()
        {
            if (pager == null)
            {
                pager = new NamingContainerControl();
                pager.ID = "pager";
                Controls.Add(pager);
            }
            if (emptyGrid == null)
            {
                emptyGrid = new NamingContainerControl();
                emptyGrid.ID = "empty";
                Controls.Add(emptyGrid);
            }
        }

        void IGridRenderer.SetPageSize(int pageSize)
        {
            blankRowCount = pageSize;
        }

        void IGridRenderer.SetPageIndex(int pageIndex)
        {
            estimatedRowCount = pageIndex;
        }

        int IGridRenderer.PageIndex
        {
            get { return _first_column_index_in_collection; }
            set { _first_column_index_in_collection = value; }
        }

        void IGridRenderer.RenderCell(HtmlTextWriter writer, GridColumn column, GridItem item)
        {
            column.RenderCell(writer, item);
        }

        System.Web.UI.Control IGridRenderer.GetHeaderControl()
        {
            ((IGridRenderer)this).Refresh();
            return pager;
        }

        System.Web.UI.Control IGridRenderer.GetFooterControl()
        {
            ((IGridRenderer)this).Refresh();
            return emptyGrid;
        }

        void IGridRenderer.SetHeaders(string[] headers)
        {
            pagerHeaders = headers;
        }

        void IGridRenderer.GetItemValues(GridItem item, out object[] values, out string[] texts)
        {
            values = item.values;
            texts = item.styleSetIds;
        }

        void IGridRenderer.SetColumns(GridColumn[] newOrder)
        {
            columns.Clear();
            foreach (GridColumn column in newOrder)
                columns.Add(column);
        }

        void IGridRenderer.SetItemValues(GridItem item, object[] values, string[] texts, bool[] changed)
        {
            item.values = values;
            item.styleSetIds = texts;
            item.flags = changed;
        }

        /// <summary>Rows the client added: the posted model has more rows than the grid has items.</summary>
        void IGridRenderer.SetRowCount(int rowCount)
        {
            for (int i = items.Count; i < rowCount; i++)
                items.Add(new GridItem(this, -1, new object[columns.Count + 3], new string[columns.Count], null));
        }

        void IGridRenderer.SetRange(int start, int count)
        {
            contextRow = start;
            contextColumn = count;
        }

        bool IGridRenderer.HasItems
        {
            get { return items.Count > 0; }
        }

        #endregion

        #region Postback and rendering

        protected override void OnPreRender(EventArgs e)
        {
            if (boundData != null)
            {
                boundData = ReadDataSource();
                CreateItems();
            }
            ((IGridRenderer)this).Refresh();
            ((INavigationRenderer)GetState()).SetSelected(pager, false);
            base.OnPreRender(e);
        }

        /// <summary>
        /// The grid's element carries what its client script needs of the columns: per column its kind (t: text box,
        /// e: edit command, d: delete command, b: button, c: check box, s: static), sort order, button texts and
        /// whether it sorts, as "kind|sortOrder|text1|text2|allowSort" joined by newlines; the running mode, the page,
        /// the page size and the pager's settings (the client pages in Client and Callback mode), whether a new item
        /// can be added, the client id of the grid's callback and, in FullRowMode, the selected item's style.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            System.Text.StringBuilder description = new System.Text.StringBuilder();
            foreach (GridColumn column in columns)
            {
                string kind = "s", text1 = null, text2 = null;
                if (column is TextBoxColumn) kind = "t";
                else if (column is EditCommandColumn) { kind = "e"; text1 = ((EditCommandColumn)column).EditText; text2 = ((EditCommandColumn)column).UpdateText; }
                else if (column is DeleteCommandColumn) { kind = "d"; text1 = ((DeleteCommandColumn)column).DeleteText; }
                else if (column is CheckBoxColumn) kind = "c";
                else if (column is ButtonColumn) { kind = "b"; text1 = ((ButtonColumn)column).ButtonText; text2 = ((ButtonColumn)column).CommandName; }
                if (description.Length > 0)
                    description.Append('\n');
                description.Append(kind + "|" + (int)column.SortOrder + "|" + text1 + "|" + text2 + "|" + (column.AllowSort ? "1" : ""));
            }
            writer.AddAttribute("data-eo-columns", description.ToString());
            writer.AddAttribute("data-eo-pages", TotalPages.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.AddAttribute("data-eo-uid", UniqueID);
            writer.AddAttribute("data-eo-mode", ((int)RunningMode).ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.AddAttribute("data-eo-page", CurrentPage.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (AllowPaging)
            {
                writer.AddAttribute("data-eo-pagesize", PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.AddAttribute("data-eo-pager", string.Join("\n", new string[] { PagerSize.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    PageButtonFormat, CurrentPageButtonFormat, FirstPageButtonHtml, PrevPageButtonHtml, NextPageButtonHtml, LastPageButtonHtml }));
            }
            if (AllowNewItem)
                writer.AddAttribute("data-eo-newitem", "1");
            if (FullRowMode)
                writer.AddAttribute("data-eo-fullrow", ItemStyles.Default.SelectedStyle.IsEmpty ? string.Empty : ItemStyles.Default.SelectedStyle.CssText);
            if (RunningMode == RunningMode.Callback)
                writer.AddAttribute("data-eo-callback", ((INavigationRenderer)GetState()).GetTemplateControl().ClientID);
        }

        protected override void RaiseServerEvent(string eventName, EventArgs eventArguments)
        {
            object key = null;
            switch (eventName)
            {
                case "Changed": key = ItemChangedKey; break;
                case "Added": key = ItemAddedKey; break;
                case "Deleted": key = ItemDeletedKey; break;
            }
            if (key != null)
            {
                GridItemEventHandler handler = (GridItemEventHandler)Events[key];
                if (handler != null)
                    handler(this, (GridItemEventArgs)eventArguments);
            }
        }

        /// <summary>
        /// On a postback that carries the grid's client state (its renderer applied it at load), the grid raises its
        /// events in the postback event phase (the page's RaisePostBackEvent with this grid).
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // RunningMode Callback: the grid pages, sorts and edits through its callback (its renderer's ActionCallback)
            if (RunningMode == RunningMode.Callback)
                ((INavigationRenderer)GetState()).GetTemplateControl();
            base.OnLoad(e);
            // only a posted state with changes (children): an empty one must not take the postback event of another control
            StateEntry posted = Page != null && Page.IsPostBack ? WebControlAdapter.FindPostedState(Page.Request.Form[WebControlAdapter.PostedStatesField], ClientID) : null;
            if (posted != null && posted.Children != null && posted.Children.Length > 0)
                Page.RegisterRequiresRaiseEvent(this);
        }

        /// <summary>The client posts back with "" (changes only) or "c:{item index}:{command name}" (a ButtonColumn).</summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == null && Page.Request.Form["__EVENTTARGET"] == UniqueID)
                eventArgument = Page.Request.Form["__EVENTARGUMENT"];
            RaiseAllServerEvents();
            foreach (GridColumn column in columns)
            {
                if (column.DataSorted)
                {
                    GridColumnEventHandler sortHandler = (GridColumnEventHandler)Events[ColumnSortKey];
                    if (sortHandler != null)
                        sortHandler(this, new GridColumnEventArgs(column));
                }
            }
            if (pageChanged)
            {
                pageChanged = false;
                EventHandler pageHandler = (EventHandler)Events[PageIndexChangedKey];
                if (pageHandler != null)
                    pageHandler(this, EventArgs.Empty);
            }
            if (eventArgument != null && eventArgument.StartsWith("c:"))
            {
                string[] parts = eventArgument.Split(new char[] { ':' }, 3);
                int index = int.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                GridItem item = index >= 0 && index < items.Count ? items[index] : null;
                GridCommandEventHandler commandHandler = (GridCommandEventHandler)Events[ItemCommandKey];
                if (commandHandler != null)
                    commandHandler(this, new GridCommandEventArgs(item, parts[2]));
            }
        }

        /// <summary>The columns' sort orders travel with the grid's view state (the columns come from the markup).</summary>
        protected override object SaveViewState()
        {
            int[] sortOrders = new int[columns.Count];
            for (int i = 0; i < sortOrders.Length; i++)
                sortOrders[i] = (int)columns[i].SortOrder;
            return new Pair(base.SaveViewState(), sortOrders);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = savedState as Pair;
            if (state == null || !(state.Second is int[]))
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(state.First);
            int[] sortOrders = (int[])state.Second;
            for (int i = 0; i < sortOrders.Length && i < columns.Count; i++)
                columns[i].SortOrder = (SortOrder)sortOrders[i];
        }

        protected internal override string GetFallbackContent()
        {
            return ((INavigationRenderer)GetState()).GetTagName7();
        }

        protected override void RenderBody(HtmlTextWriter writer)
        {
            GetLifecycle().RenderHeader(writer);
            RenderStyleSheet(writer);
            ((INavigationRenderer)GetState()).Render(writer);
            FireUnload(writer);
        }

        #endregion
    }
}

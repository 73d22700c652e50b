using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Collections;
using System.Drawing;

using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// Slide control slides big items left or right.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    [ToolboxData("<{0}:Slide runat=\"server\"></{0}:Slide>")]
    [System.Drawing.ToolboxBitmap(typeof(Slide), "Slide.bmp")]
    public class Slide : DataBoundControl, IPostBackEventHandler
    {
        private const int INTERVAL = 3000;
        private const int SMALLITEM_WIDTH = 100;
        private const int SMALLITEM_HEIGHT = 100;
        private const int BIGITEM_WIDTH = 400;
        private const int BIGITEM_HEIGHT = 200;
        private const string ITEM_NUMBER_FORMAT = "{cur_item} of {total_items}";
        private const string ITEM_NUMBER_RANGE_FORMAT = "{cur_first_item} - {cur_last_item} of {total_items}";

        private enum SlideSetting
        {
            MinKey = -7,
            NavPanelOnTop2 = -7,
            BigItemPanelStyle2 = -6,
            SmallItemPanelStyle2 = -5,
            NavPanelStyle2 = -4,
            ItemNumberStyle2 = -3,
            ScrollLeftImageUrl2 = -2,
            ScrollRightImageUrl2 = -1,
            BigItemWidth2 = 0,
            BigItemHeight2 = 1,
            SmallItemWidth2 = 2,
            SmallItemHeight2 = 3,
            ItemCount = 4,
            VisibleSmallItemCount2 = 5,
            SmallItemStyle2 = 6,
            SmallItemHoverStyle2 = 7,
            ItemNumberFormat2 = 8,
            ItemNumberRangeFormat2 = 9,
            IEEffect2 = 10,
            AutoStart2 = 11,
            AutoLoop2 = 12,
            Interval2 = 13,
            FirstItemIndex2 = 14,
            AutoPostBack5 = 15,
            ClientSideOnScroll2 = 16,
            MaxKey = 17,
        }

        private SerializableStateBag GetReadState() { return stateNode.State; }
        private SerializableStateBag GetWriteState() { return stateNode.EnsuredState; }


        private ITemplate bigItemTemplate;
        private ITemplate smallItemTemplate;

        private PairedStateNode stateNode; protected override PairedStateNode GetPart() { return stateNode; }

        public Slide()
            : base(HtmlTextWriterTag.Div, typeof(IBadgeRenderer))
        {
            stateNode = new PairedStateNode(base.GetPart(), (int)SlideSetting.MinKey, (int)SlideSetting.MaxKey);
            MarkStateChanged();
        }
        private IBadgeRenderer GetRenderer()
        {
            return (IBadgeRenderer)GetState();
        }

        private SlideItemCollection items = new SlideItemCollection();


        /// <summary>
        /// Gets or sets the number of visible small items.
        /// </summary>
        [DefaultValue(4)]
        [Description("Gets or sets the number of visible small items.")]
        public int VisibleSmallItemCount
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.VisibleSmallItemCount2, 4); }
            set
            {
                if (value < 1)
                    value = 1;
                GetWriteState().SetInt((int)SlideSetting.VisibleSmallItemCount2,  value, 4);
            }
        }
        /// <summary>
        /// Gets or sets the width of the small items in pixel.
        /// </summary>
        [DefaultValue(SMALLITEM_WIDTH)]
        [Description("Gets or sets the width of the small items in pixel.")]
        public int SmallItemWidth
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.SmallItemWidth2, SMALLITEM_WIDTH); }
            set { GetWriteState().SetInt((int)SlideSetting.SmallItemWidth2, value, SMALLITEM_WIDTH); }
        }

        /// <summary>
        /// Gets or sets the height of the small item in pixel.
        /// </summary>
        [DefaultValue(SMALLITEM_HEIGHT)]
        [Description("Gets or sets the height of the small item in pixel.")]
        public int SmallItemHeight
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.SmallItemHeight2, SMALLITEM_HEIGHT); }
            set { GetWriteState().SetInt((int)SlideSetting.SmallItemHeight2, value, SMALLITEM_HEIGHT); }
        }

        /// <summary>
        /// Gets or sets the width of the big item in pixel.
        /// </summary>
        [DefaultValue(BIGITEM_WIDTH)]
        [Description("Gets or sets the width of the big item in pixel.")]
        public int BigItemWidth
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.BigItemWidth2, BIGITEM_WIDTH); }
            set { GetWriteState().SetInt((int)SlideSetting.BigItemWidth2, value, BIGITEM_WIDTH); }
        }
        /// <summary>
        /// Gets or sets the height of the big item in pixel.
        /// </summary>
        [DefaultValue(BIGITEM_HEIGHT)]
        [Description("Gets or sets the height of the big item in pixel.")]
        public int BigItemHeight
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.BigItemHeight2, BIGITEM_HEIGHT); }
            set { GetWriteState().SetInt((int)SlideSetting.BigItemHeight2, value, BIGITEM_HEIGHT); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [TemplateContainer(typeof(SlideItem))]
        [Description("Gets or sets the big item template.")]
        public ITemplate BigItemTemplate
        {
            set
            {
                bigItemTemplate = value;
                this.ChildControlsCreated = false;
            }
            get { return bigItemTemplate; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [TemplateContainer(typeof(SlideItem))]
        [Description("Gets or sets the small item template.")]
        public ITemplate SmallItemTemplate
        {
            set
            {
                smallItemTemplate = value;
                this.ChildControlsCreated = false;
            }
            get { return smallItemTemplate; }
        }


        /// <summary>
        /// Gets or sets the style for small items.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the style for small items.")]
        public string SmallItemStyle
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.SmallItemStyle2, null); }
            set { GetWriteState()[(int)SlideSetting.SmallItemStyle2] = value; }
        }
        /// <summary>
        /// Gets or sets the style for small items when mouse is over the item.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the style for small items when mouse is over the item.")]
        public string SmallItemHoverStyle
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.SmallItemHoverStyle2, null); }
            set { GetWriteState()[(int)SlideSetting.SmallItemHoverStyle2] = value; }
        }
        /// <summary>
        /// Gets or sets the style for the big item section.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the style for the big item section.")]
        public string BigItemPanelStyle
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.BigItemPanelStyle2, null); }
            set { GetWriteState()[(int)SlideSetting.BigItemPanelStyle2] = value; }
        }
        /// <summary>
        /// Gets or sets the style for the small item section.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the style for the small item section.")]
        public string SmallItemPanelStyle
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.SmallItemPanelStyle2, null); }
            set { GetWriteState()[(int)SlideSetting.SmallItemPanelStyle2] = value; }
        }
        /// <summary>
        /// Gets or sets the style for the navigation panel.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the style for the navigation panel.")]
        public string NavPanelStyle
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.NavPanelStyle2, null); }
            set { GetWriteState()[(int)SlideSetting.NavPanelStyle2] = value; }
        }
        /// <summary>
        /// Gets or sets the text format if only one item is visible.
        /// </summary>
        [DefaultValue(ITEM_NUMBER_FORMAT)]
        [Description("Gets or sets the text format if only one item is visible.")]
        public string ItemNumberFormat
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.ItemNumberFormat2, ITEM_NUMBER_FORMAT); }
            set { GetWriteState().SetString((int)SlideSetting.ItemNumberFormat2, value, ITEM_NUMBER_FORMAT); }
        }
        /// <summary>
        /// Gets or sets the text format if multiple items are visible.
        /// </summary>
        [DefaultValue(ITEM_NUMBER_RANGE_FORMAT)]
        [Description("Gets or sets the text format if multiple items are visible.")]
        public string ItemNumberRangeFormat
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.ItemNumberRangeFormat2, ITEM_NUMBER_RANGE_FORMAT); }
            set { GetWriteState().SetString((int)SlideSetting.ItemNumberRangeFormat2, value, ITEM_NUMBER_RANGE_FORMAT); }
        }
        /// <summary>
        /// Gets or sets the style for item number text.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the style for item number text.")]
        public string ItemNumberStyle
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.ItemNumberStyle2, null); }
            set { GetWriteState()[(int)SlideSetting.ItemNumberStyle2] = value; }
        }
        /// <summary>
        /// Gets or sets the image Url for the left button.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image Url for the left button.")]
        public string ScrollLeftImageUrl
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.ScrollLeftImageUrl2, null); }
            set { GetWriteState()[(int)SlideSetting.ScrollLeftImageUrl2] = value; }
        }
        /// <summary>
        /// Gets or sets the image Url for the right button.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image Url for the right button.")]
        public string ScrollRightImageUrl
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.ScrollRightImageUrl2, null); }
            set { GetWriteState()[(int)SlideSetting.ScrollRightImageUrl2] = value; }
        }

        /// <summary>
        /// Gets or sets the IEEffect filter string that is applied during slide.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the IEEffect filter string that is applied during slide.")]
        public string IEEffect
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.IEEffect2, null); }
            set { GetWriteState()[(int)SlideSetting.IEEffect2] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically start the <see cref="Slide"/> as soon as page loads.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether to automatically start the Slide as soon as page loads.")]
        public bool AutoStart
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.AutoStart2, 0) != 0; }
            set { GetWriteState().SetInt((int)SlideSetting.AutoStart2, (value) ? 1:0, 0); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="Slide" /> control automatically loops back to the first item after it has reached the last item.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether the Slide control automatically loops back to the first item after it has reached the last item.")]
        public bool AutoLoop
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.AutoLoop2, 0) != 0; }
            set { GetWriteState().SetInt((int)SlideSetting.AutoLoop2, (value) ? 1:0, 0); }
        }
        /// <summary>
        /// Gets or sets the auto-slide interval in milliseconds.
        /// </summary>
        [DefaultValue(INTERVAL)]
        [Description("Gets or sets the auto-slide interval in milliseconds.")]
        public int Interval
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.Interval2, INTERVAL); }
            set
            {
                if (value < 0)
                    value = 0;
                GetWriteState().SetInt((int)SlideSetting.Interval2, value, INTERVAL);
            }
        }
        /// <summary>
        /// Gets or sets the first visible item index.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets the first visible item index.")]
        public int FirstItemIndex
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.FirstItemIndex2, 0); }
            set
            {
                if (value < 0)
                    value = 0;
                GetWriteState().SetInt((int)SlideSetting.FirstItemIndex2, value, 0);
            }
        }
        /// <summary>
        /// Gets or sets a value that indicates whether an automatic postback to the server occurs when the Slide control slides to a new item.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets a value that indicates whether an automatic postback to the server occurs when the Slide control slides to a new item.")]
        public bool AutoPostBack
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.AutoPostBack5, 0) != 0; }
            set { GetWriteState().SetInt((int)SlideSetting.AutoPostBack5, (value) ? 1:0, 0); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the navigation panel should be displayed at the top.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether the navigation panel should be displayed at the top.")]
        public bool NavPanelOnTop
        {
            get { return SerializableStateBag.GetInt(GetReadState(), (int)SlideSetting.NavPanelOnTop2, 0) != 0; }
            set { GetWriteState().SetInt((int)SlideSetting.NavPanelOnTop2, (value) ? 1:0, 0); }
        }
        /// <summary>
        /// Gets or sets the name of client side JavaScript function which is called when the <see cref="Slide" /> switches to another item.
        /// </summary>
        [Description("Gets or sets the name of client side JavaScript function which is called when the Slide switches to another item.")]
        [DefaultValue(null)]
        public string ClientSideOnScroll
        {
            get { return SerializableStateBag.GetString(GetReadState(), (int)SlideSetting.ClientSideOnScroll2); }
            set { GetWriteState()[(int)SlideSetting.ClientSideOnScroll2] = value; }
        }
        
        [Browsable(false)]
        public SlideItemCollection Items
        {
            get
            {
                EnsureChildControls();

                return this.items;
            }
        }

        private void ClearItems()
        {
            Controls.Clear();
            items.Clear();
        }

        protected override void OnAfterDataBind()
        {
            ClearItems();

            IEnumerable ds = null;
            if (!StringHelpers.IsNonEmpty(DataSourceID))
            {
                if (DataSource != null)
                {
                    if (DataSource is IListSource)
                        ds = ((IListSource)DataSource).GetList();
                    else
                        ds = DataSource as IEnumerable;
                }
            }
            else
            {
                System.Web.UI.Control list = FindDataSourceControl();
                if (list is IListSource)
                {
                    IListSource lsource = (IListSource)list;
                    IList l = lsource.GetList();
                    ds = l;
                }
            }

            if (ds != null)
                CreateItems(ds, true);
        }

        private object SavedItemCount
        {
            get
            {
                return ViewState["_item_count"];
            }
            set
            {
                ViewState["_item_count"] = value;
            }
        }
        protected override void CreateChildControls()
        {
            ClearItems();
            if (SavedItemCount != null)
            {
                int count = (int)SavedItemCount;
                if (count != -1)
                {
                    object[] dataItems = new object[count];
                    CreateItems(dataItems, false);
                }
            }
        }

        private void CreateItems(IEnumerable dataSource, bool dataBinding)
        {
            if (smallItemTemplate == null && bigItemTemplate == null)
                return;

            IEnumerator enumerator = dataSource.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    object o = enumerator.Current;
                    SlideItem v = new SlideItem(o, items.Count);
                    v.ApplyTemplates(bigItemTemplate, smallItemTemplate);
                    items.Add(v);
                    Controls.Add(v);

                    if (dataBinding)
                    {
                        v.DataBind();
                        if (itemDataBound != null)
                            itemDataBound(this, new SlideItemEventArgs(v));
                    }
                }
            }
            finally
            {
                if (enumerator is IDisposable)
                    ((IDisposable)enumerator).Dispose();
            }

            SavedItemCount = items.Count;
            if (FirstItemIndex >= items.Count)
                FirstItemIndex = items.Count - 1;
        }

        /// <summary>
        /// Occurs when data is bound to a <see cref="SlideItem"/>.
        /// </summary>
        public event SlideItemEventHandler ItemDataBound
        {
            add { itemDataBound = (SlideItemEventHandler)Delegate.Combine(itemDataBound, value); }
            remove { itemDataBound = (SlideItemEventHandler)Delegate.Remove(itemDataBound, value); }
        }
        private SlideItemEventHandler itemDataBound;

        private EventHandler scroll;

        protected override void RegisterClientState()
        {
            base.RegisterClientState();
            if (BigItemTemplate == null && SmallItemTemplate == null)
                throw new Exception("Either BigItemTemplate or SmallItemTemplate must be set.");

            string url = ScrollLeftImageUrl;
            if (!StringHelpers.IsNonEmpty(url))
                ScrollLeftImageUrl = GetRenderer().GetBadgeText(true);
            else
                ScrollLeftImageUrl = ResolveImagePath(url);
            url = ScrollRightImageUrl;
            if (!StringHelpers.IsNonEmpty(url))
                ScrollRightImageUrl = GetRenderer().GetBadgeText(false);
            else
                ScrollRightImageUrl = ResolveImagePath(url);

            //Save item count.
            GetWriteState()[(int)SlideSetting.ItemCount] = items.Count;
        }

        protected override void RenderBody(HtmlTextWriter writer)
        {
            UpdateDesignMode();
            GetRenderer().RenderHeader(writer);
            RenderStyleSheet(writer);

            if (!HasState())
                GetRenderer().Render(writer);

            FireUnload(writer);
        }

        /// <summary>
        /// Occurs when the Slide control slides to a new item.
        /// </summary>
        public event EventHandler Scroll
        {
            add { scroll = (EventHandler)Delegate.Combine(scroll, value); }
            remove { scroll = (EventHandler)Delegate.Remove(scroll, value); }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == "scroll")
            {
                if (scroll != null)
                    scroll(this, EventArgs.Empty);
            }
        }
    }

    #region Slide item

    /// <summary>
    /// Represents an item in <see cref="Slide" /> control.
    /// </summary>
    [ToolboxItem(false)]
    public class SlideItem : System.Web.UI.WebControls.WebControl, INamingContainer
    {
        internal SlideItem(object dataItem, int itemIndex)
        {
            this.dataItem = dataItem;
            this.itemIndex = itemIndex;

            bigItem = new System.Web.UI.Control();
            smallItem = new System.Web.UI.Control();

            Controls.Add(bigItem);
            Controls.Add(smallItem);
        }
        internal void ApplyTemplates(ITemplate bigItemTemplate, ITemplate smallItemTemplate)
        {
            if (bigItemTemplate != null)
                bigItemTemplate.InstantiateIn(bigItem);

            if (smallItemTemplate != null)
                smallItemTemplate.InstantiateIn(smallItem);
        }

        private object dataItem;
        private int itemIndex;

        /// <summary>
        /// Gets the item index within the <see cref="SlideItemCollection" />.
        /// </summary>
        public int ItemIndex { get { return itemIndex; } }

        /// <summary>
        /// Gets the data item that is bound to the Slide item.
        /// </summary>
        public object DataItem { get { return dataItem; } }

        private System.Web.UI.Control bigItem;
        private System.Web.UI.Control smallItem;

        /// <summary>
        /// The <see cref="Control" /> usually used with big item template. 
        /// If big item template is not set, this "control" can still be used with other tempaltes.
        /// </summary>
        public System.Web.UI.Control BigItem { get { return bigItem; } }
        /// <summary>
        /// The <see cref="Control" /> usually used with small item template. 
        /// If small item template is not set, this "control" can still be used with other tempaltes.
        /// </summary>
        public System.Web.UI.Control SmallItem { get { return smallItem; } }
    }

    /// <summary>
    /// ItemCollection class holds all items in Slide.
    /// </summary>
    public class SlideItemCollection : IList
    {
        private ArrayList items = new ArrayList();

        #region IList Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
        public int Add(SlideItem item)
        {
            return items.Add(item);
        }
        int IList.Add(object value)
        {
            return Add((SlideItem)value);
        }
        public void Clear()
        {
            items.Clear();
        }
        void IList.Clear()
        {
            Clear();
        }
        bool IList.Contains(object value)
        {
            return items.Contains(value);
        }
        int IList.IndexOf(object value)
        {
            return items.IndexOf(value);
        }
        public void Insert(int index, SlideItem value)
        {
            items.Insert(index, value);
        }
        void IList.Insert(int index, object value)
        {
            Insert(index, (SlideItem)value);
        }
        bool IList.IsFixedSize
        {
            get { return false; }
        }
        bool IList.IsReadOnly
        {
            get { return false; }
        }
        public void Remove(SlideItem item)
        {
            items.Remove(item);
        }
        void IList.Remove(object value)
        {
            Remove((SlideItem)value);
        }
        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }
        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }
        public SlideItem this[int index]
        {
            get
            {
                return (SlideItem)items[index];
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }
        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            items.CopyTo(array, index);
        }

        public int Count { get { return items.Count; } }
        int ICollection.Count
        {
            get { return Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return null; }
        }

        #endregion
    }

    /// <summary>
    /// Event argument used by the ItemDataBound event.
    /// </summary>
    public class SlideItemEventArgs : EventArgs
    {
        private SlideItem item;

        /// <summary>
        /// Gets the <see cref="SlideItem" />.
        /// </summary>
        public SlideItem Item { get { return item; } }

        internal SlideItemEventArgs(SlideItem item)
        {
            this.item = item;
        }
    }

    #endregion
}

using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// A tool bar: a row of buttons, separators, drop down buttons and custom items (its renderer is
    /// App.Internal.ToolBarRenderer, its skins App.Internal.ToolBarPresets). Clicking an item posts the page
    /// back with the item's index (ToolBar.js) and raises ItemClick.
    /// </summary>
    [ToolboxData("<{0}:ToolBar runat=\"server\"></{0}:ToolBar>")]
    [DefaultEvent("ItemClick")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [Designer(typeof(ToolBarDesigner))]
    public class ToolBar : WebControl, IPostBackEventHandler, IFinishable
    {
        private enum ToolBarSlot : int
        {
            BackgroundImage = 0,
            BackgroundImageLeft = 1,
            BackgroundImageRight = 2,
            SeparatorImage = 3,
            TextAlign = 4,
            AutoPostBack = 5,
            SlotCount = 6
        }

        private static readonly object ItemClickKey = new object();

        private PairedStateNode stateNode;
        private ElementStyle[] styles = new ElementStyle[3];
        private ToolBarItemCollection items;
        private ToolBarItemCollection itemTemplates;
        private bool isSkin;
        private string ownerClientId;

        public ToolBar()
            : base(HtmlTextWriterTag.Table, typeof(ITabRenderer))
        {
            stateNode = new PairedStateNode(base.GetPart(), 0, (int)ToolBarSlot.SlotCount);
            items = new ToolBarItemCollection(this);
            itemTemplates = new ToolBarItemCollection(this);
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

        private ElementStyle GetStyle(int index)
        {
            if (styles[index] == null)
                styles[index] = new ElementStyle(this);
            return styles[index];
        }

        private ToolBarRenderer GetRenderer()
        {
            return (ToolBarRenderer)GetState();
        }

        /// <summary>The items of the tool bar.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The items of the tool bar.")]
        public ToolBarItemCollection Items
        {
            get { return items; }
        }

        /// <summary>Items whose styles an item of the same Type takes when it has none of its own.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Items whose styles an item of the same Type takes when it has none of its own.")]
        public ToolBarItemCollection ItemTemplates
        {
            get { return itemTemplates; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Style of an item in its normal state.")]
        public ElementStyle NormalStyle
        {
            get { return GetStyle(0); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Style of an item under the mouse.")]
        public ElementStyle HoverStyle
        {
            get { return GetStyle(1); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Style of an item pressed or pushed.")]
        public ElementStyle DownStyle
        {
            get { return GetStyle(2); }
        }

        [DefaultValue(null)]
        [Description("Background image of the tool bar.")]
        public string BackgroundImage
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)ToolBarSlot.BackgroundImage); }
            set { WriteState()[(int)ToolBarSlot.BackgroundImage] = value; }
        }

        [DefaultValue(null)]
        [Description("Image at the left end of the tool bar.")]
        public string BackgroundImageLeft
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)ToolBarSlot.BackgroundImageLeft); }
            set { WriteState()[(int)ToolBarSlot.BackgroundImageLeft] = value; }
        }

        [DefaultValue(null)]
        [Description("Image at the right end of the tool bar.")]
        public string BackgroundImageRight
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)ToolBarSlot.BackgroundImageRight); }
            set { WriteState()[(int)ToolBarSlot.BackgroundImageRight] = value; }
        }

        [DefaultValue(null)]
        [Description("Image of a separator item.")]
        public string SeparatorImage
        {
            get { return SerializableStateBag.GetString(ReadState(), (int)ToolBarSlot.SeparatorImage); }
            set { WriteState()[(int)ToolBarSlot.SeparatorImage] = value; }
        }

        [DefaultValue(ToolBarItemTextAlign.NotSet)]
        [Description("Where an item's text stands beside its image.")]
        public ToolBarItemTextAlign TextAlign
        {
            get { return (ToolBarItemTextAlign)SerializableStateBag.GetInt(ReadState(), (int)ToolBarSlot.TextAlign, 0); }
            set { WriteState().SetInt((int)ToolBarSlot.TextAlign, (int)value, 0); }
        }

        /// <summary>Whether a click on an item posts the page back (ItemClick).</summary>
        [DefaultValue(true)]
        [Description("Whether a click on an item posts the page back.")]
        public bool AutoPostBack
        {
            get { return SerializableStateBag.GetInt(ReadState(), (int)ToolBarSlot.AutoPostBack, 1) != 0; }
            set { WriteState().SetInt((int)ToolBarSlot.AutoPostBack, value ? 1 : 0, 1); }
        }

        /// <summary>Raised on a post back caused by a click on an item.</summary>
        [Description("Raised when an item is clicked.")]
        public event ToolBarEventHandler ItemClick
        {
            add { Events.AddHandler(ItemClickKey, value); }
            remove { Events.RemoveHandler(ItemClickKey, value); }
        }

        protected virtual void OnItemClick(ToolBarEventArgs e)
        {
            ToolBarEventHandler handler = (ToolBarEventHandler)Events[ItemClickKey];
            if (handler != null)
                handler(this, e);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            int index;
            if (int.TryParse(eventArgument, out index) && index >= 0 && index < items.Count && items[index].Type != ToolBarItemType.Separator)
                OnItemClick(new ToolBarEventArgs(items[index]));
        }

        /// <summary>The client id of the control that owns this tool bar (the Editor): its client script handles the clicks.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OwnerClientId
        {
            get { return ownerClientId; }
            set { ownerClientId = value; }
        }

        /// <summary>The first item with the command name, or null.</summary>
        public ToolBarItem FindItem(string commandName)
        {
            foreach (ToolBarItem item in items)
            {
                if (item.CommandName == commandName)
                    return item;
            }
            return null;
        }

        /// <summary>Marks this tool bar as a built-in skin (ToolBarPresets).</summary>
        internal void MarkAsSkin()
        {
            isSkin = true;
        }

        /// <summary>Copies a skin's looks (and, with copyItems, its items).</summary>
        public void CopyFrom(ToolBar source, bool copyItems)
        {
            SerializableStateBag sourceState = source.ReadState();
            if (sourceState != null)
            {
                for (int i = 0; i < (int)ToolBarSlot.SlotCount; i++)
                    WriteState()[i] = sourceState[i];
            }
            for (int i = 0; i < styles.Length; i++)
            {
                if (source.styles[i] != null)
                    GetStyle(i).Assign(source.styles[i]);
            }
            if (source.BorderStyle != BorderStyle.NotSet)
                BorderStyle = source.BorderStyle;
            if (!source.BorderWidth.IsEmpty)
                BorderWidth = source.BorderWidth;
            if (!source.BorderColor.IsEmpty)
                BorderColor = source.BorderColor;
            foreach (ToolBarItem template in source.itemTemplates)
                itemTemplates.Add(template.Clone());
            if (copyItems)
            {
                foreach (ToolBarItem item in source.items)
                    items.Add(item.Clone());
            }
        }

        /// <summary>Applies the skin named by ControlSkinID, the item templates' styles, and builds custom items.</summary>
        void IFinishable.Finish()
        {
            if (!isSkin && StringHelpers.IsNonEmpty(ControlSkinID) && ControlSkinID != "None")
            {
                ToolBar skin = ToolBarPresets.FindToolBar(ControlSkinID);
                if (skin != null)
                {
                    SerializableStateBag own = ReadState();
                    for (int i = 0; i < (int)ToolBarSlot.SlotCount; i++)
                    {
                        if (own == null || own[i] == null)
                            WriteState()[i] = skin.ReadState() == null ? null : skin.ReadState()[i];
                    }
                    for (int i = 0; i < styles.Length; i++)
                    {
                        if (skin.styles[i] != null && GetStyle(i).IsEmpty)
                            GetStyle(i).Assign(skin.styles[i]);
                    }
                    if (itemTemplates.Count == 0)
                    {
                        foreach (ToolBarItem template in skin.itemTemplates)
                            itemTemplates.Add(template.Clone());
                    }
                }
            }
            foreach (ToolBarItem item in items)
            {
                foreach (ToolBarItem template in itemTemplates)
                {
                    if (template.Type == item.Type)
                    {
                        if (item.NormalStyle.IsEmpty) item.NormalStyle.Assign(template.NormalStyle);
                        if (item.HoverStyle.IsEmpty) item.HoverStyle.Assign(template.HoverStyle);
                        if (item.DownStyle.IsEmpty) item.DownStyle.Assign(template.DownStyle);
                        break;
                    }
                }
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            foreach (ToolBarItem item in items)
            {
                if (item.Type == ToolBarItemType.Custom && item.CustomItem != null)
                {
                    PlaceHolder holder = new PlaceHolder();
                    item.CustomItem.InstantiateIn(holder);
                    Controls.Add(holder);
                    item.CustomItemInstance = holder;
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureChildControls();
            ((IFinishable)this).Finish();
            // the styles' built-in background images (a preset's items) render as their URLs
            foreach (ElementStyle style in styles)
                if (style != null)
                    style.ApplyBackgroundImage(this, false);
            foreach (ToolBarItem item in items)
                foreach (ElementStyle style in new ElementStyle[] { item.NormalStyle, item.HoverStyle, item.DownStyle })
                    style.ApplyBackgroundImage(this, false);
            if (Page != null)
                Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            base.OnPreRender(e);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (Page != null && AutoPostBack && ownerClientId == null)
                writer.AddAttribute("data-eo-postback", UniqueID);
            if (ownerClientId != null)
            {
                writer.AddAttribute("data-eo-owner", ownerClientId);
                string[] commands = new string[items.Count];
                for (int i = 0; i < commands.Length; i++)
                    commands[i] = items[i].CommandName;
                writer.AddAttribute("data-eo-commands", string.Join("|", commands));
            }
            writer.AddAttribute("data-eo-hover", ItemStyleText(HoverStyle));
            writer.AddAttribute("data-eo-down", ItemStyleText(DownStyle));
        }

        private static string ItemStyleText(ElementStyle style)
        {
            return style.IsEmpty ? string.Empty : style.InlineStyle.HasImportant() ? style.InlineStyle.GetCssText() : style.CssText;
        }

        protected internal override string GetFallbackContent()
        {
            return GetRenderer().GetTagName11();
        }

        protected override void RenderBody(HtmlTextWriter writer)
        {
            RenderStyleSheet(writer);
            if (Page != null)
            {
                for (int i = 0; i < items.Count; i++)
                    Page.ClientScript.RegisterForEventValidation(UniqueID, i.ToString());
            }
            GetRenderer().Render(writer);
            FireUnload(writer);
        }
    }
}

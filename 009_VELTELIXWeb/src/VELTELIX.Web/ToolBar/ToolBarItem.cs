using System;
using System.ComponentModel;
using System.Web.UI;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>An item of a <see cref="ToolBar"/>: a button, separator, drop down button or custom item.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ToolBarItem
    {
        private ToolBarItemType type = ToolBarItemType.Button;
        private string text;
        private string imageUrl;
        private string toolTip;
        private string commandName;
        private bool pushed;
        private bool disabled;
        private int dropDownButtonWidth = int.MinValue;
        private ElementStyle normalStyle;
        private ElementStyle hoverStyle;
        private ElementStyle downStyle;
        private ITemplate customItem;
        private System.Web.UI.Control customItemInstance;

        [DefaultValue(ToolBarItemType.Button)]
        public ToolBarItemType Type
        {
            get { return type; }
            set { type = value; }
        }

        [DefaultValue(null)]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        [DefaultValue(null)]
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }

        [DefaultValue(null)]
        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        /// <summary>The command the item stands for (ToolBarEventArgs.Item.CommandName; the Editor's commands).</summary>
        [DefaultValue(null)]
        public string CommandName
        {
            get { return commandName; }
            set { commandName = value; }
        }

        /// <summary>Whether a toggle item is pushed (posted back by the client).</summary>
        [DefaultValue(false)]
        public bool Pushed
        {
            get { return pushed; }
            set { pushed = value; }
        }

        /// <summary>Whether the item is disabled (a click on it does nothing).</summary>
        [DefaultValue(false)]
        public bool Disabled
        {
            get { return disabled; }
            set { disabled = value; }
        }

        [DefaultValue(int.MinValue)]
        public int DropDownButtonWidth
        {
            get { return dropDownButtonWidth; }
            set { dropDownButtonWidth = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ElementStyle NormalStyle
        {
            get { return normalStyle ?? (normalStyle = new ElementStyle()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ElementStyle HoverStyle
        {
            get { return hoverStyle ?? (hoverStyle = new ElementStyle()); }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ElementStyle DownStyle
        {
            get { return downStyle ?? (downStyle = new ElementStyle()); }
        }

        /// <summary>The template of a Custom item.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(ToolBar))]
        public ITemplate CustomItem
        {
            get { return customItem; }
            set { customItem = value; }
        }

        /// <summary>The controls built from CustomItem.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Web.UI.Control CustomItemInstance
        {
            get { return customItemInstance; }
            internal set { customItemInstance = value; }
        }

        internal ToolBarItem Clone()
        {
            ToolBarItem item = (ToolBarItem)MemberwiseClone();
            item.normalStyle = null;
            item.hoverStyle = null;
            item.downStyle = null;
            item.customItemInstance = null;
            if (normalStyle != null) item.NormalStyle.Assign(normalStyle);
            if (hoverStyle != null) item.HoverStyle.Assign(hoverStyle);
            if (downStyle != null) item.DownStyle.Assign(downStyle);
            return item;
        }
    }
}

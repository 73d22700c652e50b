using System.ComponentModel;
using System.Web.UI;
using System.Xml.XPath;

using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// Represents the resources for the subitems owned by a group of TabItem objects.
    /// </summary>
    public class TabItemGroup : BaseMenuItemGroup
    {
        private PairedStateNode _settings;

        private SerializableStateBag GetValues()
        {
            return _settings.State;
        }

        private SerializableStateBag GetEnsuredValues()
        {
            return _settings.EnsuredState;
        }

        protected override PairedStateNode GetPart()
        {
            return _settings;
        }

        protected PairedStateNode CreateGroupOptions()
        {
            return new PairedStateNode(base.GetPart(), 0, 3);
        }

        internal TabItemGroup(TabItem owner) : base(owner)
        {
            _settings = CreateGroupOptions();
        }

        #region Properties

        /// <summary>
        /// Gets the <see cref="TabItem"/> that owns this group.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TabItem ParentItem
        {
            get { return (TabItem)Owner; }
        }
        /// <summary>
        /// Gets the <see cref="TabItem"/> that is used as a template.
        /// </summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabItem TemplateItem
        {
            get
            {
                return (TabItem)Template;
            }
            set
            {
                Template = value;
            }
        }
        /// <summary>
        /// Gets the collection of <see cref="TabItem"/> objects that are assigned to this group.
        /// </summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public TabItemCollection Items
        {
            get
            {
                return (TabItemCollection)Items2;
            }
        }


		#endregion

        #region Virtual Propertes
        /// <summary>
        /// Specifies the overlapping direction when left icon and right icon overlap with each other. left icon and right may be overlaped at padddings or contents.
        /// <seealso cref="OverlapAlign"/>
        /// </summary>
        [Category("\t\t\t\tAppearance")]
        [DefaultValue(OverlapDirection.NotSet)]
        [Description("Specifies the overlapping direction when left icon and right icon overlap with each other.")]
        public OverlapDirection OverlapDirection
        {
            get { return (OverlapDirection)SerializableStateBag.GetInt(GetValues(), (int)GroupSettingKey.Direction, 0); }
            set { GetEnsuredValues().SetInt((int)GroupSettingKey.Direction, (int)value, 0); }
        }
        /// <summary>
        /// Specifies the overlapping depth when left icon and right icon overlap with each other.
        /// left icon and right may be overlaped at padddings or content.
        /// </summary>
        [Category("\t\t\t\tAppearance")]
        [DefaultValue(int.MinValue)]
        [Description("Specifies the overlapping depth when left icon and right icon overlap with each other.")]
        [TypeConverter(typeof(PixelValueConverter))]
        public int OverlapDepth
        {
            get { return SerializableStateBag.GetInt(GetValues(), (int)GroupSettingKey.Depth); }
            set { GetEnsuredValues()[(int)GroupSettingKey.Depth] = value; }
        }

        /// <summary>
        /// Specifies the alignment of the adjacent icons in two neighbor items when they overlap with each other.
        /// The alignment could be Top/Middle/Bottom.
        /// </summary>
        [Category("\t\t\t\tAppearance")]
        [DefaultValue(OverlapAlign.NotSet)]
        [Description("Specifies the alignment of the adjacent icons in two neighbor items when they overlap with each other.")]
        public OverlapAlign OverlapAlign
        {
            get { return (OverlapAlign)SerializableStateBag.GetInt(GetValues(), (int)GroupSettingKey.Align, 0); }
            set { GetEnsuredValues().SetInt((int)GroupSettingKey.Align, (int)value, 0); }
        }
        #endregion

        internal override void MergeFrom(NavigationItemGroup grpFrom, bool overwrite)
        {
            base.MergeFrom(grpFrom, overwrite);
            TabItemGroup g = grpFrom as TabItemGroup;
            if (g != null)
            {
                if ((int)this.OverlapAlign == 0)
                    this.OverlapAlign=  g.OverlapAlign;
                if ((int)this.OverlapDirection == 0)
                    this.OverlapDirection = g.OverlapDirection;
                if(this.OverlapDepth == int.MinValue)
                    this.OverlapDepth = g.OverlapDepth;

            }
        }
        internal void EnsureSelectedItem()
        {
            if (this.Items.Count == 0)
                return;
            //1. if there still exists some checked item, then simply return.
            foreach (TabItem it in this.Items)
            {
                if (it.Visible && it.Selected)
                    return;
            }

            //2.turn on the first except invisible sub items.
            foreach (TabItem it in this.Items)
            {
                if (it.Visible)
                {
                    it.Selected = true;
                    break;
                }
            }
                
        }
        protected override NavigationItemCollection CreateChildItems()
        {
            return new TabItemCollection(ParentItem);
        }
        internal override void CopyFrom(NavigationItemGroup grpFrom, bool isTemplate, bool objectValueOnly)
        {
            base.CopyFrom(grpFrom, isTemplate, objectValueOnly);
            {
                TabItemGroup from = (TabItemGroup)grpFrom;
                this.OverlapDirection = from.OverlapDirection;
                this.OverlapDepth = from.OverlapDepth;
                this.OverlapAlign = from.OverlapAlign;
            }
        }
        #region nested type
        private enum GroupSettingKey
        {
            /// <summary>
            /// OverlapDirection. default == NotSet
            /// </summary>
            Direction = 0,
            /// <summary>
            /// OverlapDepth      default == int.MinValue
            /// </summary>
            Depth = 1,
            /// <summary>
            /// OverlapAlign      default == OverlapAlign.NotSet
            /// </summary>
            Align = 2,
            Reserved = 3,
        }
        #endregion
    }
}

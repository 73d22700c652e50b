using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Xml.XPath;

using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
    /// Represents an item in <see cref="TabStrip"/>.
	/// </summary>
    public class TabItem : BaseMenuItem 
	{
        internal TabItem(BaseNavigator naviMenu) : base(naviMenu)
		{
		}

		/// <summary>
		/// Creates a menu item with the specified HTML content.
		/// </summary>
		/// <param name="html">The HTML content of the menu item.</param>
        public TabItem(string html)
            : base(html)
		{
		}

		/// <summary>
        /// Creates a tab item.
		/// </summary>
        public TabItem()
            : this((string)null)
		{
		}

		/// <summary>
        /// Returns the <see cref="TabItem"/> that contains the current <see cref="TabItem"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TabItem ParentItem
		{
			get
			{
                return (TabItem)ParentNavigationItem;
			}
		}
		
		/// <summary>
        /// Gets subgroup of a <see cref="TabItem"/>.
		/// </summary>
        [Description("Gets subgroup of a tab item.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
        public TabItemGroup SubGroup
		{
            get { return (TabItemGroup)Group2; }
		}

		/// <summary>
		/// Gets the subitems of this <see cref="TabItem"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
        public TabItemCollection SubItems
		{
			get 
			{
                return (TabItemCollection)SubItems2;
			}
		}
        internal override NavigationItem CreateNew()
		{
			return new TabItem();
		}
		
        protected override NavigationItemGroup CreateGroup()
        {
            return new TabItemGroup(this);
        }

        #region Events
        internal override void OnFlagChanged(NavigationStyle flag, bool isSet)
        {
            if (flag == NavigationStyle.Bit16 & isSet)
            {
                if (this.parentItem != null)
                    this.ParentItem.UpdateSelectionChain(this, false);
            }
        }
        internal void UpdateSelectionChain(TabItem fromItem, bool propagateToMultiPage)
        {
            TabStrip parentStrip = this.Navigator as TabStrip;
            if (parentStrip != null)
            {
                this.SubGroup.EnsureSingleSelection(fromItem, propagateToMultiPage);
                if (fromItem != null)
                {
                    if (StringHelpers.IsNonEmpty(parentStrip.MultiPageID)
                        && fromItem.Level == 0)
                        parentStrip.SyncPageView(fromItem, false);
                }
            }
        }
        #endregion

        protected override string GetSkippedProperties()
        {
            return base.GetSkippedProperties() + "SubMenuIcon|Checked|";
        }

        #region Public API
		/// <summary>
        /// Selects the tab item.
		/// </summary>
        protected internal override void OnClick()
		{
			Selected = true;
        }
        #endregion
	}
}

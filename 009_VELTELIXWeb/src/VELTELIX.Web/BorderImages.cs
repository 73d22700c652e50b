using System;
using System.Data;
using System.Text;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// Provide data for the &lt;see cref="Navigation.ItemLoading(Object, NavigationItemEventArgs)"/&gt;
    /// event.
    /// </summary>
    public class NavigationItemEventArgs : System.EventArgs
    {
        NavigationItem m_Item;
        object m_Data;

        public NavigationItemEventArgs(NavigationItem item, object data)
        {
            m_Item = item;
            m_Data = data;
        }

        public NavigationItemEventArgs(NavigationItem item)
            : this(item, null)
        {
        }

        /// <summary>
        /// Gets the user data set to this item.
        /// </summary>
        public object Data
        {
            get
            {
                return m_Data;
            }
        }
        /// <summary>
        /// Gets the item object that is being loaded.
        /// </summary>
        public NavigationItem NavigationItem
        {
            get
            {
                return m_Item;
            }
        }

        /// <summary>
        /// Gets the menu item object that is being loaded.  When 
        /// the item is not a menu item, this will return null.
        /// </summary>
        public MenuItem MenuItem
        {
            get
            {
                return m_Item as MenuItem;
            }
        }

        /// <summary>
        /// Gets the tab item object that is being loaded.  When
        /// the navigation option is not TabStrip, this will return null.
        /// </summary>
        public TabItem TabItem
        {
            get
            {
                return m_Item as TabItem;
            }
        }

        /// <summary>
        /// Gets the tree node object that is being loaded.  When
        /// the navigation option is not TreeView, this will return null.
        /// </summary>
        public TreeNode TreeNode
        {
            get
            {
                return m_Item as TreeNode;
            }
        }

        /// <summary>
        /// Gets the custom item object that this item reference.
        /// </summary>
        public CustomItem CustomItem
        {
            get
            {
                return this.NavigationItem.CustomItemInstance;
            }
        }
    }


    /// <summary>
    /// Represents the border images used by a control.
    /// </summary>
    [TypeConverter(typeof(BorderImagesConverter))]
    [Editor(typeof(BorderImagesEditor), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public class BorderImages
    {
        internal const int SlotCount = 17;
        IContainerControl m_Owner;
        SerializableStateBag m_Coll;
        int m_Offset;
        internal BorderImages(IContainerControl owner, SerializableStateBag coll,int offset)
        {
            m_Owner = owner;
            m_Coll = coll;
            m_Offset = offset;
        }
        internal IContainerControl SourceImages
        {
            get
            {
                return m_Owner;
            }
        }

        private enum BorderImageSlot
        {
            TopLeftCorner2 = 0,
            TopLeftCornerRight2 = 1,
            TopBorder2 = 2,
            TopRightCornerLeft2 = 3,
            TopRightCorner2 = 4,
            TopLeftCornerBottom2 = 5,
            TopRightCornerBottom2 = 6,
            LeftBorder2 = 7,
            RightBorder2 = 8,
            BottomLeftCornerTop2 = 9,
            BottomRightCornerTop2 = 10,
            BottomLeftCorner2 = 11,
            BottomLeftCornerRight2 = 12,
            BottomBorder2 = 13,
            BottomRightCornerLeft2 = 14,
            BottomRightCorner2 = 15,
            Body2 = 16
        }
        int GetIndex(BorderImageSlot slot)
        {
            return (int)slot + m_Offset;
        }

        /// <summary>
        /// Gets or sets the image used for the top left corner.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the top left corner.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string TopLeftCorner
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.TopLeftCorner2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.TopLeftCorner2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed to the right side of TopLeftCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed to the right side of TopLeftCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string TopLeftCornerRight
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.TopLeftCornerRight2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.TopLeftCornerRight2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed below TopLeftCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed below TopLeftCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string TopLeftCornerBottom
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.TopLeftCornerBottom2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.TopLeftCornerBottom2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for the top border.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the top border.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string TopBorder
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.TopBorder2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.TopBorder2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for the top right corner.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the top right corner.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string TopRightCorner
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.TopRightCorner2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.TopRightCorner2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed to the left side of TopRightCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed to the left side of TopRightCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string TopRightCornerLeft
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.TopRightCornerLeft2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.TopRightCornerLeft2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed below TopRightCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed below TopRightCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string TopRightCornerBottom
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.TopRightCornerBottom2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.TopRightCornerBottom2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for the right border.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the right border.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string RightBorder
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.RightBorder2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.RightBorder2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for the bottom right corner.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the bottom right corner.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string BottomRightCorner
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.BottomRightCorner2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.BottomRightCorner2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed above BottomRightCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed above BottomRightCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string BottomRightCornerTop
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.BottomRightCornerTop2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.BottomRightCornerTop2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed to the left side of BottomRightCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed to the left side of BottomRightCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string BottomRightCornerLeft
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.BottomRightCornerLeft2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.BottomRightCornerLeft2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for the bottom border.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the bottom border.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string BottomBorder
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.BottomBorder2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.BottomBorder2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for the bottom left corner.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the bottom left corner.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string BottomLeftCorner
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.BottomLeftCorner2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.BottomLeftCorner2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed above BottomLeftCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed above BottomLeftCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string BottomLeftCornerTop
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.BottomLeftCornerTop2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.BottomLeftCornerTop2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image to be placed to the right side of BottomLeftCorner image.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image to be placed to the right side of BottomLeftCorner image.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string BottomLeftCornerRight
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.BottomLeftCornerRight2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.BottomLeftCornerRight2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for the left border.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for the left border.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string LeftBorder
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.LeftBorder2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.LeftBorder2)] = value;
            }
        }

        /// <summary>
        /// Gets or sets the image used for filling the body area.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the image used for filling the body area.")]
        [Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Body
        {
            get
            {
                return SerializableStateBag.GetString(m_Coll, GetIndex(BorderImageSlot.Body2));
            }
            set
            {
                m_Coll[GetIndex(BorderImageSlot.Body2)] = value;
            }
        }

        /// <summary>
        /// Returns true it none of the images are set.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEmpty
        {
            get
            {
                for (int i = 0; i < SlotCount; i++)
                {
                    string val = m_Coll[i + m_Offset] as string;
                    if (StringHelpers.IsNonEmpty(val))
                        return false;
                }

                return true;
            }
        }

        internal void CopyFrom(BorderImages di)
        {
            for (int i = 0; i < SlotCount; i++)
                m_Coll[i + m_Offset] = di.m_Coll[i + m_Offset];
        }

        internal string[] ImageArray
        {
            get
            {
                string[] val = new string[SlotCount];
                for (int i = 0; i < SlotCount; i++)
                    val[i] = m_Coll[i + m_Offset] as string;

                return val;
            }
            set
            {
                for (int i = 0; i < SlotCount; i++)
                    m_Coll[i + m_Offset] = value == null ? null : value[i];
            }
        }
    }
}

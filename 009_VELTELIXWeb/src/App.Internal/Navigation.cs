using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using VELTELIX.Web;

namespace App.Internal
{
    /// <summary>The kind of a navigation control: picks its skins, client scripts and client class.</summary>
    public enum NavigatorType
    {
        Unknown,
        Menu,
        SlideMenu,
        TabStrip,
        TreeView,
        ToolBar,
        ContextMenu,
        PageContextMenu
    }

    /// <summary>Bits of <see cref="NavigationItem"/>'s flag word (item state slot 0).</summary>
    [Flags]
    public enum NavigationStyle
    {
        Bit16 = 1 << 16,
        Bit17 = 1 << 17,
        Bit18 = 1 << 18,
        Bit19 = 1 << 19,
        Bit20 = 1 << 20,
        HighlightFlag = 1 << 21,
        Highlighted = 1 << 22,
        Bit24 = 1 << 24
    }

    /// <summary>How an item takes over another item's settings (<see cref="IEditableNavigation.Insert"/>):
    /// Mode0 only its look, Mode1 styles of the group, Mode2 styles of the item and group, Full everything.</summary>
    public enum NavigationMode
    {
        Mode0,
        Mode1,
        Mode2,
        Full
    }

    /// <summary>A navigation control as its renderer, skins and designers see it.</summary>
    public interface INavigationBuilder
    {
        bool IsEnabled();
        NavigationItemGroup RootGroup { get; }
        LookItemCollection Looks { get; }
        NavigationItemCollection Items3 { get; }
        NavigatorType GetNavigatorType();
        void ApplyState(BaseNavigator source, bool full);
        Hashtable BuildMap(BaseNavigator source);
        void Attach(BaseNavigator source, Hashtable map);
        void MergeGroups(NavigationItemGroup target, NavigationItemGroup source, bool childrenOnly);
        NavigationItem[] GetItems();
        void BindItem(NavigationItem item, IHierarchicalDataSource dataSource, IHierarchicalEnumerable enumerable, VELTELIX.Web.DataBindingCollection bindings, int level);
    }

    /// <summary>A navigation item as the skin merge, the designers and the client state see it.</summary>
    public interface IEditableNavigation
    {
        NavigationItem SelectedItem { get; }
        string Text3 { get; set; }
        void Reset();
        void Select(string value);
        void Commit();
        NavigationItemGroup Group { get; }
        NavigationItemCollection Items { get; }
        bool IsEmpty { get; }
        void Insert(NavigationItem source, NavigationMode mode);
        bool HasItems { get; }
    }

    /// <summary>A group of navigation items: its owner, template and items.</summary>
    public interface INavigationNode
    {
        NavigationItem SelectedItem { get; }
        NavigationItem ParentItem2 { get; }
        NavigationItemCollection Items4 { get; }
        NavigationItem CreateItem();
        bool IsEmpty { get; }
    }

    /// <summary>A group that creates its items from data.</summary>
    public interface INavigationSource
    {
        string[] Names { get; }
        VELTELIX.Web.DataBindingCollection Bindings2 { get; }
        void BindData(object dataItem);
        NavigationItem CreateItem(object dataItem, object dataContainer, VELTELIX.Web.DataBindingCollection dataBindings, int level);
        void AddItem(NavigationItem item);
    }

    /// <summary>Offers the data field names a binding can pick from.</summary>
    public interface INameListSource
    {
        string[] GetNames();
    }

    /// <summary>One node of hierarchical data (an XML element or an IHierarchyData).</summary>
    public interface IPart
    {
        object Value { get; }
        bool IsDefault { get; }
        IPartSource GetChildren();
    }

    /// <summary>The child nodes of hierarchical data.</summary>
    public interface IPartSource : IEnumerable
    {
        IPart GetPart(object item);
    }

    /// <summary>A page view that prepares its content when its MultiPage shows it.</summary>
    public interface IProcessor
    {
        void Process();
    }

    /// <summary>The TreeView's side of client callbacks (populate on demand, rename, drag and drop, viewport).</summary>
    public interface ITreeBuilder
    {
        VELTELIX.Web.TreeNode CreateTreeNode(string id, string text, string value, string url, int index, string imageUrl, string lookId, string sCommandText, int flags);
        void SetField(string sNodeName, string sNewText);
        void SetFlags(string sNodeName, string targetGroupName, bool prev, int index);
        void SetTitle(string sNodeName, string commandText);
        void SetUrl(string sNodeName);
        void SetSpacing(int start, int end);
    }

    /// <summary>Tells the kind of a navigation control from its class.</summary>
    internal static class ControlKindResolver
    {
        internal static NavigatorType GetNavigatorType(BaseNavigator navigator)
        {
            if (navigator is SlideMenu)
                return NavigatorType.SlideMenu;
            if (navigator is TabStrip)
                return NavigatorType.TabStrip;
            if (navigator is VELTELIX.Web.TreeView)
                return NavigatorType.TreeView;
            if (navigator is VELTELIX.Web.Menu)
                return NavigatorType.Menu;
            return NavigatorType.Unknown;
        }

        /// <summary>The kind whose skins and scripts a control uses: an unknown kind falls back on Menu.</summary>
        internal static NavigatorType GetBaseType(NavigatorType type)
        {
            return type == NavigatorType.Unknown ? NavigatorType.Menu : type;
        }
    }

    /// <summary>Edits a pixel offset; 0 (not set) shows as an empty text.</summary>
    internal class OffsetConverter : Int32Converter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null && text.Trim().Length == 0)
                return 0;
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int && (int)value == 0)
                return string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

namespace App.Internal
{
    /// <summary>Item properties a client-side change or a data binding names (EnumRegistry: the values of the
    /// registered enums run on from each other; the last member of each marks its end).</summary>
    public enum MenuItemProperty
    {
        None,
        AllowRoles,
        CustomItemID,
        Disabled,
        DisabledStyle_CssClass,
        DisabledStyle_CssText,
        Expanded,
        ExpandedStyle_CssClass,
        ExpandedStyle_CssText,
        HoverStyle_CssClass,
        HoverStyle_CssText,
        ItemID,
        LookID,
        NavigateUrl,
        NormalStyle_CssClass,
        NormalStyle_CssText,
        OnClickScript,
        PageViewID,
        Selected,
        SelectedStyle_CssClass,
        SelectedStyle_CssText,
        Shortcut,
        Status,
        TargetWindow,
        Text,
        Tooltip,
        Value,
        Visible,
        End
    }

    /// <summary>Menu item image properties (after <see cref="MenuItemProperty"/>).</summary>
    public enum MenuItemImageProperty
    {
        Checked = MenuItemProperty.End,
        Image_DisabledUrl,
        Image_ExpandedUrl,
        Image_HoverUrl,
        Image_SelectedExpandedUrl,
        Image_SelectedHoverUrl,
        Image_SelectedUrl,
        Image_Url,
        LeftIcon_DisabledUrl,
        LeftIcon_ExpandedUrl,
        LeftIcon_HoverUrl,
        LeftIcon_SelectedExpandedUrl,
        LeftIcon_SelectedHoverUrl,
        LeftIcon_SelectedUrl,
        LeftIcon_Url,
        RightIcon_DisabledUrl,
        RightIcon_ExpandedUrl,
        RightIcon_HoverUrl,
        RightIcon_SelectedExpandedUrl,
        RightIcon_SelectedHoverUrl,
        RightIcon_SelectedUrl,
        RightIcon_Url,
        End
    }

    /// <summary>Tree node properties (after <see cref="MenuItemProperty"/>).</summary>
    public enum TreeNodeProperty
    {
        CheckState = MenuItemProperty.End,
        CollapsedImageUrl,
        ExpandedImageUrl,
        ImageUrl,
        MargineImageUrl,
        PopulateOnDemand,
        TextMargin,
        End
    }

    /// <summary>The four paddings (left, top, right, bottom) of an item's text part or images, kept in the item state:
    /// a rectangle (<see cref="RectangleState"/>), so the define call sends it as one.</summary>
    internal class PaddingStateBag : RectangleState
    {
    }
}

namespace App.Internal
{
    /// <summary>Names of the built-in TreeView images (ResourceRegistry ids 30001-30016 line images, 30101-30106
    /// classic check boxes), in the order TreeViewLineImages / TreeViewCheckBoxImages index them.</summary>
    public class TreeImageDefaults
    {
        internal static readonly TreeImageDefaults Instance = new TreeImageDefaults();

        /// <summary>The default line images: plus and minus only, or the full set (P, M, F, V, TR, TRB, TRB-P,
        /// TRB-M, TR-P, TR-M, R, R-P, R-M, RB, RB-P, RB-M).</summary>
        public string[] ProperUrlForType(bool plusMinusOnly)
        {
            return ImageNames(30001, plusMinusOnly ? 2 : 16);
        }

        /// <summary>The default check box images: unchecked, checked, indeterminate and their disabled forms.</summary>
        public string[] enpp()
        {
            return ImageNames(30101, 6);
        }

        private static string[] ImageNames(int first, int count)
        {
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
                names[i] = (first + i).ToString("00000000");
            return names;
        }
    }
}

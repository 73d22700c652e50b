using App.Internal;

namespace Borders.Internal
{
    /// <summary>Creates and classifies the navigator controls the Menu/TabStrip/TreeView builders edit.</summary>
    internal static class NavigatorFactory
    {
        public static VELTELIX.Web.BaseNavigator CreateNavigator(NavigatorType kind)
        {
            switch (kind)
            {
                case NavigatorType.SlideMenu:
                    return new VELTELIX.Web.SlideMenu();
                case NavigatorType.TabStrip:
                    return new VELTELIX.Web.TabStrip();
                case NavigatorType.TreeView:
                    return new VELTELIX.Web.TreeView();
                case NavigatorType.ContextMenu:
                    return new VELTELIX.Web.ContextMenu();
                case NavigatorType.PageContextMenu:
                    return new VELTELIX.Web.PageContextMenu();
                default:
                    return new VELTELIX.Web.Menu();
            }
        }

        /// <summary>The kind of a navigator control (Unknown for other controls).</summary>
        public static NavigatorType GetKind(System.Web.UI.Control control)
        {
            VELTELIX.Web.BaseNavigator navigator = control as VELTELIX.Web.BaseNavigator;
            return navigator == null ? NavigatorType.Unknown : ControlKindResolver.GetNavigatorType(navigator);
        }
    }
}

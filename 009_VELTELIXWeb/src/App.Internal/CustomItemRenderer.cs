/*
 * Writes the page's top-level CustomItems into one hidden div, ordered by which navigation items
 * reference them and which CustomItem encloses each navigator. PaintControl picks the search root:
 * during a callback it uses each ancestor that reports a pending callback, and otherwise the whole
 * page. A flag in the execution flow data lets only the first render in a flow produce output.
 * RenderTopCreatedCustomItems links navigation items to CustomItems by ClientID, maps each
 * navigator to its nearest enclosing CustomItem, and then builds a stack depth-first. Each
 * CustomItemBinding keeps the one navigation item linked to its item, that item's owner, and a
 * flag against pushing it twice.
 */
using System.Web.UI;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace App.Internal
{
    internal class CustomItemRenderer : WebControlAdapter, IControlPainter, IStyledRenderer
    {
        //--------------------------------------------------------------------
        // PaintControl (static)
        //--------------------------------------------------------------------
        public static void PaintControl(System.Web.UI.Control control, System.Web.UI.HtmlTextWriter writer)
        {
            if (CallbackRenderer.IsRequestCallback)
            {
                bool handled = false;

                // First, check whether a container can render the items.
                //
                System.Web.UI.Control temp = control.Parent;
                // The walk does not stop at the first ancestor with a pending callback; the
                // per-flow guard in RenderCreatedCustomItemsWithContainer makes any later call
                // return without output.
                while (temp != null)
                {
                    if (temp is ICallbackControl)
                    {
                        ICallbackControl ctrl = (ICallbackControl)temp;
                        if (ctrl.HasPendingCallback())
                        {
                            RenderCreatedCustomItemsWithContainer(temp, writer);
                            handled = true;
                        }
                    }
                    temp = temp.Parent;
                }

                // If no ancestor had a pending callback, only the control itself is written, and
                // only when it is a CustomItem.
                if (handled == false) // Didn't find a suitable container
                {
                    if (control is VELTELIX.Web.CustomItem)
                    {
                        VELTELIX.Web.CustomItem customItem = (VELTELIX.Web.CustomItem)control;
                        customItem.WriteAttributes(writer);
                    }
                }
            }
            else
            {
                // Outside callbacks the whole page is the root that is searched for top-level
                // items.
                RenderCreatedCustomItemsWithContainer(control.Page, writer);
            }
        }

        //--------------------------------------------------------------------
        // RenderCreatedCustomItemsWithContainer (static)
        //--------------------------------------------------------------------
        private static void RenderCreatedCustomItemsWithContainer(System.Web.UI.Control control, System.Web.UI.HtmlTextWriter writer)
        {
            System.Collections.Hashtable hash = DesignerServices.Instance.GetExecutionFlowData(false);
            object o = hash["__CustomItemRenderStatus"];
            // The key is checked for null, not for true. It is set to false after rendering, so
            // every later call in the same flow is skipped, as is any nested call made while
            // rendering.
            if (o == null)
            {
                hash["__CustomItemRenderStatus"] = true;
                RenderTopCreatedCustomItems(control, writer);
                hash["__CustomItemRenderStatus"] = false;
            }
        }

        //--------------------------------------------------------------------
        // IControlPainter.PaintControl
        //--------------------------------------------------------------------
        void IControlPainter.PaintControl(System.Web.UI.Control control, System.Web.UI.HtmlTextWriter writer)
        {
            PaintControl(control, writer);
        }



        //--------------------------------------------------------------------
        // Helper
        // RenderTopCreatedCustomItems (static)
        //--------------------------------------------------------------------
        private static void RenderTopCreatedCustomItems(System.Web.UI.Control control, System.Web.UI.HtmlTextWriter writer)
        {
            // Collecting the CustomItems into an array
            //
            VELTELIX.Web.CustomItem[] customItems = VELTELIX.Web.CustomItem.FindTopLevelItems(control);
            // With no top-level items, nothing is written, not even the scripts or the hidden div.
            if (customItems.Length == 0)
                return;
            CustomItemBinding[] wrappers = new CustomItemBinding[customItems.Length];
            for (int i = 0; i < wrappers.Length; i++)
                wrappers[i] = new CustomItemBinding(customItems[i]);

            // Looking for the associated NavigationItems referencing these CustomItems.
            //
            System.Web.UI.Control[] baseNavigators = ControlSearch.FindControlsOfType(control, typeof(VELTELIX.Web.BaseNavigator));
            // For each navigator, its item tree is searched for CustomItemID references that match
            // a wrapped item's ClientID.
            foreach(VELTELIX.Web.BaseNavigator nav in baseNavigators)
                LinkNavItemToCusItem(((INavigationBuilder)nav).Items3, wrappers);

            // Finding the closest CustomItem owning each navigator.
            Hashtable ownerAndNav = new Hashtable();
            foreach(VELTELIX.Web.BaseNavigator nav in baseNavigators)
            {
                // A navigator's owner is its nearest CustomItem ancestor; a navigator with none
                // gets no entry in the table.
                System.Web.UI.Control temp = nav.Parent;
                while (temp != null)
                {
                    if (temp is VELTELIX.Web.CustomItem)
                    {
                        ownerAndNav[nav] = temp;
                        break;
                    }
                    temp = temp.Parent;
                }
            }

            // Associating the connected NavigationItems with the owner CustomItems
            foreach(CustomItemBinding w in wrappers)
            {
                w.ResolveCustomItem(ownerAndNav);
            }

            // Start rendering the CustomItems
            //
            Stack s = new Stack();
            // The walk starts with owner null, i.e. items whose linked navigator sits inside no
            // CustomItem.
            BuildRenderStack(null, wrappers, s);

            // Scripts are written before the hidden div that holds the items.
            ClientScripts.RenderScripts(control.Page, writer, false);

            writer.Write("<div style=\"display:none\">");
            // Popping reverses the push order: if A is pushed and then B, whose navigator lies
            // inside A, B is written before A.
            while(s.Count > 0) 
            {
                VELTELIX.Web.CustomItem c = (VELTELIX.Web.CustomItem)s.Pop();
                c.WriteAttributes(writer);
            }
            writer.Write("</div>");
        }

        //--------------------------------------------------------------------
        // Helper
        // LinkNavItemToCusItem (static)
        //--------------------------------------------------------------------
        private static void LinkNavItemToCusItem(VELTELIX.Web.NavigationItemCollection itemCollection, CustomItemBinding[] cusItems)
        {
            foreach(VELTELIX.Web.NavigationItem navItem in itemCollection)
            {
                // A navigation item whose CustomItem is already set is skipped together with all
                // its child items.
                if (navItem.CustomItem == null)
                {
                    string id = navItem.CustomItemID;
                    if (id != null)
                    {
                        // There is no break, so every wrapper whose ClientID equals the id is
                        // offered the navigation item.
                        for (int i = 0; i < cusItems.Length; i++)
                        {
                            if (cusItems[i].CustomItem.ClientID == id)
                                cusItems[i].BindNavigationItem(navItem);
                        }
                    }
                    LinkNavItemToCusItem(((IEditableNavigation)navItem).Items, cusItems);
                }
            }
        }

        //--------------------------------------------------------------------------
        // Helper
        // BuildRenderStack (static)
        //--------------------------------------------------------------------------
        private static void BuildRenderStack(VELTELIX.Web.CustomItem owner, CustomItemBinding[] cusItems, Stack s)
        {
            foreach (CustomItemBinding customItem in cusItems)
            {
                // Depth-first: each matching item is pushed, then the items owned by it are pushed
                // right after it.
                if (customItem.Matches(owner))
                {
                    s.Push(customItem.CustomItem);
                    BuildRenderStack(customItem.CustomItem, cusItems, s);
                }
            }
        }

        //--------------------------------------------------------------------
        // Helper
        // Wrapper
        //--------------------------------------------------------------------
        class CustomItemBinding
        {
            //--------------------------------------------------------------------
            // Constructor
            //--------------------------------------------------------------------
            public CustomItemBinding(VELTELIX.Web.CustomItem c)
            {
                this._CusItem = c;
            }

            //--------------------------------------------------------------------
            // BindNavigationItem
            //--------------------------------------------------------------------
            public void BindNavigationItem(VELTELIX.Web.NavigationItem item)
            {
                // The first navigation item bound to a wrapper wins; any later one has its
                // CustomItemID cleared. For example, if two items both reference "ci1", the second
                // ends up with null.
                if (_ConnectedNavItem != null)
                    item.CustomItemID = null;
                else
                    _ConnectedNavItem = item;
            }

            //--------------------------------------------------------------------
            // ResolveCustomItem
            //--------------------------------------------------------------------
            public void ResolveCustomItem(Hashtable hash)
            {
                // The owner stays null when the navigator has no entry in the table, because a
                // Hashtable returns null for a missing key.
                if (_ConnectedNavItem != null)
                    _NavOwnerCItem = (VELTELIX.Web.CustomItem)hash[_ConnectedNavItem.Navigator];
            }

            //--------------------------------------------------------------------
            // Matches
            //--------------------------------------------------------------------
            public bool Matches(VELTELIX.Web.CustomItem owner)
            {
                // A wrapper with no linked navigation item never matches, so its CustomItem is
                // never pushed or written.
                if (_ConnectedNavItem == null)
                    return false;
                if (this._NavOwnerCItem == owner)
                {
                    // The first match for this owner returns true and sets _Blocking, so the item
                    // is pushed at most once.
                    if (this._Blocking == false)
                    {
                        this._Blocking = true;
                        return true;
                    }
                    else
                    {
                        // A later match for the same owner breaks the link: the navigation item's
                        // CustomItemID is cleared, and every later call returns false at the first
                        // check.
                        _ConnectedNavItem.CustomItemID = null;
                        _ConnectedNavItem = null;
                    }
                }
                return false;
            }

            //--------------------------------------------------------------------
            // Properties
            //--------------------------------------------------------------------
            public VELTELIX.Web.CustomItem CustomItem
            {
                get { return _CusItem; }
            }

            //--------------------------------------------------------------------
            // Fields
            //--------------------------------------------------------------------
            VELTELIX.Web.CustomItem _CusItem;
            VELTELIX.Web.NavigationItem _ConnectedNavItem;
            VELTELIX.Web.CustomItem _NavOwnerCItem;
            /// <summary>
            /// Set after the first successful match and never reset.
            /// </summary>
            bool _Blocking;
        }
    }
}

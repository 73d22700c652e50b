/*
 * Runs the builder dialog for navigator controls (menus, slide menus, tab strips and tree views).
 * Attach records the control kind and hands the navigator to the base builder. CloneControl makes
 * a working copy of that kind and records a map from the original items to the copied ones in
 * itemMap. CopyControlSettings passes the same map back when the edited copy is applied to a
 * target. LoadControl applies a named template from the skin list for the current kind, asking the
 * user before clearing or merging existing items. The remaining overrides supply template names,
 * skin names, the save-file filter and the main editing page, each chosen by the kind.
 */
namespace Borders.Internal
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;
    using VELTELIX.Web;
    using System.Linq;

    internal class NavigatorBuilderForm : BaseBuilderForm
    {
        private Container components;
        /// <summary>
        /// Set by Attach and read by CloneControl, LoadControl, ConfigureSaveDialog and the
        /// template and skin lookups, so Attach has to run before any of them.
        /// </summary>
        private ControlKind kind;
        /// <summary>
        /// Maps each item of the source navigator to its copy in the clone. It stays null until
        /// CloneControl runs.
        /// </summary>
        private Hashtable itemMap;

        public NavigatorBuilderForm()
        {
            this.InitializeComponent();
            // Set after InitializeComponent so the form's layout values are already in place.
            this.HidePreview = true;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose; the base class is
            // always called, whatever the flag.
            if(disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(NavigatorBuilderForm));
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(620, 0x1f2);
            this.DockPadding.All = 8;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(600, 480);
            this.Name = "NavigatorBuilder";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "EO.Web Menu Builder";
            this.ResumeLayout(false);
        }

        public void Attach(VELTELIX.Web.BaseNavigator navigator, ControlKind kind)
        {
            this.kind = kind;
            // The kind's enum name is passed to the base class as the control name.
            base.Configure(navigator, kind.ToString());
        }

        protected override VELTELIX.Web.WebControl CloneControl(VELTELIX.Web.WebControl source)
        {
            VELTELIX.Web.BaseNavigator navigator = (VELTELIX.Web.BaseNavigator) source;
            // The copy is created from the stored kind, not from the runtime type of the source.
            VELTELIX.Web.BaseNavigator navigator2 = NavigatorFactory.CreateNavigator(this.kind);
            // Assigns the navigator's BackColor to its ControlStyle.
            navigator2.ControlStyle.BackColor = navigator2.BackColor;
            ((ControlInitializer) navigator2).AddChild(navigator);
            // The source navigator builds the original-to-copy item map against the new copy;
            // GetMappedItem and CopyControlSettings read that map later.
            this.itemMap = ((INavigatorModel) navigator).BuildMap(navigator2);
            return navigator2;
        }

        public NavigationItem GetMappedItem(NavigationItem item)
        {
            // Before any clone exists there is no map, so every lookup gives null.
            if (this.itemMap != null)
            {
                // The Hashtable indexer gives null for an item that has no entry, so unmapped
                // items also come back as null.
                return (NavigationItem) this.itemMap[item];
            }
            return null;
        }

        public static NavigatorBuilderForm FindBuilder(System.Windows.Forms.Control control)
        {
            // Casts whatever builder the base search finds; a builder of another type makes the
            // cast throw.
            return (NavigatorBuilderForm) BaseBuilderForm.FindBuilder(control);
        }

        public VELTELIX.Web.BaseNavigator Navigator
        {
            get
            {
                return (VELTELIX.Web.BaseNavigator) this.EditedControl;
            }
            set
            {
                this.EditedControl = value;
            }
        }

        public INavigatorModel NavigatorModel
        {
            get
            {
                return (INavigatorModel) this.EditedControl;
            }
        }

        public ControlKind Kind
        {
            get
            {
                return this.kind;
            }
        }

        public bool HasCustomItems
        {
            get
            {
                // With no source control there is nothing to check, so the answer is false.
                if(this.SourceControl != null)
                    return ((INavigatorModel) this.SourceControl).IsEnabled();

                return false;
            }
        }

        protected override void CopyControlSettings(VELTELIX.Web.WebControl target, VELTELIX.Web.WebControl source)
        {
            INavigatorModel model = (INavigatorModel) target;
            VELTELIX.Web.BaseNavigator navigator2 = (VELTELIX.Web.BaseNavigator) source;
            // Passes the item map built in CloneControl, so the target can match its own items to
            // the edited copies.
            model.Attach(navigator2, this.itemMap);
        }

        protected override DesignerBaseControl CreateMainPage()
        {
            return new MenuBuilderForm();
        }

        public override void LoadControl(string id, bool skinOnly)
        {
            // Looks the template up by id in the skin list for the current kind. Both branches
            // below use the result.
            VELTELIX.Web.BaseNavigator navigator = MenuFactory.GetSkins(this.Kind)[id];
            if(skinOnly)
            {
                // Skin-only mode keeps the items and looks and takes only the skin id and the
                // template's width and height.
                this.Navigator.ControlSkinID = id;
                ((System.Web.UI.WebControls.WebControl) this.Navigator).Width = ((System.Web.UI.WebControls.WebControl) navigator).Width;
                ((System.Web.UI.WebControls.WebControl) this.Navigator).Height = ((System.Web.UI.WebControls.WebControl) navigator).Height;
            }
            else
            {
                if (this.NavigatorModel.Items3.Count > 0)
                {
                    // The default button is No, so pressing Enter keeps the items.
                    DialogResult result = MessageBox.Show(this, this.FormatMessage("Your {0} is not empty. {0} Builder can clear or keep your {0} items. If you choose to keep your {0} items, {0} Builder will still replace your look items with look items from the template {0}. In that case you may need to adjust each of your existing {0} item's LookID property to achieve the same appearance as the template {0}. Click Yes to clear your {0} items and continue, click No to continue but keep your {0} items, click Cancel to abort."), this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (result == DialogResult.Yes)
                    {
                        this.NavigatorModel.Items3.Clear();
                    }
                    else if (result != DialogResult.No)
                    {
                        // Cancel, or closing the box without choosing, leaves the navigator
                        // unchanged.
                        return;
                    }
                }
                else if (!this.NavigatorModel.Looks.AllVisible() && MessageBoxes.QuestionBox.Ask(this, "Create from template will clear all your current item looks, continue?", "Create From Template") != DialogResult.Yes)
                {
                    return;
                }

                if (navigator != null)
                {
                    this.NavigatorModel.ApplyState(navigator, false);
                    // Looks are always replaced: the current ones are removed and copies of the
                    // template's looks, made through GetStyle, are added.
                    this.NavigatorModel.Looks.Clear();
                    foreach (NavigationItem lookItem in ((INavigatorModel) navigator).Looks)
                    {
                        this.NavigatorModel.Looks.Add((NavigationItem) ((NavigationItemAdapter) lookItem).GetStyle());
                    }
                    // If the items were cleared, or there were none, the template's items are
                    // copied in. Otherwise the template's root group is merged into the existing
                    // one.
                    if (this.NavigatorModel.Items3.Count == 0)
                    {
                        foreach (NavigationItem item in ((INavigatorModel) navigator).Items3)
                        {
                            ((IList) this.NavigatorModel.Items3).Add((NavigationItem) ((NavigationItemAdapter) item).GetStyle());
                        }
                    }
                    else
                    {
                        this.NavigatorModel.MergeGroups(this.NavigatorModel.RootGroup, ((INavigatorModel) navigator).RootGroup, true);
                    }
                }
                // Set even when no template matched the id.
                this.Navigator.ControlSkinID = "None";
            }
        }

        public override void ConfigureSaveDialog(System.Windows.Forms.SaveFileDialog dialog)
        {
            if(this.HasCustomItems)
            {
                // Only a warning; saving goes on.
                MessageBox.Show(this, "The menu has one or more custom item(s). Custom item will not be saved when saving menu to a file.", "Save Menu", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            dialog.Filter = "EO.Web Menu File|*.EO.Menu.ascx|EO.Web Slide Menu File|*.EO.SlideMenu.ascx|EO.Web TabStrip File|*.EO.TabStrip.ascx|EO.Web TreeView File|*.EO.TreeView.ascx|All Files|*.*";
            // FilterIndex is 1-based and follows the order of the filter string: Menu 1, Slide
            // Menu 2, TabStrip 3, TreeView 4.
            switch(this.Kind)
            {
                case ControlKind.TreeView:
                    dialog.DefaultExt = ".EO.TreeView.ascx";
                    dialog.FilterIndex = 4;
                    break;
                case ControlKind.TabStrip:
                    dialog.DefaultExt = ".EO.TabStrip.ascx";
                    dialog.FilterIndex = 3;
                    break;
                case ControlKind.SlideMenu:
                    dialog.DefaultExt = ".EO.SlideMenu.ascx";
                    dialog.FilterIndex = 2;
                    break;
                // Menu and any other kind get the first filter.
                default:
                    dialog.DefaultExt = ".EO.Menu.ascx";
                    dialog.FilterIndex = 1;
                    break;
            }
        }

        public override VELTELIX.Web.WebControl[] GetAvailableControls()
        {
            NavigationItemList templates = MenuFactory.GetSkins(this.Kind);
            // The array is sized to the template count, so CopyTo starting at 0 fills it exactly.
            VELTELIX.Web.WebControl[] array = new VELTELIX.Web.WebControl[templates.Count];
            templates.CopyTo(array, 0);
            return array;
        }

        public override string[] GetTemplateIds()
        {
            // Only the plain menu kind offers these starting templates; every other kind gets
            // null.
            if (this.Kind == ControlKind.Menu)
            {
                return new string[] { "Horizontal menu", "Vertical menu", "Context Menu", "Page Context Menu" };
            }
            return null;
        }

        public override object CreateControl(string name)
        {
            // The four names must match GetTemplateIds exactly. Any other name returns null.
            VELTELIX.Web.Menu menu = null;

            if (name == "Horizontal menu")
            {
                menu = new VELTELIX.Web.Menu();
                menu.Orientation = VELTELIX.Web.Orientation.Horizontal;
            }
            else if (name == "Vertical menu")
            {
                menu = new VELTELIX.Web.Menu();
                menu.Orientation = VELTELIX.Web.Orientation.Vertical;
            }
            else if (name == "Context Menu")
            {
                // ContextMenu is stored in a Menu variable, so it derives from Menu; the same
                // holds for PageContextMenu below.
                menu = new VELTELIX.Web.ContextMenu();
            }
            else if (name == "Page Context Menu")
            {
                menu = new VELTELIX.Web.PageContextMenu();
            }
            return menu;
        }

        public override string[] GetSkinIds()
        {
            // A context menu being edited has no skin list; other cases get the skin names for the
            // current kind.
            if (this.EditedControl is VELTELIX.Web.ContextMenu)
            {
                return null;
            }
            return MenuFactory.GetSkinNames(this.Kind);
        }
    }
}

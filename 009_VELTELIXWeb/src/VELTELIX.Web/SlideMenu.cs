using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Drawing;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    ///  SlideMenu offers vertical, sliding menus, and is typically used in areas like Folder navigation, categories list, etc.
    /// </summary>
	[ToolboxData("<{0}:SlideMenu runat=\"server\" Width=\"160px\"></{0}:SlideMenu>")]
    [Description("SlideMenu offers Outlook style sliding panels.")]
    [ToolboxBitmap(typeof(SlideMenu), "SlideMenu.bmp")]
	public class SlideMenu : Menu
	{
        private PairedStateNode stateNode;

        private SerializableStateBag GetStateBag()
        {
            return stateNode.State;
        }

        private SerializableStateBag GetEnsuredStateBag()
        {
            return stateNode.EnsuredState;
        }

        protected override PairedStateNode GetPart()
        {
            return stateNode;
        }

        private PairedStateNode CreateStateNode()
        {
            return new SlideMenuStateBridge(this, base.GetPart());
        }

        private void OnStateEnsured(SerializableStateBag bag)
        {
        }

        public SlideMenu()
        {
            stateNode = CreateStateNode();
            base.ExpandOnClick = ExpandOnClickState.EnabledForTopLevelOnly;
        }

        /// <summary>
        /// Gets or sets a value indicating if only one pane can be expanded at a time. 
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Gets or sets a value indicating if only one pane can be expanded at a time. ")]
        public bool SingleExpand
        {
            get { return SerializableStateBag.GetInt(GetStateBag(), (int)SettingSlot.SingleExpandSlot, 1) != 0; }
            set { GetEnsuredStateBag().SetInt((int)SettingSlot.SingleExpandSlot, value ? 1 : 0, 1); }
        }

        /// <summary>
        /// Gets or sets the effect played while a pane expands/collapses.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(SlideMenuEffect.Glide)]
        [Description("Gets or sets the effect played while a pane expands/collapses.")]
        public SlideMenuEffect SlideEffectType
        {
            get { return (SlideMenuEffect)SerializableStateBag.GetInt(GetStateBag(), (int)SettingSlot.EffectTypeSlot, 1); }
            set { GetEnsuredStateBag().SetInt((int)SettingSlot.EffectTypeSlot, (int)value, 1); }
        }

        /// <summary>
        /// Gets or sets the duration of the effects in milliseconds.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(300)]
        [Description("Gets or sets the duration of the effects in milliseconds.")]
        public int SlideEffectDuration
        {
            get { return SerializableStateBag.GetInt(GetStateBag(), (int)SettingSlot.EffectDurationSlot, 300); }
            set { GetEnsuredStateBag().SetInt((int)SettingSlot.EffectDurationSlot, value, 300); }
        }

        /// <summary>
        /// Gets or sets the height of a slide pane when SingleExpand property is true. This property is ignored when SingleExpand property is false.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(200)]
        [Description("Gets or sets the height of a slide pane when SingleExpand property is true. This property is ignored when SingleExpand property is false.")]
        public int SlidePaneHeight
        {
            get { return SerializableStateBag.GetInt(GetStateBag(), (int)SettingSlot.PaneHeightSlot, 200); }
            set { GetEnsuredStateBag().SetInt((int)SettingSlot.PaneHeightSlot, value, 200); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether empty pane should be expanded when clicked.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether empty pane should be expanded when clicked.")]
        [DefaultValue(false)]
        public bool ExpandEmptyPane
        {
            get { return SerializableStateBag.GetInt(GetStateBag(), (int)SettingSlot.EmptyPaneSlot, 0) != 0; }
            set { GetEnsuredStateBag().SetInt((int)SettingSlot.EmptyPaneSlot, value ? 1 : 0, 0); }
        }

        //Overridden property so we can change its default
        /// <summary>
        /// Whether the submenu/slide pane should expand on mouse click or mouse over event.
        /// </summary>
        [DefaultValue(ExpandOnClickState.EnabledForTopLevelOnly)]
        [Description("Whether the submenu/slide pane should expand on mouse click or mouse over event.")]
        public override ExpandOnClickState ExpandOnClick
        {
            get
            {
                return base.ExpandOnClick;
            }
            set
            {
                base.ExpandOnClick = value;
            }
        }

        /// <summary>
        /// Loads and returns a SlideMenu instance from a specified resource file.
        /// </summary>
        /// <param name="virtualPath">The resource file to load the SlideMenu from.</param>
        /// <returns>The SlideMenu instance created from the resource file specified.</returns>
        public static SlideMenu LoadSlideMenu(string virtualPath)
        {
            return (SlideMenu)BaseNavigator.LoadFromFile(virtualPath, NavigatorType.SlideMenu);
        }

        /// <summary>
        /// Registers a custom SlideMenu skin from a specified resource file.
        /// </summary>
        /// <param name="virtualPath">The resource file to load the skin from.</param>
        /// <param name="customSkinId">The ID of the custom skin.</param>
        public static void LoadSlideMenuSkin(string virtualPath, string customSkinId)
        {
            SkinCatalog.RegisterSkin(virtualPath, customSkinId, NavigatorType.SlideMenu);
        }

        protected override void OnBeforeRender()
        {
            base.OnBeforeRender();
            bool bk;
            if (SlideMenuEffect.None == SlideEffectType)
            {
                bk = true;
            }
            else
            {
                bk = false;
            }
            if (bk == false)
            {
                MarkDirty();
            }
        }

        protected override void ApplyState(BaseNavigator source, bool full)
        {
            SlideMenu bc = (SlideMenu)source;
            base.ApplyState(source, full);
            this.SingleExpand = bc.SingleExpand;
            this.SlideEffectDuration = bc.SlideEffectDuration;
            this.SlideEffectType = bc.SlideEffectType;
            this.SlidePaneHeight = bc.SlidePaneHeight;
            this.ExpandEmptyPane = bc.ExpandEmptyPane;
        }

        protected override Orientation GetDefaultOrientation()
        {
            return Orientation.Vertical;
        }

        private class SlideMenuStateBridge : PairedStateNode
        {
            private SlideMenu owner;

            public SlideMenuStateBridge(SlideMenu menu, PairedStateNode parent)
                : base(parent, 0, (int)SettingSlot.SlotCount)
            {
                owner = menu;
            }

            public override SerializableStateBag GetState()
            {
                SerializableStateBag bag = EnsuredState;
                owner.OnStateEnsured(bag);
                return bag;
            }
        }

        private enum SettingSlot : int
        {
            SingleExpandSlot = 0,
            EffectTypeSlot = 1,
            EffectDurationSlot = 2,
            PaneHeightSlot = 3,
            EmptyPaneSlot = 4,
            SlotCount = 5
        }
	}
}

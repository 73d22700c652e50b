using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text;
using App.Internal;
namespace VELTELIX.Web
{
/// <summary>
/// A ComboBox displays a text box edit field combined with a ListBox, enabling the user to select items from the list or to enter new text.
/// </summary>
[ParseChildren(true), PersistChildren(false),
    Designer(typeof(ComboBoxDesigner)), TypeConverter(typeof(BorderImagesConverter)),
    DefaultEvent("TextChanged"),
    ToolboxData("<{0}:ComboBox runat=\"server\" Width=\"100px\"></{0}:ComboBox>"),
    Description("A ComboBox displays a text box edit field combined with a ListBox, enabling the user to select items from the list or to enter new text."),
    ToolboxBitmap(typeof(ComboBox), "ComboBox.bmp")]
public class ComboBox : WebControl, IPostBackDataHandler, IPairSink
{
    private static int[] StyleSlots = new int[] { -1, 7, 8, -3, 9, 10, 11, 12, 13, 14, 15, 16 };

    PairedStateNode valueTable;
    protected override PairedStateNode GetPart()
    {
        return this.valueTable;
    }

    #region Control Lifecycle    
	private enum StyleSlot
	{
		IconStyleSlot = -3,
		ContentSlot = -3,
		LabelHtmlSlot = -2,
		LabelStyleSlot = -1,
		TextSlot = 0,
		SlotOne = 1,
		SlotTwo = 2,
		SlotThree = 3,
		ExpandDirectionSlot = 4,
		ExpandEffectSlot = 5,
		CollapseEffectSlot = 6,
		IconAreaStyleSlot = 7,
		IconAreaHoverStyleSlot = 8,
		TextAreaStyleSlot = 9,
		TextAreaHoverStyleSlot = 10,
		TextStyleSlot = 11,
		HintTextStyleSlot = 12,
		ButtonAreaStyleSlot = 13,
		ButtonAreaHoverStyleSlot = 14,
		ButtonStyleSlot = 15,
		ButtonHoverStyleSlot = 16,
		MaxLengthSlot = 17,
		DefaultIconSlot = 18,
		EmptyStateIconSlot = 19,
		ClientSideOnFocusSlot = 20,
		ClientSideOnBlurSlot = 21,
		ClientSideGetIconSlot = 22,
		SlotCount = 23,
    }

    private SerializableStateBag GetStateBag()
    {
        return this.valueTable.State;
    }

    private SerializableStateBag EnsureStateBag()
    {
        return this.valueTable.EnsuredState;
    }

    private class ValueTable : PairedStateNode
    {
        ComboBox owner;
        public ValueTable(ComboBox owner,
            PairedStateNode parent) : 
            base (parent,
                (int)StyleSlot.IconStyleSlot,
                (int)StyleSlot.SlotCount)
        {
            this.owner = owner;
        }

        public override SerializableStateBag GetState()
        {
            SerializableStateBag state = base.GetState();
            if (state != null)
            {
                for (int i = 0; i < ComboBox.StyleSlots.Length; i++)
                {
                    StateNode.ResolveEntry(state, ComboBox.StyleSlots[i]);
                }
            }
            return state;
        }

        protected override IPartProvider[] GetChildren()
        {
            SerializableStateBag s = this.State;
            IPartProvider[] children = new IPartProvider[ComboBox.StyleSlots.Length];
            if (s != null)
            {
                for (int i = 0; i < ComboBox.StyleSlots.Length; i++)
                {
                    children[i] = (IPartProvider)s[ComboBox.StyleSlots[i]];
                }
            }
            return children;
        }

        protected override IPartProvider CreateChild(int
            index)
        {
            if (index < ComboBox.StyleSlots.Length)
            {
                return this.owner.GetStyle(ComboBox.StyleSlots[index]);
            }
            return null;
        }
    }

    /// <summary>
    /// Initializes a new instance of the ComboBox class.
    /// </summary>
    public ComboBox() :
        base(HtmlTextWriterTag.Table, typeof(IIconRenderer))
    {
        this.valueTable = new ValueTable(this,
            base.GetPart());
        this.MarkStateChanged();
    }

    private ElementStyle GetStyle(int slot)
    {
        return StateNode.GetOrCreateElementStyle(this, EnsureStateBag(), slot);
    }

    private ElementStyle GetStyle(StyleSlot slot)
    {
        return GetStyle((int)slot);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the text for the ComboBox.
    /// </summary>
    [Description("Gets or sets the text for the ComboBox."),
    DefaultValue(null)]
    public string Text
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), 0); }
        set { this.EnsureStateBag()[0] = value; }
    }

    bool textChanged;
    void IPairSink.WritePair(string icon, string text)
    {
        if (text != this.Text)
        {
            this.Text = text;
            this.textChanged = true;
        }
        this.EmptyStateIcon = icon;
    }

    /// <summary>
    /// Gets or sets the drop down template.
    /// </summary>
    [Description("Gets or sets the drop down template."),
    PersistenceMode(PersistenceMode.InnerProperty),
    TemplateInstance(TemplateInstance.Single),
    TemplateContainer(typeof(ListBox)),
    Browsable(false)]
    public ITemplate DropDownTemplate
    {
        get { return this.dropDownTemplate; }
        set
        {
            this.dropDownTemplate = value;
            this.ChildControlsCreated = false;
        }
    }
    ITemplate dropDownTemplate;

    /// <summary>
    /// Gets or sets the text to be displayed when the textbox is empty.
    /// </summary>
    [Description("Gets or sets the text to be displayed when the textbox is empty."),
    DefaultValue(null)]
    public string HintText
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), 1); }
        set { this.EnsureStateBag()[1] = value; }
    }

    /// <summary>
    /// Gets or sets the style properties for the icon area.
    /// </summary>
    [Description("Gets or sets the style properties for the icon area."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle IconAreaStyle
    {
        get { return this.GetStyle(StyleSlot.IconAreaStyleSlot); }
        set { this.IconAreaStyle.Assign(value); }
    }
    
    /// <summary>
    /// Gets or sets the style properties for the icon area when mouse is over the control.
    /// </summary>
    [Description("Gets or sets the style properties for the icon area when mouse is over the control."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle IconAreaHoverStyle
    {
        get { return this.GetStyle(StyleSlot.IconAreaHoverStyleSlot); }
        set { this.IconAreaHoverStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets the default icon when the textbox is empty.
    /// </summary>
    [Description("Gets or sets the default icon when the textbox is empty."),
    DefaultValue(null),
    Editor(typeof(ImagePreviewEditor), typeof(UITypeEditor))]
    public string DefaultIcon
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), 18); }
        set { this.EnsureStateBag()[18] = value; }
    }

    private string EmptyStateIcon
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), 19); }
        set { this.EnsureStateBag()[19] = value; }
    }

    /// <summary>
    /// Gets or sets the style properties for the hint text.
    /// </summary>
    [Description("Gets or sets the style properties for the hint text."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle HintTextStyle
    {
        get { return this.GetStyle(StyleSlot.HintTextStyleSlot); }
        set { this.HintTextStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets whether to allow custom text input.
    /// </summary>
    [Description("Gets or sets whether to allow custom text input."),
    DefaultValue(true)]
    public bool AllowCustomText
    {
        get { return SerializableStateBag.GetInt(this.GetStateBag(), 2, 1) != 0; }
        set { this.EnsureStateBag().SetInt(2, value ? 1 : 0, 1); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to automatically post back the page when the textbox loses focus after text changed.
    /// </summary>
    [Description("Gets or sets a value indicating whether to automatically post back the page when the textbox loses focus after text changed."),
    DefaultValue(false)]
    public bool AutoPostBack
    {
        get { return SerializableStateBag.GetInt(this.GetStateBag(), 3, 0) != 0; }
        set { this.EnsureStateBag().SetInt(3, value ? 1 : 0, 0); }
    }

    /// <summary>
    /// Gets or sets the list box expand direction.
    /// </summary>
    [Description("Gets or sets the list box expand direction."),
    DefaultValue(ExpandDirection.Auto)]
    public ExpandDirection ExpandDirection
    {
        get { return (ExpandDirection)SerializableStateBag.GetInt(this.GetStateBag(), 4, 0); }
        set { this.EnsureStateBag().SetInt(4, (int)value, 0); }
    }

    /// <summary>
    /// Gets or sets the effect to be played when the drop down expands.
    /// </summary>
    [Description("Gets or sets the effect to be played when the drop down expands."),
    NotifyParentProperty(true),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(Effect.EffectDeserializer), typeof(UITypeEditor)),
    DefaultValue(typeof(Effect), "NotSet")]
    public Effect ExpandEffect
    {
        get
        {
            if (this.expandEffect == null)
            {
                this.expandEffect = new Effect();
                this.EnsureStateBag()[5] = this.expandEffect;
                StateNode.EnableTrackingFor(this.valueTable, this.expandEffect);
            }
            return this.expandEffect;
        }
        set { this.ExpandEffect.CopyFrom(value); }
    }

    Effect expandEffect;

    /// <summary>
    /// Gets or sets the effect to be played when the drop down collapses.
    /// </summary>
    [Description("Gets or sets the effect to be played when the drop down collapses."),
    NotifyParentProperty(true),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(Effect.EffectDeserializer), typeof(UITypeEditor)),
    DefaultValue(typeof(Effect), "NotSet")]
    public Effect CollapseEffect
    {
        get
        {
            if (this.collapseEffect == null)
            {
                this.collapseEffect = new Effect();
                this.EnsureStateBag()[6] = this.collapseEffect;
                StateNode.EnableTrackingFor(this.valueTable, this.collapseEffect);
            }
            return this.collapseEffect;
        }
        set { this.CollapseEffect.CopyFrom(value); }
    }

    Effect collapseEffect;

    /// <summary>
    /// Gets or sets the label html.
    /// </summary>
    [Description("Gets or sets the label html."),
    DefaultValue(null)]
    public string LabelHtml
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), -2); }
        set { this.EnsureStateBag()[-2] = value; }
    }

    /// <summary>
    /// Gets or sets the style properties for the text label.
    /// </summary>
    [Description("Gets or sets the style properties for the text label."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle LabelStyle
    {
        get { return this.GetStyle(StyleSlot.LabelStyleSlot); }
        set { this.LabelStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets the style properties for the textbox area.
    /// </summary>
    [Description("Gets or sets the style properties for the textbox area."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle TextAreaStyle
    {
        get { return this.GetStyle(StyleSlot.TextAreaStyleSlot); }
        set { this.TextAreaStyle.Assign(value); }
    }
    
    /// <summary>
    /// Gets or sets the style properties for the textbox area when mouse is over the control.
    /// </summary>
    [Description("Gets or sets the style properties for the textbox area when mouse is over the control."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle TextAreaHoverStyle
    {
        get { return this.GetStyle(StyleSlot.TextAreaHoverStyleSlot); }
        set { this.TextAreaHoverStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets the style properties for the text box.
    /// </summary>
    [Description("Gets or sets the style properties for the text box."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle TextStyle
    {
        get { return this.GetStyle(StyleSlot.TextStyleSlot); }
        set { this.TextStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets the style properties for item icon.
    /// </summary>
    [Description("Gets or sets the style properties for item icon."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle IconStyle
    {
        get { return this.GetStyle(StyleSlot.IconStyleSlot); }
        set { this.IconStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets the style properties for the drop down button area.
    /// </summary>
    [Description("Gets or sets the style properties for the drop down button area."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle ButtonAreaStyle
    {
        get { return this.GetStyle(StyleSlot.ButtonAreaStyleSlot); }
        set { this.ButtonAreaStyle.Assign(value); }
    }
    
    /// <summary>
    /// Gets or sets the style properties for the drop down button area when mouse is over the control.
    /// </summary>
    [Description("Gets or sets the style properties for the drop down button area when mouse is over the control."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle ButtonAreaHoverStyle
    {
        get { return this.GetStyle(StyleSlot.ButtonAreaHoverStyleSlot); }
        set { this.ButtonAreaHoverStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets the style properties for the drop down button.
    /// </summary>
    [Description("Gets or sets the style properties for the drop down button."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle ButtonStyle
    {
        get { return this.GetStyle(StyleSlot.ButtonStyleSlot); }
        set { this.ButtonStyle.Assign(value); }
    }
    
    /// <summary>
    /// Gets or sets the style properties for the drop down button when mouse is over the control.
    /// </summary>
    [Description("Gets or sets the style properties for the drop down button when mouse is over the control."),
    NotifyParentProperty(true),
    RefreshProperties(RefreshProperties.Repaint),
    PersistenceMode(PersistenceMode.InnerProperty),
    Editor(typeof(StyleEditor), typeof(UITypeEditor))]
    public ElementStyle ButtonHoverStyle
    {
        get { return this.GetStyle(StyleSlot.ButtonHoverStyleSlot); }
        set { this.ButtonHoverStyle.Assign(value); }
    }

    /// <summary>
    /// Gets or sets the maximum number of characters allowed in the text box.
    /// </summary>
    [Description("Gets or sets the maximum number of characters allowed in the text box."),
    DefaultValue(0)]
    public int MaxLength
    {
        get { return SerializableStateBag.GetInt(this.GetStateBag(), 17, 0); }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            this.EnsureStateBag().SetInt(17, value, 0);
        }
    }

    /// <summary>
    /// Returns the container control for the drop down.
    /// </summary>
    [Description("Returns the container control for the drop down."),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.Web.UI.Control DropDownContainer
    {
        get
        {
            this.EnsureChildControls();
            return this.dropDownContainer;
        }
    }
    System.Web.UI.Control dropDownContainer;

    /// <summary>
    /// Gets or sets the name of the client side JavaScript function to be called when the ComboBox receives focus.
    /// </summary>
    [Description("Gets or sets the name of the client side JavaScript function to be called when the ComboBox receives focus."),
    DefaultValue(null)]
    public string ClientSideOnFocus
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), 20); }
        set { this.EnsureStateBag()[20] = value; }
    }

    /// <summary>
    /// Gets or sets the name of the client side JavaScript function to be called when the ComboBox loses focus.
    /// </summary>
    [Description("Gets or sets the name of the client side JavaScript function to be called when the ComboBox loses focus."),
    DefaultValue(null)]
    public string ClientSideOnBlur
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), 21); }
        set { this.EnsureStateBag()[21] = value; }
    }

    /// <summary>
    /// Gets or sets the name of the client side JavaScript function to be called to get the icon.
    /// </summary>
    [Description("Gets or sets the name of the client side JavaScript function to be called when the ComboBox loses focus."),
    DefaultValue(null)]
    public string ClientSideGetIcon
    {
        get { return SerializableStateBag.GetString(this.GetStateBag(), 22); }
        set { this.EnsureStateBag()[22] = value; }
    }

    #endregion

    #region Events
    /// <summary>
    /// Raised when the text is changed.
    /// </summary>
    public event EventHandler TextChanged;

    #endregion

    #region Overrides
    /// <summary>Creates the child controls.</summary>
    /// <remarks>Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.</remarks>
    protected override void CreateChildControls()
    {
        base.CreateChildControls();
        this.UpdateDesignMode();

        if (this.HasState() && !WebControlBase.IsRuntimeActive())
        {
            return;
        }

        if (!WebControlBase.IsRuntimeActive() && this.DropDownTemplate == null)
        {
            throw new Exception("DropDownTemplate must be set.");
        }

        if (WebControlBase.IsRuntimeActive() && this.DropDownTemplate == null)
        {
            ComboBoxPresets.SetDefaultDropDownTemplate(this);
        }

        System.Web.UI.Control dropDownContainer = new NamingContainerControl2();
        this.Controls.Add(dropDownContainer);
        this.dropDownContainer = dropDownContainer;
        this.DropDownTemplate.InstantiateIn(dropDownContainer);
    }

    protected override bool HasStyleSettings()
    {
        return WebControl.HasNonEmptyStyle(this.GetStateBag(), ComboBox.StyleSlots);
    }

    private IIconRenderer GetRenderer()
    {
        return (IIconRenderer)this.GetState();
    }
    /// <summary>
    /// Applies the specified style to this control.
    /// </summary>
    /// <param name="applyAll">A Boolean value that specifies whether to apply all the properties in the style even when they are not set in the StyleSheetTheme property.</param>
    protected override void OnPrepareRender(bool applyAll)
    {
        string skinName = this.ControlSkinID;
        if (StringHelpers.IsNonEmpty(skinName) && skinName != "None")
        {
            Web.ComboBox skin = ComboBoxPresets.GetComboBox(skinName);
            if (skin != null)
            {
                if (applyAll)
                {
                    this.CopyProperties(skin, false, true);
                }
                else
                {
                    this.CopyStyles(this, skin, true);
                }
            }
        }
    }

    /// <summary>
    /// Applies the specified style from skin.
    /// </summary>
    /// <param name="copyFromSkin">The style instance that overrides the control's style.</param>
    /// <param name="defaultProperty">Specifies whether all of the control's style attributes should be applied, whether or not the control's <code><see cref="P:VELTELIX.Web.ComboBox.EnableTheming">EnableTheming</see></code> property is set.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual void CopyFrom(ComboBox copyFromSkin, bool defaultProperty)
    {
        this.CopyProperties(copyFromSkin, defaultProperty, false);
    }
    private void CopyProperties(ComboBox source, bool defaultProperty, bool applyOnly)
    {
        this.LabelHtml = source.LabelHtml;
        this.Text = source.Text;
        this.HintText = source.HintText;
        this.AllowCustomText = source.AllowCustomText;
        this.AutoPostBack = source.AutoPostBack;
        this.ExpandEffect = source.ExpandEffect;
        this.DefaultIcon = source.DefaultIcon;
        this.EmptyStateIcon = source.EmptyStateIcon;
        this.CollapseEffect = source.CollapseEffect;
        this.Width = source.Width;
        this.Height = source.Height;
        this.CopyStyles(this, source, applyOnly);

        this.DropDownTemplate = source.DropDownTemplate;

        this.DesignOptions.CopyFrom(source.DesignOptions, defaultProperty);
    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        for (int i = 0; i < StyleSlots.Length; i++)
        {
            this.ApplyElementStyle(StyleSlots[i]);
        }
        if (WebControlBase.IsRuntimeActive())
        {
            ComboBoxPresets.SetDefaultDropDownTemplate(this);
        }
        this.Page.RegisterRequiresPostBack(this);
        this.GetRenderer().Validate();
    }
    private void ApplyElementStyle(int slot)
    {
        this.ApplyElementStyle(this.valueTable.State, slot);
    }
    protected override void OnStyleRefresh()
    {
        this.ApplyStylesAt(this.valueTable.State, StyleSlots);
    }
    private void CopyStyles(ComboBox target, ComboBox source, bool applyOnly)
    {
        SerializableStateBag sourceStyles = source.valueTable.State;
        for (int i = 0; i < StyleSlots.Length; i++)
        {
            if (applyOnly)
            {
                ElementStyle style = sourceStyles == null ? null : (ElementStyle)sourceStyles[StyleSlots[i]];
                ICaptionedItem item = this.GetStyle(StyleSlots[i]);
                item.ApplyStyle(style);
            }
            else
            {
                ElementStyle sourceStyle = StateNode.GetOrCreateElementStyle(source, sourceStyles, StyleSlots[i]);
                this.GetStyle(StyleSlots[i]).Assign(sourceStyle);
            }
        }
    }

    /// <summary>
    /// Render this control to the output parameter specified.
    /// </summary>
    /// <param name="output"> The HTML writer to write out to </param>
    protected override void RenderBody(System.Web.UI.HtmlTextWriter output)
    {
        this.GetRenderer().RenderHeader(output);
        this.RenderStyleSheet(output);
        this.AddIdAttribute(output);
        this.GetRenderer().Render(output);
        this.FireUnload(output);
    }

    protected internal override string GetFallbackContent()
    {
        DesignerServices.PropertyFilterHost.RegisterRenderer(this, (IStyledRenderer)this.GetState());
        ComboBox copy = (ComboBox)DesignerServices.ActiveRenderHost.CreatePreviewCopy(this);
        this.CopyStyleAndId(this, copy);
        copy.UpdateDesignMode();
        string html = copy.GetRenderer().GetTagName4();
        return html;
    }

    protected override void OnInit(EventArgs e)
    { 
        base.OnInit(e);
        this.EnsureChildControls();
    }

    protected override void RegisterClientState()
    {
        base.RegisterClientState();
        this.DefaultIcon = this.ResolveImagePath(this.DefaultIcon);
        this.EmptyStateIcon = this.ResolveImagePath(this.EmptyStateIcon);
        this.GetRenderer().ResetClientScript();
    }

    #endregion

    #region IPostBackDataHandler Members

    bool System.Web.UI.IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
    {
        return true;
    }

    void System.Web.UI.IPostBackDataHandler.RaisePostDataChangedEvent()
    {
        if (this.textChanged)
        {
            if (this.TextChanged != null)
            {
                this.TextChanged(this, EventArgs.Empty);
            }
        }
    }

    #endregion
}
}

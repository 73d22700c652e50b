using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using App.Internal;

namespace VELTELIX.Web
{
    /// <summary>
    /// Represents a spell checker control.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    [TypeConverter(typeof(BorderImagesConverter))]
    [ToolboxData("<{0}:SpellChecker runat=\"server\"></{0}:SpellChecker>")]
    [Description("Represents a spell checker control.")]
    [ToolboxBitmap(typeof(Splitter), "SpellChecker.bmp")]
    [Designer(typeof(ControlPlaceholderDesigner))]
    public class SpellChecker : WebControl, ISelectable
    {
        private const int DefaultMaxSuggestions = 10;
        private System.Web.UI.Control _frame;
        private PairedStateNode _store;

        /// <summary>
        /// Occurs when a custom word is added.
        /// </summary>
        public event SpellCheckerEventHandler CustomWord;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpellChecker"/> class.
        /// </summary>
        public SpellChecker()
            : base(HtmlTextWriterTag.Span, typeof(ITemplateRenderer))
        {
            _store = new SpellCheckerPropertyStore(this, base.GetPart());
        }

        private SerializableStateBag ReadState()
        {
            return _store.State;
        }

        private SerializableStateBag WriteState()
        {
            return _store.EnsuredState;
        }

        /// <summary>
        /// Returns the state node that holds the properties of this control.
        /// </summary>
        protected override PairedStateNode GetPart()
        {
            return _store;
        }

        private ITemplateRenderer GetRenderer()
        {
            return (ITemplateRenderer)GetState();
        }

        /// <summary>
        /// Gets or sets the language of the contents to be checked.
        /// </summary>
        /// <remarks>
        /// <para>If you don't specify the language using this property, the
        /// language defaults to the user interface language for the current user.
        /// </para>
        /// </remarks>
        [DefaultValue(null),
         Description("Gets or sets the language of the contents to be checked.")]
        public string Language
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.Language, null);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.Language, value, null);
            }
        }

        /// <summary>
        /// Gets or sets the ID of the control to check.
        /// </summary>
        /// <remarks>
        /// <para>Multiple controls can be specified as a comma separated list of IDs.
        /// </para>
        /// </remarks>
        [Description("Gets or sets the ID of the control to check.")]
        public string ControlToCheck
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ControlToCheck, null);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.ControlToCheck, value, null);
            }
        }

        /// <summary>
        /// Gets or sets the ID of the ContextMenu to be used by this spell checker.
        /// </summary>
        /// <remarks>
        /// <para>Either 
        /// <c>ContextMenuID</c> or <c>DialogID</c>
        /// needs to
        /// be set. 
        /// </para>
        /// </remarks>
        [DefaultValue(null),
         Description("Gets or sets the ID of the ContextMenu to be used by this spell checker."),
         Editor(typeof(ContextMenuIdListProvider), typeof(UITypeEditor))]
        public string ContextMenuID
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ContextMenuId, null);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.ContextMenuId, value, null);
            }
        }

        /// <summary>
        /// Gets or sets ID of the SpellCheckerDialog to be used by this spell checker.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Either 
        /// <c>ContextMenuID</c> or <c>DialogID</c>
        /// needs to
        /// be set. 
        /// </para>
        /// </remarks>
        [DefaultValue(null),
         Description("Gets or sets ID of the SpellCheckerDialog to be used by this spell checker."),
        Editor(typeof(DialogIdListProvider), typeof(UITypeEditor))]
        public string DialogID
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.DialogId, null);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.DialogId, value, null);
            }
        }

        /// <summary>
        /// Gets or sets the ID of button that starts spell checking.
        /// </summary>
        [DefaultValue(null),
         Description("Gets or sets the ID of button that starts spell checking."),
         Editor(typeof(ProgressBar.ButtonIdEditor), typeof(UITypeEditor))]
        public string StartButton
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.StartButton2, null);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.StartButton2, value, null);
            }
        }

        /// <summary>
        /// Specifies the style for highlighting spell errors.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Description("Specifies the style for highlighting spell errors.")]
        [Editor(typeof(StyleEditor), typeof(UITypeEditor))]
        public ElementStyle ErrorStyle
        {
            get
            {
                return GetElementStyle(StyleSlot.ErrorStyle);
            }
            set
            {
                this.ErrorStyle.Assign(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether suggestions list includes words that sound like the misspelled one.
        /// </summary>
        [DefaultValue(true),
         Description("Gets or sets a value indicating whether suggestions list includes words that sound like the misspelled one.")]
        public bool EnableSoundsLike
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.EnableSoundsLike, 1) != 0;
            }
            set
            {
                WriteState().SetInt((int)StyleSlot.EnableSoundsLike, value ? 1 : 0, 1);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether word with all capital
        /// letters should always be considered valid.
        /// </summary>
        [DefaultValue(true),
         Description("Gets or sets a value indicating whether word with all capital letters should always be considered valid.")]
        public bool IgnoreAllCapital
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.IgnoreAllCapital, 1) != 0;
            }
            set
            {
                WriteState().SetInt((int)StyleSlot.IgnoreAllCapital, value ? 1 : 0, 1);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether word that contains non 
        /// alpha characters should always be considered valid. 
        /// </summary>
        [DefaultValue(true),
         Description("Gets or sets a value indicating whether word that contains non alpha characters should always be considered valid.")]
        public bool IgnoreNonAlpha
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.IgnoreNonAlpha, 1) != 0;
            }
            set
            {
                WriteState().SetInt((int)StyleSlot.IgnoreNonAlpha, value ? 1 : 0, 1);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether web address should always be considered valid.
        /// </summary>
        [DefaultValue(true),
         Description("Gets or sets a value indicating whether web address should always be considered valid.")]
        public bool IgnoreWebAddress
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.IgnoreWebAddress, 1) != 0;
            }
            set
            {
                WriteState().SetInt((int)StyleSlot.IgnoreWebAddress, value ? 1 : 0, 1);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the spell checker automatically matches case of the original word when making corrections.
        /// </summary>
        [DefaultValue(true),
         Description("Gets or sets a value indicating whether the spell checker automatically matches case of the original word when making corrections.")]
        public bool AutoMatchCase
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.AutoMatchCase, 1) != 0;
            }
            set
            {
                WriteState().SetInt((int)StyleSlot.AutoMatchCase, value ? 1 : 0, 1);
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of suggestions returned by the spell checker
        /// for each misspelled word.
        /// </summary>
        [DefaultValue(DefaultMaxSuggestions),
         Description("Gets or sets the maximum number of suggestions returned by the spell checker for each misspelled word.")]
        public int MaxSuggestions
        {
            get
            {
                return SerializableStateBag.GetInt(ReadState(), (int)StyleSlot.MaxSuggestions, DefaultMaxSuggestions);
            }
            set
            {
                WriteState().SetInt((int)StyleSlot.MaxSuggestions, value, DefaultMaxSuggestions);
            }
        }

        private const string DefaultIgnoreOnce = "Ignore Once";
        /// <summary>
        /// Gets or sets the menu item text for the 'Ignore Once' menu item.
        /// </summary>
        [DefaultValue(DefaultIgnoreOnce),
         Description("Gets or sets the menu item text for the 'Ignore Once' menu item.")]
        public string IgnoreOnceMenuItemText
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.IgnoreOnceText, DefaultIgnoreOnce);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.IgnoreOnceText, value, DefaultIgnoreOnce);
            }
        }

        private const string DefaultIgnoreAll = "Ignore All";
        /// <summary>
        /// Gets or sets the menu item text for the 'Ignore All' menu item.
        /// </summary>
        [DefaultValue(DefaultIgnoreAll),
         Description("Gets or sets the menu item text for the 'Ignore All' menu item.")]
        public string IgnoreAllMenuItemText
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.IgnoreAllText, DefaultIgnoreAll);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.IgnoreAllText, value, DefaultIgnoreAll);
            }
        }

        private const string DefaultNoSuggestion = "(None)";
        /// <summary>
        /// Gets or sets the menu item text for the 'No Suggestion' menu item.
        /// </summary>
        [DefaultValue(DefaultNoSuggestion),
         Description("Gets or sets the menu item text for the 'No Suggestion' menu item.")]
        public string NoSuggestionMenuItemText
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.NoSuggestionText, DefaultNoSuggestion);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.NoSuggestionText, value, DefaultNoSuggestion);
            }
        }

        private const string DefaultAddCustom = "Add To Dictionary";
        /// <summary>
        /// Gets or sets the menu item text for the 'Add Custom' menu item.
        /// </summary>
        [DefaultValue(DefaultAddCustom),
         Description("Gets or sets the menu item text for the 'Add Custom' menu item.")]
        public string AddCustomMenuItemText
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.AddCustomText, DefaultAddCustom);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.AddCustomText, value, DefaultAddCustom);
            }
        }

        private const string DefaultCancelMenu = "Stop";
        /// <summary>
        /// Gets or sets the menu item text for the 'Stop' menu item.
        /// </summary>
        [DefaultValue(DefaultCancelMenu),
         Description("Gets or sets the menu item text for the 'Stop' menu item.")]
        public string EndCheckerMenuItemText
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.EndCheckerText, DefaultCancelMenu);
            }
            set
            {
                WriteState().SetString((int)StyleSlot.EndCheckerText, value, DefaultCancelMenu);
            }
        }

        /// <summary>
        /// Gets or sets the name of the client side JavaScript function to be 
        /// called when when the spell checker corrects a word.
        /// </summary>
        [DefaultValue(null),
         Description("Gets or sets the name of the client side JavaScript function to be called when when the spell checker corrects a word.")]
        public string ClientSideOnCorrectError
        {
            get
            {
                return SerializableStateBag.GetString(ReadState(), (int)StyleSlot.ClientSideOnCorrectError);
            }
            set
            {
                WriteState()[(int)StyleSlot.ClientSideOnCorrectError] = value;
            }
        }

        private ElementStyle GetElementStyle(int aid)
        {
            return StateNode.GetOrCreateElementStyle(this, WriteState(), aid);
        }
        private ElementStyle GetElementStyle(StyleSlot aid)
        {
            return GetElementStyle((int)aid);
        }

        /// <summary>
        /// Raises the Init event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        /// <summary>
        /// Ensures that child controls are created.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _frame = GetRenderer().GetTemplateControl();
        }

        /// <summary>
        /// Raises the OnPreRender event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (this.ErrorStyle.IsEmpty)
                this.ErrorStyle.CssText = "color: red; background-color: yellow";

            SerializableStateBag state = _store.State;
            if (state != null)
            {
                for (int i = 0; i < Styles.Length; i++)
                {
                    ElementStyle estyle = (ElementStyle)state[Styles[i]];
                    if (estyle != null)
                        ((IStyledRenderer)GetRenderer()).ApplyElementStyle(estyle, (string)null);
                }
            }

            GetRenderer().Validate();
        }

        /// <summary>
        /// Renders the contents of the control within a given HtmlTextWriter.
        /// </summary>
        protected override void RenderBody(HtmlTextWriter writer)
        {
            UpdateDesignMode();
            if (!HasState())
            {
                // client data for SpellCheck.js: the check callback, the language, the dialog
                writer.Write("<span id=\"{0}\" style=\"display:none\" data-eo-callback=\"{1}\" data-eo-lang=\"{2}\" data-eo-max=\"{3}\" data-eo-dialog=\"{4}\"></span>",
                    ClientID, _frame.ClientID, System.Web.HttpUtility.HtmlAttributeEncode(Language), MaxSuggestions, DialogID);
                this.RenderChildren(writer);
                GetRenderer().RenderHeader(writer);
                GetRenderer().Render(writer);
            }
        }

        /// <summary>
        /// Resolves the referenced controls and registers the client side state.
        /// </summary>
        protected override void RegisterClientState()
        {
            base.RegisterClientState();

            if (StringHelpers.IsNonEmpty(StartButton))
            {
                System.Web.UI.Control button = this.NamingContainer.FindControl(StartButton);
                System.Web.UI.WebControls.WebControl webButton = button as System.Web.UI.WebControls.WebControl;
                if (webButton != null)
                {
                    webButton.Attributes["onclick"] = "return false;";
                    StartButton = webButton.ClientID;
                }
            }

            if (StringHelpers.IsNonEmpty(ControlToCheck))
            {
                string ids = ControlToCheck;
                string[] parts = ids.Split(new char[] { ',' });
                ids = string.Empty;
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i > 0)
                        ids += ",";
                    System.Web.UI.Control target = this.NamingContainer.FindControl(parts[i]);
                    if (target != null)
                        ids += target.ClientID;
                    else
                        ids += parts[i];
                }
                ControlToCheck = ids;
            }

            if (StringHelpers.IsNonEmpty(ContextMenuID))
            {
                ContextMenu menu = this.NamingContainer.FindControl(ContextMenuID) as ContextMenu;
                if (menu == null)
                    throw new Exception(string.Format("ContextMenu '{0}' for SpellChecker '{1}' can not be found.", ContextMenuID, this.ID));

                menu.Items.Clear();
                for (int i = 0; i < MaxSuggestions; i++)
                    menu.Items.Add(string.Empty);

                if (StringHelpers.IsNonEmpty(IgnoreOnceMenuItemText) ||
                    StringHelpers.IsNonEmpty(IgnoreAllMenuItemText) ||
                    StringHelpers.IsNonEmpty(AddCustomMenuItemText))
                    menu.Items.AddSeparator();

                menu.Items.Add(IgnoreOnceMenuItemText).Visible = StringHelpers.IsNonEmpty(IgnoreOnceMenuItemText);
                menu.Items.Add(IgnoreAllMenuItemText).Visible = StringHelpers.IsNonEmpty(IgnoreAllMenuItemText);
                menu.Items.Add(AddCustomMenuItemText).Visible = StringHelpers.IsNonEmpty(AddCustomMenuItemText);

                if (StringHelpers.IsNonEmpty(EndCheckerMenuItemText))
                {
                    menu.Items.AddSeparator();
                    menu.Items.Add(EndCheckerMenuItemText);
                }

                ContextMenuID = menu.ClientID;
                DialogID = null;
            }
            else if (StringHelpers.IsNonEmpty(DialogID))
            {
                System.Web.UI.Control dialog = this.NamingContainer.FindControl(DialogID);
                if (dialog != null)
                {
                    if (dialog is SpellCheckerDialog)
                        DialogID = dialog.ClientID;
                    else
                        throw new Exception("DialogID must be the ID of an VELTELIX.Web.SpellCheckerDialog control.");
                }
            }
            else
                throw new Exception("Either DialogID or ContextMenuID must be set for a SpellChecker control.");

            if (!StringHelpers.IsNonEmpty(Language))
                Language = Thread.CurrentThread.CurrentUICulture.Name;

            WriteState()[(int)StyleSlot.ClientIdOfHost] = _frame.ClientID;
            WriteState()[(int)StyleSlot.HasCustomWordHandler] = CustomWord != null;
            GetRenderer().ResetClientScript();
        }

        /// <summary>
        /// Adds a custom word to the dictionary of the specified language.
        /// </summary>
        public static void AddCustomWord(string lang, string word, bool @global)
        {
            DesignerServices.RuntimeConfig.AddWordToDictionary(lang, word, @global);
        }

        /// <summary>
        /// Adds a custom word to the dictionary of the current language.
        /// </summary>
        public void AddCustomWord(string word)
        {
            this.AddCustomWord(word, false);
        }

        /// <summary>
        /// Adds a custom word to the dictionary of the current language.
        /// </summary>
        public void AddCustomWord(string word, bool @global)
        {
            string lang = Language;
            if (lang == null)
                lang = Thread.CurrentThread.CurrentUICulture.Name;
            AddCustomWord(lang, word, @global);
        }

        void ISelectable.Select(string word)
        {
            if (CustomWord != null)
            {
                SpellCheckerEventArgs args = new SpellCheckerEventArgs(word);
                CustomWord(this, args);
            }
        }

        private static readonly int[] Styles = new int[]
        {
            (int)StyleSlot.ErrorStyle 
        };

        internal class DialogIdListProvider : DropDownListEditor
        {
            protected override void PopulateItems(TypeEditContext context, ArrayList items)
            {
                Page page = context.OwnerPage;
                if (page != null)
                {
                    System.Web.UI.Control[] controls = ControlSearch.FindControlsOfType(page, typeof(SpellCheckerDialog));
                    for (int i = 0; i < controls.Length; i++)
                    {
                        System.Web.UI.Control control = controls[i];
                        items.Add(control.ID);
                    }
                }

            }
        }

        internal class ContextMenuIdListProvider : DropDownListEditor
        {
            protected override void PopulateItems(TypeEditContext context, ArrayList items)
            {
                Page page = context.OwnerPage;
                if (page != null)
                {
                    System.Web.UI.Control[] controls = ControlSearch.FindControlsOfType(page, typeof(ContextMenu));
                    for (int i = 0; i < controls.Length; i++)
                    {
                        System.Web.UI.Control control = controls[i];
                        items.Add(control.ID);
                    }
                }
            }
        }

        private class SpellCheckerPropertyStore : PairedStateNode
        {
            private SpellChecker _owner;
            public SpellCheckerPropertyStore(SpellChecker owner, PairedStateNode inner)
            : base(inner, (int)StyleSlot.FirstSlot, (int)StyleSlot.StoreSlotCount)
            {
                this._owner = owner;
            }

            public override SerializableStateBag GetState()
            {
                SerializableStateBag state = base.GetState();
                if (state != null)
                {
                    for (int i = 0; i < Styles.Length; i++)
                    {
                        StateNode.ResolveEntry(state, Styles[i]);
                    }

                }
                return state;
            }

            protected override IPartProvider[] GetChildren()
            {
                SerializableStateBag state = State;
                IPartProvider[] children = new IPartProvider[Styles.Length];
                if (state != null)
                {
                    for (int i = 0; i < Styles.Length; i++)
                    {
                        children[i] = (IPartProvider)state[Styles[i]];
                    }
                }
                return children;
            }

            protected override IPartProvider CreateChild(int index)
            {
                if (index < Styles.Length)
                {
                    return _owner.GetElementStyle(Styles[index]);
                }
                return null;
            }
        }

        private enum StyleSlot
        {
            IgnoreOnceText = -4,
            FirstSlot = -4,
            IgnoreAllText = -3,
            AddCustomText = -2,
            EndCheckerText = -1,
            Language = 0,
            ControlToCheck = 1,
            StartButton2 = 2,
            ContextMenuId = 3,
            DialogId = 4,
            ErrorStyle = 5,
            MaxSuggestions = 6,
            EnableSoundsLike = 7,
            IgnoreAllCapital = 8,
            IgnoreNonAlpha = 9,
            IgnoreWebAddress = 10,
            NoSuggestionText = 11,
            AutoMatchCase = 12,
            ClientSideOnCorrectError = 13,
            ClientIdOfHost = 14,
            HasCustomWordHandler = 15,
            StoreSlotCount = 16,
        }
    }
}

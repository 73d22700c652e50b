/*
 * Supplies the design-time property editors for VELTELIX web controls and navigation items.
 * ComponentEditContext wraps the object being edited and works out its component, web control and
 * directories, and reports design mode, root path, page and navigator. TypeEditContext adds the
 * type-descriptor context and service provider. ValueEditorBase turns each UITypeEditor call into
 * ResolveEditStyle or EditValueCore on a fresh TypeEditContext, and subclasses override those two.
 * Drop-down editors fill a ListBox from PopulateItems and show it through the
 * IWindowsFormsEditorService, which they keep in a field so the click handler can close it; the
 * other editors use dialogs, the URL builder or DesignerServices helpers.
 */
namespace App.Internal {
    /// <summary>
    /// Represents an place in the design-time. It may be a control, a navigation bar or something.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ComponentEditContext {
        /// <summary>
        /// The object passed to the constructor, kept as is; Instance returns it even when no
        /// component could be resolved from it.
        /// </summary>
        private object _UnderlyingElement;
        /// <summary>
        /// Resolved component: the object itself if it is an IComponent, otherwise one from an
        /// IComponentProvider or an ITypeResolver; null when none applies.
        /// </summary>
        private System.ComponentModel.IComponent _Component;
        /// <summary>
        /// Set only when the resolved component is a VELTELIX WebControl; the two directory fields
        /// are filled only in that case.
        /// </summary>
        private VELTELIX.Web.WebControl _WebControl;
        /// <summary>
        /// Read from the control's Caption through IPanelControl; ResolvedRootPath prefers it over
        /// the designer display name.
        /// </summary>
        private string _ScriptBaseDirectory;
        /// <summary>
        /// Copied once at construction, so later changes to the control's ImageBaseDirectory are
        /// not seen; ImageDirectoryOverride takes precedence in ResolvedImageUrl.
        /// </summary>
        private string _ImageBaseDirectory;
        /// <summary>
        /// Image directory that takes the place of the control's image base directory.
        /// </summary>
        public string ImageDirectoryOverride;
        /// <summary>
        /// An additional path of the element.
        /// </summary>
        public string ExtraPath;
        /// <summary>
        /// Creates a new design-time place based on the specified underlying object
        /// </summary>
        /// <param name="underlyingObject"></param>
        public ComponentEditContext(object underlyingObject) {
            this._UnderlyingElement = underlyingObject;
            // The direct cast is tried first; the provider and resolver fallbacks run only when
            // the object is not itself a component.
            this._Component = underlyingObject as System.ComponentModel.IComponent;
            if (_Component == null) {
                if (_UnderlyingElement is IComponentProvider) {
                    // A provider is asked before a resolver, so an object implementing both gets a
                    // freshly created component.
                    _Component = ((IComponentProvider)_UnderlyingElement).CreateComponent();
                } else if (_UnderlyingElement is ITypeResolver) {
                    // The resolver's result is cast directly, so a returned object that is not an
                    // IComponent throws InvalidCastException from the constructor.
                    _Component = (System.ComponentModel.IComponent)((ITypeResolver)_UnderlyingElement).Resolve(typeof(System.ComponentModel.IComponent));
                }
            }
            if (_Component != null) {
                _WebControl = _Component as VELTELIX.Web.WebControl;
                if (_WebControl != null) {
                    // The cast is unconditional, so every WebControl reaching here must implement
                    // IPanelControl or the constructor throws.
                    _ScriptBaseDirectory = ((IPanelControl)_WebControl).Caption;
                    _ImageBaseDirectory = _WebControl.ImageBaseDirectory;
                }
            }
        }
        /// <summary>
        /// Determines whether the control is in design mode
        /// </summary>
        public bool IsInDesignMode {
            get {
                // Walks from the component up the ASP.NET Control parent chain and returns true as
                // soon as any level is sited in design mode; the walk ends at the first component
                // that is not a Control or at the root, e.g. an unsited child whose parent is
                // sited in design mode still counts.
                System.ComponentModel.IComponent c = _Component;
                while (c != null) {
                    if (c.Site != null && c.Site.DesignMode) return true;
                    System.Web.UI.Control wc = c as System.Web.UI.Control;
                    if (wc == null) break;
                    c = wc.Parent;
                }
                return false;
            }
        }
        /// <summary>
        /// The underlying object.
        /// </summary>
        public object Instance { get { return _UnderlyingElement; } }
        /// <summary>
        /// The component, if the underlying place is a component
        /// </summary>
        public System.ComponentModel.IComponent Component { get { return _Component; } }
        /// <summary>
        /// The parent container.
        /// </summary>
        public System.ComponentModel.IContainer Container {
            // Null when there is no component or it has no site; otherwise the site's container.
            get { var c = Component; return c == null || c.Site == null ? null : c.Site.Container; }
        }
        /// <summary>
        /// Gets the root path.
        /// </summary>
        public string ResolvedRootPath {
            get {
                // A non-empty script base directory wins; otherwise the designer's display name is
                // used only in design mode with a designer editor registered, and in every other
                // case the result is null.
                if (StringHelpers.IsNonEmpty(_ScriptBaseDirectory))
                    return _ScriptBaseDirectory;
                if (IsInDesignMode && DesignerServices.DesignerEditor != null) {
                    // The component is non-null here because IsInDesignMode needs one, but its own
                    // site can still be null when design mode came from an ancestor's site.
                    System.ComponentModel.ISite site = _Component != null ? _Component.Site : null;
                    return DesignerServices.DesignerEditor.GetDisplayName(site);
                }
                return null;
            }
        }
        /// <summary>
        /// Gets the image base directory.
        /// </summary>
        public string ResolvedImageUrl {
            get {
                // The override comes first, then the control's directory; with either non-empty it
                // is resolved against the root path, e.g. root "~/Site" and directory "images"
                // become PathHelper.ResolveUrl("~/Site", null, "images"); with neither, the bare
                // root path is returned.
                string imageBaseDirectory = this.ImageDirectoryOverride;
                if (!StringHelpers.IsNonEmpty(imageBaseDirectory))
                    imageBaseDirectory = _ImageBaseDirectory;
                if (StringHelpers.IsNonEmpty(imageBaseDirectory))
                    return PathHelper.ResolveUrl(ResolvedRootPath, null, imageBaseDirectory);
                return ResolvedRootPath;
            }
        }
        /// <summary>
        /// Gets the Page object.
        /// </summary>
        public System.Web.UI.Page OwnerPage {
            // Null when the component is absent or not an ASP.NET Control; otherwise the control's
            // Page, which may itself be null if the control is not on a page.
            get { return Component is System.Web.UI.Control ? ((System.Web.UI.Control)Component).Page : null; }
        }
        /// <summary>
        /// Gets the navigation item of the underlying object
        /// </summary>
        public VELTELIX.Web.NavigationItem CurrentNavigationItem {
            get {
                // A NavigationItem instance is returned as is, a NavigationItemGroup yields its
                // Owner item, and anything else gives null.
                if (Instance is VELTELIX.Web.NavigationItem)
                    return Instance as VELTELIX.Web.NavigationItem;
                else if (Instance is VELTELIX.Web.NavigationItemGroup)
                    return (Instance as VELTELIX.Web.NavigationItemGroup).Owner;
                return null;
            }
        }
        /// <summary>
        /// Gets the navigator that contains the underlying object
        /// </summary>
        public VELTELIX.Web.BaseNavigator Navigator {
            get {
                // A navigator instance is its own navigator; otherwise the current item's
                // navigator is used, so a group reaches it through its owner item.
                if (Instance is VELTELIX.Web.BaseNavigator)
                    return (VELTELIX.Web.BaseNavigator)Instance;
                var item = this.CurrentNavigationItem;
                if (item != null)
                    return item.navigator;
                return null;
            }
        }
    }

    /// <summary>
    /// Adds the type-descriptor context and the caller's service provider to the design-time place
    /// built from context.Instance.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class TypeEditContext : ComponentEditContext {
        /// <summary>
        /// Kept so editors can reach the original descriptor context through TypeContext.
        /// </summary>
        private System.ComponentModel.ITypeDescriptorContext _Context;
        /// <summary>
        /// Null when built through the one-argument constructor, as GetEditStyle does; editors that
        /// call ServiceProvider.GetService rely on the instance created in EditValue.
        /// </summary>
        private System.IServiceProvider _ServiceProvider;
        /// <summary>
        /// Creates a new place whose underlying place is the context object.
        /// </summary>
        /// <param name="context">Underlying component </param>
        /// <param name="provider"></param>
        public TypeEditContext(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider)
            : base(context.Instance) {
            // context.Instance is already read by the base constructor call, so a null context
            // throws before this line runs.
            this._Context = context;
            this._ServiceProvider = provider;
        }
        /// <summary>
        /// Creates a new place whose underlying place is the context object.
        /// </summary>
        /// <param name="context">Underlying component </param>
        public TypeEditContext(System.ComponentModel.ITypeDescriptorContext context)
            : this(context, null) {
        }
        /// <summary>
        /// Gets the context object.
        /// </summary>
        public System.ComponentModel.ITypeDescriptorContext TypeContext { get { return _Context; } }
        /// <summary>
        /// Gets the service provider.
        /// </summary>
        public System.IServiceProvider ServiceProvider { get { return _ServiceProvider; } }
    }

    /// <summary>
    /// Defines a type designer editors with additional information.
    /// </summary>
    internal abstract class ValueEditorBase : System.Drawing.Design.UITypeEditor {
        /// <summary>
        /// Every editor derived from this class returns None when FeatureFlags.IsReferenceMissing
        /// is set or no context is given, so ResolveEditStyle is not consulted in those cases;
        /// otherwise a provider-less context is built just for the style query.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            if (FeatureFlags.IsReferenceMissing || context == null) return System.Drawing.Design.UITypeEditorEditStyle.None;
            return ResolveEditStyle(new TypeEditContext(context));
        }
        /// <summary>
        /// A new context carrying the provider is built for each edit and the subclass does the
        /// work; unlike GetEditStyle, context is not checked for null here.
        /// </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            return EditValueCore(new TypeEditContext(context, provider), value);
        }
        /// <summary>
        /// Obtains the type of editing facilities offered by the editor
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected virtual System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
            // By default no editing UI is offered; subclasses opt in.
            return System.Drawing.Design.UITypeEditorEditStyle.None;
        }
        /// <summary>
        /// Edits the value
        /// </summary>
        /// <returns>The edited value</returns>
        protected virtual object EditValueCore(TypeEditContext context, object value) {
            // By default the value is returned unchanged, which the property grid treats as no
            // edit.
            return value;
        }
        protected ValueEditorBase() {
        }
    }

    /// <summary>
    /// Defines a editor whose UI creates a drop down list.
    /// </summary>
    internal abstract class DropDownListEditor : ValueEditorBase {
        /// <summary>
        /// Set during EditValueCore and read by the click handler to close the drop-down, so it
        /// always refers to the most recent edit.
        /// </summary>
        protected System.Windows.Forms.Design.IWindowsFormsEditorService editorService;
        /// <summary>
        /// Determines whether to sort entries
        /// </summary>
        protected bool _Sorted;
        /// <summary>
        /// Populates entries
        /// </summary>
        /// <param name="context">The place under design-time control and the editor's services</param>
        /// <param name="entries">
        /// Place your entries in this list.
        /// An entry may be either a simple string.
        /// The ToString method of the item is displayed in the ListBox
        /// </param>
        protected abstract void PopulateItems(TypeEditContext context, System.Collections.ArrayList entries);
        /// <summary>
        /// Always a drop-down, whatever the context.
        /// </summary>
        protected override System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
        protected override object EditValueCore(TypeEditContext context, object value) {
            // Steps: gather entries, give up on an empty list or a missing editor service, show a
            // list box, then map the selected item back to a value.
            var entries = new System.Collections.ArrayList();
            PopulateItems(context, entries);
            // With no entries no drop-down is shown and the old value stays.
            if (entries.Count == 0) return value;
            // ServiceProvider comes from EditValue's provider argument, so this call needs a
            // non-null provider.
            editorService = (System.Windows.Forms.Design.IWindowsFormsEditorService)context.ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            if (editorService == null) return value;
            //Create a ListBox 
            var list = new System.Windows.Forms.ListBox();
            list.BorderStyle = System.Windows.Forms.BorderStyle.None;
            list.Sorted = false;
            // A single click picks an entry and closes the drop-down, which ends the blocking
            // DropDownControl call below.
            list.Click += new System.EventHandler(__OnSelected);
            // Plain strings become ListItems whose text and value are both the string, so the
            // ToArray cast below works; entries must therefore be strings or ListItems.
            for (int i = 0; i < entries.Count; i++)
                if (entries[i] is string)
                    entries[i] = new ListItem((string)entries[i]);
            //Add entries to the ListBox and select
            int height = list.ItemHeight * entries.Count;
            // Height is clamped to 20..150 pixels, e.g. item height 13 with 20 entries gives 260,
            // cut to 150 so the list scrolls; one entry gives 13, raised to 20.
            if (height < 20) { height = 20; }
            if (height > 150) { height = 150; }
            list.Height = height;

            //Sorting
            var listItems = (ListItem[])entries.ToArray(typeof(ListItem));
            // Sorting happens before items are added, so the preselection index found below
            // matches the list position.
            if (_Sorted) System.Array.Sort(listItems);
            // Stays -1 when the current value matches no entry, which leaves nothing selected.
            int index = -1;
            for (int i = 0; i < listItems.Length; i++) {
                var item = listItems[i];
                list.Items.Add(item);
                // Only a string value can be preselected; it matches an item's Value or Text, and
                // when several match the last one wins.
                if (value is string) {
                    string strValue = (string)value;
                    if (strValue.Equals(item.Value) || strValue.Equals(item.Text)) {
                        index = i;
                    }
                }
            }
            list.SelectedIndex = index;
            // Blocks until the drop-down closes, by a click or by the user dismissing it.
            editorService.DropDownControl(list);
            // A preselected item stays selected if the user dismisses without clicking, so its
            // mapped value is returned; with no selection the old value comes back.
            var selectedItem = (ListItem)list.SelectedItem;
            if (selectedItem != null) {
                object newValue = selectedItem.Value;
                // The result comes from ResolveSelectedValue, which by default returns the item's
                // Value.
                newValue = ResolveSelectedValue(context, (ListItem)list.SelectedItem, value);
                return newValue;
            }
            return value;
        }
        /// <summary>
        /// Closes the drop-down through the service stored by EditValueCore.
        /// </summary>
        private void __OnSelected(object sender, System.EventArgs e) {
            editorService.CloseDropDown();
        }
        /// <summary>
        /// Subclasses can turn the chosen item into another value, using the old value if needed.
        /// </summary>
        protected virtual object ResolveSelectedValue(TypeEditContext context, ListItem selectedItem, object oldValue) {
            return selectedItem.Value;
        }
        protected DropDownListEditor() {
        }
        /// <summary>
        /// Represents an entry
        /// </summary>
        protected class ListItem : System.IComparable {
            /// <summary>
            /// Text.
            /// </summary>
            public string Text;
            /// <summary>
            /// Self value.
            /// </summary>
            public object Value;
            /// <summary>
            /// Initializes new instance of the ListItem class
            /// </summary>
            public ListItem(string text, object value) {
                this.Text = text;
                this.Value = value;
            }
            /// <summary>
            /// Initializes new instance of the ListItem class.
            /// </summary>
            public ListItem(string str) {
                // The single string serves as both the shown text and the stored value.
                Value = Text = str;
            }
            /// <summary>
            /// Returns the value of Text.
            /// </summary>
            /// <returns></returns>
            public override string ToString() {
                // ListBox shows each entry through ToString, so the Text is what the user sees.
                return Text;
            }
            /// <summary>
            /// See <see cref="M:System.IComparable.CompareTo(System.Object)">the inherited method</see>.
            /// </summary>
            public int CompareTo(object obj) {
                // Compares by Text only with culture-sensitive String.Compare; comparing with an
                // object that is not a ListItem throws InvalidCastException.
                return System.String.Compare(Text, ((ListItem)obj).Text);
            }
        }
    }
    /// <summary>
    /// Represents an editor that displays a drop-down list and allows users to
    /// select an entry from it.
    /// </summary>
    internal abstract class SortedDropDownEditor : DropDownListEditor {
        public SortedDropDownEditor() {
            // Only turns on the flag; the sort itself runs in DropDownListEditor.EditValueCore.
            _Sorted = true;
        }
    }

    /// <summary>
    /// Defines a friendly URL editor.
    /// </summary>
    internal class UrlEditor : ValueEditorBase {
        private string _UrlDialogTitle;
        private string _UrlDialogFilter;
        /// <summary>
        /// Lets subclasses supply their own dialog title and file filter.
        /// </summary>
        protected UrlEditor(string title, string filter) {
            this._UrlDialogTitle = title;
            this._UrlDialogFilter = filter;
        }
        /// <summary>
        /// Defaults to any file; the trailing "|" of the filter is trimmed before the plain file
        /// dialog uses it.
        /// </summary>
        public UrlEditor()
            : this("Select URL", "All Files(*.*)|*.*|") {
        }
        /// <summary>
        /// Modal: the property grid shows an ellipsis button that opens a dialog.
        /// </summary>
        protected override System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
        /// <summary>
        /// In design mode the ASP.NET UrlBuilder dialog picks the URL; otherwise a plain
        /// OpenFileDialog is shown and the chosen file is made relative to the root path. Either
        /// way a cancel returns the old value as text, or null.
        /// </summary>
        internal static string PickUrl(ComponentEditContext context,
            object value, string dialogTitle, string dialogFilter) {
            //try to resolve a URL for a web page.
            if (context.IsInDesignMode) {
                //UrlBuilder.BuildUrl is given a Control object.
                var webControl = new System.Windows.Forms.Control();
                try {
                    webControl.CreateControl();
                    string url = value != null ? value.ToString() : string.Empty;
                    // A value without a dot starts the builder empty, e.g. "Home" is dropped while
                    // "Home.aspx" is kept.
                    if (url.IndexOf(".") < 0)
                        url = string.Empty;
                    url = System.Web.UI.Design.UrlBuilder.BuildUrl(context.Component, 
                        webControl, url,  dialogTitle, dialogFilter);
                    // A null or empty result from the builder falls back to the original value
                    // when it is a string, else null.
                    if (url != null && url != string.Empty)
                        return url;
                    if (value is string) return (string)value;
                    return null;
                } finally {
                    if (webControl != null)
                        webControl.Dispose();
                }
            } else { //simple file dialog
                var dialog = new System.Windows.Forms.OpenFileDialog();
                try {
                    //initial directory
                    dialog.InitialDirectory = context.ResolvedRootPath;
                    dialog.Title = dialogTitle;
                    // A trailing "|" would leave an odd number of filter parts, which the Filter
                    // setter rejects; "All Files(*.*)|*.*|" becomes "All Files(*.*)|*.*".
                    if (dialogFilter.EndsWith("|")) //trim trailing |
                        dialogFilter = dialogFilter.Substring(0, dialogFilter.Length - 1);
                    dialog.Filter = dialogFilter;
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                        // The chosen absolute path is turned into one relative to the root path by
                        // PathHelper.MakeAppRelative.
                        return PathHelper.MakeAppRelative(dialog.FileName, context.ResolvedRootPath);
                    }
                } finally {
                    if (dialog != null) dialog.Dispose();
                }
                // Cancelled dialog: the existing value's text, or null when there was none.
                if (value != null) return value.ToString();
            }
            return null;
        }
        protected override object EditValueCore(TypeEditContext context, object value) {
            return PickUrl(context, value, _UrlDialogTitle, _UrlDialogFilter);
        }
    }

    /// <summary>
    /// Defines an editor for URL images.
    /// </summary>
    internal class ImagePreviewEditor : ValueEditorBase {
        /// <summary>
        /// Set per edit in EditValueCore and used only there.
        /// </summary>
        protected System.Windows.Forms.Design.IWindowsFormsEditorService editorService;
        protected override System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
        /// <summary>
        /// Always paints a small preview beside the value in the property grid.
        /// </summary>
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context) {
            return true;
        }
        public override void PaintValue(System.Drawing.Design.PaintValueEventArgs e) {
            //Obtains the real image URL
            string url = null;
            // The URL comes from a string value or from a NavigationItemImages value's Url; any
            // other value, or an empty URL, paints nothing.
            if (e.Value is string)
                url = (string)e.Value;
            else if (e.Value is VELTELIX.Web.NavigationItemImages)
                url = ((VELTELIX.Web.NavigationItemImages)e.Value).Url;
            if (!StringHelpers.IsNonEmpty(url)) return;
            System.IO.Stream stream = null;
            try {
                var context = new TypeEditContext(e.Context);
                if (context.Component is VELTELIX.Web.WebControl) {
                    var control = (VELTELIX.Web.WebControl)context.Component;
                    var de = (IStyledRenderer)control.GetState();
                    // A dot after the first character means a web resource: "logo.png" is mapped
                    // through GetStyleName and fetched over HTTP, while "Logo" or ".x" is opened
                    // as a resource.
                    if (url.IndexOf(".") > 0) {
                        url = de.GetStyleName(url);
                        // Any failure here, such as an unparsable URL or a failed request, reaches
                        // the catch below and draws the red cross.
                        var req = System.Net.WebRequest.Create(url);
                        var resp = req.GetResponse();
                        try {
                            stream = resp.GetResponseStream();
                            __PaintImage(stream, e);
                        } finally {
                            // The bitmap is fully drawn and disposed inside __PaintImage, so the
                            // response can be released right after.
                            if (resp != null) ((System.IDisposable)resp).Dispose();
                        }
                    } else { //Resource Assembly
                        stream = DesignerServices.StringResolver.OpenResource(url);
                        __PaintImage(stream, e);
                    }
                }
                // Nothing is painted when the component is not a WebControl.
                return;
            } catch {
                // Any failure draws a red cross, two diagonals across the preview bounds.
                e.Graphics.DrawLine(System.Drawing.Pens.Red, e.Bounds.Left, e.Bounds.Top, e.Bounds.Right - 1, e.Bounds.Bottom - 1);
                e.Graphics.DrawLine(System.Drawing.Pens.Red, e.Bounds.Right - 1, e.Bounds.Top, e.Bounds.Left, e.Bounds.Bottom - 1);
            } finally {
                // Runs on every path, so the stream is closed after painting or after a failure.
                if (stream != null) stream.Close();
            }
        }
        private void __PaintImage(System.IO.Stream s, System.Drawing.Design.PaintValueEventArgs e) {
            // The bitmap is decoded from the stream, drawn into the preview bounds by
            // DesignerServices.StringResolver.DrawImage, then disposed.
            var image = new System.Drawing.Bitmap(s);
            try {
                DesignerServices.StringResolver.DrawImage(e.Graphics, image, e.Bounds);
            } finally {
                if (image != null) ((System.IDisposable)image).Dispose();
            }
        }
        protected override object EditValueCore(TypeEditContext context, object value) {
            // Without an editor service the value is left unchanged.
            editorService = (System.Windows.Forms.Design.IWindowsFormsEditorService)context.ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            if (editorService != null) {
                string url = value != null ? value.ToString() : null;
                // When EditText reports an edit, the new text comes back through the ref variable
                // and ResolveValue turns it into the returned value.
                if (DesignerServices.StringResolver.EditText(context, editorService, ref url))
                    return ResolveValue(url, value);
            }
            return value;
        }
        /// <summary>
        /// Default returns the edited text; subclasses can build another value from it and the old
        /// value.
        /// </summary>
        protected virtual object ResolveValue(string url, object oldValue) {
            return url;
        }
    }

    /// <summary>
    /// Defines an editor that lists the names of an enum type.
    /// </summary>
    internal class EnumDropDownEditor : DropDownListEditor {
        /// <summary>
        /// The enum type whose member names fill the list.
        /// </summary>
        private System.Type _Type;
        public EnumDropDownEditor(System.Type enumType) {
            this._Type = enumType;
        }
        protected override void PopulateItems(TypeEditContext context,
            System.Collections.ArrayList entries) {
            // Underscores become hyphens, e.g. a member named Top_Left is listed as "Top-Left",
            // and the chosen string is returned as it is shown.
            string[] names = System.Enum.GetNames(_Type);
            for (int i = 0; i < names.Length; i++)
                names[i] = names[i].Replace('_', '-');
            entries.AddRange(names);
        }
    }

    /// <summary>
    /// Opens the URL picker titled for CSS files, offering CSS files first and then all files.
    /// </summary>
    internal class CssFileEditor : UrlEditor {
        public CssFileEditor()
            : base("Select CSS File", "CSS File(*.css)|*.css|All Files(*.*)|*.*|") {
        }
    }

    /// <summary>
    /// Defines an editor that edits a value as text in a dialog.
    /// </summary>
    internal class TextDialogEditor : ValueEditorBase {
        /// <summary>
        /// Title for the text dialog; null when built with the parameterless constructor.
        /// </summary>
        private string _UrlDialogTitle;
        public TextDialogEditor(string dialogTitle) {
            this._UrlDialogTitle = dialogTitle;
        }
        public TextDialogEditor()
            : this(null) {
        }
        /// <summary>
        /// Modal: edited through the ellipsis button and a dialog.
        /// </summary>
        protected override System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
        protected override object EditValueCore(TypeEditContext context, object value) {
            // The value is shown as text via its type's converter and, on OK, converted back
            // through the converter of the same type; conversion errors propagate to the caller.
            using (var editor = new TextEditDialog()) {
                editor.DialogTitle = _UrlDialogTitle;
                if (value != null) {
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());
                    if (converter != null)
                        editor.Value = converter.ConvertToString(value);
                    else
                        editor.Value = value.ToString();
                }
                if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK) { 
                    // The converter is chosen by the original value's type, so a null starting
                    // value returns the raw text.
                    var converter = value != null ? System.ComponentModel.TypeDescriptor.GetConverter(value.GetType())
                        : null;
                    if (converter != null) {
                        return converter.ConvertFromString(editor.Value);
                    }
                    return editor.Value;
                }
            }
            // Cancel returns the very same object that was passed in; StringArrayEditor relies on
            // this.
            return value;
        }
    }

    /// <summary>
    /// Defines editor for string arrays.
    /// </summary>
    internal class StringArrayEditor : TextDialogEditor {
        /// <summary>
        /// Length of every array this editor returns after an edit.
        /// </summary>
        int _ExpectedElement;
        public StringArrayEditor(string dialogTitle, int expectedElement) :
            base(dialogTitle) {
            this._ExpectedElement = expectedElement;
        }
        /// <summary>
        /// String arrays are edited one element per line; any other value goes to the plain text
        /// dialog.
        /// </summary>
        protected override object EditValueCore(TypeEditContext context, object value) {
            if (value is string[]) {
                var ss = (string[])value;
                // Joined with CRLF, e.g. {"a","b"} appears as two lines.
                var _value = StringHelpers.JoinWithSeparator(ss, "\r\n");
                var newValue = (string)base.EditValueCore(context, _value);
                // The base returns the same string object it was given when the dialog is
                // cancelled, so the original array is kept.
                if ((object)_value == (object)newValue) return value;
                System.Collections.ArrayList result = new System.Collections.ArrayList();
                System.IO.StringReader reader = new System.IO.StringReader(newValue);
                string line;
                // Each line is also split on commas, so "a,b" then "c" yields a, b and c.
                while ((line = reader.ReadLine()) != null)
                    result.AddRange(line.Split(','));
                // The result is always _ExpectedElement long, with each part trimmed: with 2
                // expected, "a, b, c" gives {"a","b"} and "a" gives {"a", null}.
                ss = new string[_ExpectedElement];
                for (int i = 0; i < ss.Length; i++) {
                    if (i >= result.Count) break;
                    ss[i] = ((string)result[i]).Trim();
                }
                return ss;
            }
            return base.EditValueCore(context, value);
        }
    }

    /// <summary>
    /// Defines an editor to select the ID of an item in the specified navigator.
    /// </summary>
    internal class NavigationItemIdEditor : SortedDropDownEditor {
        /// <summary>
        /// With no navigator the list stays empty and no drop-down opens; otherwise "Auto", "None"
        /// and the IDs from Looks2 are listed, sorted together with the others.
        /// </summary>
        protected override void PopulateItems(TypeEditContext context, System.Collections.ArrayList entries) {
            VELTELIX.Web.BaseNavigator navigator = context.Navigator;
            VELTELIX.Web.NavigationItem item = context.CurrentNavigationItem;
            if (navigator != null) {
                entries.Add("Auto");
                entries.Add("None");
                foreach (VELTELIX.Web.NavigationItem i in navigator.Looks2) {
                    // Filtering applies only when editing a specific item: separators hide
                    // "_Default", other items hide "_Separator"; without a current item every ID
                    // is listed.
                    if (item != null) {
                        if (item.IsSeparator) {
                            if (i.ItemID == "_Default")
                                continue;
                        } else if (i.ItemID == "_Separator") {
                            continue;
                        }
                    }
                    entries.Add(i.ItemID);
                }
            }
        }
    }

    /// <summary>
    /// Lists the IDs of the custom items on the page.
    /// </summary>
    internal class CustomItemIdEditor : SortedDropDownEditor {
        protected override System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
            // Outside design mode no editor button is offered.
            if (context.IsInDesignMode)
                return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            return System.Drawing.Design.UITypeEditorEditStyle.None;
        }
        protected override void PopulateItems(TypeEditContext context, System.Collections.ArrayList entries) {
            System.Web.UI.Page page = context.OwnerPage;
            if (page != null) {
                // No top-level custom items gives a single "(None)" entry whose value is empty, so
                // choosing it clears the property; otherwise the IDs are listed, and with no page
                // nothing is listed.
                VELTELIX.Web.CustomItem[] items = VELTELIX.Web.CustomItem.FindTopLevelItems(page);
                if (items.Length == 0) {
                    entries.Add(new ListItem("(None)", string.Empty));
                    return;
                }
                for (int i = 0; i < items.Length; i++)
                    entries.Add(items[i].ID);
            }
        }
    }

    /// <summary>
    /// Defines an editor for the direction in which a menu or popup opens.
    /// </summary>
    internal class ExpandDirectionEditor : ValueEditorBase {
        protected System.Windows.Forms.Design.IWindowsFormsEditorService editorService;
        protected override System.Drawing.Design.UITypeEditorEditStyle ResolveEditStyle(TypeEditContext context) {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
        /// <summary>
        /// Checks run in order: a menu item in a navigator first, then a DatePicker, ColorPicker or
        /// TemplatedPopup component; anything else returns the value unedited.
        /// </summary>
        protected override object EditValueCore(TypeEditContext context, object value) {
            editorService = (System.Windows.Forms.Design.IWindowsFormsEditorService)context.ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            if (editorService == null) return value;
            // A menu item needs both a navigator and a current item that is a MenuItem.
            if (context.Navigator != null && context.CurrentNavigationItem != null
                && context.CurrentNavigationItem is VELTELIX.Web.MenuItem) {
                var item = (VELTELIX.Web.MenuItem)context.CurrentNavigationItem;
                VELTELIX.Web.ExpandDirection defaultValue = VELTELIX.Web.ExpandDirection.BottomRight;
                //Top level items open downwards.
                if (item.Level <= 0) defaultValue = VELTELIX.Web.ExpandDirection.Bottom;
                // The starting direction comes from the item's SubMenu rather than from the passed
                // value.
                VELTELIX.Web.ExpandDirection temp = item.SubMenu.ExpandDirection;
                if (DesignerServices.DesignerEditor.EditExpandDirection(editorService, ref temp, defaultValue,
                    typeof(VELTELIX.Web.Menu))==false)
                    return value;
                return temp;
            }
            if ((context.Component is VELTELIX.Web.DatePicker)) {
                // Unboxing requires the value to be an ExpandDirection; Bottom is offered as the
                // default.
                var temp = (VELTELIX.Web.ExpandDirection)value;
                if (DesignerServices.DesignerEditor.EditExpandDirection(editorService, ref temp, VELTELIX.Web.ExpandDirection.Bottom,
                typeof(VELTELIX.Web.DatePicker)))
                    return temp;
                return value;
            }
            if ((context.Component is VELTELIX.Web.ColorPicker)) {
                var temp = (VELTELIX.Web.ExpandDirection)value;
                if (DesignerServices.DesignerEditor.EditExpandDirection(editorService, ref temp, VELTELIX.Web.ExpandDirection.Bottom,
                typeof(VELTELIX.Web.ColorPicker)))
                    return temp;
                return value;
            }
            if ((context.Component is VELTELIX.Web.TemplatedPopup)) {
                var temp = (VELTELIX.Web.ExpandDirection)value;
                // Auto is offered as the default for popups.
                if (DesignerServices.DesignerEditor.EditExpandDirection(editorService, ref temp, VELTELIX.Web.ExpandDirection.Auto,
                typeof(VELTELIX.Web.TemplatedPopup))) return temp;
                return value;
            }
            return value;
        }
    }

    /// <summary>
    /// Lists the style classes of the control.
    /// </summary>
    internal class ControlValueListEditor : DropDownListEditor {
        /// <summary>
        /// "None" always comes first, even when the instance is not a WebControl, so the drop-down
        /// always opens.
        /// </summary>
        protected override void PopulateItems(TypeEditContext context, System.Collections.ArrayList entries) {
            entries.Add("None");
            VELTELIX.Web.WebControl control = context.Instance as VELTELIX.Web.WebControl;
            if (control == null) return;
            string[] names = control.GetStyleClasses();
            // A null from GetStyleClasses leaves only "None".
            if (names != null)
                entries.AddRange(names);
        }
    }

    /// <summary>
    /// Defines an editor for date values.
    /// </summary>
    internal class DateTimeValueEditor : System.ComponentModel.Design.DateTimeEditor {
        /// <summary>
        /// DateTime values are edited through DesignerServices.PropertyFilterHost.ConvertDate; any
        /// other value goes to the standard DateTimeEditor.
        /// </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            if (value is System.DateTime)
                value = DesignerServices.PropertyFilterHost.ConvertDate(context, provider, (System.DateTime)value);
            else
                value = base.EditValue(context, provider, value);
            return value;
        }
    }

    /// <summary>
    /// Defines an editor for the auto select source of a navigator.
    /// </summary>
    internal class AutoSelectSourceEditor : System.Drawing.Design.UITypeEditor {
        /// <summary>
        /// Always a drop-down, without ValueEditorBase's context and flag checks.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            // Only NavigatorAutoSelectSource values are edited through PropertyFilterHost; for
            // anything else the base UITypeEditor returns the value unchanged.
            if (value is VELTELIX.Web.NavigatorAutoSelectSource)
                return DesignerServices.PropertyFilterHost.ConvertAutoSelect(context, provider, (VELTELIX.Web.NavigatorAutoSelectSource)value);
            return base.EditValue(context, provider, value);
        }
    }
}

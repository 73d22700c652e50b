/*
 * Declares the contracts and constants shared by the VELTELIX.Web controls and their internal
 * helpers. The interfaces take ASP.NET objects (pages, controls, HttpContext, HtmlTextWriter),
 * design-time services (ITypeDescriptorContext, IWindowsFormsEditorService, ControlDesigner), and
 * Hashtable state bags. A base rendering contract, IStyledRenderer, is extended by many
 * control-specific renderer interfaces. Nothing here holds state or runs code, so changing any
 * signature forces every implementing class to change with it. The second namespace holds the
 * public option enums and event-handler delegates that the controls' properties and events use.
 */
namespace App.Internal {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Drawing.Design;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.Design;
    using System.Windows.Forms.Design;
    
    /// <summary>
    /// Top and Bottom reuse the values of Phase2 and Phase3, so each pair compares equal. A switch
    /// cannot list both names of a pair as separate cases, because the compiler rejects duplicate
    /// case labels. Which name ToString or Enum.GetName returns for 2 or 3 is not defined, so code
    /// must not depend on the text of these values.
    /// </summary>
    internal enum ReadPhase {
        Readable = 0,
        ReadWrite = 1,
        Phase2 = 2,
        Phase3 = 3,
        Top = 2,
        Bottom = 3,
    }
    
    /// <summary>
    /// Most members take an ITypeDescriptorContext, a TypeEditContext or the Windows Forms editor
    /// service. These are the services a UITypeEditor receives from a property grid, so
    /// implementations need a designer host that can supply them.
    /// </summary>
    public interface IDesignerEditor {
        
        void Reset();
        
        bool CanAcceptValue(Control control, object value);
        
        string GetDisplayName(ISite site);
        
        /// <summary>
        /// direction is passed by reference, so the implementation can overwrite the caller's
        /// variable directly. If it leaves the variable alone, the caller keeps the value it passed
        /// in. Because ref arguments must be definitely assigned, the caller has to initialise
        /// direction first.
        /// </summary>
        bool EditExpandDirection(IWindowsFormsEditorService editorService, ref VELTELIX.Web.ExpandDirection direction, VELTELIX.Web.ExpandDirection defaultDirection, Type ownerType);
        
        /// <summary>
        /// Returns the resulting ClientTemplate and also writes changed through a ref parameter, so
        /// one call yields both. The caller must assign changed before the call, because ref
        /// arguments must be definitely assigned.
        /// </summary>
        VELTELIX.Web.ClientTemplate EditClientTemplate(ITypeDescriptorContext context, IServiceProvider provider, VELTELIX.Web.ClientTemplate template, ref bool changed);
        
        bool EditTreeViewLines(TypeEditContext context, IStyledRenderer renderer, IWindowsFormsEditorService editorService, VELTELIX.Web.TreeViewLineImages lineImages);
        
        bool EditGridColumns(TypeEditContext context, IWindowsFormsEditorService editorService, VELTELIX.Web.GridColumnCollection columns);
        
        /// <summary>
        /// values is a ref parameter, so the implementation may replace the whole array, for
        /// example with one of a different length or with null, not just change its elements.
        /// Callers must re-read their variable after the call rather than keep an older reference
        /// to the array.
        /// </summary>
        bool EditStringArray(TypeEditContext context, IStyledRenderer renderer, IWindowsFormsEditorService editorService, ref string[] values);
        
        void AttachComponent(IComponent component);
        
        void SetEditor(VELTELIX.Web.Editor editor);
    }
    
    /// <summary>
    /// Runtime service contract whose members take HttpApplication, HttpContext, Page, HttpRequest
    /// and HttpResponse, alongside general text, number and address helpers. A class implementing
    /// it must supply every member, even the ones a given host never calls.
    /// </summary>
    public interface IWebPageHost {
        
        void ProcessApplication(bool starting, HttpApplication application);
        
        bool IsEnabled();
        
        void ApplyStyle(string styleName);
        
        void ApplyStyle(IServiceProvider provider);
        
        Control CreateControl(Page page);
        
        void AddControlTo(Page page, Control control);
        
        Hashtable GetSettings(bool create);
        
        void ProcessRequest(HttpContext context);
        
        /// <summary>
        /// BeginProcess and EndProcess follow the .NET asynchronous programming model. The
        /// IAsyncResult returned by Begin, which is also handed to callback, is what End must
        /// receive, and End is where the operation's outcome is collected. BeginDownload and
        /// EndDownload pair the same way.
        /// </summary>
        IAsyncResult BeginProcess(HttpContext context, AsyncCallback callback);
        
        void EndProcess(IAsyncResult result);
        
        bool IsActive {
            get;
        }
        
        void Configure(IServiceProvider provider);
        
        string GetCssClass();
        
        string GetScriptPath();
        
        string FormatSegment(VELTELIX.Web.MaskedEditSegment segment, string value);
        
        void RegisterControl(Control control);
        
        void Start();
        
        void Stop();
        
        void SetEmoticons(string path, VELTELIX.Web.Emoticon[] emoticons);
        
        object InvokeMethod(string methodName, object[] args);
        
        ICallbackControl CreateState();
        
        string GetHtmlOf(Control control, string html);
        
        string ResolveDownload(VELTELIX.Web.Downloader downloader, string path);
        
        /// <summary>
        /// The Guid, Type, name and NameValueCollection parameters match the trailing parameters of
        /// IStyledRenderer.BuildDownloadScript in the same order, so both members can be called
        /// with the same set of values.
        /// </summary>
        void RegisterCallback(Guid id, Type type, string name, NameValueCollection parameters);
        
        /// <summary>
        /// size is an int, so it cannot express a length above 2,147,483,647.
        /// </summary>
        void WriteDownload(HttpRequest request, HttpResponse response, string fileName, int size, NameValueCollection parameters);
        
        /// <summary>
        /// Adds the usual asynchronous-pattern state object, which by convention comes back to the
        /// caller through IAsyncResult.AsyncState.
        /// </summary>
        IAsyncResult BeginDownload(HttpContext context, AsyncCallback callback, object state);
        
        void EndDownload(IAsyncResult result);
        
        /// <summary>
        /// Try pattern with three out parameters. Every implementation must assign first, second
        /// and third on every return path, including when it returns false. Callers should read
        /// them only after checking the result.
        /// </summary>
        bool TryParse(string text, out string first, out string second, out string third);
        
        /// <summary>
        /// ToNumber produces a long and ToAddress consumes one. A long holds 64 bits, fewer than
        /// the 128 of an IPv6 address, so any address passed between these members as a number is
        /// limited to 64 bits.
        /// </summary>
        long ToNumber(string address);
        
        IPAddress ToAddress(long number);
        
        string Encode(string text);
        
        DateTime GetTimestamp();
        
        int GetCount(bool reset);
        
        /// <summary>
        /// separators is a params array, so callers may list characters directly, as in
        /// JoinParts(s, ',', ';'). If they pass none, the implementation receives an empty array
        /// rather than null. Passing null explicitly gives a null array.
        /// </summary>
        string JoinParts(string text, params char[] separators);
        
        string TrimParts(string text, params char[] separators);
        
        string Escape(string text);
        
        void WriteHeader(object source, HttpResponse response, string header);
        
        void PadText(string text, string padding, int length);
        
        void Log(string message);
        
        /// <summary>
        /// Both code and imageUrl are out parameters, so an implementation must assign both before
        /// returning, even when it cannot produce an image.
        /// </summary>
        void GenerateCaptcha(VELTELIX.Web.Captcha captcha, out string code, out string imageUrl);
        
        bool IsValid(string value);
        
        void SetCookie(string name, string value, bool persistent);
        
        VELTELIX.Web.ASPXToPDF CreateConverter();
    }
    
    public interface IControlInitializer {
        
        void Initialize(Control control);
    }
    
    /// <summary>
    /// Being internal, this contract can only be implemented and referenced inside its own assembly
    /// (or a friend assembly), although its members use public types.
    /// </summary>
    internal interface IDataBindingHost {
        
        void BindValue(string name, string value);
        
        OutputContext CreateBinder();
        
        void Refresh();
        
        void SetFormat(string format);
        
        IRenderOutput Renderer {
            get;
        }
        
        Control FindBoundControl(Control control);
        
        void AttachSource(IScopeProvider source);
        
        /// <summary>
        /// Takes a Windows Forms control, not an ASP.NET one, and returns a plain IDisposable. The
        /// BindControl overloads accept an IDisposable scope of that same type, so the result can
        /// be passed to them and then disposed, for example with using, when binding ends.
        /// </summary>
        IDisposable CreateDisposable(System.Windows.Forms.Control control);
        
        void BindControl(IDisposable scope, VELTELIX.Web.WebControl control, string name);
        
        /// <summary>
        /// The two BindControl overloads differ only by the extra object value argument. Calls with
        /// three arguments pick the first overload and calls with four pick this one, so they never
        /// collide.
        /// </summary>
        void BindControl(IDisposable scope, VELTELIX.Web.WebControl control, object value, string name);
    }
    
    /// <summary>
    /// Bundles a MemoryStream, an HtmlTextWriter, a read-only Markup string and a settable Text
    /// string under one Name. The interface itself does not tie them together, so callers should
    /// not assume that writing through one member changes what another returns.
    /// </summary>
    public interface IRenderOutput {
        
        string Name {
            get;
        }
        
        string Encode(string text);
        
        string Text {
            get;
            set;
        }
        
        MemoryStream Buffer {
            get;
        }
        
        string Markup {
            get;
        }
        
        HtmlTextWriter Writer {
            get;
        }
    }
    
    /// <summary>
    /// Because it extends IDisposable, a handle can sit in a using statement, which calls Dispose
    /// on every exit path, including exceptions. IsOpen and Close let code test the scope and end
    /// it early. By IDisposable convention, a Dispose after Close should not throw.
    /// </summary>
    public interface IScopeHandle : IDisposable {
        
        bool IsOpen();
        
        void Close();
    }
    
    /// <summary>
    /// Combines control-tree lookups (parent, id, root, naming-container id) with
    /// PropertyDescriptor wrapping and design-time change handling. The four descriptor members all
    /// take and return PropertyDescriptor, so a wrapped descriptor can go anywhere a normal one is
    /// expected.
    /// </summary>
    public interface IPropertyResolver {
        
        bool HasChanges();
        
        string ResolveName(Control control, string name);
        
        string ResolveName(ControlCollection controls, Control control);
        
        Control FindParent(Control control);
        
        Control FindControl(string id);
        
        Control CreateControl(string id, Type type, string name);
        
        PropertyDescriptor WrapDescriptor(PropertyDescriptor descriptor, object owner);
        
        PropertyDescriptor UnwrapDescriptor(PropertyDescriptor descriptor);
        
        PropertyDescriptor GetDescriptorValue(PropertyDescriptor descriptor);
        
        PropertyDescriptor GetDescriptorOwner(PropertyDescriptor descriptor);
        
        /// <summary>
        /// Receives the same sender and ComponentChangedEventArgs that an
        /// IComponentChangeService.ComponentChanged handler gets, plus the ControlDesigner
        /// involved, so it can be called from inside such a handler.
        /// </summary>
        bool OnComponentChanged(System.Web.UI.Design.ControlDesigner designer, object sender, ComponentChangedEventArgs e);
        
        /// <summary>
        /// ConvertDate and ConvertAutoSelect use UITypeEditor.EditValue's argument order (context,
        /// provider, value) but are typed to DateTime and NavigatorAutoSelectSource. They therefore
        /// return the new value without the object cast that EditValue needs.
        /// </summary>
        DateTime ConvertDate(ITypeDescriptorContext context, IServiceProvider provider, DateTime value);
        
        VELTELIX.Web.NavigatorAutoSelectSource ConvertAutoSelect(ITypeDescriptorContext context, IServiceProvider provider, VELTELIX.Web.NavigatorAutoSelectSource value);
        
        /// <summary>
        /// The returned IScopeHandle is IDisposable, so callers can bound the scope with using and
        /// have it closed even if the enclosed code throws.
        /// </summary>
        IScopeHandle CreateScope(Control control);
        
        bool IsAttached(Control control);
        
        bool IsDesignMode();
        
        string GetPropertyText(Control control, string propertyName);
        
        ISite GetSite();
        
        Control GetRootControl();
        
        void RegisterRenderer(Control control, IStyledRenderer renderer);
        
        string GetNamingContainerId();
    }
    
    /// <summary>
    /// Mixes ASP.NET members that take a Control with desktop members: PromptText needs a Windows
    /// Forms IWin32Window owner, and DrawImage needs a GDI+ Graphics with a target Rectangle.
    /// </summary>
    public interface IStringResolver {
        
        string ResolveText(Control control, string text, bool encode);
        
        string GetResourceText(string name);
        
        string GetLocalizedText(string name, bool required);
        
        string PromptText(System.Windows.Forms.IWin32Window owner, string text);
        
        string[] GetNames(bool includeAll);
        
        string[] GetAllNames();
        
        Stream OpenResource(string name);
        
        /// <summary>
        /// text is a ref parameter, so the implementation may replace the caller's string. The bool
        /// result is reported separately from that string.
        /// </summary>
        bool EditText(TypeEditContext context, IWindowsFormsEditorService editorService, ref string text);
        
        void DrawImage(Graphics graphics, System.Drawing.Image image, Rectangle bounds);
        
        string[] SplitText(string text);
        
        string ResolveControlText(Control control, string text);
    }
    
    /// <summary>
    /// Unlike the other three members, Append returns nothing, so any effect it has lives in the
    /// implementing object's own state.
    /// </summary>
    public interface ITextFormatter {
        
        string FormatText(string text, bool encode);
        
        string Quote(string text);
        
        string ToText(object value);
        
        void Append(string text);
    }
    
    /// <summary>
    /// Base contract for the renderer interfaces that follow. Most of them add a Render overload
    /// and some add a GetTagName variant, and any implementer must also supply every member here.
    /// This base declares no Render, so each derived interface declares its own. A class
    /// implementing several interfaces with identical Render(HtmlTextWriter) declarations can
    /// satisfy them all with one public method, or use explicit implementations to give each its
    /// own body.
    /// </summary>
    public interface IStyledRenderer {
        
        void ApplyControl(Control control);
        
        void BeginRender();
        
        void EndRender();
        
        void BindHandler(EventHandler handler, bool add);
        
        void ClearState();
        
        void RenderHeader(HtmlTextWriter writer);
        
        void Prepare();
        
        /// <summary>
        /// The five GetStyleName overloads are told apart only by their trailing arguments (bool,
        /// TypeEditContext, a default name, both, or nothing). When adding one, check that existing
        /// calls still resolve to the overload they reached before.
        /// </summary>
        string GetStyleName(string name, bool resolve);
        
        string GetStyleName(string name, TypeEditContext context);
        
        string GetStyleName(string name, string defaultName, bool resolve);
        
        string GetStyleName(string name);
        
        string GetStyleName(string name, string defaultName);
        
        string GetClientScript(string name);
        
        void SetClientScript(string script);
        
        void ResetClientScript();
        
        void RenderBody(HtmlTextWriter writer);
        
        void RenderFooter(HtmlTextWriter writer);
        
        void RenderContent(HtmlTextWriter writer);
        
        void RenderOptional(HtmlTextWriter writer, bool render);
        
        void RenderAttributes(HtmlTextWriter writer);
        
        void ApplyElementStyle(VELTELIX.Web.ElementStyle style, string name);
        
        void ApplyElementStyle(HtmlTextWriter writer, VELTELIX.Web.ElementStyle style);
        
        void ApplyElementStyle(HtmlTextWriter writer, VELTELIX.Web.ElementStyle style, bool inline);
        
        void Validate();
        
        void RenderScripts(HtmlTextWriter writer);
        
        bool HasContent();
        
        string GetTagName();
        
        string GetId();
        
        string GetCssText();
        
        string BuildScript(Control control, string name, string argument);
        
        /// <summary>
        /// The id, type, name and parameters arguments line up with IWebPageHost.RegisterCallback,
        /// so both can be called with the same values.
        /// </summary>
        string BuildDownloadScript(VELTELIX.Web.Downloader downloader, Guid id, Type type, string name, NameValueCollection parameters);
        
        string BuildTemplateScript(VELTELIX.Web.ClientTemplate template, string name);
        
        string GetDisplayText(bool encode);
        
        bool IsRendered(WebControl control);
        
        void Reset();
        
        object ReadValue(object source, string name);
        
        VELTELIX.Web.Callback CreateCallback();
    }
    
    /// <summary>
    /// Most members work on Hashtable state bags, whose keys and values are object-typed. Writers
    /// and readers must agree on what type is stored under each name. Reading a missing key through
    /// the Hashtable indexer returns null rather than throwing.
    /// </summary>
    public interface IStateSerializer {
        
        void SaveState(Hashtable state, string name);
        
        void SaveStateValue(Hashtable state, string name, string value);
        
        void MergeState(Hashtable target, Hashtable source, Hashtable defaults);
        
        string LoadString(Hashtable state, string name);
        
        string DiffState(Hashtable current, Hashtable original);
        
        string SerializeState(Hashtable state);
        
        int CountEntries(Hashtable state);
        
        bool StatesEqual(Hashtable first, Hashtable second);
        
        /// <summary>
        /// GetEditStyle and EditValue have the same parameters and return types as the UITypeEditor
        /// members of the same names, so an implementation can forward a property-grid editor's
        /// calls to them unchanged.
        /// </summary>
        UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context);
        
        object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
        
        void SetDefault(string name);
        
        string GetDefault(string name);
        
        void SetStyle(VELTELIX.Web.ElementStyle style);
        
        string GetRenderedName(IStyledRenderer renderer, string name);
        
        void RenderList(HtmlTextWriter writer, ArrayList items);
        
        string GetAlias(string name);
    }
    
    /// <summary>
    /// Unlike most sibling renderer interfaces, this one declares no Render method. Its output goes
    /// through RenderItems, alongside item grouping, sorting and navigator attachment.
    /// </summary>
    public interface INavigatorRenderer : IStyledRenderer {
        
        void AddGroup(VELTELIX.Web.NavigationItemGroup group);
        
        object GetItemValue(object item, string name);
        
        void AttachNavigator(VELTELIX.Web.BaseNavigator navigator, bool attach);
        
        void ClearItems();
        
        void SortItems();
        
        string GetTemplateText();
        
        void RenderItems(HtmlTextWriter writer);
        
        string GetLinkSuffix(bool frame);
    }
    
    /// <summary>
    /// Adds only Render(HtmlTextWriter). Several siblings declare that exact signature, so one
    /// public method can implement all of them at once.
    /// </summary>
    public interface IOutputRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface IControlPainter : IStyledRenderer {
        
        void PaintControl(Control control, HtmlTextWriter writer);
    }
    
    public interface INavigationRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        string GetTagName7();
        
        void SetSelected(Control control, bool selected);
        
        object GetNodeValue(object node, string name);
        
        void RenderNode(HtmlTextWriter writer, string id);
        
        void RenderPath(HtmlTextWriter writer);
        
        /// <summary>
        /// Takes an IDataReader and returns IEnumerable. Nothing here says whether nodes are read
        /// up front or during enumeration, so callers should keep the reader open until they have
        /// finished enumerating.
        /// </summary>
        IEnumerable ReadNodes(System.Data.IDataReader reader);
        
        Control GetTemplateControl();
        
        void ExpandAll();
        
        bool IsExpanded();
        
        /// <summary>
        /// All three ArrayLists are out parameters, so an implementation must assign each one,
        /// possibly to an empty list, on every return path.
        /// </summary>
        void SplitNodes(out ArrayList added, out ArrayList removed, out ArrayList changed);
    }
    
    /// <summary>
    /// Does not extend IStyledRenderer, so an implementer supplies only these members. The page
    /// index can be changed through both the PageIndex property and SetPageIndex.
    /// </summary>
    public interface IGridRenderer {
        
        void Refresh();
        
        void SetPageSize(int pageSize);
        
        void SetPageIndex(int pageIndex);
        
        void RenderCell(HtmlTextWriter writer, VELTELIX.Web.GridColumn column, VELTELIX.Web.GridItem item);
        
        Control GetHeaderControl();
        
        Control GetFooterControl();
        
        void SetHeaders(string[] headers);
        
        /// <summary>
        /// GetItemValues hands back two arrays through out parameters, and SetItemValues takes two
        /// arrays of the same element types plus a bool array. Nothing in these signatures requires
        /// the arrays to have equal lengths.
        /// </summary>
        void GetItemValues(VELTELIX.Web.GridItem item, out object[] values, out string[] texts);
        
        void SetColumns(VELTELIX.Web.GridColumn[] columns);
        
        void SetItemValues(VELTELIX.Web.GridItem item, object[] values, string[] texts, bool[] changed);
        
        int PageIndex {
            get;
            set;
        }
        
        void SetRowCount(int rowCount);
        
        void SetRange(int start, int count);
        
        bool HasItems {
            get;
        }
    }
    
    public interface IPollingRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        string GetTagName8();
        
        /// <summary>
        /// TimerCallback is the System.Threading delegate taking a single object state argument.
        /// </summary>
        void StartTimer(TimerCallback callback);
        
        void WriteProgress(HttpResponse response, string id, int percent, string message);
        
        void WriteHeaders(HttpResponse response);
        
        void WriteContent(HttpResponse response, string content);
    }
    
    public interface IUploadRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        string GetTagName12();
        
        void Reset3();
        
        void SetEnabled(bool enabled);
        
        string GetFileName(string name, int index);
        
        VELTELIX.Web.AJAXPostedFile[] GetPostedFiles(string[] names);
    }
    
    /// <summary>
    /// SetEnabled(bool) here has the same signature as in IUploadRenderer, so a class implementing
    /// both can use one public method for both.
    /// </summary>
    public interface IHoverRenderer : IStyledRenderer {
        
        void SetEnabled(bool enabled);
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface IKeyHandler {
        
        void HandleKey(string key, bool pressed);
        
        void Refresh2();
    }
    
    public interface IAnimationHost {
        
        void Animate(string id, string from, string to, int duration);
    }
    
    public interface ITextRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        string GetTagName5();
    }
    
    /// <summary>
    /// Render takes an extra bool, so it cannot share a method with the single-argument Render of
    /// sibling interfaces. It does match IBorderRenderer's Render(HtmlTextWriter, bool).
    /// </summary>
    public interface IScrollRenderer : IStyledRenderer {
        
        void ScrollTo(string position);
        
        double GetScrollOffset();
        
        void Render(HtmlTextWriter writer, bool full);
    }
    
    public interface ILinkRenderer : IStyledRenderer {
        
        string GetTagName10();
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface ITemplateRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        Control GetTemplateControl();
    }
    
    public interface IMenuRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        string GetTagName6();
        
        void Open();
        
        string GetTemplateText();
    }
    
    public interface IToolRenderer : IStyledRenderer {
        
        void Reset2();
        
        string GetTagName3();
        
        void Render(HtmlTextWriter writer);
        
        void AddControl(Control control);
    }
    
    public interface ITabRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        string GetTagName11();
    }
    
    public interface ICallbackRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        void Subscribe();
        
        string GetCallbackScript(VELTELIX.Web.CallbackEventHandler handler);
    }
    
    /// <summary>
    /// Render(HtmlTextWriter, string) has the same signature as IFadeRenderer's Render, so a class
    /// implementing both can satisfy both with one method.
    /// </summary>
    public interface ISplitRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer, string id);
    }
    
    public interface IPanelRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface ICaptionRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer, string caption);
    }
    
    public interface IIconRenderer : IStyledRenderer {
        
        string GetTagName4();
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface IBorderRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer, bool full);
    }
    
    public interface IBadgeRenderer : IStyledRenderer {
        
        string GetBadgeText(bool encode);
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface IFooterRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface IHeaderRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
    }
    
    public interface IFadeRenderer : IStyledRenderer {
        
        string GetTagName2();
        
        void Render(HtmlTextWriter writer, string id);
        
        void RenderFade(HtmlTextWriter writer, bool visible);
        
        void Stop();
    }
    
    public interface IImageRenderer : IStyledRenderer {
        
        string GetTagName9();
        
        void Render(HtmlTextWriter writer);
    }
    
    /// <summary>
    /// IsVisible is a method here but a property on ICaptionedItem. A class cannot declare a method
    /// and a property with the same name, so implementing both interfaces requires an explicit
    /// implementation for at least one of them.
    /// </summary>
    public interface ISeparatorRenderer : IStyledRenderer {
        
        void Render(HtmlTextWriter writer);
        
        bool IsVisible();
    }
    
    /// <summary>
    /// Extends IPartProvider, so an implementer must also provide GetPart. FindIndex and SetIndex
    /// are keyed by ResultKind.
    /// </summary>
    internal interface IIndexedStore : IPartProvider {
        
        int FindIndex(ResultKind kind);
        
        void SetIndex(ResultKind kind, int index);
    }
    
    public interface IDesignOptionsProvider {
        
        VELTELIX.Web.DesignOptions Options {
            get;
        }
    }
    
    public interface IValueHolder {
        
        object Value {
            get;
            set;
        }
    }
    
    public interface ICaptionedItem {
        
        string Caption {
            get;
            set;
        }
        
        void Activate();
        
        void ApplyStyle(VELTELIX.Web.ElementStyle style);
        
        VELTELIX.Web.ElementStyle GetStyle();
        
        bool IsVisible {
            get;
        }
    }
    
    /// <summary>
    /// The members match those of System.Web.UI.WebControls.FontInfo (bold, italic, name, names,
    /// underline, size, strikeout, overline), including the FontUnit type for size.
    /// </summary>
    internal interface IFontSettings {
        
        bool IsBold {
            get;
            set;
        }
        
        bool IsItalic {
            get;
            set;
        }
        
        string FontName {
            get;
            set;
        }
        
        string[] FontNames {
            get;
            set;
        }
        
        bool IsUnderline {
            get;
            set;
        }
        
        FontUnit FontSize {
            get;
            set;
        }
        
        bool IsStrikeout {
            get;
            set;
        }
        
        bool IsOverline {
            get;
            set;
        }
    }
    
    public interface IPartProvider {
        StateNode GetPart();
    }
    
    public interface IFilter {
        
        bool Matches(object item);
    }
    
    /// <summary>
    /// SetValue takes a string but GetValue returns object, so callers must cast or convert
    /// whatever they read back.
    /// </summary>
    public interface IRemoteStore {
        
        void SetValue(string key, string value);
        
        object GetValue(string key);
        
        ProviderEntry[] GetItems(string key);
        
        string[] GetKeys(string prefix, int count);
    }
    
    public interface IStyleProvider {
        
        object GetStyle();
    }
    
    /// <summary>
    /// Resolve returns object, so callers must cast the result to the type they asked for.
    /// </summary>
    public interface ITypeResolver {
        
        object Resolve(Type type);
    }
    
    internal interface IComponentProvider {
        
        IComponent CreateComponent();
    }
    
    /// <summary>
    /// IsEnabled is a property here but a method on IWebPageHost, so a class implementing both
    /// needs an explicit implementation for one of them.
    /// </summary>
    public interface IEnabledState {
        
        bool IsEnabled {
            get;
        }
    }
    
    public interface IValueConverter {
        
        object Convert(object value);
    }
    
    /// <summary>
    /// Because args is a params array, callers may pass arguments directly and the compiler packs
    /// them into an array. With no arguments the handler receives an empty array. Passing a single
    /// null literal gives a null array, not an array holding one null.
    /// </summary>
    public delegate object ArgsHandler(params object[] args);
    
    /// <summary>
    /// None is 0 and therefore the default value. Step1 to Step6 run consecutively from 1 to 6, so
    /// a range check such as kind &gt;= Step1 &amp;&amp; kind &lt;= Step6 covers every named step.
    /// A cast can still produce an unnamed value like (StepKind)7, so switches need a default
    /// branch.
    /// </summary>
    internal enum StepKind {
        None = 0,
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4,
        Step5 = 5,
        Step6 = 6,
    }
    
    /// <summary>
    /// Backed by byte and running consecutively from 128 to 136, so every member fits in one byte.
    /// Casting any other byte produces an unnamed value rather than an error.
    /// </summary>
    internal enum CodeKind : byte {
        Code0 = 128,
        Code1 = 129,
        Code2 = 130,
        Code3 = 131,
        Code4 = 132,
        Code5 = 133,
        Code6 = 134,
        Code7 = 135,
        Code8 = 136,
    }
    
    /// <summary>
    /// Code0 and Alias0 share the value 150, and the members run without gaps up to 171. This range
    /// does not overlap CodeKind's 128 to 136. Which of the two names ToString returns for 150 is
    /// not defined.
    /// </summary>
    internal enum ExtendedCodeKind : byte {
        Code0 = 150,
        Alias0 = 150,
        Code1 = 151,
        Code2 = 152,
        Code3 = 153,
        Code4 = 154,
        Code5 = 155,
        Code6 = 156,
        Code7 = 157,
        Code8 = 158,
        Code9 = 159,
        Code10 = 160,
        Code11 = 161,
        Code12 = 162,
        Code13 = 163,
        Code14 = 164,
        Code15 = 165,
        Code16 = 166,
        Code17 = 167,
        Code18 = 168,
        Code19 = 169,
        Code20 = 170,
        Code21 = 171,
    }
}
namespace VELTELIX.Web {
    
    using System;
    
    /// <summary>
    /// NotSet is 0, so it is the default for an unassigned field of this type.
    /// </summary>
    public enum BackgroundImageStyle {
        
        NotSet = 0,
        
        SideBar = 1,
        
        Fill = 2,
        
        Custom = 3,
    }
    
    /// <summary>
    /// NotSet (0, the default) is a separate member from None (1), so code can tell "never
    /// assigned" apart from "explicitly no repeat".
    /// </summary>
    public enum BackgroundRepeat {
        
        NotSet = 0,
        
        None = 1,
        
        RepeatX = 2,
        
        RepeatY = 3,
        
        RepeatXY = 4,
    }
    
    public enum CalendarSwapStyle {
        
        None = 0,
        
        Exponential = 1,
        
        Linear = 2,
    }
    
    public enum CalendarTitleTemplateScope {
        
        Title = 0,
        
        TextOnly = 1,
    }
    
    /// <summary>
    /// Because Disabled is declared as None, both names denote 0, which is also the default value.
    /// ToString for 0 is not guaranteed to return either particular name.
    /// </summary>
    public enum CalendarWeekNumberBase {
        
        None = 0,
        
        Month = 1,
        
        Year = 2,
        
        /// <summary>No week numbers (the callers' name).</summary>
        Disabled = None,
    }
    
    /// <summary>
    /// Follows the standard event-handler shape of a sender plus an event-args object, like the
    /// other delegates in this namespace.
    /// </summary>
    public delegate void CallbackEventHandler(object sender, CallbackEventArgs e);
    
    /// <summary>
    /// Group is 0, so a property of this type that is never assigned behaves as Group.
    /// </summary>
    public enum CallbackPanelUpdateMode {
        
        Group = 0,
        
        Self = 1,
        
        Always = 2,
        
        Conditional = 3,
    }
    
    public enum CallbackQueueMode {
        
        KeepAll = 0,
        
        KeepLast = 1,
        
        DiscardAll = 2,
    }
    
    public enum CaptchaCharSet {
        
        NumbersOnly = 0,
        
        LettersOnly = 1,
        
        NumbersAndLetters = 2,
    }
    
    public enum CaptchaImageStorage {
        
        Session = 0,
        
        Cache = 1,
    }
    
    /// <summary>
    /// The levels rise numerically from None (0) to High (3), so ordered comparisons such as level
    /// &gt;= CaptchaNoiseLevel.Medium select Medium and High.
    /// </summary>
    public enum CaptchaNoiseLevel {
        
        None = 0,
        
        Low = 1,
        
        Medium = 2,
        
        High = 3,
    }
    
    public enum CheckState {
        
        Unchecked = 0,
        
        Checked = 1,
        
        Indeterminate = 2,
    }
    
    public enum ColorModel {
        
        RGB = 0,
        
        HSB = 1,
        
        CMYK = 2,
    }
    
    public enum DatePickerPopupTrigger {
        
        Default = 0,
        
        TextBoxFocus = 1,
        
        TextBoxClick = 2,
    }
    
    public delegate void DayRenderEventHandler(object sender, DayRenderEventArgs e);
    
    /// <summary>
    /// Hidden is 0, so default(DialogState) is Hidden.
    /// </summary>
    public enum DialogState {
        
        Hidden = 0,
        
        Visible = 1,
        
        Minimized = 2,
    }
    
    public delegate void DownloadEventHandler(object sender, DownloadEventArgs e);
    
    public enum DragDropScope {
        
        Local = 0,
        
        Global = 1,
    }
    
    /// <summary>
    /// Design is 0 and therefore the default mode.
    /// </summary>
    public enum EditorMode {
        
        Design = 0,
        
        Html = 1,
        
        Preview = 2,
    }
    
    public enum EditorPasteFilter {
        
        None = 0,
        
        MsWordAuto = 1,
        
        MsWordWithConfirm = 2,
        
        TextOnly = 3,
        
        TextWithLineBreak = 4,
    }
    
    public enum EditorToolBarSet {
        
        Basic = 0,
        
        Standard = 1,
        
        Full = 2,
        
        Custom = 3,
    }
    
    /// <summary>
    /// The default value, 0, is NotSet, which is distinct from None (-1). Values are grouped by
    /// number: the glides take 1 to 8, the reveals 101 to 108, and from 201 onward each family
    /// starts at a new multiple of ten, for example the blinds at 211 to 214. Casting an arbitrary
    /// int can land between families and give an unnamed value.
    /// </summary>
    public enum EffectType {
        
        None = -1,
        
        NotSet = 0,
        
        GlideTopToBottom = 1,
        
        GlideBottomToTop = 2,
        
        GlideLeftToRight = 3,
        
        GlideRightToLeft = 4,
        
        GlideTopLeftToBottomRight = 5,
        
        GlideTopRightToBottomLeft = 6,
        
        GlideBottomRightToTopLeft = 7,
        
        GlideBottomLeftToTopRight = 8,
        
        RevealTopToBottom = 101,
        
        RevealBottomToTop = 102,
        
        RevealLeftToRight = 103,
        
        RevealRightToLeft = 104,
        
        RevealTopLeftToBottomRight = 105,
        
        RevealTopRightToBottomLeft = 106,
        
        RevealBottomRightToTopLeft = 107,
        
        RevealBottomLeftToTopRight = 108,
        
        BarnOutHorizontal = 201,
        
        BarnOutVertical = 202,
        
        BarnInHorizontal = 203,
        
        BarnInVertical = 204,
        
        BlindsUp = 211,
        
        BlindsDown = 212,
        
        BlindsLeft = 213,
        
        BlindsRight = 214,
        
        CheckerBoardUp = 221,
        
        CheckerBoardDown = 222,
        
        CheckerBoardLeft = 223,
        
        CheckerBoardRight = 224,
        
        Fade = 231,
        
        GradientWipeUp = 241,
        
        GradientWipeDown = 242,
        
        GradientWipeLeft = 243,
        
        GradientWipeRight = 244,
        
        Inset = 251,
        
        IrisDiamondOut = 261,
        
        IrisDiamondIn = 262,
        
        IrisCircleOut = 263,
        
        IrisCircleIn = 264,
        
        IrisCrossOut = 265,
        
        IrisCrossIn = 266,
        
        IrisPlusOut = 267,
        
        IrisPlusIn = 268,
        
        IrisSquareOut = 269,
        
        IrisSquareIn = 270,
        
        IrisStarOut = 271,
        
        IrisStarIn = 272,
        
        Pixelate = 281,
        
        RadialWipeClock = 291,
        
        RadialWipeWedge = 292,
        
        RadialWipeRadial = 293,
        
        RandomBarsHorizontal = 301,
        
        RandomBarsVertical = 302,
        
        RandomDissolve = 311,
        
        SlideHide = 321,
        
        SlidePush = 322,
        
        SlideSwap = 323,
        
        Spiral = 331,
        
        StretchHide = 341,
        
        StretchPush = 342,
        
        StretchSpin = 343,
        
        StripsLeftUp = 351,
        
        StripsLeftDown = 352,
        
        StripsRightUp = 353,
        
        StripsRightDown = 354,
        
        Wheel = 361,
        
        Zigzag = 371,
    }
    
    /// <summary>
    /// Values run from 0 to 7 and the enum has no Flags attribute. All (7) is its own member rather
    /// than a combination of the corner and edge directions.
    /// </summary>
    public enum ExpandDirection {
        
        Auto = 0,
        
        TopLeft = 1,
        
        BottomLeft = 2,
        
        Top = 3,
        
        Bottom = 4,
        
        TopRight = 5,
        
        BottomRight = 6,
        
        All = 7,
    }
    
    public enum ExpandOnClickState {
        
        Disabled = 0,
        
        EnabledForTopLevelOnly = 1,
        
        EnabledAlways = 2,
    }
    
    public delegate void FileExplorerEventHandler(object sender, FileExplorerEventArgs e);
    
    public enum FloaterGlideMode {
        
        Auto = 0,
        
        AlwaysOff = 1,
        
        AlwaysOn = 2,
    }
    
    public enum FloaterScrollMode {
        
        None = 0,
        
        X = 1,
        
        Y = 2,
    }
    
    /// <summary>
    /// Auto is 0, so a column whose data type is never set uses Auto.
    /// </summary>
    public enum GridColumnDataType {
        
        Auto = 0,
        
        Boolean = 1,
        
        Integer = 2,
        
        Float = 3,
        
        String = 4,
        
        DateTime = 5,
    }
    
    public delegate void GridColumnEventHandler(object sender, GridColumnEventArgs e);
    
    public delegate void GridCommandEventHandler(object sender, GridCommandEventArgs e);
    
    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);
    
    public enum ImageZoomEffectType {
        
        Zoom = 0,
        
        Fade = 1,
    }
    
    public enum ImageZoomPosition {
        
        ScreenCenter = 0,
        
        ImageCenter = 1,
        
        Relative = 2,
    }
    
    /// <summary>
    /// P is 0, so it is the default mode.
    /// </summary>
    public enum LineBreakMode {
        
        P = 0,
        
        Br = 1,
        
        Div = 2,
    }
    
    public delegate void ListItemEventHandler(object sender, ListItemEventArgs e);
    
    public enum MaskedEditSegmentType {
        
        Literal = 0,
        
        Number = 1,
        
        Choice = 2,
        
        Mask = 3,
    }
    
    /// <summary>
    /// Values are sequential choices, not bits. Compare them with ==, because Control (3) has the
    /// same bits set as Alt (1) and Shift (2) together, so a bit test for Alt is also true for
    /// Control.
    /// </summary>
    public enum ModifierKeys {
        
        None = 0,
        
        Alt = 1,
        
        Shift = 2,
        
        Control = 3,
    }
    
    public enum MsgBoxButtonType {
        
        PushButton = 0,
        
        LinkButton = 1,
        
        ImageButton = 2,
        
        Custom = 3,
    }
    
    public delegate void MultiPageEventHandler(object sender, MultiPageEventArgs args);
    
    public delegate void NavigationItemEventHandler(object sender, NavigationItemEventArgs e);
    
    /// <summary>
    /// Marked as flags with power-of-two members, so options combine with |. For example,
    /// IgnoreCase | SearchText is 5. A test such as (options &amp; ExactMatch) != 0 checks for one
    /// option, and None (0) means no options.
    /// </summary>
    [System.FlagsAttribute()]
    public enum NavigationItemSearchOptions {
        
        None = 0,
        
        IgnoreCase = 1,
        
        SearchValue = 2,
        
        SearchText = 4,
        
        ExactMatch = 8,
    }
    
    /// <summary>
    /// Although it has no Flags attribute, the combined members are bitwise unions:
    /// ItemClickAndNavigateUrl (5) is ItemClick (4) | NavigateUrl (1), and
    /// ItemClickAndNavigateUrlExact (6) is 4 | 2. Without Flags, ToString of an unnamed combination
    /// such as 3 returns the number.
    /// </summary>
    public enum NavigatorAutoSelectSource {
        
        None = 0,
        
        NavigateUrl = 1,
        
        NavigateUrlExact = 2,
        
        ItemClick = 4,
        
        ItemClickAndNavigateUrl = 5,
        
        ItemClickAndNavigateUrlExact = 6,
        
        Auto = 8,
    }
    
    public enum NavigatorAutoSelectTarget {
        
        Item = 0,
        
        Path = 1,
    }
    
    public enum Orientation {
        
        Auto = 0,
        
        Horizontal = 1,
        
        Vertical = 2,
    }
    
    public enum OverlapAlign {
        
        NotSet = 0,
        
        Top = 1,
        
        Bottom = 2,
    }
    
    public enum OverlapDirection {
        
        NotSet = 0,
        
        Forward = 1,
        
        Backward = 2,
    }
    
    public delegate void ProgressTaskEventHandler(object sender, ProgressTaskEventArgs e);
    
    public enum RatingPrecision {
        
        Whole = 0,
        
        Half = 1,
        
        Exact = 2,
    }
    
    /// <summary>
    /// Inherit is 0, so an unassigned direction inherits.
    /// </summary>
    public enum ReadingDirection {
        
        Inherit = 0,
        
        LeftToRight = 1,
        
        RightToLeft = 2,
    }
    
    /// <summary>
    /// Server is 0, so it is the default running mode.
    /// </summary>
    public enum RunningMode {
        
        Server = 0,
        
        Callback = 1,
        
        Client = 2,
    }
    
    /// <summary>
    /// Auto is 0 and therefore the default, while None is 4. Like the neighbouring enums, these are
    /// plain choices and not combinable bits.
    /// </summary>
    public enum ScrollBars {
        
        Auto = 0,
        
        Horizontal = 1,
        
        Vertical = 2,
        
        Both = 3,
        
        None = 4,
    }
    
    public delegate void SlideItemEventHandler(object sender, SlideItemEventArgs e);
    
    /// <summary>
    /// Fade is 2 here, 1 in ImageZoomEffectType and 231 in EffectType, so converting between these
    /// enums requires mapping by name, not casting by number.
    /// </summary>
    public enum SlideMenuEffect {
        
        None = 0,
        
        Glide = 1,
        
        Fade = 2,
    }
    
    public enum SliderTickPosition {
        
        Auto = 0,
        
        TopLeft = 1,
        
        BottomRight = 2,
        
        Both = 3,
        
        None = 4,
    }
    
    /// <summary>
    /// None is 0, so a column with no sort set reads as None.
    /// </summary>
    public enum SortOrder {
        
        None = 0,
        
        Ascending = 1,
        
        Descending = 2,
    }
    
    public delegate void SpellCheckerEventHandler(object sender, SpellCheckerEventArgs e);
    
    public enum SplitterButtonAlignment {
        
        Auto = 0,
        
        LeftOrTop = 1,
        
        Center = 2,
        
        RightOrBottom = 3,
    }
    
    /// <summary>
    /// Visible is 0, so default(SplitterPaneState) is Visible.
    /// </summary>
    public enum SplitterPaneState {
        
        Visible = 0,
        
        Collapsed = 1,
        
        Hidden = 2,
    }
    
    /// <summary>
    /// NotSet is -1 even though it is declared last. The default value, 0, is therefore Auto, not
    /// NotSet.
    /// </summary>
    public enum SubMenuIconSource {
        
        Auto = 0,
        
        LeftIcon = 1,
        
        RightIcon = 2,
        
        None = 3,
        
        NotSet = -1,
    }
    
    /// <summary>
    /// Window is 0 and so it is the default confinement.
    /// </summary>
    public enum SubMenuPositionConfine {
        
        Window = 0,
        
        MenuBarFirstLevelOnly = 1,
        
        MenuBarAllLevels = 2,
        
        None = 3,
    }
    
    public delegate void ToolBarEventHandler(object sender, ToolBarEventArgs e);
    
    public enum ToolBarItemTextAlign {
        
        NotSet = 0,
        
        Right = 1,
        
        Underneath = 2,
    }
    
    public enum ToolBarItemType {
        
        Button = 0,
        
        Separator = 1,
        
        DropDownMenu = 2,
        
        Custom = 3,
    }
    
    /// <summary>
    /// The glide numbering is shifted against EffectType: EffectType.GlideTopToBottom is 1, but
    /// here 1 is Fade and GlideTopToBottom is 2. Casting
    /// (ToolTipAnimation)EffectType.GlideTopToBottom therefore gives Fade, so conversions must go
    /// by name.
    /// </summary>
    public enum ToolTipAnimation {
        
        None = 0,
        
        Fade = 1,
        
        GlideTopToBottom = 2,
        
        GlideBottomToTop = 3,
        
        GlideLeftToRight = 4,
        
        GlideRightToLeft = 5,
    }
    
    public enum TopLevelItemAlign {
        
        None = 0,
        
        Left = 1,
        
        Right = 2,
    }
    
    public delegate void TreeNodeCheckStateChangedEventHandler(object sender, TreeNodeCheckStateChangedEventArgs e);
    
    public delegate void TreeNodeMovedEventHandler(object sender, TreeNodeMovedEventArgs e);
    
    public delegate void TreeNodeRenamedEventHandler(object sender, TreeNodeRenameEventArgs e);
    
    /// <summary>
    /// NotSet is 0 and so it is the default, separate from the two explicit expand modes.
    /// </summary>
    public enum TreeViewSingleExpandMode {
        
        NotSet = 0,
        
        TopLevelOnly = 1,
        
        AllLevels = 2,
    }
}

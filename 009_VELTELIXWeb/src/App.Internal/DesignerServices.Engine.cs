using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Host.Internal;

namespace App.Internal
{
    /// <summary>
    /// The engine behind DesignerServices: the runtime (HTTP module / handler pipeline, licences, control
    /// renderers) and the entry points the controls call.
    /// </summary>
    internal partial class DesignerServices
    {
        static readonly RuntimeOptions options = new RuntimeOptions();
        static LicenseService licensing;

        /// <summary>The runtime engine: <see cref="VELTELIX.Web.Runtime"/> forwards its module and handler work here.</summary>
        public static WebPageHost Engine
        {
            get { return (WebPageHost)WebPageHost; }
        }

        /// <summary>Handler path and script options (web.config "eo" section, see <see cref="ConfigReader"/>).</summary>
        public static RuntimeOptions Options
        {
            get { return options; }
        }

        public static RuntimeOptions RuntimeConfig
        {
            get { return options; }
        }

        /// <summary>The offline render host, else the design-time host (preview); its Output is null when pages are served by ASP.NET.</summary>
        public static RenderHost ActiveRenderHost
        {
            get { return RenderHost.Current ?? RenderHost.Designer; }
        }

        /// <summary>Gives the offline output context, when a page is rendered outside a web request.</summary>
        public static RenderHost ContextProvider
        {
            get { return RenderHost.Current; }
        }

        /// <summary>Licence checks of the controls (App.Internal.LicenseChecker on 011's LicenseManager).</summary>
        internal static LicenseService Licensing
        {
            get
            {
                if (licensing == null)
                {
                    lock (typeof(DesignerServices))
                    {
                        if (licensing == null)
                            licensing = new LicenseService();
                    }
                }
                return licensing;
            }
        }

        /// <summary>Per-request state (the same table the script emitter keeps its state in).</summary>
        public static DesignerServices Instance
        {
            get { return instance; }
        }

        static readonly DesignerServices instance = new DesignerServices();

        public Hashtable GetExecutionFlowData(bool reset)
        {
            return ContextStore.GetTable(reset);
        }

        /// <summary>Creates the renderer of a control: the type itself, or the renderer class implementing the interface.</summary>
        public static object CreateRenderer(Type implType)
        {
            EnsureInitialized();
            Type type = RendererTypes.Resolve(implType);
            return Activator.CreateInstance(type, true);
        }

        /// <summary>Opens a compiled client script module ("JSFiles\Name.js.jm").</summary>
        public static Stream OpenResourceStream(string name)
        {
            if (!name.EndsWith(".js.jm", StringComparison.OrdinalIgnoreCase))
            {
                // other packed data (e.g. "Captcha\Voices.A.mp3"): the embedded resource of that path
                return typeof(DesignerServices).Assembly.GetManifestResourceStream("VELTELIX.Web." + name.Replace('\\', '.'));
            }
            string module = Path.GetFileName(name.Replace('\\', '/'));
            module = module.Substring(0, module.Length - ".js.jm".Length);
            string source = null;
            using (Stream stream = typeof(DesignerServices).Assembly.GetManifestResourceStream("VELTELIX.Web.JSFiles." + module + ".js"))
            {
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                        source = reader.ReadToEnd();
                }
            }
            // Modules no page of this build calls ship empty; the first line of a module names its alias.
            string alias = module.ToLowerInvariant();
            if (source != null && source.StartsWith("//alias="))
            {
                int end = source.IndexOf('\n');
                alias = source.Substring(8, end - 8).Trim();
                source = source.Substring(end + 1);
            }
            return ScriptModuleCompiler.Compile(alias, source ?? string.Empty);
        }
    }

    /// <summary>Finds the renderer class for a control's implementation type.</summary>
    internal static class RendererTypes
    {
        static readonly Hashtable cache = new Hashtable();

        public static Type Resolve(Type implType)
        {
            if (!implType.IsInterface)
                return implType;
            lock (cache)
            {
                Type found = (Type)cache[implType];
                if (found != null)
                    return found;
                if (implType == typeof(IStyledRenderer))
                    found = typeof(WebControlAdapter);
                else
                {
                    foreach (Type type in typeof(RendererTypes).Assembly.GetTypes())
                    {
                        if (!type.IsAbstract && typeof(WebControlAdapter).IsAssignableFrom(type) && implType.IsAssignableFrom(type))
                        {
                            if (found != null)
                                throw new InvalidOperationException(string.Format("Renderers {0} and {1} both implement {2}.", found, type, implType));
                            found = type;
                        }
                    }
                }
                if (found == null)
                    throw new InvalidOperationException("No renderer implements " + implType);
                cache[implType] = found;
                return found;
            }
        }
    }

    /// <summary>Service registry behind DesignerServices.GetService: one instance per service interface.</summary>
    internal class ServiceRegistry : IServiceProvider
    {
        private readonly Hashtable services = new Hashtable();

        public object GetService(Type serviceType)
        {
            lock (services)
            {
                if (services.Contains(serviceType))
                    return services[serviceType];
                object service = Create(serviceType);
                services[serviceType] = service;
                return service;
            }
        }

        private static object Create(Type serviceType)
        {
            if (serviceType == typeof(IWebPageHost))
                return new WebPageHost();
            if (serviceType == typeof(IStringResolver))
                return new ImageResourceEditor();
            if (serviceType == typeof(ITextFormatter))
                return new WebBridge();
            if (serviceType == typeof(IPropertyResolver))
                return new DesignerHost();
            if (serviceType == typeof(IStateSerializer))
                return new StyleRenderer();
            if (serviceType == typeof(IDataBindingHost))
                return new DataBindingHost();
            return null;
        }
    }

    /// <summary>Web.config settings of the runtime: the handler path (eo_web.ashx by default) and script options.</summary>
    internal partial class RuntimeOptions
    {
        internal const string DefaultHandlerPath = "~/eo_web.ashx";

        /// <summary>The text of a masked edit segment as its mask takes it; marks the segment valid or not.</summary>
        public string GetSegmentText(VELTELIX.Web.MaskedEditSegment segment, string text)
        {
            return MaskSegmentProcessor.GetSegmentText(segment, text);
        }

        /// <summary>Starts the runtime on first use (every control's constructor calls it).</summary>
        public void EnsureStarted(bool designMode, object context)
        {
            DesignerServices.Engine.Start();
        }

        /// <summary>Whether a handler path other than eo_web.ashx is configured.</summary>
        public bool UsesHandler
        {
            get { return GetHandlerPath() != DefaultHandlerPath; }
        }

        public string GetHandlerPath()
        {
            return Setting("handler", "path", DefaultHandlerPath);
        }

        public string GetHandlerUrl()
        {
            string path = GetHandlerPath();
            return PathHelper.IsAppRelative(path) && HttpRuntime.AppDomainAppVirtualPath != null ? VirtualPathUtility.ToAbsolute(path) : path;
        }

        public bool SuppressAutoInit()
        {
            return Setting("script", "autoInit", "true").ToLowerInvariant() == "false";
        }

        private static string Setting(string node, string attribute, string defaultValue)
        {
            try
            {
                return ConfigReader.GetSetting(null, node, attribute, false, defaultValue) ?? defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }

    /// <summary>Output of a resource rendered outside a web request (offline/design-time rendering).</summary>
    internal class OutputContext
    {
        private readonly string url;
        private readonly Stream stream;
        private readonly StreamWriter writer;

        public OutputContext(string url, Stream stream)
        {
            this.url = url;
            this.stream = stream;
            this.writer = new StreamWriter(stream);
            this.writer.AutoFlush = true;
        }

        /// <summary>The content type of the output.</summary>
        public string MimeType;

        public string Url
        {
            get { return url; }
        }

        public Stream OutputStream
        {
            get { return stream; }
        }

        public Stream Stream
        {
            get { return stream; }
        }

        public TextWriter Writer
        {
            get { return writer; }
        }

        private HtmlTextWriter htmlWriter;

        /// <summary>An HtmlTextWriter over the output (the designer's preview renders controls with it).</summary>
        public HtmlTextWriter HtmlWriter
        {
            get { return htmlWriter ?? (htmlWriter = new HtmlTextWriter(writer)); }
        }

        /// <summary>The text written so far, when the output is a MemoryStream.</summary>
        public string WrittenText
        {
            get
            {
                if (htmlWriter != null) htmlWriter.Flush();
                writer.Flush();
                MemoryStream memory = stream as MemoryStream;
                return memory == null ? null : writer.Encoding.GetString(memory.ToArray());
            }
        }

        public string ContentType
        {
            get { return MimeType; }
        }

        public MemoryStream Content
        {
            get { return stream as MemoryStream; }
        }
    }

    /// <summary>The host of offline rendering: holds the output context of the resource being rendered on this thread.</summary>
    internal class RenderHost
    {
        [ThreadStatic]
        private static RenderHost current;

        /// <summary>The design-time host of this process (DesignerServices.ActiveRenderHost outside offline renders).</summary>
        internal static readonly RenderHost Designer = new RenderHost(null);

        private OutputContext context;
        private object service;

        /// <summary>The design-time host's context belongs to the thread serving the preview request.</summary>
        [ThreadStatic]
        private static OutputContext designContext;

        private OutputContext Context
        {
            get { return this == Designer ? designContext : context; }
            set { if (this == Designer) designContext = value; else context = value; }
        }

        public RenderHost(OutputContext context)
        {
            this.context = context;
        }

        public static RenderHost Current
        {
            get { return current; }
        }

        /// <summary>Set while an offline render (or a preview of the designer) runs.</summary>
        public OutputContext Output
        {
            get { return Context; }
            set { Context = value; }
        }

        /// <summary>Registers the designer's preview service with this host.</summary>
        public void SetPreviewService(object service)
        {
            this.service = service;
        }

        public OutputContext GetOutput()
        {
            return Context;
        }

        public OutputContext GetCurrentContext()
        {
            return Context;
        }

        /// <summary>A copy of a control to render for a preview: the control's markup read back (DesignerHost.FindParent),
        /// so that it carries all the control persists - items, templates, styles - on a page of its own.</summary>
        public System.Web.UI.Control CreatePreviewCopy(System.Web.UI.Control control)
        {
            System.Web.UI.Control copy;
            try
            {
                copy = DesignerServices.PropertyFilterHost.FindParent(control);
            }
            catch (NotImplementedException)
            {
                // Mono: System.Design's ControlPersister and ControlParser are not implemented; their stand-ins make the round trip
                copy = StandIn.Design.ControlMarkupParser.Parse("<%@ Register TagPrefix=\"eo\" Namespace=\"VELTELIX.Web\" Assembly=\"VELTELIX.Web\" %>"
                    + StandIn.Design.ControlMarkup.Persist(control, "eo", "VELTELIX.Web"));
            }
            // the copy renders outside a request: a page of its own gives it the ClientScript/postback references (the
            // postback references it renders are not validated: that page's Render method does not run)
            if (copy.Page == null)
                new System.Web.UI.Page { EnableEventValidation = false }.Controls.Add(copy);
            return copy;
        }
    }

    /// <summary>IDataBindingHost: gives the offline output context to the resource handlers.</summary>
    internal class DataBindingHost : IDataBindingHost
    {
        public OutputContext CreateBinder()
        {
            return RenderHost.Current == null ? null : RenderHost.Current.GetOutput();
        }

        public void BindValue(string name, string value) { throw new NotSupportedException("Design-time data binding."); }
        public void Refresh() { throw new NotSupportedException("Design-time data binding."); }
        public void SetFormat(string format) { throw new NotSupportedException("Design-time data binding."); }
        public IRenderOutput Renderer { get { throw new NotSupportedException("Design-time data binding."); } }
        public System.Web.UI.Control FindBoundControl(System.Web.UI.Control control) { throw new NotSupportedException("Design-time data binding."); }
        public void AttachSource(IScopeProvider source) { throw new NotSupportedException("Design-time data binding."); }
        public IDisposable CreateDisposable(System.Windows.Forms.Control control) { throw new NotSupportedException("Design-time data binding."); }
        public void BindControl(IDisposable scope, VELTELIX.Web.WebControl control, string name) { throw new NotSupportedException("Design-time data binding."); }
        public void BindControl(IDisposable scope, VELTELIX.Web.WebControl control, object value, string name) { throw new NotSupportedException("Design-time data binding."); }
    }

    /// <summary>Parsed request of a browser (what the resource handlers look at).</summary>
    internal class BrowserProfile
    {
        private readonly HttpRequest request;

        public BrowserProfile(HttpRequest request)
        {
            this.request = request;
        }
    }

    /// <summary>Named binary resources of the assembly; a missing name gives the default resource.</summary>
    internal class ResourceLoader
    {
        private readonly Assembly assembly;
        private readonly string defaultName;

        public ResourceLoader(Type anchor, string defaultName)
        {
            this.assembly = anchor.Assembly;
            this.defaultName = defaultName;
        }

        public byte[] this[string name]
        {
            get
            {
                Stream stream = assembly.GetManifestResourceStream(name) ?? assembly.GetManifestResourceStream(defaultName);
                using (stream)
                {
                    byte[] data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    return data;
                }
            }
        }
    }

    /// <summary>Receiving end of the usage reports the licence checker sends: records them in the runtime trace.</summary>
    internal static partial class WebControlsModule
    {
        public static void FormatServiceValue(string value)
        {
            Logger.Write("Licence report: " + value);
        }
    }

    /// <summary>The controls' licence checks: <see cref="LicenseChecker"/> as the validator of 011's LicenseManager.</summary>
    internal class LicenseService
    {
        private readonly LicenseChecker checker;

        public LicenseService()
        {
            checker = new LicenseChecker();
            Host.Internal.LicenseManager.Standard.SetValidator(checker);
        }

        /// <summary>Whether the control runs under the licence check (not for localhost, design time or exempt controls).</summary>
        public bool NeedsLicense(System.Web.UI.Control control)
        {
            return checker.ShouldValidate(control);
        }

        /// <summary>Whether a licence covers the control; any failure of the check counts as no licence (trial).</summary>
        public bool IsLicensed(System.Web.UI.Control control)
        {
            try
            {
                return Host.Internal.LicenseManager.Standard.IsLicensedFor(control, control.GetType());
            }
            catch (Exception ex)
            {
                Logger.Write("Licence check: " + ex.Message);
                return false;
            }
        }

        /// <summary>Adds a licence key or licence text (Runtime.AddLicense).</summary>
        public void AddLicense(string license)
        {
            LicenseInfo info = LicenseInfo.LoadFromXml(license.IndexOf("<license>") >= 0 ? license : TextCodec.Decode(license));
            if (info == null)
                throw new ArgumentException("The license is invalid.", "license");
            Host.Internal.LicenseManager.Standard.AddLicense(info, false);
        }
    }
}

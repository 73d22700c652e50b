using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;
using System.Web;
using System.Web.UI;

namespace App.Internal
{
    /// <summary>
    /// The runtime engine (IWebPageHost, DesignerServices.Engine). <see cref="VELTELIX.Web.Runtime"/> is the
    /// only HTTP module and handler: the module hooks the application's requests and hands those for a
    /// virtual URL ("eo_web.ashx?id=...") to <see cref="VirtualUrlRegistry.TryProcessRequest"/>, which
    /// runs the registered CachedResource handler (scripts, images, ...); the handler does the same for the
    /// requests routed to it by web.config.
    /// </summary>
    internal class WebPageHost : IWebPageHost
    {
        private volatile bool started;
        private IServiceProvider serviceProvider;

        /// <summary>Registers the resource handlers (script modules, images, licence) once.</summary>
        public void Start()
        {
            if (started)
                return;
            lock (this)
            {
                if (started)
                    return;
                DesignerServices.GetService(typeof(ITextFormatter));   // script modules
                DesignerServices.GetService(typeof(IStringResolver));  // embedded images
                ResourceRegistry.ReleaseAll();                          // their virtual URLs
                object licensing = DesignerServices.Licensing;        // licence checker and its blacklist handler
                object downloads = WebControlAdapter.DownloadHandler;  // Downloader's "dl" handler
                object uploads = WebControlAdapter.UploadHandler;      // AJAXUploader's "upload" handler
                started = true;
            }
        }

        public void Stop()
        {
        }

        public bool IsActive
        {
            get { return started; }
        }

        public bool IsEnabled()
        {
            return started;
        }

        /// <summary>The services the engine was configured with (posted upload files, see DesignerServices.Initialize).</summary>
        internal IServiceProvider Services
        {
            get { return serviceProvider; }
        }

        public void Configure(IServiceProvider provider)
        {
            serviceProvider = provider;
        }

        /// <summary>The module's Init: starts the runtime and serves virtual URLs before page handling starts.</summary>
        public void ProcessInitHttpModuleEvent(bool init, HttpApplication application)
        {
            Start();
            if (init)
                application.PostResolveRequestCache += new EventHandler(OnPostResolveRequestCache);
        }

        private void OnPostResolveRequestCache(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            if (VirtualUrlRegistry.TryProcessRequest(application, false))
                application.CompleteRequest();
        }

        /// <summary>The handler's ProcessRequest: serves the virtual URL routed to the runtime handler.</summary>
        public void HandleStaticResourceRequest(HttpContext context)
        {
            Start();
            if (!VirtualUrlRegistry.TryProcessRequest(context.ApplicationInstance, true))
                throw new HttpException(404, "Resource not found: " + context.Request.RawUrl);
        }

        public IAsyncResult HandleStaticResourceRequestAsync(HttpContext context, AsyncCallback callback)
        {
            Start();
            return VirtualUrlRegistry.BeginProcessRequest(context.ApplicationInstance, callback);
        }

        public void HandEndStaticResourceRequestAsync(IAsyncResult result)
        {
            VirtualUrlRegistry.EndProcessRequest(result);
        }

        /// <summary>Runtime.AddLicense: adds a licence key or licence text.</summary>
        public void AddLicense(string license)
        {
            DesignerServices.Licensing.AddLicense(license);
        }

        /// <summary>Adds the licences a service provider (a licence context) holds for the runtime type.</summary>
        public void AddLicense(IServiceProvider provider)
        {
            System.ComponentModel.LicenseContext context = provider.GetService(typeof(System.ComponentModel.LicenseContext)) as System.ComponentModel.LicenseContext;
            if (context == null)
                return;
            string key = context.GetSavedLicenseKey(typeof(VELTELIX.Web.Runtime), null);
            if (key != null)
                AddLicense(key);
        }

        /// <summary>Runtime.ResetState: clears the per-request render state of the control's page.</summary>
        public void ResetState(System.Web.UI.Control control)
        {
            ContextStore.GetTable(true);
        }

        /// <summary>Invokes "Type.Method" of this assembly (Runtime's internal IExt entry).</summary>
        public object LoadAndInvoke(string format, object[] parameters)
        {
            int dot = format.LastIndexOf('.');
            Type type = typeof(WebPageHost).Assembly.GetType(format.Substring(0, dot), true);
            return type.InvokeMember(format.Substring(dot + 1),
                System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Static |
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, null, parameters);
        }

        public VELTELIX.Web.Control CreatePreviewControl(Page page)
        {
            throw new NotSupportedException("The design-time preview page needs Visual Studio.");
        }

        public void RenderPreviewControl(Page page, VELTELIX.Web.Control control)
        {
            throw new NotSupportedException("The design-time preview page needs Visual Studio.");
        }

        #region IWebPageHost

        void IWebPageHost.ProcessApplication(bool starting, HttpApplication application) { ProcessInitHttpModuleEvent(starting, application); }
        void IWebPageHost.ApplyStyle(string styleName) { AddLicense(styleName); }
        void IWebPageHost.ApplyStyle(IServiceProvider provider) { AddLicense(provider); }
        System.Web.UI.Control IWebPageHost.CreateControl(Page page) { return CreatePreviewControl(page); }
        void IWebPageHost.AddControlTo(Page page, System.Web.UI.Control control) { RenderPreviewControl(page, (VELTELIX.Web.Control)control); }
        void IWebPageHost.ProcessRequest(HttpContext context) { HandleStaticResourceRequest(context); }
        IAsyncResult IWebPageHost.BeginProcess(HttpContext context, AsyncCallback callback) { return HandleStaticResourceRequestAsync(context, callback); }
        void IWebPageHost.EndProcess(IAsyncResult result) { HandEndStaticResourceRequestAsync(result); }
        void IWebPageHost.RegisterControl(System.Web.UI.Control control) { ResetState(control); }
        object IWebPageHost.InvokeMethod(string methodName, object[] args) { return LoadAndInvoke(methodName, args); }
        Hashtable IWebPageHost.GetSettings(bool create) { return ContextStore.GetTable(false); }

        // Members no control of VELTELIX.Web uses: they throw NotSupportedException.
        string IWebPageHost.GetCssClass() { throw NotUsedByAnyControl(); }
        string IWebPageHost.GetScriptPath() { throw NotUsedByAnyControl(); }
        string IWebPageHost.GetHtmlOf(System.Web.UI.Control control, string html) { throw NotUsedByAnyControl(); }
        void IWebPageHost.RegisterCallback(Guid id, Type type, string name, NameValueCollection parameters) { throw NotUsedByAnyControl(); }
        void IWebPageHost.WriteDownload(HttpRequest request, HttpResponse response, string fileName, int size, NameValueCollection parameters) { throw NotUsedByAnyControl(); }
        IAsyncResult IWebPageHost.BeginDownload(HttpContext context, AsyncCallback callback, object state) { throw NotUsedByAnyControl(); }
        void IWebPageHost.EndDownload(IAsyncResult result) { throw NotUsedByAnyControl(); }
        bool IWebPageHost.TryParse(string text, out string first, out string second, out string third) { throw NotUsedByAnyControl(); }
        long IWebPageHost.ToNumber(string address) { throw NotUsedByAnyControl(); }
        IPAddress IWebPageHost.ToAddress(long number) { throw NotUsedByAnyControl(); }
        string IWebPageHost.Encode(string text) { throw NotUsedByAnyControl(); }
        DateTime IWebPageHost.GetTimestamp() { throw NotUsedByAnyControl(); }
        int IWebPageHost.GetCount(bool reset) { throw NotUsedByAnyControl(); }
        string IWebPageHost.JoinParts(string text, params char[] separators) { throw NotUsedByAnyControl(); }
        string IWebPageHost.TrimParts(string text, params char[] separators) { throw NotUsedByAnyControl(); }
        string IWebPageHost.Escape(string text) { throw NotUsedByAnyControl(); }
        void IWebPageHost.WriteHeader(object source, HttpResponse response, string header) { throw NotUsedByAnyControl(); }
        void IWebPageHost.PadText(string text, string padding, int length) { throw NotUsedByAnyControl(); }
        void IWebPageHost.Log(string message) { Logger.Write(message); }
        bool IWebPageHost.IsValid(string value) { throw NotUsedByAnyControl(); }
        void IWebPageHost.SetCookie(string name, string value, bool persistent) { throw NotUsedByAnyControl(); }
        string IWebPageHost.FormatSegment(VELTELIX.Web.MaskedEditSegment segment, string value) { throw NotUsedByAnyControl(); }
        void IWebPageHost.SetEmoticons(string path, VELTELIX.Web.Emoticon[] emoticons) { throw NotUsedByAnyControl(); }
        ICallbackControl IWebPageHost.CreateState() { throw NotUsedByAnyControl(); }
        string IWebPageHost.ResolveDownload(VELTELIX.Web.Downloader downloader, string path) { throw NotUsedByAnyControl(); }
        void IWebPageHost.GenerateCaptcha(VELTELIX.Web.Captcha captcha, out string code, out string imageUrl) { throw NotUsedByAnyControl(); }
        VELTELIX.Web.ASPXToPDF IWebPageHost.CreateConverter() { throw NotUsedByAnyControl(); }

        private static Exception NotUsedByAnyControl()
        {
            return new NotSupportedException("No control of VELTELIX.Web uses this engine member.");
        }

        #endregion
    }
}

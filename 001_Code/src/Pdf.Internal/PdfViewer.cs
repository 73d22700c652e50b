using VELTELIX.Base;
using Pdf.Internal;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Drawing;
#if PDFVIEWER_WEBVIEW // PdfViewerCore needs 007's WebView
using VELTELIX.WebBrowser;
#endif
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;

#if PDFVIEWER_WEBVIEW
namespace Pdf.Internal
{
    // Hosts a WebView that renders PDF documents for the PDF viewer control.
    internal class PdfViewerCore
    {
        /// <summary>
        /// Gets or sets the HTML to be displayed when no document is loaded.
        /// </summary>
        public string EmptyHtml
        {
            get { return _emptyHtml; }
            set { _emptyHtml = value; }
        }
        /// <summary>
        /// Indicates whether this is empty
        /// </summary>
        public bool IsEmpty
        {
            get { return _loadTask == null; }
        }

        /// <summary>
        /// A control to display PDF file.
        /// </summary>
        public const string ControlDescription =
@"A control to display PDF file.";
        /// <summary>
        /// No PDF file loaded.
        /// </summary>
        public const string NoFileMessage =
@"No PDF file loaded.";
        /// <summary>
        /// Gets or sets the HTML to be displayed when the PdfViewer is empty.
        /// </summary>
        public const string EmptyHtmlDescription =
@"Gets or sets the HTML to be displayed when the PdfViewer is empty.";
        /// <summary>
        /// Gets a value indicating whether the PdfViewer is empty.
        /// </summary>
        public const string IsEmptyDescription =
@"Gets a value indicating whether the PdfViewer is empty.";
        /// <summary>
        /// Occurs when the PdfViewer needs to launch an external Url.
        /// </summary>
        public const string LaunchUrlDescription =
@"Occurs when the PdfViewer needs to launch an external Url.";

        const string PdfUrlPrefix = @"eo://pdfviewer/";
        ViewerHost _host;
        ParseResult _state;
        WaitableTask _readyTask = new WaitableTask();
        WaitableTask _loadTask;
        PdfResourceHandler _resourceHandler;
        Dictionary<PdfViewerUIElement, bool> _pendingVisibility;
        Dictionary<PdfViewerUIElement, bool> _elementVisibility
            = new Dictionary<PdfViewerUIElement, bool>();
        string _savePath;
        public PdfViewerCore(ViewerHost host)
        {
            _host = host;
            _state = ParseResult.Success;
            host.IsReadyChanged +=
                OnHostIsReadyChanged;
            EmptyHtml = NoFileMessage;
        }
        [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _emptyHtml;
        void OnHostIsReadyChanged(object sender, EventArgs e)
        {
            if (_host.IsReady &&
                _state ==
                ParseResult.Success
                )
            {
                _state =
                    ParseResult.Partial;

                _host.WebView.JSExtInvoke +=
                    OnJSExtInvoke;
                _host.WebView.LaunchUrl +=
                    OnLaunchUrl;
                _host.WebView.FileDialog
                    += OnFileDialog;

                NavigationTask task =
                    _host.WebView.LoadHtml(EmptyHtml);
                task.OnDone(
                delegate()
                {
                    if (task.IsCanceled)
                    {
                        _state =
                            ParseResult.Empty;
                        _readyTask.SetCanceled();
                    }
                    else
                    {
                        _state =
                            ParseResult.Invalid;
                        _readyTask.SetResult(null);
                    }

                }
                , false);
            }
        }
        void OnFileDialog(object sender, FileDialogEventArgs e)
        {
            if (!string.IsNullOrEmpty(_savePath))
            {
                e.Continue(new string[] { _savePath });
                _savePath = null;
            }
        }
        void OnLaunchUrl(object sender, LaunchUrlEventArgs e)
        {
            OpenExternalUrl(e.Url);
        }
        void OnJSExtInvoke(object sender, JSExtInvokeArgs e)
        {
            switch (e.FunctionName)
            {
                case @"eo.pdf.load.State":
                    {
                        string state = (string)e.Arguments[0];
                        switch (state)
                        {
                            case @"success":
                                SetLoadResult(true);
                                break;
                            case @"failed":
                                SetLoadResult(false);
                                break;
                        }

                        break;
                    }
                case @"eo.pdf.navigate":
                    {
                        string url = (string)e.Arguments[0];
                        OpenExternalUrl(url);
                        e.Handled = true;
                        break;
                    }
                default:
                    break;
            }
        }
        void SetLoadResult(bool pageLoaded)
        {
            if (_loadTask != null)
                _loadTask.SetResult(pageLoaded);
        }
        void OpenExternalUrl(string url)
        {
            _host.WebView.RunTask(
                new TaskProducer<WaitableTask>(delegate()
                {
                    _host.tvqi(url);
                    return null;
                })
                ,
                false);
        }
        WebView GetWebView()
        {
            WebView web = _host.WebView;
            if (web == null)
                throw new PdfViewerException(
                    PdfViewerErrorCode.NotReady,
                    default(VELTELIX.WebBrowser.ErrorCode),
                    @"The underlying WebView is not ready yet. Please wait until IsReady returns true."
                    );
            return web;
        }
        void RunAfterLoad(VELTELIX.Base.Action action)
        {
            if (_loadTask != null)
                _loadTask.OnDone(action, false);
            else action();
        }
        /// <summary>
        /// A task that represents the operation of waiting till the PdfViewer
        /// is ready to display content.
        /// </summary>
        protected WaitableTask WhenReady()
        {
            WaitableTask userTask = new WaitableTask();
            _readyTask.OnDone(
                delegate()
                {
                    WebView v = GetWebView();
                    RunAfterLoad(
                        delegate()
                        {
                            if (_readyTask.IsCanceled)
                                userTask.SetCanceled();
                            else
                                userTask.SetResult(v);
                        }
                        );
                },
                false
                );
            return userTask;
        }
    WaitableTask RunScript(string script)
    {
        EngineInternals engine =
            (EngineInternals)_host.WebView.Engine;
        if (engine == null)
            throw new PdfViewerException(PdfViewerErrorCode.NotReady);
        WaitableTask result = new WaitableTask();
        WhenReady().OnDone(
        delegate()
        {
            script = string.Format(
                @"{0};{1}.__pdfViewer.getResult();",
                script,
                engine.EOAPIVarName);
            ScriptTask task = _host.WebView
                .QueueScriptTask(script);
            task.OnDone(
    delegate()
    {
        if (task.Exception != null)
            result.SetException(
                new PdfViewerException(
                PdfViewerErrorCode.NotReady)
                );
        else
        {
            PdfViewerErrorCode res = (PdfViewerErrorCode)
                task.Result;
            if (res != PdfViewerErrorCode.OK)
                result.
                    SetException(
                    new PdfViewerException(res));
            else
                result.SetResult(
                    null);
        }
    }
    , false);
        }
        , false);
        return result;
    }
        /// <summary>
        /// Loads PDF document from the specified Url.
        /// </summary>
        /// <returns>
        /// A WaitableTask that can be used to determine when the content is
        /// loaded.
        /// </returns>
        public WaitableTask LoadUrl(string url)
        {
            return LoadDocument(delegate(WebView web)
            {
                return new PendingNavigation(web, true,
                    url);
            }
        );
        }
        /// <summary>
        /// Loads PDF document from the specified byte stream.
        /// </summary>
        /// <returns>
        /// A WaitableTask that can be used to determine when the content is
        /// loaded.
        /// </returns>
        public WaitableTask LoadData(byte[] data,
            string name = null)
        {
            return LoadDocument(
                delegate(WebView web)
                {
                    HookResourceHandler(web, data);

                    string dataUrl = PdfUrlPrefix;
                    if (name != null)
                    {
                        dataUrl += name;
                    }

                    return new PendingNavigation(web, true, dataUrl);
                }
                );
        }
        /// <summary>
        /// Closes the PDF document.
        /// </summary>
        /// <returns>
        /// A WaitableTask that can be used to determine when the content is
        /// loaded.
        /// </returns>
        public WaitableTask LoadHtml()
        {
            return LoadDocument(CreateEmptyNavigation);
        }
        private WaitableTask LoadDocument(NavigationFactory factory)
        {
            WaitableTask result = new WaitableTask();
            WaitableTask viewTask = WhenReady();
            viewTask.OnDone(
                delegate()
                {
                    WebView web = (WebView)viewTask.Result;
                    if (web == null)
                    {
                        result.SetException(new PdfViewerException(
                            PdfViewerErrorCode.WebViewError,
                            VELTELIX.WebBrowser.ErrorCode.Aborted,
                            ErrorMessages.mllc(VELTELIX.WebBrowser.ErrorCode.Aborted)));
                        return;
                    }

                    _loadTask = new WaitableTask();
                    PendingNavigation navigation = factory(web);
                    if (navigation.IsUrlLoad)
                    {
                        _loadTask.OnDone(
                            delegate()
                            {
                                bool succeeded = (bool)_loadTask.Result;
                                WaitableTask scriptTask = RunScript(null);
                                scriptTask.OnDone(
                                    delegate()
                                    {
                                        if (succeeded)
                                        {
                                            ApplyElementVisibility();
                                            result.SetResult(null);
                                        }
                                        else
                                            result.SetException(
                                                new PdfViewerException(
                                                    PdfViewerErrorCode.WebViewError,
                                                    navigation.Navigation.ErrorCode,
                                                    ErrorMessages.mllc(
                                                        navigation.Navigation.ErrorCode)));
                                    }
                                    , false);
                            }
                            , false);
                    }
                    else
                    {
                        navigation.Navigation.OnDone(
                            delegate()
                            {
                                WaitableTask loadTask = _loadTask;
                                _loadTask = null;
                                if (loadTask != null)
                                    loadTask.SetResult(true);
                                result.SetResult(null);
                            }
                            , false);
                    }
                }
                , false);
            return result;
        }
        private class PendingNavigation
        {
            [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
            private VELTELIX.WebBrowser.NavigationTask _navigation;
            [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
            private bool _isUrlLoad;
            public VELTELIX.WebBrowser.NavigationTask Navigation
            {
                get { return _navigation; }
                private set { _navigation = value; }
            }
            public bool IsUrlLoad
            {
                get { return _isUrlLoad; }
                private set { _isUrlLoad = value; }
            }
            public PendingNavigation (WebView web, bool isUrlLoad,
                string url)
            {
                IsUrlLoad = isUrlLoad;
                if (isUrlLoad)
                    Navigation = web.LoadUrl(url);
                else
                    Navigation = web.LoadHtml(url);
            }
        }
        private class PdfResourceHandler : ResourceHandler
        {
            private byte[] _data;
            public PdfResourceHandler(byte[] bytes)
            : base(90, 10 * 1024)
            {
                _data = bytes;
            }
            public override bool Match(Request request)
            {
                return request.Url.StartsWith(PdfUrlPrefix);
            }
            public override void ProcessRequest(Request request,
                Response response)
            {
                response.Headers.Add("Cache-Control", "no-cache");
                response.Headers.Add("Pragma", "no-cache");
                response.ContentType = @"application/pdf";
                response.ContentLength = _data.Length;
                response.Write(_data);
            }
        }
        private delegate PendingNavigation NavigationFactory(
            WebView webView);
        private PendingNavigation CreateEmptyNavigation(
            WebView web)
        {
            return new PendingNavigation(web, false,
                EmptyHtml);
        }
        void HookResourceHandler(WebView web, byte[] data)
        {
            if (_resourceHandler != null)
            {
                web.UnregisterResourceHandler(_resourceHandler);
                _resourceHandler = null;
            }

            if (data != null)
            {
                _resourceHandler = new PdfResourceHandler(
                    data);
                web.RegisterResourceHandler(_resourceHandler);
            }
        }
        /// <summary>
        /// Starts a printing task to print the loaded document. May require
        /// JavaScript to be enabled.
        /// </summary>
        /// <param name="printerSettings">The printer settings.</param>
        /// <param name="pageSettings">The page settings.</param>
        public WaitableTask Print(PrinterSettings printerSettings = null,
            PageSettings pageSettings = null)
        {
            WaitableTask result = new WaitableTask();
            WaitableTask viewTask = WhenReady();
            viewTask.OnDone(
            delegate()
            {
            if (!IsEmpty)
            {
                WebView web = (WebView)
                    viewTask.Result;
                WaitableTask scriptTask = RunScript(
                    null);
                WaitableTask t2 = web.knpx(scriptTask,
                    printerSettings,
                    pageSettings);

                scriptTask.OnDone (
                    StartPrintScript, false
                );

                result.
                    gsrn(t2);
            }
            else
                result.SetResult(
                    PrintResult.Canceled);

        }
        , false);

            return result;
        }

        void StartPrintScript()
        {
            RunScript(
                @"eoapi.__pdfViewer.print();"
                );
        }
        /// <summary>
        /// Saves the loaded PDF document to file specified. May require
        /// JavaScript to be enabled.
        /// </summary>
        public void SaveDocument(bool inline, string path)
        {
            WaitableTask viewTask =
                WhenReady();
            viewTask.OnDone(
                                    delegate ()
                        {
                            if (IsEmpty)
                                return;

                            _savePath = path;

                            WaitableTask
                    task = RunScript(
                            null
                            );
                            task.OnDone(
                                delegate ()
                                {
                                    RunScript(string.Concat(
                                        "eoapi.__pdfViewer.save(",
                                        inline ? "true" : "false",
                                        ");"));
                                }
                                , false);
                        }
                        , false);
        }
        bool IsElementVisible(PdfViewerUIElement element)
        {
            bool visible;
            if (_pendingVisibility.TryGetValue(element, out visible))
                return visible;
            if (_elementVisibility.TryGetValue(element, out visible))
                return visible;
            return true;
        }
        /// <summary>
        /// Updates the PdfViewer's options so that the specified UI element is
        /// shown/hidden.
        /// </summary>
        /// <returns>
        /// The task that can be used to determine when the UI element is
        /// truely in the desired visibility state (after the underlying
        /// page is updated, which may take some time depending on the
        /// complexity of HTML and also user's machine performance.
        /// )
        /// </returns>
        public WaitableTask SetElementVisible(PdfViewerUIElement element,
            bool visible)
        {
            WaitableTask result = new WaitableTask();
            if (_pendingVisibility == null)
                _pendingVisibility =
                    new Dictionary<PdfViewerUIElement, bool>();
            _pendingVisibility[element] = visible;
            _readyTask.OnDone(
                delegate()
                {
                    RunAfterLoad(
                delegate()
                {
                    if (!IsEmpty)
                        ApplyElementVisibility();
                    result.SetResult(null);
                }
                );
        }, false);
            return result;
        }

        void ApplyElementVisibility()
        {
            if (_pendingVisibility == null) return;

            PdfViewerUIElement[] elements = new PdfViewerUIElement[]
            {
                PdfViewerUIElement.PageSelector,
                (PdfViewerUIElement)(-1),
                PdfViewerUIElement.ZoomControls,
                (PdfViewerUIElement)(-2),
                PdfViewerUIElement.ZoomFitButton,
                PdfViewerUIElement.RotateButton,
                (PdfViewerUIElement)(-3),
                PdfViewerUIElement.AnnotateControls
            };
            bool currentHide = false;
            for (int i = 0; i < elements.Length; i++)
            {
                PdfViewerUIElement key = elements[i];
                if (((int)key) < 0)
                {
                    _pendingVisibility[key] = currentHide;
                    currentHide = false;
                }
                else if (IsElementVisible(key))
                {
                    currentHide = true;
                }
            }

            for (int i = elements.Length - 1; i >= 0; i--)
            {
                PdfViewerUIElement key = elements[i];
                if (IsElementVisible(key))
                {
                    if (((int)key) < 0)
                        _pendingVisibility[key] = false;

                    break;
                }
            }
            StringBuilder js = new StringBuilder();
            foreach (KeyValuePair<PdfViewerUIElement, bool> pair in
                _pendingVisibility)
            {
                _elementVisibility[pair.Key] = pair.Value;

                String name;
                switch ((int)pair.Key)
                {
                    case (-1):
                        name = "vs1";
                        break;
                    case (-2):
                        name = "vs2";
                        break;
                    case (-3):
                        name = "vs3";
                        break;
                    default:
                        name = pair.Key.ToString();
                        break;
                }
                String script = String.Format (
                    @"eoapi.__pdfViewer.showUIElement(""{0}"", {1});",
                    name,
                    pair.Value ? "true" : "false"
                        );
                js.AppendLine(script);
            }
            _pendingVisibility = null;
            _host.WebView.QueueScriptTask(js.ToString());
        }
        /// <summary>
        /// Creates a FindSession for the document.
        /// </summary>
        /// <param name="text">The text to find.</param>
        /// <param name="caseInsensitive">Whether case insensitive.</param>
        /// <returns>
        /// The find seesion object.
        /// </returns>
        public FindSession Find(string text,
            bool caseInsensitive)
        {
            return _host.WebView.StartFindSession(text,
                caseInsensitive);
        }
    }
}
#endif
namespace Pdf.Internal
{
    internal class PdfAConverter
    {
        public static void Sanitize(PdfObject2 obj, bool isPdfA1)
        {
            PdfAConverter.PdfAFilterContext actions = new PdfAConverter.PdfAFilterContext();
            actions.Pdfa = isPdfA1;

            ObjectWalker walker = new ObjectWalker(new FilterPredicate(actions.FilterObject));
            walker.Walk(obj);
        }
        // Removes the Group entry when it is a transparency group so that the
        // conversion is possible.
        static void RemoveTransparencyGroup(PdfDictionary dictionary)
        {
            PdfDictionary group = dictionary.GetDictionary<PdfDictionary>("Group", false);
            if (group == null)
                return;
            if (group.GetString("S") != "Transparency")
                return;
            dictionary["Group"] = null;
        }
        public static void EnsureStructTreeRoot(PdfDictionary catalog)

        {
            PdfDictionary structTreeRoot = catalog.GetDictionary<PdfDictionary>("StructTreeRoot",
                false);
            if (structTreeRoot == null)
            {
                structTreeRoot = new PdfDictionary();
                structTreeRoot.TypeName = "StructTreeRoot";
                catalog["StructTreeRoot"] = structTreeRoot;
            }
        }
        public static void AppendXmpConformance(StringBuilder xmp)
        {
            xmp.AppendLine(
        @"      <rdf:Description rdf:about="""" xmlns:pdfaid=""http://www.aiim.org/pdfa/ns/id/"">");
            xmp.AppendLine(
                @"        <pdfaid:part>1</pdfaid:part>");
            xmp.AppendLine(
                @"        <pdfaid:conformance>A</pdfaid:conformance>");
            xmp.AppendLine(
                @"      </rdf:Description>");
        }
        private sealed class PdfAFilterContext
        {
            public bool Pdfa;
            public PdfAFilterContext() {}
            internal bool FilterObject(PdfObject2 t)
        {
            PdfDictionary d = t as PdfDictionary;
            if (d != null)
            {
                if (Pdfa)
                {
                    switch (d.TypeName)
                    {
                            case ("XObject"):
                            {
                                if (d.SubtypeName == "Image")
                                {
                                    if (d["SMask"] != null)
                                    {
                                        PdfImage.FlattenToJpeg(d as PdfStream,
                                            HtmlToPdf.Options.JpegQualityLevel);
                                        d["SMask"] = null;
                                    }
                                }
                                else if (d.SubtypeName == "Form")
                                {
                                    RemoveTransparencyGroup(d);
                                }
                            }
                            break;
                            case ("ExtGState"):
                            {
                                d["CA"] = null; //strokeAlphaConstant
                                d["ca"] = null; //fillAlphaConstant
                            }
                            break;
                            case ("Page"):
                            {

                                PdfAConverter.RemoveTransparencyGroup (d);
                            }
                            break;
                    }
                }
                else
                {
                    switch (d.TypeName)
                    {
                            case ("FontDescriptor"):
                            d["CIDSet"] = null;
                            break;
                    }
                }
            }
            return true;
        }
        }
    }
}

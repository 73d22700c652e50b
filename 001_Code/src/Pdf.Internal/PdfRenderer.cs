using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Collections.Specialized;
using VELTELIX.Base;
using VELTELIX.Pdf;
using VELTELIX.WebBrowser;

namespace Pdf.Internal
{
    internal class PdfRenderer
    {
        internal const string DefaultBaseUrl = "file:///HtmlToPdf.Options.BaseUrl/NotSet";
        private const int CertCommonNameInvalid = -200;
        private static string channelName;
        private static RenderServer server;
        private static int nextRequestId;
        private ConversionOptions conversionOptions;
        private WebViewSlot viewSlot;
        private WebView webView;
        private PdfEngineHost engineHost;
        private SharedMemorySessions.Session session;
        private HtmlToPdfOptions loadOptions;
        private HtmlToPdfOptions renderOptions;
        private Size pageSize;
        private Size scaledPageSize;
        private Size contentSize;
        private Rectangle outputRect;
        private Rectangle scaledOutputRect;
        private PageMetrics metrics;
        private float scale;
        private float columnWidth;
        private float columnSpacing;
        private LoadFailedEventArgs loadFailure;
        private ManualResetEvent autoTrigger = new ManualResetEvent(false);
        private ManualResetEvent manualTrigger = new ManualResetEvent(false);

        static PdfRenderer()
        {
            AppHost.Register(new ServerLifetime());
        }

        public PdfRenderer(ConversionOptions options, HtmlToPdfOptions htmlOptions)
        {
            this.conversionOptions = options;
            this.loadOptions = htmlOptions;
            this.AttachView();
            this.session = SharedMemorySessions.Open();
        }

        private void AttachView()
        {
            if (this.conversionOptions.WebView != null)
            {
                WebView hostView = (WebView)this.conversionOptions.WebView;
                this.viewSlot = new WebViewSlot();
                this.viewSlot.Checkout(hostView.Engine, true, true);
            }
            else
            {
                this.viewSlot = ViewPoolManager.Acquire(this.conversionOptions, out this.engineHost);
            }
            this.webView = this.viewSlot.GetWebView();
            this.webView.LoadFailed += new LoadFailedEventHandler(this.OnLoadFailed);
            this.webView.JSExtInvoke += new JSExtInvokeHandler(this.OnJSExtInvoke);
            this.webView.ConsoleMessage += new ConsoleMessageHandler(this.OnConsoleMessage);
            this.webView.CertificateError += new CertificateErrorHandler(this.OnCertificateError);
            this.webView.NeedCredentials += new NeedCredentialsHandler(this.OnNeedCredentials);
            this.webView.NeedClientCertificate += new GetClientCertificateHandler(this.OnNeedClientCertificate);
            this.webView.BeforeRequestLoad += new BeforeRequestLoadHandler(this.OnBeforeRequestLoad);
        }

        private void DetachView(bool releaseToPool)
        {
            this.webView.LoadFailed -= new LoadFailedEventHandler(this.OnLoadFailed);
            this.webView.JSExtInvoke -= new JSExtInvokeHandler(this.OnJSExtInvoke);
            this.webView.ConsoleMessage -= new ConsoleMessageHandler(this.OnConsoleMessage);
            this.webView.CertificateError -= new CertificateErrorHandler(this.OnCertificateError);
            this.webView.NeedCredentials -= new NeedCredentialsHandler(this.OnNeedCredentials);
            this.webView.NeedClientCertificate -= new GetClientCertificateHandler(this.OnNeedClientCertificate);
            this.webView.BeforeRequestLoad -= new BeforeRequestLoadHandler(this.OnBeforeRequestLoad);
            if (this.conversionOptions.WebView == null)
            {
                ViewPoolManager.Release(this.viewSlot, releaseToPool);
            }
            else
            {
                this.viewSlot.Close(default(WebViewCloseReason));
            }
        }

        private void OnBeforeRequestLoad(object sender, VELTELIX.WebBrowser.BeforeRequestLoadEventArgs e)
        {
            if (e.Request.ResourceType == ResourceType.MainFrame && this.loadOptions.AdditionalHeaders != null)
            {
                for (int i = 0; i < this.loadOptions.AdditionalHeaders.Length; i++)
                {
                    string header = this.loadOptions.AdditionalHeaders[i];
                    if (!string.IsNullOrEmpty(header))
                    {
                        int colon = header.IndexOf(":");
                        if (colon > 0)
                        {
                            string name = header.Substring(0, colon).Trim();
                            string value = header.Substring(colon + 1).Trim();
                            e.Request.Headers.Add(name, value);
                        }
                    }
                }
            }
            if (this.loadOptions.Cookies.Count > 0)
            {
                System.Collections.IEnumerator enumerator = this.loadOptions.Cookies.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        System.Net.Cookie cookie = (System.Net.Cookie)enumerator.Current;
                        VELTELIX.WebEngine.Cookie cookie2 = new VELTELIX.WebEngine.Cookie(cookie.Name, cookie.Value);
                        cookie2.Domain = cookie.Domain;
                        cookie2.Expires = cookie.Expires;
                        cookie2.HttpOnly = cookie.HttpOnly;
                        cookie2.Path = cookie.Path;
                        cookie2.Secure = cookie.Secure;
                        e.Request.Cookies.Add(cookie2);
                    }
                }
                finally
                {
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            if (this.loadOptions.NoCache)
            {
                e.Request.Headers.Add("Cache-Control", "no-cache");
                e.Request.Headers.Add("Pragma", "no-cache");
            }
        }

        private void OnNeedClientCertificate(object sender, NeedClientCertificateEventArgs e)
        {
            VELTELIX.Pdf.ClientCertificate clientCertificate = this.loadOptions.ClientCertificate;
            if (clientCertificate != null)
            {
                e.Continue(clientCertificate.GetFileName(), clientCertificate.GetPassword());
                return;
            }
            e.ContinueWithoutCertificate();
        }

        private void OnNeedCredentials(object sender, NeedCredentialsEventArgs e)
        {
            string userName = this.loadOptions.UserName;
            string password = this.loadOptions.Password;
            if (!string.IsNullOrEmpty(userName))
            {
                e.Continue(userName, password);
            }
        }

        private void OnCertificateError(object sender, CertificateErrorEventArgs e)
        {
            if (this.loadOptions.CertificateError != null)
            {
                this.loadOptions.CertificateError(sender, e);
                return;
            }
            if (HtmlToPdf.IsTrustedCertificate(e.Certificate))
            {
                e.Continue();
                return;
            }
            switch (this.loadOptions.SSLVerificationMode)
            {
                case SSLVerificationMode.None:
                    e.Continue();
                    return;
                case SSLVerificationMode.VerifyCertificate:
                    if ((int)e.ErrorCode == CertCommonNameInvalid)
                    {
                        e.Continue();
                    }
                    return;
                case SSLVerificationMode.VerifyHost:
                    return;
                default:
                    return;
            }
        }

        private void OnConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format("Source: {0}", e.Source));
            stringBuilder.AppendLine(string.Format("Line #: {0}", e.LineNumber));
            stringBuilder.AppendLine(string.Format("Severity: {0}", e.Severity));
            stringBuilder.AppendLine(e.Message);
            HtmlToPdf.LogConsoleMessage(stringBuilder.ToString());
        }

        private void OnLoadFailed(object sender, LoadFailedEventArgs e)
        {
            this.loadFailure = e;
        }

        public void Shutdown(bool releaseToPool)
        {
            this.DetachView(releaseToPool);
            this.session.Dispose();
        }

        private void OnJSExtInvoke(object sender, JSExtInvokeArgs e)
        {
            if (e.FunctionName == "eopdf.convert")
            {
                this.webView.RunTask(new TaskProducer<WaitableTask>(this.OnConvertTrigger), true);
                return;
            }
            if (e.FunctionName == "eopdf.resetTrigger")
            {
                this.ResetTrigger();
            }
        }

        public void ResetTrigger()
        {
            this.manualTrigger.Reset();
        }

        internal WebView BrowserView
        {
            get
            {
                return this.webView;
            }
        }

        internal void EatMemory(int amount, bool useScript = false)
        {
            EvalCommand command = new EvalCommand();
            command.value = amount;
            if (useScript)
            {
                string script = string.Format("eoapi.extInvoke('eo.eatMemory', {0});", command.value);
                this.webView.EvalScript(script, true);
                return;
            }
            CommandRequest request = new CommandRequest(RendererCommand.EatMemory); command.WriteValue(request); this.webView.SendRendererCommand(request, false);
        }

        public object InvokeCallback(WebViewCallback callback, object args)
        {
            return callback.Invoke(this.webView, args);
        }

        public void LoadContent(AlignMode loadType, string urlOrHtml, HtmlToPdfOptions options, string buttonName, int x, int y, string frameId, bool flag)
        {
            this.loadOptions = options;
            this.LoadCore(loadType, urlOrHtml, buttonName, x, y, frameId, flag);
            if (!this.IsSessionAlive())
            {
                this.DetachView(true);
                this.AttachView();
                this.LoadCore(loadType, urlOrHtml, buttonName, x, y, frameId, flag);
            }
            if (!this.IsSessionAlive())
            {
                string message = string.Format("Failed to load Url or HTML. loadType = {0}, urlOrHtml = {1}", (int)loadType, urlOrHtml);
                this.viewSlot.SetError(message);
            }
        }

        private bool IsSessionAlive()
        {
            return this.SendCommand(null, StepKind.First, null, true) != null;
        }

        private bool IsIntegratedMode()
        {
            return this.loadOptions.Mode == HtmlToPdfMode.Integrated;
        }

        private void LoadCore(AlignMode loadType, string urlOrHtml, string buttonName, int x, int y, string frameId, bool flag)
        {
            this.ResetTrigger();
            this.loadFailure = null;
            string baseUrl = this.loadOptions.BaseUrl;
            this.webView.JSInitCode = this.loadOptions.JSInitCode;
            NavigationTask navigationTask = null;
            switch (loadType)
            {
                case AlignMode.Start:
                    navigationTask = this.Navigate(urlOrHtml, null, this.loadOptions.GetEncodedFormData(), this.loadOptions.PostData, null);
                    break;
                case AlignMode.Center:
                    if (string.IsNullOrEmpty(baseUrl))
                    {
                        baseUrl = "file:///HtmlToPdf.Options.BaseUrl/NotSet";
                    }
                    navigationTask = this.webView.LoadHtml(urlOrHtml, baseUrl);
                    Log.Write(string.Format("LoadHtml, task_id = {0}", navigationTask.ID));
                    break;
                case AlignMode.End:
                    {
                        string actionUrl;
                        string method;
                        string value = this.CollectFormData(buttonName, x, y, frameId, out actionUrl, out method);
                        navigationTask = this.Navigate(urlOrHtml, actionUrl, value, null, method);
                        break;
                    }
            }
            int waitTime = this.loadOptions.MaxLoadWaitTime;
            if (!navigationTask.WaitOne(waitTime))
            {
                this.ThrowTimeout(string.Format("while waiting the page to be loaded, taskId = {0}", navigationTask.ID));
            }
            if (navigationTask.HasException())
            {
                navigationTask.RethrowException();
            }
            if (this.loadFailure != null && this.loadFailure.Task == navigationTask)
            {
                HtmlToPdfException.ThrowLoadFailed(this.loadFailure);
            }
            if (this.loadOptions.ThrowOnHttpError && navigationTask.HttpStatusCode > 200)
            {
                HtmlToPdfException.ThrowHttpError(navigationTask.HttpStatusCode);
            }
            if (loadType == AlignMode.Center)
            {
                string str = "(function()\r\n{\r\n    var div = document.createElement(\"DIV\");\r\n    div.style.display = \"none\";\r\n    div.setAttribute(\"eo_dummy\", \"1\");\r\n    var body = document.body;\r\n    if (body)\r\n    {\r\n        var refNode = null;\r\n        if (body.childNodes.length)\r\n            refNode = body.childNodes[0];\r\n        body.insertBefore(div, refNode);\r\n    }\r\n})();";
                this.BrowserView.EvalScript(str, false);
            }
            string styleSheet = this.loadOptions.UserStyleSheet;
            // The first page of a continued conversion starts lower in either mode (Classic's paginator shortens it).
            if (this.IsIntegratedMode() || this.loadOptions.StartPosition != 0f)
            {
                if (this.loadOptions.StartPosition != 0f)
                {
                    if (styleSheet == null)
                    {
                        styleSheet = string.Empty;
                    }
                    if (styleSheet.Length > 0)
                    {
                        styleSheet += " ";
                    }
                    styleSheet = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}@page:first{{margin-top:{1}in}}", styleSheet, this.loadOptions.StartPosition);
                }
            }
            if (!string.IsNullOrEmpty(styleSheet))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(styleSheet);
                string arg = Convert.ToBase64String(bytes);
                string script = string.Format("\r\n(function()\r\n{{\r\nvar style = document.createElement('style');\r\nvar css = window.atob('{0}');\r\nstyle.appendChild(document.createTextNode(css));\r\ndocument.head.appendChild(style);\r\n}})();\r\n", arg);
                this.BrowserView.EvalScript(script, false);
            }
        }

        private string CollectFormData(string buttonName, int x, int y, string frameId, out string actionUrl, out string method)
        {
            string script = string.Format("\r\n(function(frameId, buttonName, x, y)\r\n{{\r\n    var actionUrl = null;\r\n    var method = null;\r\n    var names = new Array();\r\n    var values = new Array();\r\n    \r\n    var addValue = function(name, value) \r\n    {{\r\n        if (name == null)\r\n            name = \"\";\r\n        if (value == null)\r\n            value = \"\";\r\n        names.push(name.toString());\r\n        values.push(value.toString());\r\n    }}\r\n\r\n    var checkOptions = function(e, name)\r\n    {{\r\n        var len = e.childNodes.length;\r\n        for(var i = 0; i < len; i++)\r\n        {{\r\n            var e2 = e.childNodes[i];\r\n            if (e2.tagName)\r\n            {{\r\n\t\t\t    var tagName = e2.tagName.toLowerCase();\r\n\t\t\t    if (tagName == \"optgroup\")\r\n                    checkOptions(e2, name);\r\n\t\t\t    else if ((tagName == \"option\") && (e2.selected == true))\r\n                    addValue(name, e2.value);\r\n            }}\r\n        }}\r\n    }};\r\n\r\n    var combineName = function(s1, s2)\r\n    {{\r\n        if (s1)\r\n            return s1 + \".\" + s2;\r\n        else\r\n            return s2;\r\n    }}\r\n\r\n    var collectNodeData = function(node)\r\n    {{\r\n        if (node.nodeType != 1)\r\n            return;\r\n\r\n\t\tvar tagName = node.tagName.toLowerCase();\r\n\t\tif ((tagName == \"input\") || (tagName == \"textarea\") || (tagName == \"select\"))\r\n\t\t{{\r\n\t\t\tvar type = node.type;\r\n\t\t\tif ((type == \"textarea\") || \r\n                (type == \"text\") || \r\n                (type == \"email\") || \r\n                (type == \"hidden\") || \r\n                (type == \"password\") || \r\n                (type == \"textarea\") ||\r\n\t\t\t    ((type == \"checkbox\" || type == \"radio\") && node.checked))\r\n\t\t\t{{\r\n                addValue(node.name, node.value);\r\n\t\t\t}}\r\n            else if (tagName == \"select\")\r\n            {{\r\n                checkOptions(node, node.name);\r\n            }}\r\n            else if (type == \"submit\")\r\n            {{\r\n                if (!buttonName || (node.name == buttonName))\r\n                    addValue(node.name, node.value);\r\n            }}\r\n            else if (type == \"image\")\r\n            {{\r\n                if (!buttonName || (node.name == buttonName))\r\n                {{\r\n                    if (node.name)\r\n                        addValue(node.name, node.value);\r\n                    if (x != null)\r\n                        addValue(combineName(node.name, \"x\"), x);\r\n                    if (y != null)\r\n                        addValue(combineName(node.name, \"y\"), y);\r\n                }}\r\n            }}\r\n\t\t}}                        \r\n\r\n        for (var i = 0; i < node.childNodes.length; i++)\r\n            collectNodeData(node.childNodes[i]);\r\n    }}\r\n\r\n    var collectFormData = function(doc)\r\n    {{\r\n        var forms = doc.getElementsByTagName(\"FORM\");\r\n        if (forms && forms.length)\r\n        {{\r\n            var form = forms[0];\r\n            actionUrl = form.action;\r\n            method = form.method;\r\n            collectNodeData(form);\r\n        }};\r\n    }}\r\n\r\n    var doc = document;\r\n    if (frameId)\r\n    {{\r\n        var iframe = document.getElementById(frameId);\r\n        if (!iframe)\r\n            iframe = window.frames[frameId];\r\n        if (iframe)\r\n            doc = iframe.contentWindow.document;\r\n    }}\r\n    if (doc)\r\n        collectFormData(doc);\r\n\r\n    return [actionUrl, method, names, values];\r\n}})({0}, {1}, {2}, {3});\r\n", new object[]{
                JavaScriptLiteral.Quote(frameId),
                JavaScriptLiteral.Quote(buttonName),
                this.FormatCoordinate(x),
                this.FormatCoordinate(y)
            });
            object[] result = (object[])this.RunScriptTask(script, -1);
            actionUrl = (string)result[0];
            method = (string)result[1];
            object[] names = result[2] as object[];
            object[] values = result[3] as object[];
            HtmlToPdfOptions htmlToPdfOptions = (HtmlToPdfOptions)((ICloneable)this.loadOptions).Clone();
            NameValueCollection formData = htmlToPdfOptions.GetFormData();
            for (int i = 0; i < names.Length; i++)
            {
                formData.Remove((string)names[i]);
            }
            for (int i = 0; i < names.Length; i++)
            {
                formData.Add((string)names[i], (string)values[i]);
            }
            return htmlToPdfOptions.GetEncodedFormData();
        }

        private string FormatCoordinate(int value)
        {
            if (value != int.MinValue)
            {
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "null";
        }

        private NavigationTask Navigate(string url, string relativeUrl, string formData, byte[] postData, string method)
        {
            if (url == null)
            {
                url = this.webView.Url;
                if (!string.IsNullOrEmpty(relativeUrl))
                {
                    Uri baseUri = new Uri(url);
                    Uri uri = new Uri(baseUri, relativeUrl);
                    url = uri.ToString();
                }
            }
            if (postData != null)
            {
                method = "POST";
                formData = null;
            }
            if (method != null)
            {
                method = method.ToUpper();
            }
            if (method != "POST")
            {
                if (method == null)
                {
                    method = ((formData != null) ? "POST" : "GET");
                }
                else
                {
                    method = "GET";
                }
                if (method == "GET" && formData != null)
                {
                    url = url + "?" + formData;
                    formData = null;
                }
            }
            Request request = new Request(url);
            request.Method = method;
            if (formData != null)
            {
                postData = Encoding.UTF8.GetBytes(formData);
            }
            if (postData != null)
            {
                request.PostData.Add(new PostDataItem(postData));
            }
            NavigationTask result;
            try
            {
                NavigationTask navigationTask = this.webView.LoadRequest(request, this.loadOptions.NoCache);
                Log.Write(string.Format("Blink.Session.Load, url = {0}, taskId = {1}", url, navigationTask.ID));
                result = navigationTask;
            }
            catch (Exception ex)
            {
                HtmlToPdfException.ThrowEngineFailed(ex, null);
                throw;
            }
            return result;
        }

        public object RunScriptTask(string script, int timeout)
        {
            ScriptTask scriptTask = this.webView.QueueScriptTask(script);
            object result;
            try
            {
                if (scriptTask.WaitOne(timeout))
                {
                    result = scriptTask.Result;
                }
                else
                {
                    result = null;
                }
            }
            finally
            {
                if (scriptTask != null)
                {
                    scriptTask.Dispose();
                }
            }
            return result;
        }

        public System.Net.CookieCollection GetCookies()
        {
            VELTELIX.WebEngine.CookieCollection cookies = this.webView.Engine.CookieManager.GetCookies(this.webView.Url, true);
            return (System.Net.CookieCollection)cookies;
        }

        public string GetCurrentUrl()
        {
            string url = this.webView.Url;
            if (string.Compare(url, "about:blank", true) == 0)
            {
                return null;
            }
            return url;
        }

        private Stream SendCommand(CallbackRegistry registry, StepKind step, WriterAction writeArgs = null, bool quiet = false)
        {
            if (quiet && this.viewSlot.HasFault)
            {
                return null;
            }
            this.session.Touch();
            RendererCommand command = RendererCommand.Convert;
            if (step == StepKind.Fourth && this.IsIntegratedMode())
            {
                command = RendererCommand.ConvertIntegrated;
            }
            CommandRequest request = new CommandRequest(command);
            request.WriteString(PdfRenderer.channelName, false);
            request.WriteInt(this.session.Id);
            request.WriteString(this.session.Name, false);
            Stream stream = this.session.BeginRequest();
            BinaryWriter binaryWriter = new BinaryWriter(stream);
            CommandArgsWriter writer = new CommandArgsWriter(binaryWriter);
            writer.WriteInt((int)step);
            if (writeArgs != null)
            {
                writeArgs(writer);
            }
            stream.Close();
            CommandResponse response = this.webView.SendRendererCommand(request, true);
            if (response == null)
            {
                if (quiet)
                {
                    return null;
                }
                this.viewSlot.SetError(string.Format("Failed on command {0}: ", (int)step));
            }
            if (registry != null)
            {
                registry.RethrowIfFailed();
            }
            ErrorKind errorKind = (ErrorKind)response.ReadInt();
            if (errorKind != default(ErrorKind))
            {
                if (quiet)
                {
                    return null;
                }
                string message = string.Format("Conversion failed. error code = {0}.", (int)errorKind);
                this.viewSlot.SetError(message);
            }
            return this.session.ReadReply();
        }

        private void ThrowTimeout(string context)
        {
            HtmlToPdfException.ThrowTimeout("Operation timed out " + context);
        }

        public PageRenderContext RenderDocument(HtmlToPdfOptions options, float columnWidth, float columnSpacing, PageMetrics metrics, List<PageSlice> slices, PaginationContext pagination)
        {
            this.renderOptions = options;
            this.metrics = metrics;
            this.columnWidth = columnWidth;
            this.columnSpacing = columnSpacing;
            this.SendCommand(null, StepKind.First, null, false);
            metrics.ComputePageBounds(this.renderOptions, out this.pageSize, out this.outputRect);
            this.PrepareLayout();
            this.WaitForTriggers();
            this.NormalizePageStyle();
            string url = this.GetCurrentUrl();
            if (this.IsIntegratedMode())
            {
                return this.ConvertIntegrated(url, slices, pagination);
            }
            return this.ConvertStandard(url, slices, pagination);
        }

        private void PrepareLayout()
        {
            HandleWaiter.WaitFor(null, this.renderOptions.MinLoadWaitTime * 2 / 3, new ReadyPredicate(this.CheckFaultBeforeResize));
            this.viewSlot.ThrowIfFailed();
            this.NormalizePageStyle();
            Size size = default(Size);
            bool shortView = this.outputRect.Height > 600 && !this.renderOptions.SkipShortViewPass;
            if (shortView)
            {
                this.webView.Resize(this.outputRect.Width, 600);
            }
            else
            {
                this.webView.Resize(this.outputRect.Size);
            }
            for (int i = 0; i < 100; i++)
            {
                size = this.MeasureContent();
                if (size.Width >= 0 || size.Height >= 0)
                {
                    break;
                }
                WebView.DoEvents(100);
            }
            if (size.Width < 0 && size.Height < 0)
            {
                HtmlToPdfException.ThrowInvalidDocument();
            }
            if (shortView && size.Height > 600)
            {
                this.webView.Resize(this.outputRect.Size);
                size = this.MeasureContent();
            }
            this.ComputeScale(size);
            this.webView.Resize(this.scaledOutputRect.Size);
            size = this.webView.GetContentAreaSize();
            HandleWaiter.WaitFor(null, this.renderOptions.MinLoadWaitTime / 3, new ReadyPredicate(this.CheckFaultAfterResize));
            this.viewSlot.ThrowIfFailed();
        }

        private void NormalizePageStyle()
        {
            string script = "\r\n(function()\r\n{{\r\n    function noTransform(e)\r\n    {{\r\n        if (!e)\r\n            return false;\r\n\r\n        var matrix = new DOMMatrix(getComputedStyle(e).transform);\r\n        return matrix.isIdentity;\r\n    }}\r\n\r\n    var html = document.documentElement;\r\n    var body = document.body;\r\n\r\n    if (html)\r\n    {{\r\n        html.style.margin = '0px';\r\n        html.style.padding = '0px';\r\n    }}\r\n    if (body)\r\n    {{\r\n        body.style.margin = '0px';\r\n        body.style.padding = '0px';\r\n    }}\r\n\r\n    if (noTransform(html) && noTransform(body))\r\n    {{\r\n        html.style.position = 'static';\r\n        html.style.overflow = 'visible';\r\n        \r\n        var pos = body.style.position;\r\n        var ofl = body.style.overflow;\r\n        body.style.position = 'static';\r\n        body.style.overflow = 'visible';\r\n        if (!body.clientWidth || !body.clientHeight)\r\n        {{\r\n            body.style.position = pos;\r\n            body.style.overflow = ofl;\r\n        }}\r\n    }}\r\n\r\n\tvar fullHeight = window.innerHeight;\r\n\t\t\r\n\tfunction getScrollElement(root)\r\n\t{{\r\n        if (!root)\r\n            return null;\r\n\r\n\t\tif (root.scrollHeight > fullHeight)\r\n\t\t{{\r\n\t\t\tvar style = window.getComputedStyle(root);\r\n\t\t\tif (style.overflowY == 'scroll')\r\n\t\t\treturn root;\r\n\t\t}}\r\n\t\t\t\t\r\n\t\tfor (const child of root.children)\r\n\t\t{{\r\n\t\t\tvar e = getScrollElement(child);\r\n\t\t\tif (e)\r\n\t\t\t\treturn e;\r\n\t\t}}\r\n\t\t\t\r\n\t\treturn null;\r\n\t}}\r\n\r\n\tvar e = getScrollElement(body);\r\n\tif (e)\r\n    {{\r\n\t\tbody.style.height = 'auto';\r\n        e.style.overflowY = 'visible';\r\n    }}\r\n}})();\r\n";
            this.webView.EvalScript(script, false);
        }

        private void WaitForTriggers()
        {
            StopwatchTimer timer = new StopwatchTimer();
            int waitTime = this.renderOptions.MaxLoadWaitTime * 3;
            if (this.renderOptions.TriggerMode == HtmlToPdfTriggerMode.Auto || this.renderOptions.TriggerMode == HtmlToPdfTriggerMode.Dual)
            {
                this.autoTrigger.Reset();
                if (!HandleWaiter.WaitFor(this.autoTrigger, waitTime, new ReadyPredicate(this.PollAutoTrigger)))
                {
                    this.ThrowTimeout("while waiting the page to be loaded.");
                }
            }
            if (this.renderOptions.TriggerMode == HtmlToPdfTriggerMode.Manual || this.renderOptions.TriggerMode == HtmlToPdfTriggerMode.Dual)
            {
                waitTime -= timer.ElapsedMilliseconds();
                if (waitTime < 0)
                {
                    waitTime = 100;
                }
                if (DebuggerState.IsAttached())
                {
                    waitTime = int.MaxValue;
                }
                if (!HandleWaiter.WaitFor(this.manualTrigger, waitTime, new ReadyPredicate(this.CheckFaultWhileManual)))
                {
                    this.ThrowTimeout("while waiting manual trigger to be called.");
                }
            }
        }

        private void UpdateLayout()
        {
            this.SendCommand(null, StepKind.Second, null, false);
        }

        private Size MeasureContent()
        {
            this.UpdateLayout();
            BinaryReader br = new BinaryReader(this.SendCommand(null, StepKind.Third, null, false));
            int width = br.ReadInt32();
            int height = br.ReadInt32();
            this.contentSize = new Size(width, height);
            return this.contentSize;
        }

        private int ToDeviceUnits(float value)
        {
            return (int)Math.Round((double)(value * this.metrics.DpiX / this.scale));
        }

        private void WriteIdList(CommandArgsWriter writer, string ids)
        {
            if (string.IsNullOrEmpty(ids))
            {
                writer.WriteInt(0);
                return;
            }
            List<string> list = new List<string>();
            string[] parts = ids.Split(new char[]
            {
                ';'
            });
            for (int i = 0; i < parts.Length; i++)
            {
                string id = parts[i];
                if (!string.IsNullOrEmpty(id))
                {
                    list.Add(id);
                }
            }
            writer.WriteInt(list.Count);
            foreach (string id in list)
            {
                writer.WriteString(id, true);
            }
        }

        private void ComputeScale(Size size)
        {
            if (size.Width > 5000)
            {
                size.Width = 5000;
            }
            if (size.Height > 7000)
            {
                size.Height = 7000;
            }
            this.scale = 1f;
            if (this.renderOptions.AutoFitX != HtmlToPdfAutoFitMode.None || this.renderOptions.AutoFitY != HtmlToPdfAutoFitMode.None)
            {
                float ratioX = this.GetFitRatio(this.renderOptions.AutoFitX, this.outputRect.Width, size.Width);
                float ratioY = this.GetFitRatio(this.renderOptions.AutoFitY, this.outputRect.Height, size.Height);
                if (ratioX > 0f && ratioY > 0f)
                {
                    this.scale = Math.Min(ratioX, ratioY);
                }
                else if (ratioX > 0f)
                {
                    this.scale = ratioX;
                }
                else if (ratioY > 0f)
                {
                    this.scale = ratioY;
                }
            }
            this.ApplyScale();
        }

        private float GetFitRatio(HtmlToPdfAutoFitMode mode, int available, int actual)
        {
            if (actual > 0)
            {
                if (mode == HtmlToPdfAutoFitMode.ShrinkToFit && actual > available && !this.IsIntegratedMode())
                {
                    return available / (float)actual;
                }
                if (mode == HtmlToPdfAutoFitMode.ScaleToFit)
                {
                    return available / (float)actual;
                }
            }
            return -1f;
        }

        private void ApplyScale()
        {
            float factor = 1f / this.scale;
            this.scaledOutputRect = GeometryUtil.Scale(this.outputRect, factor);
            this.scaledPageSize = GeometryUtil.Scale(this.pageSize, factor);
        }

        private void WriteLayoutInfo(RendererMessages<MessageType>.OutgoingMessage reply, string url, string baseUrl, PageRenderContext context, PaginationContext pagination, out HtmlBox box, out string label, out string metadata, out SpanView[] spans)
        {
            Stream stream = this.session.ReadReply();
            BinaryReader binaryReader = new BinaryReader(stream);
            int width = binaryReader.ReadInt32();
            int height = binaryReader.ReadInt32();
            Size layoutSize = new Size(width, height);
            if (!this.IsIntegratedMode())
            {
                this.ComputeScale(layoutSize);
            }
            string documentUrl = CookieStringIO.ReadStringOrNull(binaryReader);
            if (string.IsNullOrEmpty(baseUrl))
            {
                baseUrl = UrlUtil.GetBaseUrl(documentUrl);
            }
            label = CookieStringIO.ReadStringOrNull(binaryReader);
            metadata = CookieStringIO.ReadStringOrNull(binaryReader);
            HtmlBox htmlBox = new HtmlBox(binaryReader);
            box = htmlBox;
            if (binaryReader.ReadBoolean())
            {
                this.scale = 1f / binaryReader.ReadSingle();
                this.ApplyScale();
                context.Style = RectangleIndex.ReadIndex(binaryReader);
                box.ApplyFragments(context.Style);
            }
            htmlBox.Arrange(url, baseUrl, new Size?(this.contentSize), new ClipContext());
            htmlBox.IndexAnchors(url);
            htmlBox.BuildClipRegions(layoutSize);
            LayoutSpan[] rows = null;
            if (this.IsIntegratedMode())
            {
                Rectangle[] rectangles = context.Style.Rectangles;
                spans = new SpanView[rectangles.Length];
                for (int i = 0; i < spans.Length; i++)
                {
                    spans[i] = new SpanView(rectangles[i].Top, rectangles[i].Bottom);
                }
            }
            else
            {
                VELTELIX.Pdf.Paginator paginator = pagination.Paginator;
                if (paginator == null)
                {
                    Size pageArea = layoutSize;
                    if (pageArea.Height == 0)
                    {
                        pageArea.Height = 1;
                    }
                    paginator = PdfRenderer.CreatePaginator(pagination, htmlBox, this.renderOptions, this.scaledOutputRect.Height, this.scale, (double)this.metrics.DpiX, (double)this.metrics.DpiY, pageArea, out rows);
                    pagination.Paginator = paginator;
                }
                spans = paginator.PageSpans;
            }
            reply.WriteBool(true);
            reply.WriteBool(pagination.FromSession);
            if (!pagination.FromSession && !this.IsIntegratedMode())
            {
                float zoom = this.renderOptions.ZoomLevel;
                reply.WriteInt(this.ToPoints(this.pageSize.Width, zoom, true));
                reply.WriteInt(this.ToPoints(this.pageSize.Height, zoom, false));
                reply.WriteFloat(this.scale * 72f * zoom / this.metrics.DpiX);
                reply.WriteInt(this.scaledOutputRect.Top);
                reply.WriteInt(this.scaledOutputRect.Left);
                if (rows == null)
                {
                    reply.WriteInt(0);
                }
                else
                {
                    reply.WriteInt(rows.Length);
                    for (int j = 0; j < rows.Length; j++)
                    {
                        LayoutSpan row = rows[j];
                        reply.WriteFloat(UnitScale.ScaleDown(row.Top));
                        reply.WriteFloat(UnitScale.ScaleDown(row.BodyBottom));
                        reply.WriteFloat(UnitScale.ScaleDown(row.HeaderHeight));
                        reply.WriteFloat(UnitScale.ScaleDown(row.FooterHeight));
                    }
                }
                int columnCount = this.renderOptions.ColumnCount;
                int columnWidth = this.scaledOutputRect.Width;
                int columnGap = 0;
                if (columnCount <= 1)
                {
                    columnCount = 1;
                }
                else
                {
                    columnGap = this.ToDeviceUnits(this.columnSpacing);
                    columnWidth = this.ToDeviceUnits(this.columnWidth);
                }
                reply.WriteInt(spans.Length);
                reply.WriteInt(columnCount);
                reply.WriteInt(columnWidth);
                reply.WriteInt(columnGap);
                reply.WriteInt(this.renderOptions.StartColumnIndex);
                for (int k = 0; k < spans.Length; k++)
                {
                    SpanView span = spans[k];
                    reply.WriteFloat(UnitScale.ScaleDown(span.Start));
                    reply.WriteFloat(UnitScale.ScaleDown(span.Length));
                    reply.WriteFloat(UnitScale.ScaleDown(span.Marker));
                    reply.WriteInt(span.SourceStart);
                    reply.WriteInt(span.SourceEnd);
                }
            }
        }

        private int ToPoints(int pixels, float zoom, bool horizontal)
        {
            if (!horizontal)
            {
                return (int)Math.Round((double)((pixels * zoom * 72f) / (float)this.metrics.DpiY));
            }
            return (int)Math.Round((double)((pixels * zoom * 72f) / (float)this.metrics.DpiX));
        }

        private static VELTELIX.Pdf.Paginator CreatePaginator(PaginationContext pagination, HtmlBox box, HtmlToPdfOptions options, int outputHeight, float scale, double dpiX, double dpiY, Size pageArea, out LayoutSpan[] rows)
        {
            outputHeight = UnitScale.ScaleUp(outputHeight);
            pageArea = UnitScale.ScaleUp(pageArea);
            float zoom = options.GetZoomRatio(dpiX) * scale;
            int startOffset = (int)Math.Round((double)options.StartPosition * dpiY / (double)zoom);
            int columns = 1;
            if (options.ColumnCount > 1)
            {
                columns = options.ColumnCount;
                if (options.StartColumnIndex >= 0)
                {
                    columns -= options.StartColumnIndex;
                }
                if (columns < 1)
                {
                    columns = 1;
                }
            }
            bool singlePage = options.AutoFitY != HtmlToPdfAutoFitMode.None || pagination.IsPaginated;
            VELTELIX.Pdf.Paginator paginator = new VELTELIX.Pdf.Paginator(pagination, options, dpiX, dpiY, box, zoom, columns, startOffset, pageArea.Height, outputHeight, singlePage, options.RepeatTableHeaderAndFooter);
            rows = paginator.GetRepeatingTables();
            return paginator;
        }

        public PageStyle GetPageStyle(bool flag = false)
        {
            PageStyleRequest request = new PageStyleRequest();
            request.flag = flag;
            BinaryReader binaryReader = new BinaryReader(this.SendCommand(null, StepKind.Sixth, new WriterAction(request.WriteFlag), false));
            if (!binaryReader.ReadBoolean())
            {
                return null;
            }
            PageStyle pageStyle = new PageStyle(binaryReader);
            if (pageStyle.PageSize.Width == 0f || pageStyle.PageSize.Height == 0f)
            {
                pageStyle = null;
            }
            return pageStyle;
        }

        public bool IsContentEmpty()
        {
            return this.contentSize.Height == 0;
        }

        private PageRenderContext ConvertStandard(string url, List<PageSlice> slices, PaginationContext pagination)
        {
            ConvertJob job = new ConvertJob();
            job.owner = this;
            job.url = url;
            job.pagination = pagination;
            job.pdfResult = new PageRenderContext();
            OptionsWriter writer = new OptionsWriter();
            writer.job = job;
            writer.scope = new CallbackRegistry(this, new ChannelCallback(writer.job.HandleMessage));
            try
            {
                this.SendCommand(writer.scope, StepKind.Fourth, new WriterAction(writer.WriteOptions), false);
                if (!writer.job.pagination.FromSession)
                {
                    SpanList.BuildPages(writer.job.pageImages, writer.job.document, this.renderOptions.ColumnCount, writer.job.spans, slices);
                    writer.job.pdfResult.Zoom = this.scale;
                    writer.job.pdfResult.Options = writer.job.pageInfo;
                    if (writer.job.pagination.Paginator != null)
                    {
                        writer.job.pdfResult.Spans = writer.job.pagination.Paginator.GetRepeatingTables();
                    }
                    writer.job.pdfResult.Document = writer.job.document;
                }
                writer.scope.RethrowIfFailed();
            }
            finally
            {
                if (writer.scope != null)
                {
                    writer.scope.Dispose();
                }
            }
            return job.pdfResult;
        }

        private PageRenderContext ConvertIntegrated(string url, List<PageSlice> slices, PaginationContext pagination)
        {
            PdfJob job = new PdfJob();
            job.owner = this;
            job.url = url;
            job.pagination = pagination;
            job.document = new PdfDocument();
            job.pdfResult = new PageRenderContext();
            LayoutWriter writer = new LayoutWriter();
            writer.job = job;
            writer.scope = new CallbackRegistry(this, new ChannelCallback(writer.job.HandleMessage));
            try
            {
                this.SendCommand(writer.scope, StepKind.Fourth, new WriterAction(writer.WriteLayout), false);
                SpanList.BuildPages(null, writer.job.document, this.renderOptions.ColumnCount, writer.job.spans, slices);
                writer.job.pdfResult.Options = writer.job.pageInfo;
                writer.job.pdfResult.Document = writer.job.document;
                writer.job.pdfResult.Zoom = this.scale;
                writer.scope.RethrowIfFailed();
            }
            finally
            {
                if (writer.scope != null)
                {
                    writer.scope.Dispose();
                }
            }
            return job.pdfResult;
        }

        private string BuildHeaderFooterHtml(bool header)
        {
            string html = header ? this.renderOptions.HeaderHtmlFormat : this.renderOptions.FooterHtmlFormat;
            if (html == null)
            {
                return null;
            }
            html = html.Replace("{url}", "<span class=url></span>");
            html = html.Replace("{page_number}", "<span class=pageNumber></span>");
            html = html.Replace("{total_pages}", "<span class=totalPages></span>");

            int paddingLeft = (int)Math.Round((double)(this.renderOptions.OutputArea.X * this.metrics.DpiX));
            int paddingTop;
            if (header)
            {
                paddingTop = (int)Math.Round((double)(this.renderOptions.HeaderHtmlPosition * this.metrics.DpiY));
            }
            else
            {
                paddingTop = (int)Math.Round((double)((this.renderOptions.FooterHtmlPosition - this.renderOptions.OutputArea.Bottom) * this.metrics.DpiY));
            }
            int paddingRight = (int)Math.Round((double)((this.renderOptions.PageSize.Width - this.renderOptions.OutputArea.Right) * this.metrics.DpiX));
            object[] args = new object[]
            {
                paddingLeft,
                paddingTop,
                paddingRight,
                html
            };
            html = string.Format("<div style='padding-left:{0}px;padding-top:{1}px;padding-right:{2}px;font-size:16px;'>{3}</div>", args);
            return html;
        }

        private static Stream DumpPdf(Stream pdf)
        {
            if (DebugSettings.DumpFile != null)
            {
                byte[] buffer = new byte[pdf.Length];
                pdf.Read(buffer, 0, buffer.Length);
                string path = DebugSettings.DumpFile;
                string value = path;
                int number = 1;
                while (true)
                {
                    if (number > 1)
                    {
                        string directoryName = Path.GetDirectoryName(path);
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
                        string extension = Path.GetExtension(path);
                        fileNameWithoutExtension = string.Format("{0}_{1}{2}", fileNameWithoutExtension, number, extension);
                        value = Path.Combine(directoryName, fileNameWithoutExtension);
                    }
                    if (!File.Exists(value))
                    {
                        break;
                    }
                    number++;
                }
                File.WriteAllBytes(value, buffer);
                pdf = new MemoryStream(buffer);
            }
            return pdf;
        }

        private WaitableTask OnConvertTrigger()
        {
            this.manualTrigger.Set();
            return null;
        }

        private bool CheckFaultBeforeResize()
        {
            return this.viewSlot.HasFault;
        }

        private bool CheckFaultAfterResize()
        {
            return this.viewSlot.HasFault;
        }

        private bool PollAutoTrigger()
        {
            if (this.viewSlot.HasFault)
            {
                return true;
            }
            BinaryReader reader = new BinaryReader(this.SendCommand(null, StepKind.Fifth, null, false));
            if (!reader.ReadBoolean())
            {
                this.autoTrigger.Set();
            }
            return false;
        }

        private bool CheckFaultWhileManual()
        {
            return this.viewSlot.HasFault;
        }

        private class RenderServer : NamedPipeChannel<PdfRenderer.MessageType>
        {
            public RenderServer(string name) : base(name)
            {
            }

            public static RendererMessages<PdfRenderer.MessageType>.OutgoingMessage CreateReply(RendererMessages<PdfRenderer.MessageType>.IncomingMessage message, PdfRenderer.MessageType type = PdfRenderer.MessageType.None)
            {
                return new RendererMessages<PdfRenderer.MessageType>.OutgoingMessage(type)
                {
                    Id = message.Id
                };
            }

            protected override void OnMessage(object channel, object message)
            {
                RendererChannel<PdfRenderer.MessageType, object>.Connection typedChannel = (RendererChannel<PdfRenderer.MessageType, object>.Connection)channel;
                RendererMessages<PdfRenderer.MessageType>.IncomingMessage typedMessage = (RendererMessages<PdfRenderer.MessageType>.IncomingMessage)message;
                Log.Write("Session.Server.OnMessage:type=" + ((int)typedMessage.Header.Type).ToString());
                switch (typedMessage.Header.Type)
                {
                    case PdfRenderer.MessageType.OpenSession:
                        this.HandleOpenSession(typedChannel, typedMessage);
                        return;
                    case PdfRenderer.MessageType.SessionInfo:
                        this.HandleSessionInfo(typedChannel, typedMessage);
                        return;
                    default:
                        PdfRenderer.CallbackRegistry.DispatchReply(typedChannel, typedMessage);
                        return;
                }
            }

            private void HandleOpenSession(RendererChannel<PdfRenderer.MessageType, object>.Connection channel, RendererMessages<PdfRenderer.MessageType>.IncomingMessage message)
            {
                int id = message.ReadInt();
                SharedMemorySessions.Session session = SharedMemorySessions.Find(id);
                RendererMessages<PdfRenderer.MessageType>.OutgoingMessage reply = PdfRenderer.RenderServer.CreateReply(message, PdfRenderer.MessageType.None);
                if (session == null)
                {
                    reply.WriteBool(false);
                }
                else
                {
                    session.Touch();
                    reply.WriteBool(true);
                }
                channel.Send(reply);
            }

            private void HandleSessionInfo(RendererChannel<PdfRenderer.MessageType, object>.Connection channel, RendererMessages<PdfRenderer.MessageType>.IncomingMessage message)
            {
                int id = message.ReadInt();
                SharedMemorySessions.Session session = SharedMemorySessions.Find(id);
                RendererMessages<PdfRenderer.MessageType>.OutgoingMessage reply = PdfRenderer.RenderServer.CreateReply(message, PdfRenderer.MessageType.None);
                if (session != null)
                {
                    SharedMemorySessions.SessionInfo info = session.GetInfo();
                    reply.WriteString(info.MemoryName, true);
                }
                channel.Send(reply);
            }
        }

        private class CallbackRegistry : IDisposable
        {
            public CallbackRegistry(PdfRenderer owner, PdfRenderer.ChannelCallback callback)
            {
                this.owner = owner;
                this.callback = callback;
                Type typeFromHandle = typeof(PdfRenderer.CallbackRegistry);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(typeFromHandle, ref lockTaken);
                    this.id = Interlocked.Increment(ref PdfRenderer.nextRequestId);
                    PdfRenderer.CallbackRegistry.registry[this.id] = this;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(typeFromHandle);
                    }
                }
            }

            public int RequestId
            {
                get
                {
                    return this.id;
                }
            }

            public void Dispose()
            {
                Type typeFromHandle = typeof(PdfRenderer.CallbackRegistry);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(typeFromHandle, ref lockTaken);
                    PdfRenderer.CallbackRegistry.registry.Remove(this.id);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(typeFromHandle);
                    }
                }
            }

            public static void DispatchReply(RendererChannel<PdfRenderer.MessageType, object>.Connection channel, RendererMessages<PdfRenderer.MessageType>.IncomingMessage message)
            {
                HandlerClosure closure = new HandlerClosure();
                closure.channel = channel;
                closure.message = message;
                closure.scope = null;
                closure.reply = PdfRenderer.RenderServer.CreateReply(closure.message, PdfRenderer.MessageType.None);
                int requestId = closure.message.ReadInt();
                Type typeFromHandle = typeof(PdfRenderer.CallbackRegistry);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(typeFromHandle, ref lockTaken);
                    if (!PdfRenderer.CallbackRegistry.registry.TryGetValue(requestId, out closure.scope))
                    {
                        closure.reply.WriteBool(false);
                        closure.channel.Send(closure.reply);
                        return;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(typeFromHandle);
                    }
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(closure.RunHandler));
            }

            public void RethrowIfFailed()
            {
                if (this.error != null)
                {
                    throw this.error;
                }
            }

            private static Dictionary<int, PdfRenderer.CallbackRegistry> registry = new Dictionary<int, PdfRenderer.CallbackRegistry>();

            private int id;

            private PdfRenderer owner;

            private PdfRenderer.ChannelCallback callback;

            private Exception error;

            private sealed class HandlerClosure
            {
                public PdfRenderer.CallbackRegistry scope;

                public RendererChannel<PdfRenderer.MessageType, object>.Connection channel;

                public RendererMessages<PdfRenderer.MessageType>.IncomingMessage message;

                public RendererMessages<PdfRenderer.MessageType>.OutgoingMessage reply;

                internal void RunHandler(object state)
                {
                    try
                    {
                        this.scope.callback(this.channel, this.message, this.reply);
                    }
                    catch (Exception ex)
                    {
                        this.scope.error = ex;
                        this.reply = PdfRenderer.RenderServer.CreateReply(this.message, PdfRenderer.MessageType.None);
                        this.reply.WriteBool(false);
                    }
                    this.channel.Send(this.reply);
                }
            }
        }

        private class ServerLifetime : AppHost.IService
        {
            public AppHost.StopOrder ServiceOrder
            {
                get { return AppHost.StopOrder.Last; }
            }

            public void Start()
            {
                PdfRenderer.channelName = ChannelNames.CreateUniqueName(true);
                PdfRenderer.server = new RenderServer(PdfRenderer.channelName);
            }

            public void Stop()
            {
                PdfRenderer.server.Close();
                PdfRenderer.server = null;
                PdfRenderer.channelName = null;
            }
        }

        private sealed class EvalCommand
        {
            public int value;

            internal void WriteValue(CommandRequest command)
            {
                command.WriteInt(this.value);
            }
        }

        private sealed class PageStyleRequest
        {
            public bool flag;

            internal void WriteFlag(CommandArgsWriter writer)
            {
                writer.WriteBool(this.flag);
            }
        }

        private sealed class ConvertJob
        {
            public PdfRenderer owner;

            public string url;

            public PageRenderContext pdfResult;

            public PaginationContext pagination;

            public HtmlBox pageInfo;

            public string label;

            public string metadata;

            public SpanView[] spans;

            public PdfDocument document;

            public List<Image> pageImages;

            internal void HandleMessage(RendererChannel<PdfRenderer.MessageType, object>.Connection channel, RendererMessages<PdfRenderer.MessageType>.IncomingMessage message, RendererMessages<PdfRenderer.MessageType>.OutgoingMessage reply)
            {
                switch (message.Header.Type)
                {
                    case PdfRenderer.MessageType.Layout:
                        this.owner.WriteLayoutInfo(reply, this.url, this.owner.renderOptions.BaseUrl, this.pdfResult, this.pagination, out this.pageInfo, out this.label, out this.metadata, out this.spans);
                        this.pdfResult.Label = this.label;
                        break;
                    case PdfRenderer.MessageType.GeneratePdf:
                        {
                            reply.WriteBool(true);
                            Stream result = this.owner.session.ReadReply();
                            result = PdfRenderer.DumpPdf(result);
                            this.document = new PdfDocument(result);
                            this.document.SetMetadata(this.metadata);
                            if (!this.owner.renderOptions.GeneratePageImages)
                            {
                                reply.WriteBool(false);
                            }
                            else
                            {
                                reply.WriteBool(true);
                                reply.WriteInt(CurrentProcess.GetId());
                                float zoom = this.owner.renderOptions.ZoomLevel;
                                reply.WriteInt((int)Math.Round((double)(this.owner.scaledPageSize.Width * zoom)));
                                reply.WriteInt((int)Math.Round((double)(this.owner.scaledPageSize.Height * zoom)));
                                reply.WriteFloat(zoom);
                            }
                            break;
                        }
                    case PdfRenderer.MessageType.CapturePage:
                        {
                            if (this.pageImages == null)
                            {
                                this.pageImages = new List<Image>();
                            }
                            Stream stream = this.owner.session.ReadReply();
                            BinaryReader binaryReader = new BinaryReader(stream);
                            IntPtr handle = new IntPtr(binaryReader.ReadInt64());
                            int width = binaryReader.ReadInt32();
                            int height = binaryReader.ReadInt32();
                            this.pageImages.Add(WebView.CopyPageImage(handle, width, height));
                            reply.WriteBool(true);
                            break;
                        }
                }
            }
        }

        private sealed class OptionsWriter
        {
            public PdfRenderer.CallbackRegistry scope;

            public PdfRenderer.ConvertJob job;

            internal void WriteOptions(CommandArgsWriter writer)
            {
                writer.WriteInt(this.scope.RequestId);
                writer.WriteBool(this.job.owner.renderOptions.RetrieveNodeText);
                int jpegQualityLevel = this.job.owner.renderOptions.JpegQualityLevel;
                if (jpegQualityLevel < 0)
                {
                    jpegQualityLevel = -1;
                }
                writer.WriteInt(jpegQualityLevel);
                writer.WriteBool(this.job.owner.renderOptions.UsePrintMedia);
                writer.WriteBool(this.job.owner.renderOptions.GenerateTags);
                writer.WriteBool(this.job.owner.renderOptions.KeepWholeFonts);
                this.job.owner.WriteIdList(writer, this.job.owner.renderOptions.VisibleElementIds);
                this.job.owner.WriteIdList(writer, this.job.owner.renderOptions.InvisibleElementIds);
            }
        }

        private sealed class PdfJob
        {
            public PdfRenderer owner;

            public string url;

            public PageRenderContext pdfResult;

            public PaginationContext pagination;

            public HtmlBox pageInfo;

            public string label;

            public string metadata;

            public SpanView[] spans;

            public PdfDocument document;

            internal void HandleMessage(RendererChannel<PdfRenderer.MessageType, object>.Connection channel, RendererMessages<PdfRenderer.MessageType>.IncomingMessage message, RendererMessages<PdfRenderer.MessageType>.OutgoingMessage reply)
            {
                switch (message.Header.Type)
                {
                    case PdfRenderer.MessageType.Layout:
                        this.owner.WriteLayoutInfo(reply, this.url, this.owner.renderOptions.BaseUrl, this.pdfResult, this.pagination, out this.pageInfo, out this.label, out this.metadata, out this.spans);
                        break;
                    case PdfRenderer.MessageType.GeneratePdf:
                        {
                            reply.WriteBool(true);
                            Stream stream = this.owner.session.ReadReply();
                            stream = PdfRenderer.DumpPdf(stream);
                            this.document = new PdfDocument(stream);
                            this.document.SetMetadata(null);
                            break;
                        }
                }
            }
        }

        private sealed class LayoutWriter
        {
            public PdfRenderer.CallbackRegistry scope;

            public PdfRenderer.PdfJob job;

            internal void WriteLayout(CommandArgsWriter writer)
            {
                writer.WriteInt(this.scope.RequestId);
                writer.WriteFloat(this.job.owner.renderOptions.PageSize.Width);
                writer.WriteFloat(this.job.owner.renderOptions.PageSize.Height);
                writer.WriteFloat(this.job.owner.renderOptions.OutputArea.Left);
                writer.WriteFloat(this.job.owner.renderOptions.OutputArea.Top);
                writer.WriteFloat(this.job.owner.renderOptions.PageSize.Width - this.job.owner.renderOptions.OutputArea.Right);
                writer.WriteFloat(this.job.owner.renderOptions.PageSize.Height - this.job.owner.renderOptions.OutputArea.Bottom);
                writer.WriteFloat(this.job.owner.renderOptions.ZoomLevel * this.job.owner.scale);
                writer.WriteBool(this.job.owner.renderOptions.GenerateTags);
                writer.WriteString(this.job.owner.BuildHeaderFooterHtml(true));
                writer.WriteString(this.job.owner.BuildHeaderFooterHtml(false));
                writer.WriteInt(this.scope.RequestId);
                this.job.owner.WriteIdList(writer, this.job.owner.renderOptions.VisibleElementIds);
                this.job.owner.WriteIdList(writer, this.job.owner.renderOptions.InvisibleElementIds);
                writer.WriteBool(this.job.owner.renderOptions.RetrieveNodeText);
                writer.WriteInt((int)this.job.owner.renderOptions.AutoFitX);
                writer.WriteInt((int)this.job.owner.renderOptions.AutoFitY);
            }
        }

        private enum MessageType
        {
            None = 0,
            OpenSession = 1,
            SessionInfo = 2,
            Layout = 3,
            GeneratePdf = 4,
            CapturePage = 5
        }

        private delegate void ChannelCallback(RendererChannel<PdfRenderer.MessageType, object>.Connection channel, RendererMessages<PdfRenderer.MessageType>.IncomingMessage msg, RendererMessages<PdfRenderer.MessageType>.OutgoingMessage reply);

        private delegate void WriterAction(CommandArgsWriter writer);
    }
}

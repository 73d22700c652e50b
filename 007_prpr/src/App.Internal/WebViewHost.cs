/*
 * Carries messages between a WebView and the browser process. Incoming messages arrive in
 * OnMessageReceived: loads, screen capture, task, POP and file-dialog requests go to the thread
 * pool, and most other kinds are marshalled to a HostWindow with a message id obtained at type
 * load, then processed in nwnd_winProc. Request messages stay in pendingMessages until
 * ForgetDeferred drops them, so SetPaused(false) can replay them. Channel errors are stored and
 * reported when the empty-payload message posted by OnDispose reaches the window procedure, which
 * then destroys the WebView and window. Shared state is guarded by locking on the instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using VELTELIX.Base;
using VELTELIX.WebBrowser;

namespace App.Internal 
{
    /// <summary>
    /// Used internally for communication with the browser process.
    /// </summary>
    internal class WebViewHost : MessageChannel
    {
        /// <summary>
        /// Shared by all instances; window messages with this id carry a browser message or, with a
        /// zero wParam, the teardown signal.
        /// </summary>
        private static uint messageId;
        private WebView webView;
        /// <summary>
        /// Holds only the first error; nwnd_winProc takes and clears it during teardown.
        /// </summary>
        private System.Exception pendingError;
        /// <summary>
        /// While true, new request messages are not recorded in pendingMessages.
        /// </summary>
        private bool paused;
        /// <summary>
        /// Starts at 0, so the first registered handler gets 1 and 0 can mean not registered.
        /// </summary>
        private int lastHandlerId;
        /// <summary>
        /// Time before which failed IME composition posts are dropped instead of attempted; null
        /// when no wait is pending.
        /// </summary>
        private System.Nullable<System.DateTime> retryAfter;
        private HostWindow window;

        static WebViewHost()
        {
            messageId = FormUtils.erts("eo.webbrowser.msg");

            // Installed on the engine type rather than per instance, so this static handler sees
            // these message kinds for every channel.
            VELTELIX.WebEngine.Engine.messageHandler = this_messageCallback;
        }

        private static void this_messageCallback(VELTELIX.WebEngine.Engine engine, MessageChannel param, MessageReader message)
        {
            if (message.bcig == MessageKind.Msg_NewWindowRequest)
            {
                int taskID = message.xwul();
                int baseTaskID = message.xwul();
                // A zero base ID becomes -3 before being cast to ErrorCode and passed to the task.
                if (baseTaskID == 0) baseTaskID = -3;
                ToggleState state = (ToggleState)message.xwul();
                NavigationTask task = NavigationTask.tjne(taskID);
                if(task != null) task.rnde((ErrorCode)baseTaskID, state);
            }
            else
            {
                if (message.bcig == MessageKind.Msg_BeforeNavigate)
                {
                    // The reply is always sent, carrying false when the task is unknown or the URL
                    // comes back empty.
                    bool allow = false;
                    var reply = message.umjf();

                    param.wrkx.vqhx(message);
                    int taskId = message.xwul();
                    NavigationTask task = NavigationTask.tjne(taskId);
                    if (task != null)
                    {
                        string newUrl = message.kkda();
                        newUrl = NavigationTask.tjnp(newUrl);
                        if (!String.IsNullOrEmpty(newUrl))
                        {
                            string referrer = message.kkda();
                            // The decision is made on the UI thread; the reply below sends
                            // whatever allow holds once usme returns.
                            ThreadDispatcher.usme(() =>
                            {
                                //Raised on UI thread
                                allow = task.tjnr(newUrl, referrer);
                            });
                        }
                    }
                    reply.hwaq(allow);
                    param.qdco(reply);
                }
                else if (message.bcig == MessageKind.Msg_FrameSwitch)
                {
                    long stackID = message.xqfp();
                    int newFrameIndex = message.xwul();
                    // Stores the new frame index as TaskId of the slot for this engine and stack
                    // ID.
                    NativeRequestSlot.Create(engine, stackID).TaskId = newFrameIndex;

                }
                else if (message.bcig == MessageKind.Msg_UserActivation)
                {
                    int taskID = message.xwul();
                    // Non-positive task IDs are ignored without reading further fields.
                    if (taskID > 0)
                    {
                        var activationType = (NavigationTask.AltHandlerType)message.xwul();
                        var task = NavigationTask.tjne(taskID);
                        if (task != null) task.tjnn(activationType);
                    }
                }
            }
        }

        private Dictionary<int, ResourceResponder> resourceHandlers = new System.Collections.Generic.Dictionary<int, ResourceResponder>(); // Resource request handlers
        private Dictionary<int, MessageReader> pendingMessages = new System.Collections.Generic.Dictionary<int, MessageReader>(); // Pending messages

        public WebViewHost(WebView host)
            : base(false, host.Engine.ggqm(), ChannelOptions.lfcu)
        {
            webView = host;
            // Messages marshalled in this_raiseProcessMessage and the teardown signal from
            // OnDispose both reach nwnd_winProc through this window.
            window = new HostWindow(nwnd_winProc);
            xmvo();
        }

        // An error has occurred
        protected override void OnChannelFaulted(System.Exception error)
        {
            // When lqfq is set the error is ignored entirely, with no close reason recorded.
            if (this.lqfq) return;

            lock (this)
            {
                // Later errors never overwrite the first one.
                if (pendingError == null)
                    pendingError = error;
            }

            WebView host = webView;
            if (host != null)
            {
                host.atcr = WebViewCloseReason.EngineCrash;
            }

            rxoq();
        }

        protected override void OnChannelShutdown()
        {
            WebView host = webView;
            if (host != null)
            {
                // Only when atcq is set is shutdown handled here as an engine shutdown; otherwise
                // base handling runs.
                if (host.atcq)
                {
                    host.atcr = WebViewCloseReason.EngineShutdown;
                    rxoq();
                    return;
                }
            }

            base.OnChannelShutdown();
        }

        public WebView GetWebView()
        {
            return webView;
        }

        /// <summary>
        /// Window procedure wrapper for handling the messages
        /// </summary>
        private System.IntPtr nwnd_winProc(HostWindow sender, System.IntPtr hWnd, int message, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            if (message == messageId)
            {
                // A nonzero wParam is the handle made by NativeHandles.wdvt in
                // this_raiseProcessMessage; a zero wParam is the teardown message posted by
                // OnDispose.
                if (wParam != System.IntPtr.Zero)
                {
                    MessageReader msg = (MessageReader)(NativeHandles.uduv(wParam.ToInt32(), true));
                    if (msg != null)
                    {
                        if (msg.vybw > 0) wbqz.vqhx(msg);
                        this.webView.iaxh(this, msg);
                    }
                }
                else
                {
                    System.Exception exception = null;

                    lock (this)
                    {
                        if (pendingError != null)
                        {
                            exception = pendingError;
                            pendingError = null;
                        }
                    }

                    if (exception != null)
                    {
                        // The stored error goes to Runtime.orae only if atcq is false and the view
                        // is not yet closed; either way the view and window are torn down.
                        if (!webView.atcq)
                        {
                            if (webView.asyw == WebViewCloseReason.NotClosed)
                                VELTELIX.Base.Runtime.orae(webView, exception, false);
                        }
                    }

                    webView.Destroy();
                    window.Dispose();
                }
                // Every message with this id counts as handled, including ones whose handle
                // resolves to null.
                handled = true;
            }
            return IntPtr.Zero;
        }

        protected override void SendHandshake()
        {
            base.SendHandshake();

            // Sent right after the base handshake, carrying the current process ID followed by a
            // false flag.
            MessageWriter m = new MessageWriter(MessageKind.RequestServing);
            int processID = System.Diagnostics.Process.GetCurrentProcess().Id;
            m.uvsv(processID);
            m.hwaq(false);
            base.qdco(m);
        }

        protected override void OnSuspend()
        {
            SetPaused(true);
        }

        /// <summary>
        /// Called to release resources.
        /// </summary>
        protected override void OnDispose()
        {
            // Posts the zero-wParam teardown message, so nwnd_winProc, not this method, destroys
            // the WebView and reports any stored error.
            FormUtils.ertt(window.ptfy, messageId, IntPtr.Zero, new System.IntPtr(base.uhcq));

            lock (this)
            {
                // Handlers still registered are completed once before the table is cleared.
                foreach (ResourceResponder handler in resourceHandlers.Values)
                {
                    handler.Complete();
                }
                resourceHandlers.Clear();
            }
        }

        protected override void OnMessageReceived(Object message)
        {
            MessageReader msg = (MessageReader)message;
            this_raiseProcessMessage(msg);
        }

        /// <summary>
        /// Raise a message to be processed by the dispatcher.
        /// </summary>
        private void this_raiseProcessMessage(MessageReader k)
        {
            // Request messages are kept until they are released so that they can be redelivered.
            if (!paused && ((int)k.bcig & 0xF000) != 0)
            {
                // paused is checked again under the lock so a concurrent SetPaused(true) keeps the
                // message out; Dictionary.Add throws if a message with the same vybw is already
                // pending.
                lock (this)
                {
                    if (!paused)
                    {
                        pendingMessages.Add(k.vybw, k);
                    }
                }
            }

            switch (k.bcig)
            {
                case MessageKind.Msg_ProcessExited:
                    wbqz.vqhx(k);
                    // Process exit is answered at once with a reply carrying the value from iazs.
                    int host = this.webView.iazs();
                    MessageWriter cleanup = k.umjf();
                    cleanup.uvsv(host);
                    qdco(cleanup);
                    break;
                case MessageKind.Request_Navigate:
                case MessageKind.Request_LoadUrlWithPostData:
                case MessageKind.Request_LoadString:
                case MessageKind.Request_LoadFile:
                    // Loads run on the thread pool, and only LoadString and LoadFile call
                    // wbqz.vqhx first.
                    ThreadPool.QueueUserWorkItem((object p) =>
                    {
                        if (k.bcig == MessageKind.Request_LoadString || k.bcig == MessageKind.Request_LoadFile)
                            this.wbqz.vqhx(k);

                        int taskID = k.xwul();
                        ResourceResponder handler = null;
                        lock (this)
                        {
                            // The task ID read from the message selects the handler stored by
                            // RegisterResourceHandler; an unknown ID is ignored.
                            this.resourceHandlers.TryGetValue(taskID, out handler);
                        }
                        if (handler != null)
                        {
                            // The handler is removed only when HandleCommand returns true, so one
                            // handler can serve several commands for its task.
                            if (ResourceResponder.HandleCommand(this, k, handler))
                            {
                                lock (this)
                                {
                                    this.resourceHandlers.Remove(taskID);
                                }
                            }
                        }
                    });
                    break;
                case MessageKind.Request_ScreenCapture:
                    ThreadPool.QueueUserWorkItem((object q) =>
                    {
                        this.wbqz.vqhx(k);
                        this.webView.iawd(this, k);
                    });
                    break;
                case MessageKind.Request_RunTask:
                    ThreadPool.QueueUserWorkItem((object r) =>
                    {
                        this.wbqz.vqhx(k);
                        this.webView.iayq(this, k);
                    });
                    break;
                case MessageKind.Request_POP:
                    // Unlike the neighbouring cases, the POP request goes to iayb without the
                    // wbqz.vqhx call.
                    ThreadPool.QueueUserWorkItem((object s) => this.webView.iayb(this, k));
                    break;
                case MessageKind.Request_OpenFileDialog:
                    ThreadPool.QueueUserWorkItem((object t) =>
                    {
                        this.wbqz.vqhx(k);
                        this.webView.iayf(this, k);
                    });
                    break;
                case MessageKind.Msg_ShowOpenFileDialog:
                    // Handled directly on the receiving thread rather than queued.
                    FileDialogEventArgs.fxii(this, k);
                    break;
                default:
                    IntPtr target = window.ptfy;
                    var lparam = NativeHandles.wdvt(k, this);
                    // vaee chooses between synchronous delivery via cxoo, which counts as success
                    // only when it returns 1, and posting via ertt; the handle from wdvt travels
                    // as wParam.
                    var useSendMessage = HostWindow.vaee(target);
                    int errorCode;
                    string errorMsg;
                    while (true)
                    {
                        errorCode = 0;
                        if (useSendMessage)
                        {
                            if (HostWindow.cxoo(target, (int)messageId, lparam, IntPtr.Zero) != 1)
                                errorCode = Marshal.GetLastWin32Error();
                        }
                        else
                        {
                            // Only the posting path honours retryAfter: after a full-queue failure
                            // at time t, IME composition messages arriving before t plus 5 seconds
                            // are dropped unsent.
                            if (retryAfter.HasValue)
                            {
                                if (this_isKeepPostMessage(k.bcig))
                                {
                                    var now = System.DateTime.Now;
                                    if (now < retryAfter.GetValueOrDefault())
                                    {
                                        return;
                                    }
                                    else
                                        retryAfter = null;
                                }
                            }
                            if (!FormUtils.ertt(target, messageId, lparam, IntPtr.Zero))
                                errorCode = Marshal.GetLastWin32Error();
                        }

                        if (errorCode == 0)
                        {
                            return;
                        }

                        // IME composition messages never throw or sleep; a failed delivery is
                        // simply dropped.
                        if (this_isKeepPostMessage(k.bcig))
                        {
                            // ERROR_NOT_ENOUGH_QUOTA: the message queue is full, try again later
                            if (errorCode == 1816)
                                retryAfter = System.DateTime.Now.AddSeconds(5);
                            return;
                        }

                        var messageMethod = (useSendMessage ? "SendMessage" : "PostMessage");
                        errorMsg = string.Format("{0} to WebView failed. hWnd = {1}, LastError = {2}, Type={3}",
                            messageMethod,
                            target.ToInt32(),
                            errorCode,
                            (int)k.bcig);
                        DiagnosticLog.cihe(errorMsg);
                        // Other messages retry every 100 ms for as long as the queue stays full,
                        // logging each failure.
                        if (errorCode != 1816)
                        {
                            break;
                        }
                        Thread.Sleep(100); //Wait and retry
                    }
                    // ERROR_INVALID_WINDOW_HANDLE: the window is already gone
                    if (errorCode != 1400)
                    {
                        // Any other failure surfaces as a Win32Exception carrying the logged text.
                        throw new System.ComponentModel.Win32Exception(errorMsg);
                    }
                    break;
            }
        }

        private bool this_isKeepPostMessage(MessageKind msgID)
        {
            // Only IME composition messages get the drop-and-wait handling in the default branch.
            return msgID == MessageKind.Request_IMEComposition;        
        }

        internal void SetPaused(bool value)
        {
            List<MessageReader> msg = null;
            List<MessageWriter> rmsg = null;

            lock (this)
            {
                // Setting the current value again does nothing, so pending messages are replayed
                // once per switch to unpaused.
                if (value == paused) return;
                paused = value;

                if (!value && pendingMessages.Count > 0)
                {
                    msg = new List<MessageReader>();
                    rmsg = new List<MessageWriter>();
                    foreach (var i in pendingMessages.Values)
                    {
                        msg.Add(i);
                        // A reply writer is made for each pending message while locked; sending
                        // happens after the lock is released.
                        rmsg.Add(i.umjf());
                    }
                }
            }

            // Replayed messages stay in pendingMessages until ForgetDeferred removes their id.
            if (msg != null)
            {
                for (int i = 0; i < msg.Count; ++i)
                {
                    wbqz.vqhx(msg[i]);
                    qdco(rmsg[i]);
                }
            }
        }

        protected override void ForgetDeferred(int id)
        {
            lock (this)
            {
                // An id that is not pending is ignored.
                if (pendingMessages.ContainsKey(id))
                {
                    pendingMessages.Remove(id);
                }
            }
        }

        internal int RegisterResourceHandler(ResourceHandler handler, ResourceHandlerContext context)
        {
            int taskID = 0;
            ResourceResponder worker = new ResourceResponder(this, handler, context);

            lock (this)
            {
                // Once lqfq is set, the worker is discarded and 0 is returned, which never matches
                // a registered ID.
                if (lqfq) return 0;

                lastHandlerId++;
                taskID = lastHandlerId;
                // Example: the first call stores its worker under 1, the next under 2.
                resourceHandlers[taskID] = worker;
            }

            return taskID;
        }
    }
}

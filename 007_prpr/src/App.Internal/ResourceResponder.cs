/*
 * Connects a managed resource handler to the browser side of a web view. The browser sends
 * messages that HandleCommand routes to start the response, write its headers and pull body bytes,
 * while the handler pushes bytes through Write and End. The constructor creates the Response and a
 * ResponderTask. BeginResponse schedules that task with the handler's timeout: its action queues
 * ProcessRequest and then EndResponse, and its OnExpire marks the responder cancelled. Write and
 * ReadData share pendingChunks under lock(this), and canWrite blocks writers while too much data
 * is buffered. WeakBrowserHandle keeps three ids with a weak reference to the host and sends them
 * in a DFC message on release.
 */
using System;
using System.Collections.Generic;

using VELTELIX.Base;
using VELTELIX.WebBrowser;
using App.Internal;

namespace App.Internal
{
    class ResourceResponder
    {
        /// <summary>
        /// Used to look up the HeaderWriter and CompletionSignal objects by key when the browser
        /// asks for headers or data.
        /// </summary>
        private WebViewHost host;
        private VELTELIX.WebBrowser.Response response;
        private HeaderWriter headerWriter;

        private ResourceHandler handler;
        private ResourceHandlerContext context;
        /// <summary>
        /// Created in the constructor and scheduled in BeginResponse. Expired by Complete and by a
        /// RequestCanceled message.
        /// </summary>
        private DelayedActionHandle timeoutHandle;
        private int timeoutSeconds;

        //------------------ States ------------------
        /// <summary>
        /// Can new data be written?
        /// </summary>
        private System.Threading.ManualResetEvent canWrite = new System.Threading.ManualResetEvent(true);

        /// <summary>
        /// All buffered data that has not been sent. 
        /// </summary>
        private List<byte[]> pendingChunks = new List<byte[]>();
        /// <summary>
        /// Sum of all pendingChunks lengths, recomputed from scratch by UpdateBufferState after
        /// every change to the list.
        /// </summary>
        private int bufferedSize;
        /// <summary>
        /// Is "end" already called?
        /// </summary>
        private bool ended;
        /// <summary>
        /// Is the request already cancelled?
        /// </summary>
        private bool cancelled;

        /// <summary>
        /// The event to notify after response is initialized
        /// </summary>
        private CompletionSignal responseReadySignal;
        /// <summary>
        /// The event to notify when more data is needed
        /// </summary>
        private CompletionSignal dataNeededSignal;

        //-------------------------------------------------

        public ResourceResponder(WebViewHost webView, ResourceHandler rh, ResourceHandlerContext ctx)
        {
            this.host = webView;
            this.response = new Response(this);
            this.handler = rh;
            this.context = ctx;

            // The handler's context holds the same Response object, so the handler's writes reach
            // this responder.
            ctx.Response = this.response;

            ScheduledAction task = new ResponderTask(this);
            timeoutHandle = DelayedActionHandle.Create(task);
            timeoutSeconds = rh.TimeOutInSeconds;
        }

        /// <summary>
        /// Returns false for Notify and WriteData messages and for unknown kinds, true for
        /// RequestCanceled, and OnReadRequest's result for CloseStream. A null responder is
        /// accepted for every kind.
        /// </summary>
        internal static bool HandleCommand(WebViewHost webView, MessageReader dataIn, ResourceResponder context)
        {
            bool result = false;

            switch (dataIn.bcig)
            {
                case MessageKind.ResourceResponse_Notify:
                    OnNotify(webView, dataIn, context);
                    break;

                case MessageKind.ResourceResponse_WriteData:
                    OnWriteHeaders(webView, dataIn, context);
                    break;

                case MessageKind.ResourceResponse_CloseStream:
                    result = OnReadRequest(webView, dataIn, context);
                    break;

                case MessageKind.RequestCanceled:
                    if (context != null &&
                        context.timeoutHandle != null)
                    {
                        // Takes the same path as Complete, so a browser-side cancel and handler
                        // completion end the timer the same way.
                        context.timeoutHandle.Expire();
                    }
                    result = true;
                    break;
            }

            return result;
        }

        private static void OnNotify(WebViewHost webView, MessageReader dataIn, ResourceResponder context)
        {
            NetworkRequest request = new NetworkRequest(webView, dataIn);
            RequestKey key = new RequestKey(dataIn);
            CompletionSignal signal = BrowserObject.ujok<CompletionSignal>(webView, key, null);

            if (context != null)
            {
                // Stores the signal instead of firing it, so the browser side waits until the
                // handler's first Write.
                context.BeginResponse(request, signal);
            }
            else
            {
                // With no responder, signalling at once keeps the browser side from waiting on a
                // response that will never start.
                signal.Signal();
            }
        }

        private static void OnWriteHeaders(WebViewHost webView, MessageReader dataIn, ResourceResponder context)
        {
            // The reply is sent in the finally block, so the browser gets an answer even if
            // writing the headers throws.
            MessageWriter dataOut = dataIn.umjf();
            try
            {
                if (context != null)
                {
                    RequestKey key = new RequestKey(dataIn);
                    HeaderWriter writer = BrowserObject.ujok<HeaderWriter>(context.host, key, null);

                    context.WriteHeaders(writer, dataOut);
                }
            }
            finally
            {
                webView.qdco(dataOut);
            }
        }

        private static bool OnReadRequest(WebViewHost webView, MessageReader dataIn, ResourceResponder context)
        {
            bool result = false;
            MessageWriter dataOut = dataIn.umjf();

            if (context == null)
            {
                // With no responder, an empty reply is still sent and true is returned.
                result = true;
            }

            if (!result)
            {
                RequestKey key = new RequestKey(dataIn);
                CompletionSignal signal = BrowserObject.ujok<CompletionSignal>(context.host, key, null);

                int bytesToRead = dataIn.xwul();
                bool waiting = context.ReadData(bytesToRead, dataOut, signal);
                if (!waiting)
                {
                    // ReadData returns false only once the response has ended, so this method then
                    // returns true.
                    result = true;
                }
            }

            webView.qdco(dataOut);
            return result;
        }

        private void BeginResponse(NetworkRequest request, CompletionSignal signal)
        {
            this.context.Request = new VELTELIX.WebBrowser.Request(request);
            this.responseReadySignal = signal;
            // The timeout starts only after the request has arrived, not when the responder is
            // built.
            timeoutHandle.Schedule(this.timeoutSeconds);
        }

        private void WriteHeaders(HeaderWriter writer, MessageWriter dataOut)
        {
            this.headerWriter = writer;
            writer.WriteResponseHeaders(this.response, dataOut);
        }

        /// <summary>
        /// Writes one record per chunk (tag 1, length, bytes), then one status tag: 2 if a
        /// zero-length chunk was consumed, 3 if the response has ended, or 4 after storing the
        /// signal to be fired by the next Write. Returns false only for tag 3. Example: bytesToRead
        /// 10 with chunks of 6 and 8 bytes sends 6, splits the 8 into 4 and 4, sends the first 4,
        /// and leaves one 4-byte chunk.
        /// </summary>
        private bool ReadData(int bytesToRead, MessageWriter dataOut, CompletionSignal signal)
        {
            lock (this)
            {
                bool notified = false;

                while (bytesToRead > 0 && pendingChunks.Count > 0)
                {
                    byte[] bytes = pendingChunks[0];
                    if (bytes.Length <= bytesToRead)
                    {
                        if (bytes.Length > 0)
                        {
                            dataOut.uvsv(1);
                            dataOut.uvsv(bytes.Length);
                            dataOut.likj(bytes);
                        }
                        bytesToRead -= bytes.Length;
                        this.pendingChunks.RemoveAt(0);

                        // A zero-length chunk stops the end check, so the reply gets tag 2 even if
                        // ended is set.
                        if (bytes.Length == 0)
                        {
                            notified = true;
                        }
                    }
                    else
                    {
                        byte[] bytesToSendOut = new byte[bytesToRead];
                        Array.Copy(bytes, 0, bytesToSendOut, 0, bytesToRead);
                        byte[] bytesToSendBack = new byte[bytes.Length - bytesToRead];
                        Array.Copy(bytes, bytesToRead, bytesToSendBack, 0, bytes.Length - bytesToRead);

                        this.pendingChunks.RemoveAt(0);
                        this.pendingChunks.Insert(0, bytesToSendBack);
                        // The front part is inserted last so it sits at index 0, and the next loop
                        // pass sends it whole.
                        this.pendingChunks.Insert(0, bytesToSendOut);
                    }
                }


                // Draining may bring the total under the limit, which releases a writer blocked in
                // Write.
                UpdateBufferState();

                if (notified)
                {
                    dataOut.uvsv(2);
                    return true;
                }

                if (this.ended)
                {
                    dataOut.uvsv(3);
                    return false;
                }
                else
                {
                    this.dataNeededSignal = signal;
                    dataOut.uvsv(4);
                    return true;
                }
            }
        }

        /// <summary>
        /// Allows writing while the total is at most WriteBufferSize. For example, with a limit of
        /// 1000 and 1200 bytes buffered, canWrite is reset and later writers wait until ReadData
        /// drains the list.
        /// </summary>
        private void UpdateBufferState()
        {
            this.bufferedSize = 0;
            foreach (byte[] chunk in this.pendingChunks)
            {
                this.bufferedSize += chunk.Length;
            }

            if (bufferedSize > handler.WriteBufferSize)
            {
                this.canWrite.Reset();
            }
            else
            {
                this.canWrite.Set();
            }
        }

        /// <summary>
        /// Write more bytes to this response.
        /// </summary>
        internal void Write(byte[] bytes)
        {
            ThrowIfCancelled();

            // End passes null after setting ended, so only a non-null write after End throws.
            if (this.ended && bytes != null)
            {
                throw new InvalidOperationException("This Response has already ended.");
            }

            // The first call, including End's null write, never waits on canWrite. It signals the
            // browser that the response has started, so the headers can then be requested.
            if (!response.headersSent)
            {
                response.headersSent = true;
                lock (this)
                {
                    if (bytes != null)
                    {
                        this.pendingChunks.Add(bytes);
                    }
                    UpdateBufferState();

                    this.responseReadySignal.Signal();
                }
            }
            else
            {
                // MarkCancelled sets this event, so a writer blocked here wakes and the next check
                // throws.
                canWrite.WaitOne();

                ThrowIfCancelled();

                lock (this)
                {
                    if (bytes != null)
                    {
                        this.pendingChunks.Add(bytes);
                    }
                    UpdateBufferState();

                    // Stays null until ReadData has answered with tag 4 at least once.
                    if (this.dataNeededSignal != null)
                    {
                        this.dataNeededSignal.Signal();
                    }
                }
            }
        }
        internal void End()
        {
            // Set before Write(null) so the null write passes the ended check, and ReadData
            // reports tag 3 once the list is empty.
            this.ended = true;
            Write(null);
        }

        internal void Complete()
        {
            timeoutHandle.Expire();
        }
        internal void MarkCancelled()
        {
            // Setting canWrite releases any writer blocked on a full buffer, so that writer can
            // observe cancellation.
            cancelled = true;
            this.canWrite.Set();
        }

        internal void ThrowIfCancelled()
        {
            if (cancelled)
            {
                throw new RequestCanceledException();
            }
        }

        private void Run()
        {
            // EndResponse is queued after ProcessRequest, so the response is ended once the
            // handler's queued work has run.
            ThreadDispatcher.usme(new VELTELIX.Base.Action(ProcessRequest));
            ThreadDispatcher.usme(new VELTELIX.Base.Action(EndResponse));
        }

        private void ProcessRequest()
        {
            handler.ProcessRequest(this.context);
        }

        private void EndResponse()
        {
            this.response.End();
        }

        /// <summary>
        /// Fired to tell the browser side that the response has started or that more data is
        /// available.
        /// </summary>
        private class CompletionSignal : BrowserObject
        {
            public void Signal()
            {
                MessageWriter message = loeq(MessageKind.ResourceResponse_Notify_Result);
                loep().qdco(message);
            }
        }

        /// <summary>
        /// Each header is written as a true flag, a name and a value. Set-Cookie entries in Headers
        /// are skipped and rebuilt from Cookies, and a false flag ends the list before the status
        /// fields.
        /// </summary>
        private class HeaderWriter : BrowserObject
        {
            public void WriteResponseHeaders(Response response, MessageWriter dataOut)
            {
                String[] names = response.Headers.AllKeys;
                for (int i = 0; i < names.Length; i++)
                {
                    String name = names[i];
                    if (name != "Set-Cookie")
                    {
                        String header = response.Headers[name];
                        dataOut.hwaq(true);
                        dataOut.rgqe(name, false);
                        dataOut.rgqe(header, false);
                    }
                }

                foreach (String cookieName in response.Cookies)
                {
                    VELTELIX.WebEngine.Cookie cookie = response.Cookies[cookieName];
                    String header = cookie.lwda(false);
                    dataOut.hwaq(true);
                    dataOut.rgqe("Set-Cookie", false);
                    dataOut.rgqe(header, false);
                }
                dataOut.hwaq(false);


                dataOut.uvsv(response.StatusCode);
                dataOut.rgqe(response.StatusText, false);
                dataOut.rgqe(response.ContentType, false);
                dataOut.rgqe(response.ContentEncoding, false);
                // A length of zero or less is sent as -1.
                if (response.ContentLength <= 0)
                {
                    dataOut.uvsv(-1);
                }
                else
                {
                    dataOut.uvsv(response.ContentLength);
                }
                dataOut.rgqe(response.RedirectLocation, false);
            }
        }

        /// <summary>
        /// Ties the delayed action to the responder: running it calls Run, and expiry calls
        /// MarkCancelled.
        /// </summary>
        private class ResponderTask : ScheduledAction
        {
            ResourceResponder owner;
            public ResponderTask(ResourceResponder owner) : base(new VELTELIX.Base.Action(owner.Run))
            {
                this.owner = owner;
            }

            public override void OnExpire()
            {
                owner.MarkCancelled();
            }
        }
    }

    class WeakBrowserHandle
    {
        private System.Runtime.InteropServices.GCHandle hostHandle;
        private int firstId;
        private int secondId;
        private int thirdId;
        public WeakBrowserHandle(WebViewHost webView, MessageReader dataIn)
        {
            firstId = dataIn.xwul();
            secondId = dataIn.xwul();
            // The third id and the weak handle exist only when the first id is positive. Otherwise
            // the handle stays unallocated and GetBrowser returns null.
            if (firstId > 0)
            {
                thirdId = dataIn.xwul();
                // A weak handle lets the host be collected even while this object is alive.
                hostHandle = System.Runtime.InteropServices.GCHandle.Alloc(webView, System.Runtime.InteropServices.GCHandleType.Weak);
            }
        }

        /// <summary>
        /// Releases through the same path as an explicit call if Release was never called.
        /// </summary>
        ~WeakBrowserHandle()
        {
            Release();
        }

        public void Release()
        {
            WebViewHost webView = GetBrowser();
            if (webView != null)
            {
                MessageWriter message = new MessageWriter(MessageKind.DFC);
                message.uvsv(firstId);
                message.uvsv(secondId);
                message.uvsv(thirdId);
                webView.qdco(message);
            }

            // Ids are reset after freeing the handle, so a second Release (for example, from the
            // finalizer) does not free it again.
            if (firstId > 0)
            {
                hostHandle.Free();
                firstId = 0;
                secondId = 0;
                thirdId = 0;
            }
        }

        public WebViewHost GetBrowser()
        {
            WebViewHost webView = null;
            if (hostHandle.IsAllocated)
            {
                webView = hostHandle.Target as WebViewHost;
            }
            // A host whose lqfq flag is set is treated as unavailable, so Release sends nothing to
            // it.
            if (webView != null && webView.lqfq)
            {
                webView = null;
            }
            return webView;
        }

        /// <summary>
        /// Always writes all three ids in the same order used by the DFC message in Release.
        /// </summary>
        public void WriteState(MessageWriter message)
        {
            message.uvsv(firstId);
            message.uvsv(secondId);
            message.uvsv(thirdId);
        }
    }
}

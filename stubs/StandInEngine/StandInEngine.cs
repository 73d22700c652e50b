// Stands in for the native Chromium engine of VELTELIX.WebEngine: the broker process ChromiumEngine starts and
// the renderer processes behind it, reached there through named pipes and Win32 windows, which cannot run here.
// This plain in-process engine is chosen by the setting VELTELIX.WebEngine.Engine = "StandIn.StandInEngine,
// StandInEngine" (see Host.Internal.EngineSetting). It answers the requests WebView sends through
// Engine.SendRequest: it loads an HTML string, a file: URL, an http(s): URL, or a URL a registered ResourceHandler
// serves; lays the page's text out plainly (blocks as paragraphs, a fixed font metric); answers title, URL,
// content size and the scripts it can compute from the page; keeps cookies in memory; and prints the page's text
// as PDF pages of the requested size. It runs no JavaScript and draws no images or styles.
namespace StandIn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.Threading;
    using Host.Internal;
    using VELTELIX.WebEngine;

    internal class StandInEngine : Engine
    {
        private readonly IdentityCache identity;
        private readonly CookieManager cookieManager;
        private readonly CookieJar cookies = new CookieJar();
        private readonly Dictionary<int, StandInView> views = new Dictionary<int, StandInView>();
        private readonly Dictionary<long, RecordEnvelope> replies = new Dictionary<long, RecordEnvelope>();
        private readonly Dictionary<long, byte[]> postData = new Dictionary<long, byte[]>();
        private long lastRequestId;
        private bool running;

        public StandInEngine(IdentityCache identity, bool isDefaultInstance) : base(isDefaultInstance)
        {
            this.identity = identity;
            cookieManager = new CookieManager(this);
        }

        public override string CachePath { get { return Options.CachePath; } }

        public override CookieManager CookieManager { get { return cookieManager; } }

        internal CookieJar Cookies { get { return cookies; } }

        internal override void StartEngine(WindowsIdentity user)
        {
            version = typeof(StandInEngine).Assembly.GetName().Version.ToString();
            ResetStoppedSignal();
            lock (views) running = true;
            Logger.Log(string.Format("Stand-in engine '{0}' started", Name));
        }

        internal override void ShutdownEngine(bool deleteCache, bool queued)
        {
            StandInView[] open;
            lock (views)
            {
                running = false;
                open = new StandInView[views.Count];
                views.Values.CopyTo(open, 0);
                views.Clear();
            }
            foreach (StandInView view in open) view.Close();
            // The broker's channel closes when it exits; that is what completes Stop.
            QueueStop();
        }

        internal override int[] QueryChildProcessIDs()
        {
            // The stand-in runs inside this process: there are no child processes.
            return new int[0];
        }

        internal override string GetHostVersion()
        {
            return string.Format("ID = {0} State = {1}, PID = {2} (stand-in)", ID, State, Process.GetCurrentProcess().Id);
        }

        internal override Cookie[] ReadCookies(string url, bool includeHttpOnly)
        {
            RequireRunning("GetCookies");
            return cookies.Get(url, includeHttpOnly);
        }

        internal override bool WriteCookie(string url, Cookie cookie)
        {
            RequireRunning("SetCookie");
            return cookies.Set(url, cookie);
        }

        internal override void DeleteCookies(string url, string name)
        {
            RequireRunning("DeleteCookies");
            cookies.Delete(url, name);
        }

        internal override void FlushCookieStore()
        {
            // Cookies live in memory only: there is no store to flush.
            RequireRunning("FlushCookieStore");
        }

        private void RequireRunning(string operation)
        {
            if (State != EngineState.Running) throw new Exception(operation + " failed. Engine is not running.");
        }

        /// <summary>
        /// Answers a request of a WebView. The answer goes to the callback and is returned; null when the engine
        /// is not running or the view is unknown.
        /// </summary>
        internal override RecordEnvelope SendRequest(TypedRecordHandle request, ResponseCallback callback)
        {
            RecordEnvelope answer = null;
            try
            {
                answer = Dispatch(Protocol.ToEnvelope(request));
            }
            catch (Exception ex)
            {
                Logger.Log("Stand-in engine request failed: " + ex);
            }
            if (callback != null) callback(answer);
            return answer;
        }

        private RecordEnvelope Dispatch(RecordEnvelope message)
        {
            if (!running) return null;
            switch (message.Kind)
            {
                case ObjectKind.GetPostData:
                    {
                        long key = Protocol.ReadKey(message);
                        byte[] data;
                        lock (postData) postData.TryGetValue(key, out data);
                        TypedRecordHandle answer = new TypedRecordHandle(ObjectKind.GetPostData);
                        answer.WriteInt(data == null ? 0 : data.Length);
                        if (data != null) answer.WriteBytes(data);
                        return Protocol.ToEnvelope(answer);
                    }
                case ObjectKind.Request_IDRelease:
                    lock (postData) postData.Remove(Protocol.ReadKey(message));
                    return null;
            }

            int viewId = message.ReadInt();
            StandInView view;
            lock (views)
            {
                if (message.Kind == ObjectKind.CreateView)
                {
                    view = new StandInView(this, viewId, message.ReadInt(), message.ReadInt(), message.ReadBool(), new IntPtr(message.ReadLong()));
                    views[viewId] = view;
                    return Protocol.Answer(message.Kind, true);
                }
                views.TryGetValue(viewId, out view);
                if (view != null && message.Kind == ObjectKind.DestroyView) views.Remove(viewId);
            }
            if (view == null) return null;
            if (message.Kind == ObjectKind.ResourceReply)
            {
                long requestId = message.ReadLong();
                lock (replies) replies[requestId] = message;
                return null;
            }
            return view.Handle(message);
        }

        internal long NewRequestId()
        {
            return Interlocked.Increment(ref lastRequestId);
        }

        internal void KeepPostData(long key, byte[] data)
        {
            lock (postData) postData[key] = data;
        }

        internal byte[] TakePostData(long key)
        {
            byte[] data;
            lock (postData) postData.TryGetValue(key, out data);
            return data;
        }

        /// <summary>
        /// Sends a message to the WebView side and returns the ResourceReply it answered with, if any.
        /// </summary>
        internal RecordEnvelope Ask(TypedRecordHandle message, long requestId)
        {
            OnEngineMessage(null, Protocol.ToEnvelope(message));
            RecordEnvelope reply;
            lock (replies)
            {
                if (replies.TryGetValue(requestId, out reply)) replies.Remove(requestId);
            }
            return reply;
        }

        internal void Notify(TypedRecordHandle message)
        {
            if (running) OnEngineMessage(null, Protocol.ToEnvelope(message));
        }
    }
}

/*
 * Owns one web engine and a fixed set of 15 web view slots, and steps through a small state
 * machine so that the engine is started on demand, recycled after enough uses and stopped when
 * idle. Acquire builds the slot array on first use or after a shutdown, starts the engine and
 * checks out a free slot. Release frees a slot, counts the use and may stop the engine. Stopping
 * is done outside the lock, and the engine's Stopped event then closes every slot and returns the
 * host to Uninitialized for the next Acquire.
 */
using System;
using VELTELIX.Base;
using VELTELIX.Pdf;
namespace Pdf.Internal
{
    internal class PdfEngineHost
    {
        private EnginePool pool;
        private VELTELIX.WebEngine.Engine engine;
        private EngineState state = EngineState.Uninitialized;
        private readonly TimeSpan defaultIdleTimeout = new TimeSpan(0, 10, 0);
        private const int SlotCount = 15;
        private const int BaseRecycleCount = 1500;
        /// <summary>
        /// Number of releases after which the host stops taking new work; it is fixed per host in
        /// the constructor.
        /// </summary>
        private int recycleLimit;
        private int useCount;
        /// <summary>
        /// Time the last busy slot was released. Acquire sets it to DateTime.MaxValue, and it stays
        /// there while any slot is busy, so CheckIdle cannot stop an engine that is in use.
        /// </summary>
        private DateTime idleSince;
        /// <summary>
        /// Uninitialized means there is no slot array. Only Running hands out slots. IdlePending
        /// lets busy slots finish, Stopped waits for the engine's Stopped event, and Closing marks
        /// slots that are being torn down.
        /// </summary>
        private enum EngineState
        {
            Uninitialized,
            Running,
            IdlePending,
            Stopped,
            Closing
        }
        private WebViewSlot[] slots;
        public PdfEngineHost(EnginePool owner)
        {
            pool = owner;
            engine = VELTELIX.WebEngine.Engine.CreateWithOptions("HTML to PDF Engine", owner.Options, false);
            engine.AllowRestart = true;
            string cacheFolder = VELTELIX.Pdf.HtmlToPdf.CacheFolder;
            if (!string.IsNullOrEmpty(cacheFolder))
            {
                if (!cacheFolder.EndsWith("/") && !cacheFolder.EndsWith("\\"))
                    cacheFolder += "/";
                engine.Options.CachePath = cacheFolder;
            }

            if (VELTELIX.Pdf.HtmlToPdf.DisableGPU)
                engine.Options.SetFeatureState(VELTELIX.WebEngine.EngineFeature.GPU, VELTELIX.WebEngine.EngineFeatureState.Disabled);
            // Keeps any existing extra arguments and appends the Blink switch after a space.
            string args = engine.Options.ExtraCommandLineArgs;
            if (string.IsNullOrEmpty(args))
                args = string.Empty;
            else
                args += " ";
            args += "--disable-blink-features=IntersectionObserver";
            engine.Options.ExtraCommandLineArgs = args;
            if (owner.Options.Proxy != null)
                engine.Options.Proxy = owner.Options.Proxy;
            (engine as VELTELIX.WebEngine.EngineInternals).KillOnStop = true;
            engine.Stopped += new VELTELIX.WebEngine.EngineEventHandler(engine_Stopped);
            recycleLimit = BaseRecycleCount + TimeJitter.Next(BaseRecycleCount);
        }

        /// <summary>
        /// Runs from the engine's Stopped event. Under the lock the slot array is detached and the
        /// state set to Closing, so Acquire and Release ignore the host while the views are closed
        /// outside the lock. A second call during that time, or a call before any Acquire, returns
        /// at once. Ending in Uninitialized lets the next Acquire rebuild fresh slots.
        /// </summary>
        private void ShutdownViews()
        {
            WebViewSlot[] oldSlots = null;
            lock (this)
            {
                if (state == EngineState.Uninitialized || state == EngineState.Closing)
                    return;
                oldSlots = slots;
                slots = null;
                state = EngineState.Closing;
            }

            if (oldSlots != null)
            {
                for (int i = 0; i < oldSlots.Length; i++)
                {
                    oldSlots[i].Close(VELTELIX.WebBrowser.WebViewCloseReason.EngineStopped);
                }
            }

            lock (this)
            {
                state = EngineState.Uninitialized;
            }
        }
        
        /// <summary>
        /// Returns null when the runtime has shut down, when the host is not Running (recycling,
        /// stopping or closing), or when all 15 slots are checked out, so the pool can try another
        /// host.
        /// </summary>
        public WebViewSlot Acquire()
        {
            if (VELTELIX.Base.Runtime.HasShutdown)
                return null;
            lock (this)
            {
                if (state == EngineState.Uninitialized)
                {
                    slots = new WebViewSlot[SlotCount];
                    for (int i = 0; i < slots.Length; i++)
                    {
                        slots[i] = new WebViewSlot();
                    }

                    useCount = 0;
                    state = EngineState.Running;
                }

                if (state != EngineState.Running)
                    return null;
                idleSince = DateTime.MaxValue;
            }

            try
            {
                // The engine is started outside the lock, and a start failure is passed to
                // ThrowEngineFailed.
                engine.Start();
            }
            catch (Exception ex)
            {
                HtmlToPdfException.ThrowEngineFailed(ex, null);
            }

            lock (this)
            {
                // The state is checked again because the engine may have stopped while the lock
                // was released, and in that case slots may already be null.
                if (state != EngineState.Running)
                    return null;
                for (int i = 0; i < slots.Length; i++)
                {
                    WebViewSlot slot = slots[i];
                    // A slot closed since the last pass, whether by the engine, the view or a
                    // caller, is replaced by a new empty slot in the same position. No replacement
                    // is made once the runtime is shutting down.
                    if (slot.IsClosed)
                    {
                        slots[i] = null;
                        slot = null;
                    }

                    if (slot == null)
                    {
                        if (VELTELIX.Base.Runtime.HasShutdown)
                            return null;
                        slot = new WebViewSlot();
                        slots[i] = slot;
                    }

                    if (slot.Checkout(engine, pool.Options.DisableJavaScript))
                    {
                        return slot;
                    }
                }
            }

            return null;
        }
        
        public void Release(WebViewSlot slot)
        {
            bool stop = false;
            lock (this)
            {
                // Slots are ignored once the host is Stopped, Closing or Uninitialized, because
                // their views are closed along with the engine.
                if (state != EngineState.Running && state != EngineState.IdlePending)
                    return;
                // busy records whether any other slot is still checked out, which decides whether
                // the host may go idle or be stopped.
                bool busy = false;
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i] == slot)
                    {
                        slot.Release();
                        continue;
                    }

                    if (slots[i].InUse)
                    {
                        busy = true;
                    }
                }

                // Uses are only counted while Running. Reaching the limit (for example the 2000th
                // release with a limit of 2000) moves the host to IdlePending, so Acquire stops
                // handing out slots from it.
                if (state == EngineState.Running)
                {
                    useCount++;
                    if (useCount >= recycleLimit)
                        state = EngineState.IdlePending;
                }

                // When no other slot is busy, a pending recycle stops the engine now; otherwise
                // the idle clock starts for CheckIdle.
                if (!busy)
                {
                    if (state == EngineState.IdlePending)
                    {
                        state = EngineState.Stopped;
                        stop = true;
                    }
                    else
                        idleSince = DateTime.Now;
                }
            }

            if (stop)
            {
                StopEngine(false);
            }
        }
        
        private void StopEngine(bool force)
        {
            engine.Stop(force);
        }
        
        void engine_Stopped(object sender, VELTELIX.WebEngine.EngineEventArgs e)
        {
            ShutdownViews();
        }
        
        /// <summary>
        /// Only a Running host is stopped, and only after its idle time exceeds
        /// HtmlToPdf.EngineIdleTimeout, or 10 minutes when that is TimeSpan.MinValue. For example,
        /// 11 minutes idle against the default stops it. While a slot is handed out, idleSince is
        /// MaxValue, so the first test stays false.
        /// </summary>
        public void CheckIdle(DateTime now)
        {
            bool stop = false;
            lock (this)
            {
                if (state != EngineState.Running)
                    return;
                if (idleSince < now)
                {
                    TimeSpan idleTime = now - idleSince;
                    TimeSpan timeout = VELTELIX.Pdf.HtmlToPdf.EngineIdleTimeout;
                    if (timeout == TimeSpan.MinValue)
                        timeout = defaultIdleTimeout;
                    if (idleTime > timeout)
                    {
                        stop = true;
                        // Setting Stopped before leaving the lock keeps Acquire from handing out a
                        // slot on an engine that is about to stop.
                        state = EngineState.Stopped;
                    }
                }
            }

            if (stop)
            {
                StopEngine(false);
            }
        }
    }
}

/*
 * Process-wide registry that caps concurrent conversions, keeps one engine pool per
 * options.PoolKey and tracks which host each checked-out slot came from. Acquire and Release go
 * through the activeSlots map. A one-shot five-second timer, restarted after each run, drives idle
 * checks on every pool, so runs never overlap.
 */
using System;
using System.Collections.Generic;
using VELTELIX.Base;
using VELTELIX.Pdf;
namespace Pdf.Internal
{
    internal class ViewPoolManager
    {
        private static System.Timers.Timer idleTimer;
        static ViewPoolManager()
        {
            pools = new Dictionary<string, EnginePool>();
            activeSlots = new Dictionary<WebViewSlot, PdfEngineHost>();
            idleTimer = new System.Timers.Timer(5000);
            idleTimer.AutoReset = false;
            idleTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnIdleTimer);
            idleTimer.Start();
        }
        
        private static void OnIdleTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            CheckIdle();
            idleTimer.Start();
        }
        
        public static WebViewSlot Acquire(ConversionOptions options, out PdfEngineHost host)
        {
            EnginePool pool;
            lock (typeof(ViewPoolManager))
            {
                // A MaxConcurrentTaskCount of 0 means the default of 25. The limit counts slots
                // checked out here and not yet released.
                int maxCount = VELTELIX.Pdf.HtmlToPdf.MaxConcurrentTaskCount;
                if (maxCount == 0)
                    maxCount = 25;
                if (activeSlots.Count >= maxCount)
                {
                    HtmlToPdfException.ThrowEngineBusy();
                }

                // The first options seen for a key create the pool, and later callers with the
                // same key share those options.
                if (!pools.TryGetValue(options.PoolKey, out pool))
                {
                    pool = new EnginePool(options);
                    pools[options.PoolKey] = pool;
                }
            }

            WebViewSlot slot = pool.Acquire(out host);
            // A null slot from the pool is reported as engine busy as well.
            if (slot != null)
            {
                lock (typeof(ViewPoolManager))
                {
                    activeSlots[slot] = host;
                }

                return slot;
            }

            HtmlToPdfException.ThrowEngineBusy();
            return null;
        }
        
        /// <summary>
        /// Slots that are not registered here, or are already released, are ignored. Closing marks
        /// the slot closed without returning it to its host; the host replaces closed slots on a
        /// later Acquire.
        /// </summary>
        public static void Release(WebViewSlot slot, bool close)
        {
            PdfEngineHost host = null;
            lock (typeof(ViewPoolManager))
            {
                if (activeSlots.TryGetValue(slot, out host))
                    activeSlots.Remove(slot);
            }

            if (host != null)
            {
                if (close)
                {
                    slot.Close(VELTELIX.WebBrowser.WebViewCloseReason.Unknown);
                }
                else
                {
                    host.Release(slot);
                }
            }
        }

        private static Dictionary<string, EnginePool> pools;
        private static Dictionary<WebViewSlot, PdfEngineHost> activeSlots;
        private static void CheckIdle()
        {
            EnginePool[] current;
            lock (typeof(ViewPoolManager))
            {
                current = new EnginePool[pools.Count];
                pools.Values.CopyTo(current, 0);
            }

            // One timestamp is used for all pools, and the pool calls run without the type lock.
            DateTime now = DateTime.Now;
            foreach (var pool in current)
            {
                pool.CheckIdle(now);
            }
        }
    }
}

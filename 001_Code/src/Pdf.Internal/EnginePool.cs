/*
 * Keeps a growing list of engine hosts that share one set of conversion options, and hands out web
 * view slots from them. Acquire tries the hosts in order and adds a new host only when every
 * existing one refuses, while CheckIdle passes the idle check to each host. The list is copied
 * under the lock, so the host calls run unlocked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VELTELIX.Base;
namespace Pdf.Internal
{
    internal class EnginePool
    {
        public EnginePool(ConversionOptions options)
        {
            this.options = options;
            hosts = new List<PdfEngineHost>();
        }
        
        /// <summary>
        /// The out host is the one that produced the slot. If the new host also returns null, the
        /// caller gets null with host set to that new host, which stays in the list because hosts
        /// are only ever added.
        /// </summary>
        public WebViewSlot Acquire(out PdfEngineHost host)
        {
            PdfEngineHost[] current;
            lock (this)
            {
                current = hosts.ToArray();
            }

            for (int i = 0; i < current.Length; i++)
            {
                host = current[i];
                WebViewSlot slot = host.Acquire();
                if (slot != null)
                    return slot;
            }

            lock (this)
            {
                host = new PdfEngineHost(this);
                hosts.Add(host);
            }

            return host.Acquire();
        }
        
        public void CheckIdle(DateTime now)
        {
            PdfEngineHost[] current;
            lock (this)
            {
                current = hosts.ToArray();
            }

            foreach (var host in current)
            {
                host.CheckIdle(now);
            }
        }
        
        public ConversionOptions Options
        {
            get
            {
                return options;
            }
        }
        private ConversionOptions options;
        private List<PdfEngineHost> hosts;
    }
}

/*
 * Shares one proxy per browser-side thread and context key, tracked in a static table of weak
 * references keyed by RequestKey.ToLong. GetOrCreate either reuses a living proxy and only
 * refreshes its context, or builds a new proxy and, unless the default type is requested, attaches
 * a new BrowserObject of type T to it. Release runs at most once per proxy, from Dispose or the
 * finalizer. It clears the key, drops the table entry unless a newer proxy now owns the id,
 * detaches the BrowserObject and posts an ID release request to the owning WebView. All table
 * access is serialized by locking on the proxy type.
 */
using VELTELIX.WebBrowser;
using System;
using System.Collections.Generic;

namespace App.Internal
{
    // Finds the proxy for a thread and context ID pair sent by the browser process.
    //
    // Proxies are tracked through weak references; releasing a proxy notifies the
    // browser process that the ID is no longer in use.


    internal class BrowserObjectProxy : IDisposable
    {
        /// <summary>
        /// Owning WebView; Release posts the ID release request to it unless its destroyed flag is
        /// set.
        /// </summary>
        private WebView host;

        /// <summary>
        /// Set to null by Release under the type lock, which is how Release, Dispose, GetHashCode
        /// and Equals tell that the proxy was already released.
        /// </summary>
        private RequestKey key;

        /// <summary>
        /// The exact WeakReference stored in instances for this proxy; Release compares it with the
        /// current entry to see whether a newer proxy has taken the same id.
        /// </summary>
        private WeakReference selfReference;

        public static BrowserObjectProxy GetOrCreate<T>(WebView host, RequestKey key, object context) where T:VELTELIX.WebBrowser.BrowserObject, new()
        {
            // Example: threadId 1 and contextId 2 give 4294967298 as the table key.
            long id = key.ToLong();
            BrowserObjectProxy proxy = null;
            lock (typeof(BrowserObjectProxy))
            {
                WeakReference reference;
                if (instances.TryGetValue(id, out reference))
                {
                    if (reference.IsAlive) proxy = (BrowserObjectProxy)reference.Target;
                }
            }

            if (proxy != null)
            {
                // On reuse only the context changes; the type T of this call is ignored when a
                // proxy already exists.
                if (proxy.BrowserObject != null) proxy.BrowserObject.SetContext(context);
                return proxy;
            }

            // Checks again under the lock before creating, so two callers racing for one id end
            // with a single proxy and table entry.
            lock (typeof(BrowserObjectProxy))
            {
                WeakReference reference;
                if (instances.TryGetValue(id, out reference) && reference.IsAlive) proxy = (BrowserObjectProxy)reference.Target;
                if (proxy != null)
                {
                    if (proxy.BrowserObject != null) proxy.BrowserObject.SetContext(context);
                    return proxy;
                }
                proxy = new BrowserObjectProxy(host, key);
                // Replaces any dead entry for the id; the old proxy's later Release sees it is
                // superseded and leaves this entry and the browser-side id alone.
                proxy.selfReference = instances[id] = new WeakReference(proxy);
            }
            // For the default type no BrowserObject is made, so BrowserObject stays null and
            // Release skips the detach step.
            if(typeof(T)!=typeof(DefaultBrowserObject))
            {
                T wb = new T();
                wb.AttachProxy(proxy);
                wb.SetContext(context);
                proxy.BrowserObject = wb;
            }

            return proxy;
        }

        public static BrowserObjectProxy GetOrCreate(WebView host, RequestKey key, object context)
        {
            return GetOrCreate<DefaultBrowserObject>(host, key, context);
        }

        private BrowserObjectProxy(WebView host, RequestKey key)
        {
            this.host = host;
            this.key = key;
        }

        /// <summary>
        /// Runs only when Dispose has not already released, because Dispose suppresses
        /// finalization.
        /// </summary>
        ~BrowserObjectProxy()
        {
            Release(false);
        }

        private void Release(bool disposing)
        {
            var releasedKey = default(RequestKey);
            var superseded = false;
            lock (typeof(BrowserObjectProxy))
            {
                releasedKey = key;
                // A second release, whether from Dispose or the finalizer, stops here.
                if (releasedKey == null) return;
                key = null;
                var id = releasedKey.ToLong();
                WeakReference current;
                superseded = instances.TryGetValue(id, out current) && current != selfReference;
                if (!superseded) instances.Remove(id);
            }

            if (BrowserObject != null)
            {
                BrowserObject.DetachProxy();
            }
            var owner = host;
            // A superseded proxy posts nothing because its replacement now uses the same id.
            if (owner != null && !superseded)
            {
                if (!owner.destroyed)
                {
                    global::Host.Internal.TypedRecordHandle request = new global::Host.Internal.TypedRecordHandle(global::Host.Internal.ObjectKind.Request_IDRelease);
                    releasedKey.WriteTo(request);
                    request.WriteBool(false);
                    owner.PostMessage(request);
                }                
            }
        }

        public void Dispose()
        {
            if (this.key != null)
            {
                this.Release(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// While the key is held, proxies with equal keys hash alike; after Release the identity
        /// hash is used.
        /// </summary>
        public override int GetHashCode()
        {
            if (key != null) return key.GetHashCode();
            return base.GetHashCode();
        }

        /// <summary>
        /// Proxies compare by key when the other one still holds a key; otherwise reference
        /// equality from the base class applies.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as BrowserObjectProxy;
            if (other != null)
            {
                if (other.key != null)
                    return key.Equals(other.key);
            }
            return base.Equals(obj);
        }

        public WebView Host
        {
            get
            {
                return this.host;
            }
        }

        public RequestKey Key
        {
            get
            {
                return this.key;
            }
        }

        public VELTELIX.WebBrowser.BrowserObject BrowserObject
        {
            get
            {
                return this.browserObject;
            }
            private set
            {
                this.browserObject = value;
            }
        }

        /// <summary>
        /// Weak references let unused proxies be collected, so their finalizer releases the id.
        /// </summary>
        private static Dictionary<long, WeakReference> instances = new Dictionary<long, WeakReference>();
        private VELTELIX.WebBrowser.BrowserObject browserObject;

        /// <summary>
        /// Serves only as the type argument meaning no BrowserObject; GetOrCreate never
        /// instantiates it, and any two instances compare equal with hash 0.
        /// </summary>
        private class DefaultBrowserObject : VELTELIX.WebBrowser.BrowserObject
        {
            public override int GetHashCode()
            {
                return 0;
            }

            public override bool Equals(object obj)
            {
                return obj is DefaultBrowserObject;
            }
        } // Instead of null

    }
}

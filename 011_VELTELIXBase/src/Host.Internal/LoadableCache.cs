/*
 * Keeps one listening CacheEntry channel per license key current, replacing it whenever it
 * connects or closes. A non-listening sentinel runs on the same name. Payloads arriving on an
 * entry go to the overridable OnEntryUpdated. Every created entry is tracked in a list guarded by
 * a lock on the cache, so Close can shut all channels once. Close runs directly or through the
 * registered cleanup action, and later renewals see the closed flag and stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Host.Internal
{
	internal abstract class LoadableCache<q, v> where q : struct, IConvertible
	{
		public class CacheEntry : ConvertibleBase<q>
		{
			private LoadableCache<q, v> owner;

			private v value;

			public CacheEntry(LoadableCache<q, v> owner, string channelName) : base(true, channelName, ValueRange.Default)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Once a listener is connected, a fresh one is started so another peer can connect.
			/// </summary>
			protected override void OnConnected()
			{
				base.OnConnected();
				this.owner.RenewEntry(this);
			}

			/// <summary>
			/// Untracks itself, then asks for a replacement; that only happens if it is still
			/// current and the cache is open.
			/// </summary>
			protected override void OnClosed()
			{
				this.owner.RemoveEntry(this);
				base.OnClosed();
				this.owner.RenewEntry(this);
			}

			/// <summary>
			/// Empty override, so base disconnect handling never runs for entries.
			/// </summary>
			protected override void OnDisconnected()
			{
			}

			protected override void OnUnhandledMessage(object message)
			{
				// Every message the base leaves unhandled is cast to ConvertibleDefault; any other
				// type throws InvalidCastException.
				ConvertibleBase<q>.ConvertibleDefault payload = (ConvertibleBase<q>.ConvertibleDefault)message;
				this.owner.OnEntryUpdated(this, payload);
			}

			public v Value
			{
				get
				{
					return this.value;
				}
				set
				{
					this.value = value;
				}
			}
		}

		private class CacheSentinel : ConvertibleBase<q>
		{
			private LoadableCache<q, v> owner;

			public CacheSentinel(LoadableCache<q, v> owner, string channelName) : base(false, channelName, ValueRange.Default)
			{
				this.owner = owner;
			}

			protected override void OnDisconnected()
			{
				// After Close, the sentinel skips base disconnect handling.
				if (this.owner.closed)
				{
					return;
				}
				base.OnDisconnected();
			}
		}

		private string licenseKey;

		private bool closed;

		private LoadableCache<q, v>.CacheEntry currentEntry;

		private LoadableCache<q, v>.CacheSentinel sentinel;

		private List<LoadableCache<q, v>.CacheEntry> entries = new List<LoadableCache<q, v>.CacheEntry>();

		public LoadableCache(string licenseKey)
		{
			CleanupRegistry.CleanupActions.Register(new VELTELIX.Base.Action(this.OnCleanup), CleanupRegistry.CleanupStage.Normal);
			this.licenseKey = licenseKey;
			// Passing null matches the still-null currentEntry, so the first entry is always
			// created.
			this.RenewEntry(null);
			this.sentinel = new LoadableCache<q, v>.CacheSentinel(this, this.licenseKey);
			this.sentinel.StartIoThread();
		}

		private void OnCleanup()
		{
			this.Close();
		}

		public string LicenseKey
		{
			get
			{
				return this.licenseKey;
			}
		}

		private void RenewEntry(LoadableCache<q, v>.CacheEntry entry)
		{
			// Only the current entry may trigger a replacement. This stops a second renewal when
			// OnClosed fires for an entry that OnConnected already replaced.
			if (entry != this.currentEntry)
			{
				return;
			}
			this.currentEntry = null;
			if (this.closed)
			{
				return;
			}
			bool flag = false;
			LoadableCache<q, v>.CacheEntry cacheEntry = new LoadableCache<q, v>.CacheEntry(this, this.licenseKey);
			LoadableCache<q, v> obj = this;
			bool flag2 = false;
			try
			{
				Monitor.Enter(obj, ref flag2);
				// The closed flag is read again under the lock because Close may run after the
				// unlocked check. In that case the new channel is closed instead of started.
				flag = this.closed;
				if (!flag)
				{
					this.entries.Add(cacheEntry);
				}
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(obj);
				}
			}
			if (flag)
			{
				cacheEntry.CloseChannel();
				return;
			}
			// Set before StartIoThread, so an OnConnected arriving on the IO thread finds this
			// entry current.
			this.currentEntry = cacheEntry;
			cacheEntry.StartIoThread();
		}

		private void RemoveEntry(LoadableCache<q, v>.CacheEntry entry)
		{
			LoadableCache<q, v> obj = this;
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				if (this.closed)
				{
					// After Close the list is null, so removal is skipped.
					return;
				}
				this.entries.Remove(entry);
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}

		public void Close()
		{
			LoadableCache<q, v>.CacheEntry[] array = null;
			LoadableCache<q, v>.CacheSentinel cacheSentinel = null;
			LoadableCache<q, v> obj = this;
			bool flag = false;
			try
			{
				Monitor.Enter(obj, ref flag);
				if (this.closed)
				{
					return;
				}
				this.closed = true;
				if (this.entries != null)
				{
					// Snapshot the list, then null it, so the channels are closed after the lock
					// is released.
					array = this.entries.ToArray();
				}
				this.entries = null;
				cacheSentinel = this.sentinel;
				this.sentinel = null;
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
			if (array != null)
			{
				LoadableCache<q, v>.CacheEntry[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					LoadableCache<q, v>.CacheEntry cacheEntry = array2[i];
					cacheEntry.CloseChannel();
				}
			}
			if (cacheSentinel != null)
			{
				cacheSentinel.CloseChannel();
			}
			// A new delegate over the same method and target compares equal to the one registered
			// in the constructor.
			CleanupRegistry.CleanupActions.Unregister(new VELTELIX.Base.Action(this.OnCleanup));
		}

		/// <summary>
		/// Ignores payloads by default; subclasses override it to act on entry data.
		/// </summary>
		protected virtual void OnEntryUpdated(object sender, object payload)
		{
		}
	}
}

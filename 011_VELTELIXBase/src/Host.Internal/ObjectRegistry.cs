/*
 * Maps integer ids, which are also passed as IntPtr handles, to objects so they can be found again
 * later. Each entry records a target and an owner. Register hands out increasing ids under a lock
 * on the ObjectRegistry type, Lookup finds or removes one entry, and UnregisterOwner drops every
 * entry of an owner at once. RegistryHandle serves as such an owner: after Close it refuses new
 * registrations and its entries are gone. A dump callback added in the static constructor lists
 * the live entries.
 */
using System;
using System.Collections.Generic;

namespace Host.Internal
{
	internal class ObjectRegistry
	{

		private class RegistryEntry : Dumpable
		{
			public int Id;
			public object Target;
			public object Owner;

			void Dumpable.DumpTo(IndentedWriter writer)
			{
				writer.WriteLine();

				writer.Indent();

				writer.Dump(this.Owner);

				writer.Dump(this.Target);

				writer.Unindent();
			}
		}

		/// <summary>
		/// Incremented before use, so the first id is 2 and 0 is never issued.
		/// </summary>
		private static int nextId = 1;
		private static Dictionary<int, RegistryEntry> entries = new Dictionary<int, RegistryEntry>();
		static ObjectRegistry()
		{
			// Runs once, on first use of the class, so the dump callback is added a single time.
			VELTELIX.Base.Runtime.AddDumpCallback(new VELTELIX.Base.Runtime.DumpCallback(DumpHolder.Instance.DumpTo));
		}

		public static int Register(object target, object owner)
		{
  			Type lockObject = typeof(ObjectRegistry);
  			bool lockTaken = false;
  			try
  			{
  				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
  				int id = System.Threading.Interlocked.Increment(ref nextId);

				RegistryEntry entry = new RegistryEntry()
				{
					Id = id,
					Target = target,
					Owner = owner
				};
				entries[id] = entry;

				return id;
			}
  			finally
  			{
  				if (lockTaken)
  					System.Threading.Monitor.Exit(lockObject);
  			}
		}

		public static IntPtr RegisterHandle(object target, object owner)
		{
			return new IntPtr(Register(target, owner));
		}

		public static object Lookup(int id, bool remove)
		{
  			Type lockObject = typeof(ObjectRegistry);
  			bool lockTaken = false;
  			try
  			{
  				System.Threading.Monitor.Enter(lockObject, ref lockTaken);

				// Unknown ids give null, which callers cannot tell apart from a registered null
				// target.
				if (entries.ContainsKey(id))
				{
					RegistryEntry entry = entries[id];
					if (remove)
						entries.Remove(id);
					return entry.Target;
				}
				return null;
			}
  			finally
  			{
  				if (lockTaken)
  					System.Threading.Monitor.Exit(lockObject);
  			}
		}

		public static object Peek(int id)
		{
			return Lookup(id, false);
		}

		public static object Release(int id)
		{
			return Lookup(id, true);
		}

		public static object ReleaseHandle(IntPtr handle)
		{
			return Release(handle.ToInt32());
		}

		public static void UnregisterOwner(object owner)
		{
  			Type lockObject = typeof(ObjectRegistry);
  			bool lockTaken = false;
  			try
  			{
  				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				// Ids are gathered first because removing from the dictionary while enumerating
				// its values would throw.
				List<int> ids = new List<int>();
				foreach (RegistryEntry entry in entries.Values)
				{
					if (entry.Owner == owner)
						ids.Add(entry.Id);
				}
				foreach (int id in ids)
				{
					entries.Remove(id);
				}
			}
  			finally
  			{
  				if (lockTaken)
  					System.Threading.Monitor.Exit(lockObject);
  			}
		}

		public static object LookupHandle(System.IntPtr handle, bool remove)
		{
			return Lookup(handle.ToInt32(), remove);
		}

		public static object PeekHandle(IntPtr handle)
		{
			return LookupHandle(handle, false);
		}
		[Serializable]
		private sealed class DumpHolder
		{
			public static readonly DumpHolder Instance = new DumpHolder();
			public DumpHolder() { }
			internal void DumpTo(IndentedWriter writer)
			{
  				Type lockObject = typeof(ObjectRegistry);
  				bool lockTaken = false;
  				try
  				{
  					System.Threading.Monitor.Enter(lockObject, ref lockTaken);
					writer.WriteCollection("Temp Objects:", entries.Values);
				}
  				finally
  				{
  					if (lockTaken)
  						System.Threading.Monitor.Exit(lockObject);
  				}
			}
		}
	}

	internal class RegistryHandle
	{
		/// <summary>
		/// Once set, Register returns 0 instead of an id.
		/// </summary>
		private bool closed;

		public int Register(object target)
		{
  			RegistryHandle lockObject = this;
  			bool lockTaken = false;
  			try
  			{
  				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				// Checking and registering under this handle's lock means no entry can be added
				// after Close has removed them; here and in Close, the handle lock is taken before
				// the registry lock.
				if (closed) // closed?
					return 0;
				return ObjectRegistry.Register(target, this);
			}
  			finally
  			{
  				if (lockTaken)
  					System.Threading.Monitor.Exit(lockObject);
  			}
		}

		public void Close()
		{
  			RegistryHandle lockObject = this;
  			bool lockTaken = false;
  			try
  			{
  				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				this.closed = true;
				ObjectRegistry.UnregisterOwner(this);
			}
  			finally
  			{
  				if (lockTaken)
  					System.Threading.Monitor.Exit(lockObject);
  			}
		}

		public void ReleaseHandle(int id)
		{
			// The returned target is discarded; this call only removes the entry.
			ObjectRegistry.Release(id);
		}
	}
}

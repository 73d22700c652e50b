/*
 * Gives each instance an id taken atomically from a shared static counter, so ids are unique and
 * increase from 1.
 */
using System.Threading;
using System.Runtime.CompilerServices;

namespace Host.Internal
{
	internal class InstanceCounter
	{
		private int id;

		private static int lastId;

		public InstanceCounter()
		{
			this.id = Interlocked.Increment(ref InstanceCounter.lastId);
		}

		public int GetId()
		{
			return this.id;
		}

		public override string ToString()
		{
			return this.id.ToString();
		}
	}
}

/*
 * LoadableCache variant whose entries store their values as plain object.
 */
using System;

namespace Host.Internal
{
	internal abstract class ObjectCache<q> : LoadableCache<q, object> where q : struct, IConvertible
	{
		public ObjectCache(string licenseKey) : base(licenseKey)
		{
		}
	}
}

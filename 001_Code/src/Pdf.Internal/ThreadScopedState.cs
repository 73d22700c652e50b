/*
 * Keeps a page number and page total for each thread, created on first use.
 */
using System;

namespace Pdf.Internal
{
	internal class ThreadScopedState
	{
		public static ThreadScopedState Current
		{
			get
			{
				bool flag = ThreadScopedState.current == null;
				if (flag)
				{
					ThreadScopedState.current = new ThreadScopedState();
				}
				return ThreadScopedState.current;
			}
		}

		/// <summary>
		/// ThreadStatic gives each thread its own field, so Current builds one instance per thread.
		/// </summary>
		[ThreadStatic]
		private static ThreadScopedState current;

		public int PageNumber;

		public int PageTotal;
	}
}

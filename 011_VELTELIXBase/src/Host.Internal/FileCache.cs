/*
 * Deletes stale files from registered directories in the background. RegisterDirectory stores one
 * cache per distinct directory, pattern, age and interval in a shared table. A static timer fires
 * every ten seconds, snapshots that table and lets each cache clean its directory once its own
 * interval has passed. A file is stale when the newest of its access, write and creation times is
 * older than maxAge milliseconds, and TouchFile refreshes the access time to keep a file alive.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Host.Internal
{
	// Helps to clean up files automatically
	internal class FileCache
	{
		string directory;
		string pattern;
		string key;
		int interval;

		/// <summary>
		/// MinValue makes the first timer tick after registration clean at once.
		/// </summary>
		DateTime lastRun = DateTime.MinValue;
		int maxAge;

		static int busyCount;
		static Hashtable instances = new Hashtable();
		static Timer timer = new Timer(OnTimer, null, 10 * 1000, 10 * 1000);
		const int DefaultInterval = 60 * 1000;

		// Clean up in time!
		static void OnTimer(object state)
		{
			// Only the caller that raises the counter from 0 to 1 cleans, so overlapping ticks
			// skip instead of running twice; errors are swallowed so the timer keeps firing.
			if (System.Threading.Interlocked.Increment(ref busyCount) == 1)
			{
				try
				{
					CleanupAll();
				}
				catch
				{
				}
			}
			// Runs for every caller, so each increment is balanced.
			System.Threading.Interlocked.Decrement(ref busyCount);
		}

		// Clean for real
		static void CleanupAll()
		{
			// Take snap shot
			FileCache[] caches;
			lock (instances)
			{
				caches = new FileCache[instances.Count];
				// Copying under the lock lets cleanup, which touches the disk, run without holding
				// it, so registration is not blocked meanwhile.
				instances.Values.CopyTo(caches, 0);
			}

			// Get current time
			DateTime now = DateTime.Now;

			// Clean up independently
			foreach (FileCache cache in caches)
			{
				try
				{
					cache.Cleanup(now);
				}
				catch
				{
				}
			}
		}

		// Do the job
		void Cleanup(DateTime now)
		{
			// Too early?
			if (lastRun.AddMilliseconds(this.interval) >= now)
				return;

			// Mark as done
			this.lastRun = now;

			// Start clean
			this.CleanDirectory();
		}

		private FileCache(string directory, string pattern, int maxAge, int interval)
		{
			// The key joins all four settings, so registering the same directory with a different
			// maxAge adds a second cache.
			this.key = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}",
				directory, pattern, maxAge, interval);
			this.directory = directory;
			this.pattern = pattern;
			this.interval = interval;
			this.maxAge = maxAge;
		}

		// Start clean up
		public static void RegisterDirectory(string directory, string pattern, int maxAge, int interval = DefaultInterval)
		{
			FileCache cache = new FileCache(directory, pattern, maxAge, interval);
			lock (instances)
			{
				if (instances.ContainsKey(cache.key)) // already added?
					return;
				instances.Add(cache.key, cache);
			}
		}

		public static void TouchFile(string fileName)
		{
			File.SetLastAccessTime(fileName, DateTime.Now);
		}

		// Do the job
		private void CleanDirectory()
		{
			string[] files = Directory.GetFiles(this.directory, this.pattern);
			// Example: a maxAge of 3600000 puts the cutoff one hour before now.
			DateTime expireTime = DateTime.Now - new TimeSpan(0, 0, 0, 0, this.maxAge);
			foreach (string file in files)
			{
				DateTime lastTime = File.GetLastAccessTime(file);
				DateTime writeTime = File.GetLastWriteTime(file);
				DateTime creationTime = File.GetCreationTime(file);
				if (writeTime > lastTime)
					lastTime = writeTime;
				if (creationTime > lastTime)
					lastTime = creationTime;
				if (lastTime < expireTime) // expired
					File.Delete(file);
			}
		}
	}
}

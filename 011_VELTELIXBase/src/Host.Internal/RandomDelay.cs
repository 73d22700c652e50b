/*
 * Supplies random integers and random-length sleeps. Each thread gets its own Random, seeded from
 * one shared Random, so threads never use the same Random object.
 */
using System;

namespace Host.Internal
{
    public class RandomDelay
    {
        public static int NextBelow(int maxValue)
        {
            if (Host.Internal.RandomDelay.threadRandom == null)
            {
                int seed;
                // The shared seed source is not thread-safe, so seeding happens under its lock,
                // and only on a thread's first call.
                lock (Host.Internal.RandomDelay.seedSource)
                {
                    seed = Host.Internal.RandomDelay.seedSource.Next();
                }
                Host.Internal.RandomDelay.threadRandom = new System.Random(seed);
            }
            return Host.Internal.RandomDelay.threadRandom.Next(maxValue);
        }
        public static void RandomSleep(int maxMilliseconds)
        {
            System.Threading.Thread.Sleep(Host.Internal.RandomDelay.NextBelow(maxMilliseconds));
        }
        private static readonly System.Random seedSource = new System.Random();
        [System.ThreadStatic]
        private static System.Random threadRandom;
    }
}

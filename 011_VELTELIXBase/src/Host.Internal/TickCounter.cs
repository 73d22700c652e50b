/*
 * Captures Environment.TickCount when constructed; subtracting two counters gives the later minus
 * the earlier in milliseconds, and GetElapsed subtracts this counter from a fresh one.
 */
using System;

namespace Host.Internal {
    internal class TickCounter {
        private int ticks;

        public TickCounter() {
            ticks = Environment.TickCount;
        }

        public static implicit operator int(TickCounter tc) {
            return tc.ticks;
        }

        public static int operator - (TickCounter tc1, TickCounter tc2) {
            return Difference(tc2.ticks, tc1.ticks);
        }

        public int GetElapsed() {
            return new TickCounter() - this;
        }

        /// <summary>
        /// Returns ti2 minus ti1 computed in long, with a separate branch when ti2 is smaller.
        /// </summary>
        private static int Difference(int ti1, int ti2) {
            long num = 0L;
            long num2 = ti2;

            if (num2 < ti1) {
                num = num2 + 68719476751L - ti1;
            } else {
                num = num2 - ti1;
            }

            return (int)num;
        }
    }
}

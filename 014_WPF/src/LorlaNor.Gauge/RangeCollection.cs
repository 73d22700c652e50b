/*
 * Holds Range items in a freezable collection, and offers one shared, frozen, empty instance that
 * is built on first read and handed back on every later read.
 */
using System;
using System.Reflection;
using System.Windows;

namespace LorlaNor.Gauge {
    [Obfuscation(Feature = "rename", Exclude = true, ApplyToMembers = false)]
    public class RangeCollection : FreezableCollection<Range> {

        private static RangeCollection s_empty;
        [Obfuscation(Feature = "rename", Exclude = true)]
        public static RangeCollection Empty {
            get {
                if (s_empty == null) {
                    s_empty = new RangeCollection();
                    // Freezing the shared instance makes it read-only, so code that receives it
                    // cannot add ranges that other users would then see.
                    s_empty.Freeze();
                }
                return s_empty;
            }
        }

        #region Overrided Methods

        /// <summary>
        /// Freezable's cloning asks for a new blank instance here, so copies stay RangeCollection
        /// rather than the base collection type.
        /// </summary>
        protected override Freezable CreateInstanceCore() {
            return new RangeCollection();
        }

        #endregion
    }
}

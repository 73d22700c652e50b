/*
 * Holds a size and a bounding rectangle as one layout record, with a copy constructor and a
 * tolerant equality check.
 */
using System.Reflection;
using System.Windows;

namespace Controls.Internal
{
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class LayoutSnapshot
    {
        public LayoutSnapshot(LayoutSnapshot other)
            : this(other.Size, other.Bounds)
        {
        }
        public LayoutSnapshot(System.Windows.Size size, System.Windows.Rect bounds)
        {
            this.size = size;
            this.bounds = bounds;
        }
        public bool IsEquivalentTo(LayoutSnapshot other)
        {
            // Null never matches. Both fields go through DoubleComparer.AreClose, and the
            // non-short-circuit & evaluates both comparisons.
            return other != null && (DoubleComparer.AreClose(this.Size, other.Size) & DoubleComparer.AreClose(this.Bounds, other.Bounds));
        }
        public System.Windows.Size Size
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }
        /// <summary>
        /// Only Rect.Empty counts as missing bounds. A rectangle at the origin with zero size still
        /// has bounds.
        /// </summary>
        public bool HasBounds
        {
            get
            {
                return this.Bounds != Rect.Empty;
            }
        }
        public System.Windows.Rect Bounds
        {
            get
            {
                return this.bounds;
            }
            set
            {
                this.bounds = value;
            }
        }
        private System.Windows.Size size;
        private System.Windows.Rect bounds;
    }
}

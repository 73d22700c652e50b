/*
 * An integer rectangle stored as its four edges, not as a size.
 */
namespace Controls.Internal {
    internal struct IntRect {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}

using System.Drawing;

namespace Pdf.Internal
{
    /// <summary>
    /// A rectangle of a box's content as the engine reports it (one per line or column fragment), kept as
    /// edges so that it can be shifted vertically in place.
    /// </summary>
    internal struct ColumnKey
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public ColumnKey(int x, int y, int width, int height)
        {
            left = x;
            top = y;
            right = x + width;
            bottom = y + height;
        }

        public int Left { get { return left; } }

        public int Top { get { return top; } }

        public int Right { get { return right; } }

        public int Bottom { get { return bottom; } }

        public static bool operator ==(ColumnKey a, ColumnKey b)
        {
            return a.left == b.left && a.top == b.top && a.right == b.right && a.bottom == b.bottom;
        }

        public static bool operator !=(ColumnKey a, ColumnKey b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ColumnKey && this == (ColumnKey)obj;
        }

        public override int GetHashCode()
        {
            return left ^ (top << 8) ^ (right << 16) ^ (bottom << 24);
        }

        public static explicit operator ColumnKey(Rectangle rect)
        {
            return new ColumnKey(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static explicit operator Rectangle(ColumnKey key)
        {
            return Rectangle.FromLTRB(key.left, key.top, key.right, key.bottom);
        }
    }
}

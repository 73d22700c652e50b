using System.Drawing;

namespace Pdf.Internal
{
    /// <summary>
    /// A rectangle of a box's content as the engine reports it (one per line or column fragment), kept as
    /// edges so that it can be shifted vertically in place.
    /// </summary>
    internal struct ColumnKey
    {
        public int lxer;
        public int lxes;
        public int lxet;
        public int lxeu;

        public ColumnKey(int x, int y, int width, int height)
        {
            lxer = x;
            lxes = y;
            lxet = x + width;
            lxeu = y + height;
        }

        public int Left { get { return lxer; } }

        public int Top { get { return lxes; } }

        public int Right { get { return lxet; } }

        public int Bottom { get { return lxeu; } }

        public static bool operator ==(ColumnKey a, ColumnKey b)
        {
            return a.lxer == b.lxer && a.lxes == b.lxes && a.lxet == b.lxet && a.lxeu == b.lxeu;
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
            return lxer ^ (lxes << 8) ^ (lxet << 16) ^ (lxeu << 24);
        }

        public static explicit operator ColumnKey(Rectangle rect)
        {
            return new ColumnKey(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static explicit operator Rectangle(ColumnKey key)
        {
            return Rectangle.FromLTRB(key.lxer, key.lxes, key.lxet, key.lxeu);
        }
    }
}

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace App.Internal
{
    /// <summary>Colour table of an 8-bit indexed image; index 0 of a GIF-style palette may be transparent.</summary>
    internal class IndexedPalette
    {
        private readonly ArrayList colors = new ArrayList();

        public IndexedPalette(ColorPalette palette) : this(palette.Entries)
        {
        }

        public IndexedPalette(Color[] entries)
        {
            foreach (Color color in entries)
                colors.Add(color);
        }

        public int Count
        {
            get { return colors.Count; }
        }

        public Color[] Entries
        {
            get { return (Color[])colors.ToArray(typeof(Color)); }
        }

        /// <summary>Appends the colours of another palette (its indices are then offset by the old Count).</summary>
        public void Merge(ColorPalette palette)
        {
            foreach (Color color in palette.Entries)
                colors.Add(color);
        }

        public static bool HasTransparency(ColorPalette palette)
        {
            foreach (Color color in palette.Entries)
                if (color.A == 0)
                    return true;
            return false;
        }
    }

    /// <summary>An 8-bit indexed bitmap: pixels are indices into an <see cref="IndexedPalette"/>; saved as GIF.</summary>
    internal class IndexedBitmap
    {
        private readonly int width;
        private readonly int height;
        private readonly byte[] pixels;
        private readonly IndexedPalette palette;

        public IndexedBitmap(int width, int height, IndexedPalette palette)
        {
            this.width = width;
            this.height = height;
            this.palette = palette;
            pixels = new byte[width * height];
        }

        /// <summary>Reads an indexed image (GIF); other images are reduced to their first 256 colours.</summary>
        public IndexedBitmap(Bitmap image)
            : this(image.Width, image.Height, new IndexedPalette(image.Palette.Entries.Length > 0 ? image.Palette.Entries : new Color[0]))
        {
            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                try
                {
                    for (int y = 0; y < height; y++)
                        Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * width, width);
                }
                finally
                {
                    image.UnlockBits(data);
                }
                return;
            }
            Hashtable indices = new Hashtable();
            ArrayList colors = new ArrayList(palette.Entries);
            for (int i = 0; i < colors.Count; i++)
                indices[((Color)colors[i]).ToArgb()] = i;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int argb = image.GetPixel(x, y).ToArgb();
                    object index = indices[argb];
                    if (index == null)
                    {
                        index = colors.Count < 256 ? colors.Add(Color.FromArgb(argb)) : 0;
                        indices[argb] = index;
                    }
                    pixels[y * width + x] = (byte)(int)index;
                }
            }
            this.palette = new IndexedPalette((Color[])colors.ToArray(typeof(Color)));
        }

        public IndexedPalette Palette
        {
            get { return palette; }
        }

        public void SetPixel(int x, int y, int index)
        {
            pixels[y * width + x] = (byte)index;
        }

        public static void Copy(IndexedBitmap source, Rectangle sourceRect, IndexedBitmap target)
        {
            Copy(source, sourceRect, target, Point.Empty, 0);
        }

        /// <summary>Copies a rectangle to a point of the target, adding <paramref name="indexOffset"/> to the indices; transparent pixels (index 0) are skipped when an offset is given.</summary>
        public static void Copy(IndexedBitmap source, Rectangle sourceRect, IndexedBitmap target, Point targetPoint, int indexOffset)
        {
            for (int y = 0; y < sourceRect.Height; y++)
            {
                int sy = sourceRect.Y + y, ty = targetPoint.Y + y;
                if (sy < 0 || sy >= source.height || ty < 0 || ty >= target.height)
                    continue;
                for (int x = 0; x < sourceRect.Width; x++)
                {
                    int sx = sourceRect.X + x, tx = targetPoint.X + x;
                    if (sx < 0 || sx >= source.width || tx < 0 || tx >= target.width)
                        continue;
                    int index = source.pixels[sy * source.width + sx];
                    if (indexOffset > 0 && source.palette.Entries[index].A == 0)
                        continue;
                    target.pixels[ty * target.width + tx] = (byte)(index + indexOffset);
                }
            }
        }

        /// <summary>Writes the image as GIF.</summary>
        public void Save(Stream stream)
        {
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed))
            {
                ColorPalette target = bitmap.Palette;
                Color[] entries = palette.Entries;
                for (int i = 0; i < target.Entries.Length && i < entries.Length; i++)
                    target.Entries[i] = entries[i];
                bitmap.Palette = target;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                try
                {
                    for (int y = 0; y < height; y++)
                        Marshal.Copy(pixels, y * width, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), width);
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
                bitmap.Save(stream, ImageFormat.Gif);
            }
        }
    }
}

/*
 * Keeps a BitmapHeader and a pixel array whose rows are stored bottom-up and padded to four bytes,
 * and works on those bytes directly. The constructor expands the two run-length kinds cwhx and
 * cwhy through the nested RleBitmapDecoder, so later code sees plain rows. FromBitmapBytes lets
 * System.Drawing decode header and pixel bytes, then copies the result out as 32-bit ARGB. Crop
 * and ApplyMask rewrite the array in place. The CreateBitmapStream overloads, WriteColor and
 * PatchFileSize assemble file bytes in a MemoryStream. ReplacePixels, EncodeBitmap and LoadBitmap
 * work on System.Drawing bitmaps.
 */
namespace Host.Internal
{
    using System;
    using System.Text;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Globalization;
    using System.IO;
    using VELTELIX.Base;
    internal class PixelImage
    {
        /// <summary>
        /// Crop updates jrra and jrrb here, so the header keeps matching the current pixel array.
        /// </summary>
        private BitmapHeader header;
        private byte[] pixels;
        /// <summary>
        /// Keeps data as is for cwhw. Decodes it with 8-bit runs for cwhx and 4-bit runs for cwhy,
        /// and throws for cwia and cwib. Any other compression value also keeps data unchanged,
        /// because the switch has no default.
        /// </summary>
        public PixelImage(BitmapHeader bitmapHeader, byte[] data)
        {
            this.header = bitmapHeader;
            this.pixels = data;
            if ((bitmapHeader.jrre == Compression.cwhw))
            {
                return;
            }
            System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
            switch (bitmapHeader.jrre)
            {
                case Compression.cwhx:
                    this.pixels = DecodeRle(stream, true);
                    return;
                case Compression.cwhy:
                    this.pixels = DecodeRle(stream, false);
                    return;
                case Compression.cwia:
                case Compression.cwib:
                    throw new System.Exception("bit fields not supported.");
            }
        }
        public BitmapHeader Header
        {
            get
            {
                return this.header;
            }
        }
        public byte[] Pixels
        {
            get
            {
                return this.pixels;
            }
        }
        /// <summary>
        /// Clamps the rectangle into the image, copies it row by row into a new array with aligned
        /// rows, then replaces pixels and sets jrra and jrrb. x and y are clamped first, then width
        /// and height are raised to at least 1 and shrunk to fit, so the result is never empty. For
        /// a 10-wide image, x=12 with width=5 becomes x=9 with width=1.
        /// </summary>
        public void Crop(int x, int y, int width, int height)
        {
            int right;
            int targetStride;
            int sourceStride;
            byte[] result;
            if ((x < 0))
            {
                x = 0;
            }
            if ((x >= this.header.jrra))
            {
                x = (this.header.jrra - 1);
            }
            if ((y < 0))
            {
                y = 0;
            }
            if ((y >= this.header.jrrb))
            {
                y = (this.header.jrrb - 1);
            }
            if ((width < 1))
            {
                width = 1;
            }
            if ((height < 1))
            {
                height = 1;
            }
            if (((x + width) > this.header.jrra))
            {
                width = (this.header.jrra - x);
            }
            if (((y + height) > this.header.jrrb))
            {
                height = (this.header.jrrb - y);
            }
            // right is exclusive: the first column past the crop.
            right = (x + width);
            targetStride = GetStride(width, this.header.jrrd);
            sourceStride = GetStride(this.header.jrra, this.header.jrrd);
            result = new byte[(targetStride * height)];
            for (int row = 0; (row < height); row++)
            {
                // Rows are stored bottom-up. So crop row 0, the top row, goes to the last target
                // row and is read from source row jrrb - y - 1.
                int targetOffset = ((height - row - 1) * targetStride);
                int sourceOffset = ((this.header.jrrb - y - row - 1) * sourceStride);
                int startByte = 0;
                int startBit = 0;
                int endByte = 0;
                int endBit = 0;
                int bitCount;
                int byteCount;
                int remainingBits;
                // Turns columns x and right into a byte index plus a bit offset inside that byte.
                // Depths below 8 take pixels from the high bits down, and byte-sized depths leave
                // the bit offsets at zero. Depths not listed never get here, because GetStride
                // above throws for them. At 4 bits, x=3 gives startByte 1 and startBit 4, and
                // right=6 gives endByte 3 and endBit 0.
                switch (this.header.jrrd)
                {
                    case 1:
                        startByte = (x / 8);
                        startBit = (x % 8);
                        endByte = (right / 8);
                        endBit = (right % 8);
                        break;
                    case 2:
                        startByte = (x / 4);
                        startBit = ((x % 4) * 2);
                        endByte = (right / 4);
                        endBit = ((right % 4) * 2);
                        break;
                    case 4:
                        startByte = (x / 2);
                        startBit = ((x % 2) * 4);
                        endByte = (right / 2);
                        endBit = ((right % 2) * 4);
                        break;
                    case 8:
                        startByte = x;
                        endByte = right;
                        break;
                    case 16:
                        startByte = (x * 2);
                        endByte = (right * 2);
                        break;
                    case 24:
                        startByte = (x * 3);
                        endByte = (right * 3);
                        break;
                    case 32:
                        startByte = (x * 4);
                        endByte = (right * 4);
                        break;
                }
                // Number of bits to copy for this row. With the 4-bit example it is 24 + 0 - 8 - 4
                // = 12, so byteCount is 1 and 4 bits are left over.
                bitCount = (((endByte * 8) + endBit) - (startByte * 8) - startBit);
                byteCount = (bitCount / 8);
                sourceOffset = (sourceOffset + startByte);
                for (int index = 0; (index < byteCount); index++)
                {
                    byte current = this.pixels[(sourceOffset + index)];
                    // When the run starts partway into a byte, each output byte is joined from the
                    // low bits of the current byte and the high bits of the next. The crop then
                    // starts at bit 7 of the target row.
                    if ((startBit > 0))
                    {
                        byte next = this.pixels[(sourceOffset + index + 1)];
                        current = ((byte)(((byte)(current << startBit)) | ((byte)(next >> (8 - startBit)))));
                    }
                    result[(targetOffset + index)] = current;
                }
                // Leftover bits come from one more source byte. The left shift by startBit drops
                // earlier pixels, and the right-then-left shift keeps only the top remainingBits
                // bits and zeroes the rest.
                remainingBits = (bitCount % 8);
                if ((remainingBits > 0))
                {
                    byte last = this.pixels[(sourceOffset + byteCount)];
                    last = ((byte)(last << startBit));
                    last = ((byte)(last >> (8 - remainingBits)));
                    last = ((byte)(last << (8 - remainingBits)));
                    result[(targetOffset + byteCount)] = last;
                }
            }
            // The header changes only after the loop, because the source offsets and sourceStride
            // were computed from the old jrra and jrrb.
            this.pixels = result;
            this.header.jrra = width;
            this.header.jrrb = height;
        }
        /// <summary>
        /// Rounds up to a multiple of four: 5 becomes 8, and 8 stays 8.
        /// </summary>
        private static int AlignToFourBytes(int size)
        {
            return ((((size + 3) / 4) * 4));
        }
        /// <summary>
        /// Bytes per row: pixels are packed into whole bytes at the given depth, then padded to a
        /// multiple of four. At 32 bits the row is already a multiple of four. Width 10 at 4 bits
        /// needs (10+1)/2 = 5 bytes, padded to 8. Any depth other than 1, 2, 4, 8, 16, 24 or 32
        /// throws.
        /// </summary>
        private static int GetStride(int width, int bitsPerPixel)
        {
            switch (bitsPerPixel)
            {
                case 1:
                    return AlignToFourBytes(((width + 7) / 8));
                case 2:
                    return AlignToFourBytes(((width + 3) / 4));
                case 4:
                    return AlignToFourBytes(((width + 1) / 2));
                case 8:
                    return AlignToFourBytes(width);
                case 16:
                    return AlignToFourBytes((width * 2));
                case 24:
                    return AlignToFourBytes((width * 3));
                case 32:
                    return (width * 4);
                default:
                    throw new System.Exception("not supported bit format");
            }
        }
        /// <summary>
        /// Reads byte pairs. A nonzero first byte is a count of repeats of the second byte. A zero
        /// first byte makes the second byte an escape code: 0 ends the line, 1 ends the image, 2
        /// reads a column and row skip, and a larger value is a count of literal pixels that
        /// follow. Running out of bytes, even in the middle of a pair, just stops decoding, and
        /// pixels never written stay zero.
        /// </summary>
        private byte[] DecodeRle(System.IO.MemoryStream stream, bool eightBit)
        {
            RleBitmapDecoder decoder = new RleBitmapDecoder(this.header.jrra, this.header.jrrb, eightBit);
            while (true)
            {
                int first = stream.ReadByte();
                int second;
                byte count;
                byte value;
                if ((first < 0))
                {
                    break;
                }
                second = stream.ReadByte();
                if ((second < 0))
                {
                    break;
                }
                count = ((byte)(first));
                value = ((byte)(second));
                if ((count > 0))
                {
                    decoder.WriteRun(count, value);
                    continue;
                }
                if ((value == 0))
                {
                    decoder.EndLine();
                    continue;
                }
                if ((value == 1))
                {
                    break;
                }
                if ((value == 2))
                {
                    byte dx = ((byte)(stream.ReadByte()));
                    byte dy = ((byte)(stream.ReadByte()));
                    decoder.Skip(dx, dy);
                }
                else
                {
                    decoder.WriteRunFromStream(value, stream);
                }
            }
            return decoder.Data;
        }
        /// <summary>
        /// Writes a BitmapFileHeader whose krxv is its own marshalled size and whose kryb is krxv
        /// plus headerSize. kryb is thus the byte position right after a headerSize-byte header
        /// written next. Nothing is written yet at the spot PatchFileSize later fills.
        /// </summary>
        public static System.IO.MemoryStream CreateBitmapStream(int headerSize)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            BitmapFileHeader fileHeader = new BitmapFileHeader();
            fileHeader.krxv = System.Runtime.InteropServices.Marshal.SizeOf(typeof(BitmapFileHeader));
            fileHeader.krxu = 19778;
            fileHeader.kryb = ((fileHeader.krxv + headerSize));
            byte[] bytes = MarshalHelper.StructToBytes(fileHeader);
            stream.Write(bytes, 0, bytes.Length);
            return stream;
        }
        /// <summary>
        /// Writes the current stream length as four bytes at offset 2, so call it after everything
        /// else is written. The stream is left positioned at offset 6.
        /// </summary>
        public static void PatchFileSize(System.IO.MemoryStream stream)
        {
            int length = (int)(stream.Length);
            byte[] bytes = System.BitConverter.GetBytes(length);
            stream.Seek(2, System.IO.SeekOrigin.Begin);
            stream.Write(bytes, 0, 4);
        }
        /// <summary>
        /// Writes the file header, the header bytes and the pixels in that order. The stream is
        /// left at its end, so callers must seek to the start before reading.
        /// </summary>
        public static System.IO.MemoryStream CreateBitmapStream(byte[] headerBytes, byte[] pixelBytes)
        {
            System.IO.MemoryStream stream;
            stream = CreateBitmapStream(headerBytes.Length);
            stream.Write(headerBytes, 0, headerBytes.Length);
            stream.Write(pixelBytes, 0, pixelBytes.Length);
            return stream;
        }
        /// <summary>
        /// The header's byte length, and so the kryb value, comes from the struct's marshalled
        /// layout.
        /// </summary>
        public static System.IO.MemoryStream CreateBitmapStream(BitmapHeader bitmapHeader, byte[] pixelBytes)
        {
            byte[] headerBytes;
            headerBytes = MarshalHelper.StructToBytes(bitmapHeader);
            return CreateBitmapStream(headerBytes, pixelBytes);
        }
        /// <summary>
        /// Appends one ColorRecord built from color, in its marshalled byte layout, at the current
        /// stream position.
        /// </summary>
        public static void WriteColor(System.IO.MemoryStream stream, System.Drawing.Color color)
        {
            ColorRecord record = new ColorRecord(color);
            byte[] bytes = MarshalHelper.StructToBytes(record);
            stream.Write(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Wraps the bytes as an in-memory file, so System.Drawing can decode any format it
        /// supports. It then copies the result out as 32-bit ARGB with a new header marked cwhw,
        /// which the constructor keeps without decoding.
        /// </summary>
        public static PixelImage FromBitmapBytes(byte[] headerBytes, byte[] pixelBytes)
        {
            System.Drawing.Imaging.BitmapData data = null;
            System.IO.MemoryStream stream = CreateBitmapStream(headerBytes.Length);
            stream.Write(headerBytes, 0, headerBytes.Length);
            stream.Write(pixelBytes, 0, pixelBytes.Length);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            System.Drawing.Bitmap bitmap = LoadBitmap(stream);
            try
            {
                Rectangle bounds = new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size);
                data = bitmap.LockBits(bounds, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                BitmapHeader bitmapHeader = new BitmapHeader();
                bitmapHeader.jrqz = ((uint)(System.Runtime.InteropServices.Marshal.SizeOf(typeof(BitmapHeader))));
                bitmapHeader.jrra = data.Width;
                bitmapHeader.jrrb = data.Height;
                bitmapHeader.jrrc = 1;
                bitmapHeader.jrrd = 32;
                bitmapHeader.jrre = Compression.cwhw;
                int rowSize = System.Math.Abs(data.Stride);
                int totalSize = (rowSize * data.Height);
                pixelBytes = new byte[totalSize];
                // Scan0 plus Stride times row addresses displayed row number row, counted from the
                // top, whatever the sign of Stride. Each row is written to the mirrored position
                // to get the bottom-up order this class uses.
                for (int row = 0; (row < data.Height); row++)
                {
                    IntPtr source = MarshalHelper.OffsetPointer(data.Scan0, (data.Stride * row));
                    int targetOffset = ((data.Height - row - 1) * rowSize);
                    System.Runtime.InteropServices.Marshal.Copy(source, pixelBytes, targetOffset, rowSize);
                }
                return new PixelImage(bitmapHeader, pixelBytes);
            }
            finally
            {
                // Unlocking and disposing run even if the copy throws. data is null only when
                // LockBits itself failed.
                if ((data != null))
                {
                    bitmap.UnlockBits(data);
                }
                bitmap.Dispose();
                stream.Dispose();
            }
        }
        /// <summary>
        /// Sets each pixel's alpha byte from a 1-bit mask of the same size: a set bit gives 255 and
        /// a clear bit gives 0. The method does nothing unless the sizes match, this image is
        /// 32-bit, the mask is 1-bit and both offsets are zero.
        /// </summary>
        public void ApplyMask(PixelImage mask, int offsetX, int offsetY)
        {
            if ((mask.header.jrra != this.header.jrra))
            {
                return;
            }
            if ((mask.header.jrrb != this.header.jrrb))
            {
                return;
            }
            if ((this.header.jrrd != 32))
            {
                return;
            }
            if ((mask.header.jrrd != 1))
            {
                return;
            }
            if ((offsetX != 0))
            {
                return;
            }
            if ((offsetY != 0))
            {
                return;
            }
            int maskStride = GetStride(this.header.jrra, 1);
            for (int row = 0; (row < this.header.jrrb); row++)
            {
                // At 32 bits GetStride adds no padding, so a row starts at jrra * 4 * row. Both
                // arrays are bottom-up, so the same row index refers to the same image row.
                int rowOffset = (this.header.jrra * 4 * row);
                for (int column = 0; (column < maskStride); column++)
                {
                    byte bits = mask.pixels[((row * maskStride) + column)];
                    int pixel = (column * 8);
                    // count stops at the image width, so padding bits and bytes in the mask are
                    // never applied. For width 10, maskStride is 4. Column 1 covers only pixels 8
                    // and 9, and columns 2 and 3 get a negative count and write nothing.
                    int count = (this.header.jrra - pixel);
                    count = System.Math.Min(count, 8);
                    // Bits are taken from the high end, leftmost pixel first, by shifting bits
                    // left after each test. Offset 3 inside each four-byte pixel receives the
                    // alpha value.
                    for (int bit = 0; (bit < count); bit++)
                    {
                        byte alpha = 0;
                        if (((bits & 128)
                                    != 0))
                        {
                            alpha = 255;
                        }
                        this.pixels[(rowOffset + (pixel * 4) + 3)] = alpha;
                        bits = ((byte)(bits << 1));
                        pixel++;
                    }
                }
            }
        }
        /// <summary>
        /// Returns a 32-bit ARGB copy of a 32-bit RGB bitmap filled from caller-supplied bottom-up
        /// bytes, so any alpha values in data take effect. Returns the input bitmap itself if it is
        /// empty, has another pixel format, or if the locked stride is not width * 4. data should
        /// hold at least width * 4 * height bytes.
        /// </summary>
        public static System.Drawing.Bitmap ReplacePixels(System.Drawing.Bitmap bitmap, byte[] data)
        {
            int width;
            int height;
            System.Drawing.Bitmap result;
            System.Drawing.Imaging.BitmapData bitmapData;
            IntPtr target;
            int rowStep;
            int stride;
            int rowSize;
            int offset;
            if ((bitmap.Width == 0))
            {
                return bitmap;
            }
            if ((bitmap.Height == 0))
            {
                return bitmap;
            }
            if ((bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            {
                return bitmap;
            }
            width = bitmap.Width;
            height = bitmap.Height;
            result = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            bitmapData = result.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                target = bitmapData.Scan0;
                rowStep = (-width * 4);
                stride = bitmapData.Stride;
                rowSize = System.Math.Abs(stride);
                if ((rowSize != System.Math.Abs(rowStep)))
                {
                    return bitmap;
                }
                // Copying starts at the last row of data and steps back one row each time, turning
                // bottom-up input into top-down output. Width 2, height 3 and 24 bytes read from
                // offsets 16, 8 and 0.
                offset = (data.Length + rowStep);
                for (int row = 0; (row < height); row++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data, offset, target, rowSize);
                    target = MarshalHelper.OffsetPointer(target, stride);
                    offset = (offset + rowStep);
                }
            }
            finally
            {
                if ((bitmapData != null))
                {
                    result.UnlockBits(bitmapData);
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a string key from two Fnv1aHash values written as invariant-culture numbers and
        /// joined with no separator. The first hash covers the bitmap's width, height, pixel format
        /// and palette (flags, then A, R, G, B for each entry); the second covers data. A null
        /// bitmap hashes an empty array, so only data changes the key.
        /// </summary>
        public static string EncodeBitmap(System.Drawing.Bitmap bitmap, byte[] data)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            if ((bitmap != null))
            {
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
                writer.Write(bitmap.Width);
                writer.Write(bitmap.Height);
                writer.Write(((int)(bitmap.PixelFormat)));
                System.Drawing.Imaging.ColorPalette palette = bitmap.Palette;
                if ((palette != null))
                {
                    writer.Write(palette.Flags);
                    for (int index = 0; (index < palette.Entries.Length); index++)
                    {
                        System.Drawing.Color color = palette.Entries[index];
                        writer.Write(color.A);
                        writer.Write(color.R);
                        writer.Write(color.G);
                        writer.Write(color.B);
                    }
                }
                stream.Flush();
            }
            byte[] bytes = stream.ToArray();
            string result = Fnv1aHash.ComputeHash(bytes).ToString(System.Globalization.CultureInfo.InvariantCulture);
            result = (result + Fnv1aHash.ComputeHash(data).ToString(System.Globalization.CultureInfo.InvariantCulture));
            return result;
        }
        /// <summary>
        /// Stores the stream in Tag and leaves it open, because a System.Drawing bitmap made from a
        /// stream needs that stream for as long as the bitmap lives. Closing the stream is left to
        /// the caller, as FromBitmapBytes does after disposing the bitmap.
        /// </summary>
        public static System.Drawing.Bitmap LoadBitmap(System.IO.Stream stream)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream);
            bitmap.Tag = stream;
            return bitmap;
        }
        /// <summary>
        /// Write cursor (x, y) moving through a zero-filled buffer of stride * height bytes. Lines
        /// are stored in decoding order, with the first line at offset 0.
        /// </summary>
        private class RleBitmapDecoder
        {
            private int width;
            private int height;
            private bool eightBit;
            private int stride;
            private byte[] data;
            private int x;
            private int y;
            public RleBitmapDecoder(int width, int height, bool eightBit)
            {
                this.width = width;
                this.height = height;
                this.eightBit = eightBit;
                // Rows are sized for 8 bits per pixel in 8-bit mode and 4 bits otherwise, padded
                // to four bytes.
                this.stride = PixelImage.GetStride(width, (eightBit != false) ? 8 : 4);
                this.data = new byte[this.stride * this.height];
            }
            public byte[] Data
            {
                get
                {
                    return this.data;
                }
            }
            /// <summary>
            /// In 4-bit mode value holds two pixels and index alternates between them. Count 5 with
            /// value 0xAB writes A, B, A, B, A.
            /// </summary>
            public void WriteRun(byte count, byte value)
            {
                for (int index = 0; (index < count); index++)
                {
                    if (this.eightBit)
                    {
                        WritePixel(value);
                    }
                    else
                    {
                        WritePixel(value, index);
                    }
                }
            }
            /// <summary>
            /// Reads count literal pixels, then skips one pad byte if an odd number of bytes was
            /// read, so the stream stays on an even boundary. 8-bit mode reads count bytes, and
            /// 4-bit mode reads (count + 1) / 2 bytes. A 4-bit count of 5 reads 3 bytes, so one pad
            /// byte is skipped.
            /// </summary>
            public void WriteRunFromStream(byte count, System.IO.MemoryStream stream)
            {
                int index;
                if (this.eightBit)
                {
                    for (index = 0; (index < count); index++)
                    {
                        byte pixel = ((byte)(stream.ReadByte()));
                        WritePixel(pixel);
                    }
                    if (((count % 2) != 0))
                    {
                        stream.ReadByte();
                    }
                    return;
                }
                byte value = 0;
                for (int position = 0; (position < count); position++)
                {
                    if (((position % 2) == 0))
                    {
                        value = ((byte)(stream.ReadByte()));
                    }
                    WritePixel(value, position);
                }
                if (((((count + 1) / 2) % 2) != 0))
                {
                    stream.ReadByte();
                }
            }
            /// <summary>
            /// Moves to column 0 of the next line however much of the current line was written.
            /// Pixels not written stay zero.
            /// </summary>
            public void EndLine()
            {
                this.x = 0;
                this.y++;
            }
            /// <summary>
            /// Advances the cursor and carries any overflow past width into extra lines. WritePixel
            /// calls Skip(1, 0), so a full row wraps to the next. With width 4, x=3 and dx=3, x
            /// becomes 2 and y goes up by one.
            /// </summary>
            public void Skip(int dx, int dy)
            {
                this.y = (this.y + dy);
                this.x = (this.x + dx);
                while ((this.x >= this.width))
                {
                    this.x = (this.x - this.width);
                    this.y++;
                }
            }
            /// <summary>
            /// An even index takes the high nibble of value, and an odd index takes the low nibble.
            /// </summary>
            private void WritePixel(byte value, int index)
            {
                if (((index % 2) == 0))
                {
                    WritePixel(((byte)(value >> 4)));
                }
                else
                {
                    WritePixel(((byte)(value & 15)));
                }
            }
            /// <summary>
            /// In 4-bit mode the parity of x picks which half of the target byte is replaced, and
            /// the other half is kept. Even x goes to the high nibble and odd x to the low nibble.
            /// </summary>
            private void WritePixel(byte value)
            {
                int offset;
                int nibbleOffset;
                byte current = default(byte);
                if (this.eightBit)
                {
                    offset = (this.y * this.stride + this.x);
                    this.data[offset] = value;
                }
                else
                {
                    nibbleOffset = (this.y * this.stride) + (this.x / 2);
                    current = this.data[nibbleOffset];
                    if (((this.x % 2) == 0))
                    {
                        current = ((byte)((current & 15) | (value << 4)));
                    }
                    else
                    {
                        current = ((byte)((current & 240) | value));
                    }
                    this.data[nibbleOffset] = current;
                }
                Skip(1, 0);
            }
        }
    }
}

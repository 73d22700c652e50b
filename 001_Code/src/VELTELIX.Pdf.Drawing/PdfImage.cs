using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// An image XObject. JPEG files are kept as they are (DCTDecode); other images are stored
    /// as 8-bit RGB samples (FlateDecode), their alpha channel as a soft mask.
    /// </summary>
    public class PdfImage : PdfObject
    {
        private PdfStream stream;

        internal PdfImage(PdfStream stream)
            : base(stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Creates an image from an image file (JPEG, PNG, BMP, GIF).
        /// </summary>
        public PdfImage(string fileName)
            : this(CreateStream(File.ReadAllBytes(fileName)))
        {
        }

        /// <summary>
        /// Creates an image from a System.Drawing image.
        /// </summary>
        public PdfImage(Image image)
            : this(CreateStream(image))
        {
        }

        internal PdfStream Stream
        {
            get { return this.stream; }
        }

        /// <summary>Width in pixels.</summary>
        public int Width
        {
            get { return this.stream.GetInt("Width", 0); }
        }

        /// <summary>Height in pixels.</summary>
        public int Height
        {
            get { return this.stream.GetInt("Height", 0); }
        }

        private static PdfStream CreateStream(byte[] data)
        {
            using (MemoryStream input = new MemoryStream(data))
            using (Image image = Image.FromStream(input))
            {
                if (image.RawFormat.Guid != ImageFormat.Jpeg.Guid) return CreateStream(image);
                PdfStream stream = NewImageStream(image.Width, image.Height);
                bool gray = (image.PixelFormat & PixelFormat.Indexed) != 0 || image.PixelFormat == PixelFormat.Format16bppGrayScale;
                stream["ColorSpace"] = new PdfName(gray ? "DeviceGray" : "DeviceRGB");
                stream["Filter"] = new PdfName("DCTDecode");
                stream.SkipFilters = new string[] { "DCTDecode" };
                stream.EncodedData = data;
                return stream;
            }
        }

        private static PdfStream NewImageStream(int width, int height)
        {
            PdfStream stream = PdfDictionary.Create<PdfStream>("XObject", "Image");
            stream["Width"] = new PdfNumber(width);
            stream["Height"] = new PdfNumber(height);
            stream["BitsPerComponent"] = new PdfNumber(8);
            return stream;
        }

        private static PdfStream CreateStream(Image image)
        {
            int width = image.Width, height = image.Height;
            byte[] rgb = new byte[width * height * 3];
            byte[] alpha = new byte[width * height];
            bool hasAlpha = false;
            using (Bitmap bitmap = new Bitmap(image))
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        int i = y * width + x;
                        rgb[i * 3] = c.R;
                        rgb[i * 3 + 1] = c.G;
                        rgb[i * 3 + 2] = c.B;
                        alpha[i] = c.A;
                        if (c.A != 255) hasAlpha = true;
                    }
                }
            }
            PdfStream stream = NewImageStream(width, height);
            stream["ColorSpace"] = new PdfName("DeviceRGB");
            stream["Filter"] = new PdfName("FlateDecode");
            stream.DecodedData = rgb;
            if (hasAlpha)
            {
                PdfStream mask = NewImageStream(width, height);
                mask["ColorSpace"] = new PdfName("DeviceGray");
                mask["Filter"] = new PdfName("FlateDecode");
                mask.DecodedData = alpha;
                stream["SMask"] = new PdfReference(mask);
            }
            return stream;
        }

        // Replaces an image with a soft mask by a JPEG of the image laid on white (PDF/A-1 allows
        // no transparency). quality is the JPEG quality level (0-100).
        internal static void FlattenToJpeg(PdfStream image, int quality)
        {
            if (image == null) return;
            int width = image.GetInt("Width", 0), height = image.GetInt("Height", 0);
            PdfStream mask = image.GetDictionary<PdfStream>("SMask", false);
            if (width <= 0 || height <= 0) return;
            using (Bitmap bitmap = ToBitmap(image, width, height))
            {
                if (bitmap == null) return;
                byte[] alpha = mask != null && mask.GetString("Filter") != "DCTDecode" ? mask.DecodedData : null;
                if (alpha != null && alpha.Length >= width * height)
                {
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            Color c = bitmap.GetPixel(x, y);
                            int a = alpha[y * width + x];
                            bitmap.SetPixel(x, y, Color.FromArgb((c.R * a + 255 * (255 - a)) / 255, (c.G * a + 255 * (255 - a)) / 255, (c.B * a + 255 * (255 - a)) / 255));
                        }
                }
                ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), e => e.FormatID == ImageFormat.Jpeg.Guid);
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, Math.Max(0, Math.Min(100, quality)));
                MemoryStream output = new MemoryStream();
                bitmap.Save(output, jpeg, parameters);
                image["ColorSpace"] = new PdfName("DeviceRGB");
                image["BitsPerComponent"] = new PdfNumber(8);
                image["DecodeParms"] = null;
                image["Filter"] = new PdfName("DCTDecode");
                image.SkipFilters = new string[] { "DCTDecode" };
                image.EncodedData = output.ToArray();
            }
        }

        // Decodes 8-bit gray or RGB samples (or a JPEG) into a bitmap; null for other images.
        private static Bitmap ToBitmap(PdfStream image, int width, int height)
        {
            if (image.GetString("Filter") == "DCTDecode")
                return new Bitmap(Image.FromStream(new MemoryStream(image.EncodedData)));
            if (image.GetInt("BitsPerComponent", 8) != 8) return null;
            string space = image.GetString("ColorSpace");
            int components = space == "DeviceGray" ? 1 : space == "DeviceRGB" ? 3 : 0;
            if (components == 0) return null;
            byte[] data = image.DecodedData;
            if (data.Length < width * height * components) return null;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * components;
                    bitmap.SetPixel(x, y, components == 1 ? Color.FromArgb(data[i], data[i], data[i]) : Color.FromArgb(data[i], data[i + 1], data[i + 2]));
                }
            return bitmap;
        }
    }
}

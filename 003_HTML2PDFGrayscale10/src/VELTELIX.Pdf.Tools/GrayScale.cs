/*
 * Loads five bitmaps from the application resources and makes a grayscale copy of each, so every
 * image is available in both a colour and a gray version. All conversion happens in the
 * constructor, which calls MakeGrayscale once per image. MakeGrayscale walks the image pixel by
 * pixel, mixes red, green and blue with fixed weights into one gray level, and keeps each pixel's
 * alpha.
 */
using System.Drawing;

namespace VELTELIX.Pdf.Tools
{
    /// <summary>
    /// to make colored image to grayscaled image
    /// </summary>
    public class GrayScale
    {
        public Bitmap UrlToPdf { get; set; }
        public Bitmap GsUrlToPdf { get; set; }

        public Bitmap HtmlToPdf { get; set; }
        public Bitmap GsHtmlToPdf { get; set; }

        public Bitmap MergeWebPages { get; set; }
        public Bitmap GsMergeWebPages { get; set; }

        public Bitmap Settings { get; set; }
        public Bitmap GsSettings { get; set; }

        public Bitmap About { get; set; }
        public Bitmap GsAbout { get; set; }

        public GrayScale()
        {
            this.UrlToPdf = Properties.Resources.UrltoPdf;
            this.HtmlToPdf = Properties.Resources.HtmltoPdf;
            this.MergeWebPages = Properties.Resources.Mergewebpages;
            this.Settings = Properties.Resources.Settings;
            this.About = Properties.Resources.About;

            // The colour properties are set first because each conversion reads the bitmap already
            // stored in them.
            this.GsUrlToPdf = MakeGrayscale(this.UrlToPdf);
            this.GsHtmlToPdf = MakeGrayscale(this.HtmlToPdf);
            this.GsMergeWebPages = MakeGrayscale(this.MergeWebPages);
            this.GsSettings = MakeGrayscale(this.Settings);
            this.GsAbout = MakeGrayscale(this.About);
        }

        /// <summary>
        /// Returns a new bitmap of the same size and leaves the input unchanged.
        /// </summary>
        public Bitmap MakeGrayscale(Bitmap originalImage)
        {
            // A Bitmap made from width and height alone uses 32-bit ARGB, so the copied alpha
            // values are kept.
            Bitmap retGrayImage = new Bitmap(originalImage.Width, originalImage.Height);

            for (int x = 0; x < originalImage.Width; x++)
            {
                for (int y = 0; y < originalImage.Height; y++)
                {
                    Color originalColor = originalImage.GetPixel(x, y);

                    // to get gray scaled value
                    int grayScale = (int)((originalColor.R * .2989) + (originalColor.G * .587) + (originalColor.B * .114));

                    // new colors
                    Color grayColor = Color.FromArgb(originalColor.A, grayScale, grayScale, grayScale);

                    // The weights add up to 0.9999 and the cast truncates. White (255,255,255)
                    // gives 254.97, which becomes 254, and pure red gives 76.2, which becomes 76.
                    // The level therefore always stays within 0 to 255, which Color.FromArgb
                    // accepts.
                    retGrayImage.SetPixel(x, y, grayColor);
                }
            }
            return retGrayImage;
        }
    }
}

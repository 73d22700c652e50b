using System;
using System.Drawing;
using Pdf.Internal;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
	/// <summary>
	/// A helper class for page measurement.
	/// </summary>
	internal class PageMetrics
	{
        private DisplayMetrics displayMetrics;
        private float dpiX;
        private float dpiY;

        public PageMetrics(bool useDisplay)
		{
            if(useDisplay)
            {
                displayMetrics = new DisplayMetrics();
                this.dpiX = displayMetrics.DpiX;
                this.dpiY = displayMetrics.DpiY;
            }
            else
            {
                this.dpiX = 96;
                this.dpiY = 96;
            }
		}

		public PageMetrics()
			: this(true)
		{
		}

        /// <summary>
        /// Horizontal dpi of the doc.
        /// </summary>
        public float DpiX
        {
            get
            {
                return dpiX;
            }
        }

        /// <summary>
        /// Vertical dpi of the doc.
        /// </summary>
        public float DpiY
        {
            get
            {
                return dpiY;
            }
        }

		/// <summary>
		/// Calc the expected mapping measurements.
		/// </summary>
        public void ComputePageBounds(
            HtmlToPdfOptions options,
			out Size pageSize,
			out Rectangle rect)
		{
			// Here assume that the ratio between screen and pdf is not very large.
            // Otherwise the layout can be messed.
            float fRatio = options.GetZoomRatio(this.dpiX);
            if (fRatio == 0f) fRatio = 1f;

            pageSize = new Size(
                (int)Math.Round((float)(options.PageSize.Width * dpiX / fRatio)),
                (int)Math.Round((float)(options.PageSize.Height * dpiY / fRatio)));
            RectangleF r = options.OutputArea;
            rect = new Rectangle(
                (int)Math.Round((float)(r.Left * dpiX / (float)fRatio)),
                (int)Math.Round((float)(r.Top * dpiY / (float)fRatio)),
                (int)Math.Round((float)(r.Width * dpiX / (float)fRatio)),
                (int)Math.Round((float)(r.Height * dpiY / (float)fRatio)));
            pageSize.Width = this.EnsureMinimum(pageSize.Width);
            pageSize.Height = this.EnsureMinimum(pageSize.Height);
            rect.Width = this.EnsureMinimum(rect.Width);
            rect.Height = this.EnsureMinimum(rect.Height);
		}

        /// <summary>
        /// Enforce args.
        /// </summary>
        private int EnsureMinimum(int value)
        {
            if (value < 5) value = 5;

            return value;
        }
    }
}

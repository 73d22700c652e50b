/*
 * Converts integer layout coordinates to and from a finer grid by multiplying or dividing by
 * ScaleFactor, under one global switch.
 */
using System;
using System.Drawing;
namespace Pdf.Internal
{
    class UnitScale
    {
        /// <summary>
        /// Static values shared by every caller in the process; while ScalingEnabled is false each
        /// method returns its input unchanged apart from type conversion.
        /// </summary>
        public static bool ScalingEnabled = false;
        public static int ScaleFactor = 100;
        public static int ScaleUp(int value)
        {
            if (!ScalingEnabled) return value;
            return value * ScaleFactor;
        }

        public static float ScaleDown(int value)
        {
            if (!ScalingEnabled) return value;
            return (float)(value / (double)ScaleFactor);
        }

        public static Size ScaleUp(Size size)
        {
            if (!ScalingEnabled) return size;
            return new Size(size.Width * ScaleFactor, size.Height * ScaleFactor);
        }

        public static Rectangle ScaleUp(RectangleF rect)
        {
            if (!ScalingEnabled)
            {
                // Edges are rounded and the size is their difference: a rect from 0.4 to 2.6 gives
                // left 0 and width 3, not the rounded width 2.2 → 2.
                int left = (int)Math.Round(rect.Left);
                int top = (int)Math.Round(rect.Top);
                int width = (int)Math.Round(rect.Right) - left;
                int height = (int)Math.Round(rect.Bottom) - top;
                return new Rectangle(
                    left,
                    top,
                    width,
                    height);
            }
            else
            {
                int left = (int)Math.Round(rect.Left * ScaleFactor);
                int top = (int)Math.Round(rect.Top * ScaleFactor);
                int width = (int)Math.Round(rect.Right * ScaleFactor) - left;
                int height = (int)Math.Round(rect.Bottom * ScaleFactor) - top;
                return new Rectangle(
                    left,
                    top,
                    width,
                    height);
            }
        }

        public static Rectangle ScaleDown(Rectangle rect)
        {
            if (!ScalingEnabled) return rect;
            // With factor 100, a rect from 250 to 1049 becomes left 2 (Math.Round takes 2.5 to the
            // even 2) and width 10 - 2 = 8.
            int left = (int)Math.Round(ScaleDown(rect.Left));
            int top = (int)Math.Round(ScaleDown(rect.Top));
            int width = (int)Math.Round(ScaleDown(rect.Right)) - left;
            int height = (int)Math.Round(ScaleDown(rect.Bottom)) - top;
            return new Rectangle(
                left,
                top,
                width,
                height);
        }
    }
}

/*
 * Static helpers for scaling integer sizes, mapping points and rectangles through System.Drawing
 * matrices, and comparing floats, matrices and column key arrays with a 0.001 tolerance. The
 * comparison helpers return true when their inputs differ, and Compare builds on that to treat
 * close floats as equal.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Pdf.Internal
{
    internal class GeometryUtil
    {
        /// <summary>
        /// Math.Round rounds halves to even, so Scale(3, 1.5f) gives 4.5 and then 4, while Scale(5,
        /// 1.5f) gives 7.5 and then 8.
        /// </summary>
        public static int Scale(int value, float factor)
        {
            return (int)Math.Round(factor * value);
        }
        
        public static Size Scale(Size size, float factor)
        {
            return new Size(Scale(size.Width, factor), Scale(size.Height, factor));
        }
        
        public static Rectangle Scale(Rectangle rect, float factor)
        {
            return new Rectangle(Scale(rect.X, factor), Scale(rect.Y, factor), Scale(rect.Width, factor), Scale(rect.Height, factor));
        }
        
        public static PointF TransformPoint(Matrix matrix, PointF point)
        {
            PointF[] points = new PointF[] { point };
            matrix.TransformPoints(points);
            return points[0];
        }

        /// <summary>
        /// Only the top-left and bottom-right corners are mapped, so under a rotation or a flip the
        /// resulting width or height can be negative.
        /// </summary>
        internal static RectangleF TransformPoint(Matrix matrix, RectangleF rect)
        {
            PointF topLeft = TransformPoint(matrix, rect.Location);
            PointF bottomRight = TransformPoint(matrix, new PointF(rect.Right, rect.Bottom));
            return new RectangleF(topLeft, new System.Drawing.SizeF(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
        }
        
        /// <summary>
        /// Maps the segment from (0,0) to (width,0) through each matrix in turn and returns its
        /// horizontal span. Translations cancel out, so a scale of 2 plus any offset turns width 10
        /// into 20, and with no matrices the width comes back unchanged.
        /// </summary>
        public static float MeasureWidth(float width, params Matrix[] matrices)
        {
            PointF start = new PointF(0f, 0f);
            PointF end = new PointF(width, 0f);
            for (int i = 0; i < matrices.Length; i++)
            {
                Matrix matrix = matrices[i];
                start = TransformPoint(matrix, start);
                end = TransformPoint(matrix, end);
            }

            return end.X - start.X;
        }
        
        /// <summary>
        /// Returns true when the arrays differ: one of them is null, the lengths differ, or any
        /// element differs by the != operator. Two nulls count as not different.
        /// </summary>
        public static bool ArraysEqual(ColumnKey[] first, ColumnKey[] second)
        {
            if (first == null && second == null)
                return false;
            if (first == null || second == null)
                return true;
            if (first.Length != second.Length)
                return true;
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Also returns true when the matrices differ: one of them is null, or any of the six
        /// elements are 0.001 or more apart.
        /// </summary>
        public static bool NearlyEqual(Matrix first, Matrix second)
        {
            if (first == null && second == null)
                return false;
            if (first == null || second == null)
                return true;
            float[] firstElements = first.Elements;
            float[] secondElements = second.Elements;
            for (int i = 0; i < 6; i++)
            {
                if (NearlyEqual(firstElements[i], secondElements[i]))
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// True when the values are at least 0.001 apart, so 1.0f and 1.0005f give false.
        /// </summary>
        public static bool NearlyEqual(float first, float second)
        {
            return Math.Abs(first - second) >= 0.001;
        }
        
        /// <summary>
        /// Returns 0 when the values are within 0.001 of each other, and otherwise -1 or 1 by plain
        /// order. For example, Compare(2f, 2.0004f) is 0 and Compare(2f, 2.01f) is -1.
        /// </summary>
        public static int Compare(float first, float second)
        {
            if (NearlyEqual(first, second))
            {
                if (first < second)
                    return -1;
                return 1;
            }

            return 0;
        }
        
        public static void Swap(ref PointF first, ref PointF second)
        {
            PointF temp = first;
            first = second;
            second = temp;
        }
    }
}

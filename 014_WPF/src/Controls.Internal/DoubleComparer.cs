using System;
using System.Windows;

namespace Controls.Internal
{
    /// <summary>
    /// Double comparisons with a tolerance for layout arithmetic.
    /// </summary>
    internal static class DoubleComparer
    {
        const double Epsilon = 1.53E-06;

        internal static bool AreClose(double value1, double value2)
        {
            return DoubleUtil2.AreClose(value1, value2);
        }

        internal static bool AreClose(Point point1, Point point2)
        {
            return AreClose(point1.X, point2.X) && AreClose(point1.Y, point2.Y);
        }

        internal static bool AreClose(Size size1, Size size2)
        {
            return AreClose(size1.Width, size2.Width) && AreClose(size1.Height, size2.Height);
        }

        internal static bool AreClose(Rect rect1, Rect rect2)
        {
            return AreClose(rect1.TopLeft, rect2.TopLeft) && AreClose(rect1.Size, rect2.Size);
        }

        internal static bool AreEqual(double value1, double value2) { return AreClose(value1, value2); }

        internal static bool EpsilonEquals(double value) { return Math.Abs(value) < Epsilon; }

        internal static bool EpsilonEquals(double value1, double value2) { return Math.Abs(value1 - value2) < Epsilon; }

        internal static bool GreaterThan(double value1, double value2) { return value1 > value2 && !AreClose(value1, value2); }

        internal static bool IsGreaterThan(double value1, double value2) { return GreaterThan(value1, value2); }

        internal static bool GreaterThanOrClose(double value1, double value2) { return value1 > value2 || AreClose(value1, value2); }

        internal static bool LessThan(double value1, double value2) { return value1 < value2 && !AreClose(value1, value2); }

        internal static bool LessThanOrClose(double value1, double value2) { return value1 < value2 || AreClose(value1, value2); }

        internal static bool IsZero(double value) { return Math.Abs(value) < 10.0 * 2.2204460492503131E-16; }

        internal static bool IsNaN(double value) { return double.IsNaN(value); }

        internal static bool IsFinite(double value) { return !double.IsNaN(value) && !double.IsInfinity(value); }

        internal static bool IsValid(double value) { return IsFinite(value); }
    }
}

/*
 * Compares doubles with tolerance: values count as close within one ten-thousandth of the larger
 * magnitude, and as zero below ten times double epsilon.
 */
namespace Controls.Internal {
    using System;

    internal static class DoubleUtil2 {
        private const double Tolerance = 0.0001;

        internal static bool AreClose(double value1, double value2) {
            if (value1 == value2) {
                return true;
            }
            // For example, 1000 and 1000.05 give an allowance of 0.1, so they count as close.
            double num = Math.Max(Math.Abs(value1), Math.Abs(value2)) * Tolerance;
            return (Math.Abs(value1 - value2) <= num);
        }

        internal static bool IsZero(double value) { return Math.Abs(value) < 10.0 * 2.2204460492503131E-16; }

        internal static bool IsPositive(double value) { return value > 0 && !IsZero(value); }
    }
}

using System.Drawing;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// Converts between the units of the ACM layout (inches) and PDF points (1/72 inch).
    /// </summary>
    public static class AcmUnit
    {
        internal const float PointsPerInch = 72f;

        // Inches to points.
        internal static float InchesToPoints(float value)
        {
            return value * PointsPerInch;
        }

        internal static PointF InchesToPoints(PointF value)
        {
            return new PointF(value.X * PointsPerInch, value.Y * PointsPerInch);
        }

        // Points to inches.
        internal static float PointsToInches(float value)
        {
            return value / PointsPerInch;
        }

        internal static float ToPoints(float value)
        {
            return InchesToPoints(value);
        }

        internal static PointF ToPoints(PointF value)
        {
            return InchesToPoints(value);
        }
    }
}

/*
 * Start angle, end angle and direction-reversal flag, all readable and writable.
 */
namespace Controls.Internal {
    internal interface IAngleRange {
        double StartAngle2 { get; set; }
        double EndAngle2 { get; set; }
        bool IsDirectionReversed2 { get; set; }
    }
}

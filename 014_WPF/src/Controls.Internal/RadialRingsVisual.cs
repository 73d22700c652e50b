using System.Windows;
using System.Windows.Media;
using LorlaNor;

namespace Controls.Internal
{
    /// <summary>
    /// Draws the outlines of a radial panel's rings (RadialPanel.ShowRings), as a design aid.
    /// </summary>
    internal sealed class RadialRingsVisual : DrawingVisual
    {
        static readonly Pen s_Pen = AutomationNotifier.Freeze(new Pen(Brushes.Gray, 1) { DashStyle = DashStyles.Dash });

        internal void DrawRings(Size finalSize, Point origin, double startAngle, double endAngle)
        {
            RadialPanel panel = VisualTreeHelper.GetParent(this) as RadialPanel;
            using (DrawingContext dc = RenderOpen())
            {
                if (panel == null)
                    return;
                foreach (RingInfo ring in panel.RingSlots)
                {
                    dc.DrawGeometry(null, s_Pen, ArcGeometry.CreateArcOutline(startAngle, endAngle, origin, ring.OuterRadius));
                    dc.DrawGeometry(null, s_Pen, ArcGeometry.CreateArcOutline(startAngle, endAngle, origin, ring.InnerRadius));
                }
            }
        }
    }
}

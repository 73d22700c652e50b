using System;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// A line dash pattern: lengths of alternating dashes and gaps, and the phase to start at.
    /// </summary>
    public class PdfDashStyle
    {
        private float[] pattern;
        private float phase;

        public static readonly PdfDashStyle Default = new PdfDashStyle(new float[0], 0);

        public PdfDashStyle(float[] pattern, float phase)
        {
            this.pattern = pattern ?? new float[0];
            this.phase = phase;
        }

        public float[] Pattern
        {
            get { return this.pattern; }
        }

        public float Phase
        {
            get { return this.phase; }
        }
    }
}

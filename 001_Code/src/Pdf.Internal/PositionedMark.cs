using System;

namespace Pdf.Internal
{
    /// <summary>
    /// Text alignment point.
    /// </summary>
    class PositionedMark
    {
        #region Fields
        LayoutBlock mark;
        float offset;
        #endregion
        #region Init
        /// <summary>
        /// Create the text alignment point.
        /// <param name="mark">The mark to which the alignment point belongs.</param>
        /// <param name="offset">The horizontal offset from the left edge of the mark.</param>
        /// </summary>
        public PositionedMark(LayoutBlock mark, float offset)
        {
            this.mark= mark;
            this.offset= offset;
        }
        #endregion
        #region Properties
        /// <summary>
        /// The mark to which the alignment point belongs.
        /// </summary>
        public LayoutBlock Mark
        {
            get
            {
                return mark;
            }
        }
        /// <summary>
        /// The horizontal offset from the left edge of the mark.
        /// </summary>
        public float Offset
        {
            get
            {
                return offset;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Create another instance of this alignment point that is placed
        /// on the parent of its mark.
        /// </summary>
        /// <returns>The result alignment point.</returns>
        public PositionedMark AdvanceLine()
        {
            return new PositionedMark(this.mark.Parent, this.mark.Bounds.Top+ this.offset);
        }
        /// <summary>
        /// Find the lowest alignment point. Points on shallower marks are moved
        /// to the start of the deepest mark.
        /// </summary>
        /// <param name="points">Point array.</param>
        /// <returns>The lowest point.</returns>
        public static PositionedMark AlignMarks(PositionedMark[] points)
        {
            float height= 0.0f;
            int maxIndex= -1;
            LayoutBlock markFinal= null;
            for (int i= 0; i< points.Length; i++)
            { 
                PositionedMark point= points[i];
                if (point== null) continue;
                if (point.mark.Depth> maxIndex)
                {
                    markFinal= point.mark;
                    maxIndex= point.mark.Depth;
                }
            }
            if (markFinal== null) return null;
            for (int i= 0; i< points.Length; i++)
            { 
                PositionedMark point= points[i];
                if (point== null) continue;
                if (point.mark.Depth< maxIndex)
                {
                    point.mark   = markFinal;
                    point.offset = 0.0f;
                }
                if (point.offset> height)
                    height= point.offset;
            }
            return new PositionedMark(markFinal, height);
        }
        /// <summary>
        /// Compare two alignment points.
        /// </summary>
        /// <param name="point1">The first point.</param>
        /// <param name="point2">The second point.</param>
        /// <returns>
        /// <para>Negative: point1 is above point2.</para>
        /// <para>0:  Two points are on the same line.</para>
        /// <para>Positive: point2 is above point1.</para>
        /// </returns>
        public static int CompareMarks(PositionedMark point1, PositionedMark point2)
        {
            int markDelta= point1.mark.Depth- point2.mark.Depth;
            if (markDelta!= 0) return markDelta;
            float offset = point1.offset- point2.offset;
            if (Math.Abs(offset)< 0.005f) return 0;
            if (offset< 0.0f) return -1;
            return 1;
        }
        public PositionedMark Clone()
        {
            return new PositionedMark(this.mark, this.offset);
        }
        /// <summary>
        /// Compare the vertical distance of two alignment points.
        /// </summary>
        /// <param name="point1">The first point.</param>
        /// <param name="point2">The second point.</param>
        /// <returns>>0: point1 is above point2, 0: point1 is equal to point2, <0: point1 is below point2.</returns>
        public static float DistanceBetween(
            PositionedMark point1,
            PositionedMark point2)
        {
            int state= CompareMarks(point1, point2);
            if (state== 0) return 0.0f;
            if (state< 0) return DistanceDown(point1, point2);
            return -DistanceDown(point2, point1);
        }
        private static float DistanceDown(
            PositionedMark point1,
            PositionedMark point2)
        {
            float delta= -1;
            LayoutBlock mark= point1.mark;
            float offset= point1.offset;
            while (mark.Depth< point2.mark.Depth)
            {
                if (delta< 0.0f)
                {
                    delta    = point1.mark.Height- point1.offset;
                    if (delta< 0.0f) delta= 0.0f;
                }
                else
                {
                    delta   += mark      .Height;
                }
                mark  = mark.NextBlock;
                offset= 0;
            }
            if (mark!= point2.mark) throw new Exception("mark1 must be before mark2.");
            if (delta< 0.0f) delta= 0.0f;
            delta+= point2.offset- offset;
            return delta;
        }
        #endregion
    }
}

/*
 * Holds pure scroll arithmetic: validating sizes, clamping an offset into range, and choosing the
 * offset that brings a child span into a view span.
 */
using System;

namespace Controls.Internal
{
	internal static class ScrollMath
	{
		internal static double ValidateScrollDimension(double value, string parameterName)
		{
			if (DoubleComparer.IsNaN(value))
			{
				throw new ArgumentOutOfRangeException(parameterName, ResourceStrings.GetResourceString("ScrollViewer_CannotBeNaN", parameterName));
			}
			// Negative values clamp to zero, so -5 gives 0, while NaN has already thrown.
			return Math.Max(0.0, value);
		}

		internal static double ClampOffset(double offset, double extent, double viewport)
		{
			// The upper bound is applied first and zero wins last. With extent 20, viewport 30 and
			// offset 5, the offset becomes -10 and then 0.
			if (offset > extent - viewport)
			{
				offset = extent - viewport;
			}
			if (offset < 0.0)
			{
				offset = 0.0;
			}
			return offset;
		}

		/// <summary>
		/// Returns topView when the child is neither above nor below, topChild to align tops, and
		/// otherwise the offset that aligns bottoms. Example: for view 100–200 and child 250–280,
		/// the child is below and smaller, so the result is 280 - 100 = 180.
		/// </summary>
		internal static double ComputeAdjustedOffset(double topView, double bottomView, double topChild, double bottomChild)
		{
			bool isAbove = DoubleComparer.LessThan(topChild, topView) && DoubleComparer.LessThan(bottomChild, bottomView);
			bool isBelow = DoubleComparer.GreaterThan(bottomChild, bottomView) && DoubleComparer.GreaterThan(topChild, topView);
			bool isLarger = bottomChild - topChild > bottomView - topView;
			if (isAbove && !isLarger)
			{
				return topChild;
			}
			if (isBelow && isLarger)
			{
				return topChild;
			}
			if (!isAbove && !isBelow)
			{
				return topView;
			}
			return bottomChild - (bottomView - topView);
		}
	}
}

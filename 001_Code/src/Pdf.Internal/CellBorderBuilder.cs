/*
 * Collects the rectangles a cell occupies, treating consecutive ones as stacked top to bottom, and
 * builds the left and right outlines of their union as BorderGeometry objects. Callers add
 * rectangles and then call SetSplitMode once. That call builds a base geometry plus two geometries
 * inset by the style margin. CollectFragments then splits a Whole-mode builder wherever
 * consecutive rectangles do not overlap horizontally. It merges stacked rectangles of equal span
 * and appends each resulting builder to the caller's list, top fragment first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;
using VELTELIX.Pdf.Acm;
namespace Pdf.Internal
{
	internal class CellBorderBuilder
	{
		private AcmContent content;

		private LayoutBlock block;

		private AcmStyle style;

		private float pageHeight;

		private BorderGeometry baseGeometry;

		private BorderGeometry marginGeometry;

		private BorderGeometry fillGeometry;

		/// <summary>
		/// None means SetSplitMode has not run yet, so the three geometry fields are still null.
		/// </summary>
		private BreakKind splitMode = BreakKind.None;

		private List<RectangleF> rectangles = new List<RectangleF>();

		/// <summary>
		/// Cleared on fragments split off by SplitDisjoint, so CollectFragments does not split them
		/// again.
		/// </summary>
		private bool canSplit = true;

		public CellBorderBuilder(LayoutBlock block, AcmContent content)
		{
			this.block = block;
			this.content = content;
			this.style = content.GetEffectiveStyle();
			this.pageHeight = block.Page.Size.Height;
		}

		/// <summary>
		/// Does not rebuild the geometries; only SetSplitMode and splitting do that, so rectangles
		/// added afterwards appear in GetRectangles but not in the outlines.
		/// </summary>
		public void AddRectangle(RectangleF rectangle)
		{
			this.rectangles.Add(rectangle);
		}

		public BorderGeometry BaseGeometry
		{
			get
			{
				return this.baseGeometry;
			}
		}

		public BreakKind SplitMode
		{
			get
			{
				return this.splitMode;
			}
		}

		public BorderGeometry MarginGeometry
		{
			get
			{
				return this.marginGeometry;
			}
		}

		public BorderGeometry FillGeometry
		{
			get
			{
				return this.fillGeometry;
			}
		}

		/// <summary>
		/// A builder with no rectangles adds nothing. Split-off fragments are added inside
		/// SplitDisjoint before this builder, so the list runs from top to bottom.
		/// </summary>
		public void CollectFragments(List<CellBorderBuilder> fragments)
		{
			if (this.canSplit && this.splitMode == BreakKind.Whole)
			{
				this.SplitDisjoint(fragments);
			}
			if (this.rectangles.Count == 0)
			{
				return;
			}
			this.MergeRectangles();
			fragments.Add(this);
		}

		/// <summary>
		/// Example: A and B spanning X 0 to 50, then C spanning 100 to 150; at i = 1, 50 &lt; 100,
		/// so a new builder takes A and B and this one keeps C. Touching edges count as connected
		/// because the tests are strict.
		/// </summary>
		private void SplitDisjoint(List<CellBorderBuilder> fragments)
		{
			for (int i = 0; i < this.rectangles.Count - 1; i++)
			{
				RectangleF current = this.rectangles[i];
				RectangleF next = this.rectangles[i + 1];
				if (current.Right < next.Left || next.Right < current.Left)
				{
					CellBorderBuilder builder = new CellBorderBuilder(this.block, this.content);
					builder.pageHeight = this.pageHeight;
					for (int j = 0; j <= i; j++)
					{
						builder.rectangles.Add(this.rectangles[j]);
					}
					builder.SetSplitMode(BreakKind.Whole);
					// This builder keeps the rectangles below the gap and rebuilds its outline
					// from them, then scanning restarts at index 0.
					this.rectangles.RemoveRange(0, i + 1);
					this.CreateGeometries();
					builder.canSplit = false;
					builder.CollectFragments(fragments);
					i = -1;
				}
			}
		}

		/// <summary>
		/// Joins neighbours with equal Left and Width into one rectangle with the summed height,
		/// then rechecks the merged one. Example: (0,0,50,10) and (0,10,50,20) become (0,0,50,30).
		/// The outline is unaffected, because CreateGeometries adds no corner where both edges
		/// match.
		/// </summary>
		private void MergeRectangles()
		{
			for (int i = 0; i < this.rectangles.Count - 1; i++)
			{
				RectangleF current = this.rectangles[i];
				RectangleF next = this.rectangles[i + 1];
				if (current.Left == next.Left && current.Width == next.Width)
				{
					current = new RectangleF(current.Left, current.Top, current.Width, current.Height + next.Height);
					this.rectangles.RemoveRange(i, 2);
					this.rectangles.Insert(i, current);
					i--;
				}
			}
		}

		private PointF TransformPoint(PointF point)
		{
			point = this.block.ToAbsolutePoint(point);
			return point;
		}

		/// <summary>
		/// Adds a corner pair wherever an edge X changes between stacked rectangles. Example:
		/// (0,0,100,10) then (20,10,80,10) gives the left outline (0,0),(0,10),(20,10),(20,20) and
		/// the right outline (100,0),(100,20), all converted by the block to absolute coordinates.
		/// </summary>
		private void CreateGeometries()
		{
			PointF lastLeft = default(PointF);
			PointF lastRight = default(PointF);
			List<PointF> leftList = new List<PointF>();
			List<PointF> rightList = new List<PointF>();
			for (int i = 0; i < this.rectangles.Count; i++)
			{
				RectangleF rectangleF = this.rectangles[i];
				if (i == 0)
				{
					leftList.Add(this.TransformPoint(new PointF(rectangleF.Left, rectangleF.Top)));
					rightList.Add(this.TransformPoint(new PointF(rectangleF.Right, rectangleF.Top)));
				}
				else
				{
					if (rectangleF.Left != lastLeft.X)
					{
						leftList.Add(this.TransformPoint(lastLeft));
						leftList.Add(this.TransformPoint(new PointF(rectangleF.Left, rectangleF.Top)));
					}
					if (rectangleF.Right != lastRight.X)
					{
						rightList.Add(this.TransformPoint(lastRight));
						rightList.Add(this.TransformPoint(new PointF(rectangleF.Right, rectangleF.Top)));
					}
				}
				lastLeft = new PointF(rectangleF.Left, rectangleF.Bottom);
				lastRight = new PointF(rectangleF.Right, rectangleF.Bottom);
			}
			leftList.Add(this.TransformPoint(lastLeft));
			rightList.Add(this.TransformPoint(lastRight));
			PointF[] leftPoints = leftList.ToArray();
			PointF[] rightPoints = rightList.ToArray();
			AcmPadding padding = new AcmPadding();
			// All three geometries receive the same arrays, but BorderGeometry copies them before
			// insetting, so each one starts from the unpadded outline.
			this.baseGeometry = new BorderGeometry(this.pageHeight, this.splitMode, leftPoints, rightPoints, padding);
			padding += this.style.Margin;
			this.marginGeometry = new BorderGeometry(this.pageHeight, this.splitMode, leftPoints, rightPoints, padding);
			this.fillGeometry = new BorderGeometry(this.pageHeight, this.splitMode, leftPoints, rightPoints, padding);
		}

		public LayoutBlock Context
		{
			get
			{
				return this.block;
			}
		}

		public RectangleF[] GetRectangles()
		{
			return this.rectangles.ToArray();
		}

		/// <summary>
		/// May be called only once: throws if a mode other than None is already set. Builds the
		/// geometries immediately from the rectangles present at that moment.
		/// </summary>
		public void SetSplitMode(BreakKind mode)
		{
			if (this.splitMode != BreakKind.None)
			{
				throw new Exception("must be called before CreateOutlines");
			}
			this.splitMode = mode;
			this.CreateGeometries();
		}
	}
}

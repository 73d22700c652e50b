/*
 * Turns a cell's left and right outlines, given as top-to-bottom polylines with Y growing downward
 * in units that AcmUnit.InchesToPoints converts, into stroked PDF border paths. The constructor
 * copies the outlines and insets them by padding, dropping top and/or bottom padding for some
 * split modes. It also records the top and bottom edge endpoints. For a uniform border in Whole
 * mode, DrawBorder calls EmitBorderPath to build one closed outline. Otherwise it creates one
 * stroke path per side, and DrawSide and DrawEdge add a separate line for each segment, rounded to
 * whole points. AddPoint flips every Y against the page height in points, so every point reaching
 * it must already be in points.
 */
using System;
using System.Drawing;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;
using VELTELIX.Pdf.Drawing;
using VELTELIX.Pdf.Acm;
namespace Pdf.Internal
{
	internal class BorderGeometry
	{
		/// <summary>
		/// Page height in whole points; AddPoint subtracts each Y from it to flip into PDF's upward
		/// Y axis.
		/// </summary>
		private int pageHeight;

		/// <summary>
		/// Decides which padding edges the constructor drops and which sides DrawBorder leaves
		/// unstroked.
		/// </summary>
		private BreakKind splitMode;

		/// <summary>
		/// Padded copy of the left outline from top to bottom; DrawSide treats each consecutive
		/// pair with equal X as a vertical side and any other pair as a horizontal step.
		/// </summary>
		private PointF[] leftPoints;

		private PointF[] rightPoints;

		/// <summary>
		/// The first left and first right point after padding, so the top edge joins the padded
		/// sides.
		/// </summary>
		private PointF[] topEdgePoints;

		private PointF[] bottomEdgePoints;

		public BorderGeometry(float height, BreakKind mode, PointF[] left, PointF[] right, AcmPadding padding)
		{
			this.pageHeight = (int)Math.Round((double)AcmUnit.InchesToPoints(height));
			this.splitMode = mode;
			// Cloned so that zeroing edges for the split mode does not alter the caller's padding
			// object.
			padding = (AcmPadding)padding.Clone();
			// Top mode drops the bottom padding, Bottom mode drops the top padding, and Always
			// drops both; any other mode keeps all four.
			switch (mode)
			{
			case BreakKind.Top:
				padding.Bottom = 0f;
				break;
			case BreakKind.Bottom:
				padding.Top = 0f;
				break;
			case BreakKind.Always:
				padding.Top = 0f;
				padding.Bottom = 0f;
				break;
			}
			// Element-wise copies, so the insets below never write into the caller's arrays;
			// CellBorderBuilder passes the same arrays to three geometries.
			this.leftPoints = new PointF[left.Length];
			this.rightPoints = new PointF[right.Length];
			for (int i = 0; i < this.leftPoints.Length; i++)
			{
				this.leftPoints[i] = left[i];
			}
			for (int i = 0; i < this.rightPoints.Length; i++)
			{
				this.rightPoints[i] = right[i];
			}
			// Y grows downward, so top padding adds to Y and moves the top corners inward;
			// OffsetTop moves only the leading run of corners, not the whole side.
			float top = padding.Top;
			if (top > 0f)
			{
				this.OffsetTop(top, this.leftPoints);
				this.OffsetTop(top, this.rightPoints);
			}
			float bottom = padding.Bottom;
			if (bottom > 0f)
			{
				this.OffsetBottom(bottom, this.leftPoints);
				this.OffsetBottom(bottom, this.rightPoints);
			}
			// Left padding shifts every left point right and right padding shifts every right
			// point left, narrowing the outline at all heights.
			float leftPadding = padding.Left;
			if (leftPadding > 0f)
			{
				for (int i = 0; i < this.leftPoints.Length; i++)
				{
					PointF point = this.leftPoints[i];
					this.leftPoints[i] = new PointF(point.X + leftPadding, point.Y);
				}
			}
			float rightPadding = padding.Right;
			if (rightPadding > 0f)
			{
				for (int i = 0; i < this.rightPoints.Length; i++)
				{
					PointF point2 = this.rightPoints[i];
					this.rightPoints[i] = new PointF(point2.X - rightPadding, point2.Y);
				}
			}
			// An empty left or right array throws IndexOutOfRangeException here.
			this.topEdgePoints = new PointF[]
			{
				this.leftPoints[0],
				this.rightPoints[0]
			};
			this.bottomEdgePoints = new PointF[]
			{
				this.leftPoints[this.leftPoints.Length - 1],
				this.rightPoints[this.rightPoints.Length - 1]
			};
		}

		/// <summary>
		/// Moves points down by offset starting at index 0, and continues to the next point only
		/// while that point lies strictly left of the current one; the last point is never moved.
		/// Example: [(1,1),(1,3)] with 0.25 gives [(1,1.25),(1,3)], because the second X is not
		/// smaller. A one-point array is left unchanged.
		/// </summary>
		private void OffsetTop(float offset, PointF[] points)
		{
			PointF current = points[0];
			for (int i = 0; i < points.Length - 1; i++)
			{
				points[i] = new PointF(current.X, current.Y + offset);
				PointF next = points[i + 1];
				if (next.X >= current.X)
				{
					break;
				}
				current = next;
			}
		}

		/// <summary>
		/// Mirror of OffsetTop from the end: moves points up by offset while the preceding point
		/// lies strictly to the right, and never moves index 0. Example: [(1,1),(1,3)] with 0.25
		/// gives [(1,1),(1,2.75)].
		/// </summary>
		private void OffsetBottom(float offset, PointF[] points)
		{
			PointF current = points[points.Length - 1];
			for (int i = points.Length - 1; i > 0; i--)
			{
				points[i] = new PointF(current.X, current.Y - offset);
				PointF previous = points[i - 1];
				if (previous.X <= current.X)
				{
					break;
				}
				current = previous;
			}
		}

		/// <summary>
		/// Returns the internal array itself, so a caller that writes into it changes this
		/// geometry.
		/// </summary>
		public PointF[] LeftPoints
		{
			get
			{
				return this.leftPoints;
			}
		}

		public PointF[] RightPoints
		{
			get
			{
				return this.rightPoints;
			}
		}

		public PointF[] TopEdgePoints
		{
			get
			{
				return this.topEdgePoints;
			}
		}

		public PointF[] BottomEdgePoints
		{
			get
			{
				return this.bottomEdgePoints;
			}
		}

		public int PageHeight
		{
			get
			{
				return this.pageHeight;
			}
		}

		/// <summary>
		/// Adds one closed subpath that runs up the left side from bottom to top, across the top
		/// edge, then down the right side; closing the subpath supplies the bottom edge. It works
		/// on clones, so repeated calls start from the same stored outline. Top and bottom move
		/// only the first and last corners, left and right move whole sides, upperStep lifts the
		/// horizontal runs of the left outline, and lowerStep lowers those of the right outline.
		/// </summary>
		public void EmitBorderPath(PdfPathContent pathContent, float top, float bottom, float left, float right, float upperStep, float lowerStep)
		{
			PointF[] left2 = (PointF[])this.leftPoints.Clone();
			PointF[] right2 = (PointF[])this.rightPoints.Clone();
			PointF[] topEdge = (PointF[])this.topEdgePoints.Clone();
			if (top > 0f || bottom > 0f || left > 0f || right > 0f || upperStep > 0f || lowerStep > 0f)
			{
				if (top > 0f)
				{
					// Only index 0 of each side moves, together with both top-edge points, so the
					// whole top edge drops as one.
					this.OffsetRange(left2, 0f, top, 0, 0);
					this.OffsetRange(right2, 0f, top, 0, 0);
					this.OffsetRange(topEdge, 0f, top, 0, topEdge.Length - 1);
				}
				if (bottom > 0f)
				{
					this.OffsetRange(left2, 0f, -bottom, left2.Length - 1, left2.Length - 1);
					this.OffsetRange(right2, 0f, -bottom, right2.Length - 1, right2.Length - 1);
				}
				if (upperStep > 0f)
				{
					// Runs are detected in the unshifted leftPoints, because left2 may already
					// have moved corners; a run is a pair whose Y values differ by less than
					// 0.005.
					this.OffsetHorizontalRuns(this.leftPoints, left2, -upperStep);
				}
				if (lowerStep > 0f)
				{
					this.OffsetHorizontalRuns(this.rightPoints, right2, lowerStep);
				}
				if (left > 0f)
				{
					this.OffsetRange(left2, left, 0f, 0, left2.Length - 1);
					this.OffsetRange(topEdge, left, 0f, 0, 0);
				}
				if (right > 0f)
				{
					this.OffsetRange(right2, -right, 0f, 0, right2.Length - 1);
					this.OffsetRange(topEdge, -right, 0f, topEdge.Length - 1, topEdge.Length - 1);
				}
			}
			// Conversion to points comes after all offsets, so the offsets are in outline units.
			this.ConvertPoints(left2);
			this.ConvertPoints(right2);
			this.ConvertPoints(topEdge);
			// AddPoint ignores a first point once the subpath exists, so topEdge[0] and right2[0]
			// add no segment of their own; each starts from the same outline corner as the end of
			// the array before it.
			PdfSubPath p = this.AppendPoints(null, left2, true);
			p = this.AppendPoints(p, topEdge, false);
			p = this.AppendPoints(p, right2, false);
			p.Closed = true;
			pathContent.Path.SubPaths.Add(p);
		}

		private void ConvertPoints(PointF[] points)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = AcmUnit.InchesToPoints(points[i]);
			}
		}

		/// <summary>
		/// For every segment that is horizontal in source, shifts the Y of both its points in
		/// target. Example: source [(0,0),(0,2),(1,2),(1,5)] has one horizontal pair at indexes 1
		/// and 2, so an offset of -0.1 changes only target[1] and target[2].
		/// </summary>
		private void OffsetHorizontalRuns(PointF[] source, PointF[] target, float offset)
		{
			for (int i = 0; i < source.Length - 1; i++)
			{
				PointF start = source[i];
				PointF end = source[i + 1];
				if (Math.Abs(start.Y - end.Y) < 0.005f)
				{
					start = target[i];
					end = target[i + 1];
					start.Y += offset;
					end.Y += offset;
					target[i] = start;
					target[i + 1] = end;
				}
			}
		}

		/// <summary>
		/// Adds dx and dy to points[first] through points[last], both ends inclusive.
		/// </summary>
		private void OffsetRange(PointF[] points, float dx, float dy, int first, int last)
		{
			for (int i = first; i <= last; i++)
			{
				PointF point = points[i];
				point = new PointF(point.X + dx, point.Y + dy);
				points[i] = point;
			}
		}

		/// <summary>
		/// Builds an empty stroke path from line, with the width converted to points and dash
		/// lengths scaled by that width. Example: a 1pt Dashed line gets 6pt dashes and 4pt gaps,
		/// and Dotted gets 2pt on and 4pt off; any other style stays solid.
		/// </summary>
		private PdfPathContent CreateLinePath(AcmLineInfo line)
		{
			PdfPathContent pdfPathContent = new PdfPathContent();
			float width = AcmUnit.InchesToPoints(line.Width);
			pdfPathContent.LineWidth = new float?(width);
			pdfPathContent.StrokeAdjustment = new bool?(true);
			if (line.Style == AcmLineStyle.Dashed)
			{
				pdfPathContent.LineDashStyle = new PdfDashStyle(new float[]
				{
					width * 6f,
					width * 4f
				}, 0);
			}
			else if (line.Style == AcmLineStyle.Dotted)
			{
				pdfPathContent.LineDashStyle = new PdfDashStyle(new float[]
				{
					width * 2f,
					width * 4f
				}, 0);
			}
			pdfPathContent.PaintMode = PdfPathPaintMode.Stroke;
			pdfPathContent.StrokingColor = new PdfColor(line.Color);
			return pdfPathContent;
		}

		/// <summary>
		/// A uniform border in Whole mode becomes one closed path, inset by half of each stroke
		/// width so the stroke's outer edge lies on the outline; the Top line's style is used for
		/// all sides. Otherwise each side gets its own path, which is added to content before
		/// DrawSide and DrawEdge fill in its lines.
		/// </summary>
		public void DrawBorder(PdfContent content, AcmBorder border, float top, float bottom, float upperStep, float lowerStep)
		{
			if (border.IsUniform() && this.splitMode == BreakKind.Whole)
			{
				top += border.Top.Width / 2f;
				bottom += border.Bottom.Width / 2f;
				float halfLeft = border.Left.Width / 2f;
				float halfRight = border.Right.Width / 2f;
				PdfPathContent pdfPathContent = this.CreateLinePath(border.Top);
				// The step insets are reduced by half the top and bottom widths; a result of zero
				// or less means EmitBorderPath applies no step shift.
				this.EmitBorderPath(pdfPathContent, top, bottom, halfLeft, halfRight, upperStep - border.Top.Width / 2f, lowerStep - border.Bottom.Width / 2f);
				content.Contents.Add(pdfPathContent);
				return;
			}
			// Indexed by the TextAlignment values that DrawSide and DrawEdge cast, so GetSides
			// must list the sides in that order; DrawSegment treats Center as the right side. A
			// null slot means that side draws nothing.
			PdfPathContent[] paths = new PdfPathContent[4];
			for (int i = 0; i < 4; i++)
			{
				AcmLineInfo acmLineInfo = border.GetSides()[i];
				if (acmLineInfo.Style != AcmLineStyle.None)
				{
					// Top mode leaves side 3 unstroked, Bottom mode leaves side 1 unstroked, and
					// Always leaves both, matching the padding the constructor drops for the same
					// modes.
					if ((this.splitMode != BreakKind.Top || i != 3) && (this.splitMode != BreakKind.Bottom || i != 1) && (this.splitMode != BreakKind.Always || (i != 1 && i != 3)))
					{
						PdfPathContent pdfPathContent2 = this.CreateLinePath(acmLineInfo);
						paths[i] = pdfPathContent2;
						content.Contents.Add(pdfPathContent2);
					}
				}
			}
			this.DrawSide(this.leftPoints, paths, true, border, top, bottom, upperStep, lowerStep);
			this.DrawSide(this.rightPoints, paths, false, border, top, bottom, upperStep, lowerStep);
			this.DrawEdge(paths, border, TextAlignment.Top, this.topEdgePoints[0], this.topEdgePoints[1], top, bottom);
			this.DrawEdge(paths, border, TextAlignment.Bottom, this.bottomEdgePoints[0], this.bottomEdgePoints[1], top, bottom);
		}

		private PdfSubPath AppendPoints(PdfSubPath subPath, PointF[] points, bool reverse)
		{
			if (reverse)
			{
				for (int i = points.Length - 1; i >= 0; i--)
				{
					subPath = this.AddPoint(subPath, points[i], i == points.Length - 1);
				}
			}
			else
			{
				for (int i = 0; i < points.Length; i++)
				{
					subPath = this.AddPoint(subPath, points[i], i == 0);
				}
			}
			return subPath;
		}

		private PdfSubPath AddPoint(PdfSubPath subPath, PointF point, bool isFirst)
		{
			point = new PointF(point.X, this.pageHeight - point.Y);
			if (isFirst)
			{
				if (subPath == null)
				{
					subPath = new PdfSubPath();
					subPath.From = (PdfPoint)point;
				}
			}
			else
			{
				PdfPathLineSegment pdfPathLineSegment = new PdfPathLineSegment((PdfPoint)point);
				subPath.Segments.Add(pdfPathLineSegment);
			}
			return subPath;
		}

		/// <summary>
		/// Each width is rounded to whole points, so all later trimming is integral.
		/// </summary>
		private BorderGeometry.BorderWidths GetBorderWidths(AcmBorder border)
		{
			return new BorderGeometry.BorderWidths((int)Math.Round((double)AcmUnit.InchesToPoints(border.Left.Width)), (int)Math.Round((double)AcmUnit.InchesToPoints(border.Top.Width)), (int)Math.Round((double)AcmUnit.InchesToPoints(border.Right.Width)), (int)Math.Round((double)AcmUnit.InchesToPoints(border.Bottom.Width)));
		}

		/// <summary>
		/// Draws one outline as separate lines in whole points. The first pass rounds the corners,
		/// labels each segment and shifts it. Vertical segments take the top offset on the first
		/// segment and the bottom offset on the last. Upward-facing steps are lifted by upperStep
		/// and downward-facing steps are lowered by lowerStep. The second pass trims or extends the
		/// ends by the stroke widths and adds the lines to that side's path.
		/// </summary>
		private void DrawSide(PointF[] points, PdfPathContent[] paths, bool isLeft, AcmBorder border, float top, float bottom, float upperStep, float lowerStep)
		{
			BorderGeometry.BorderWidths widths = this.GetBorderWidths(border);
			int topOffset = (int)Math.Round((double)AcmUnit.InchesToPoints(top));
			int bottomOffset = (int)Math.Round((double)AcmUnit.InchesToPoints(bottom));
			int upperOffset = (int)Math.Round((double)AcmUnit.InchesToPoints(upperStep));
			int lowerOffset = (int)Math.Round((double)AcmUnit.InchesToPoints(lowerStep));
			Point[] rounded = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				PointF point = points[i];
				rounded[i] = new Point((int)Math.Round((double)AcmUnit.InchesToPoints(point.X)), (int)Math.Round((double)AcmUnit.InchesToPoints(point.Y)));
			}
			TextAlignment[] sides = new TextAlignment[points.Length - 1];
			Point[] adjusted = new Point[points.Length];
			for (int i = 0; i < rounded.Length - 1; i++)
			{
				Point start = rounded[i];
				Point end = rounded[i + 1];
				TextAlignment side;
				if (Math.Abs(start.X - end.X) < 0.005f)
				{
					side = isLeft ? TextAlignment.Left : TextAlignment.Center;
					if (i == 0)
					{
						start.Y += topOffset;
					}
					else
					{
						// Starting where the previous segment ended keeps the vertical line joined
						// to a step that was shifted up or down.
						start.Y = adjusted[i].Y;
					}
					if (i == points.Length - 2)
					{
						end.Y -= bottomOffset;
					}
				}
				else
				{
					// On the left outline, a leftward step (X 100 to 80) means the cell widens
					// below, so the step faces up and gets Top; a rightward step faces down. The
					// right outline is the mirror image.
					if (end.X + 0.005f < start.X)
					{
						side = isLeft ? TextAlignment.Top : TextAlignment.Bottom;
					}
					else
					{
						side = isLeft ? TextAlignment.Bottom : TextAlignment.Top;
					}
					if (side == TextAlignment.Top)
					{
						start.Y -= upperOffset;
						end.Y -= upperOffset;
					}
					else
					{
						start.Y += lowerOffset;
						end.Y += lowerOffset;
					}
				}
				adjusted[i] = start;
				adjusted[i + 1] = end;
				sides[i] = side;
			}
			for (int i = 0; i < sides.Length; i++)
			{
				TextAlignment side = sides[i];
				PdfPathContent path = paths[(int)side];
				if (path != null)
				{
					Point start = adjusted[i];
					Point end = adjusted[i + 1];
					if (start.X == end.X)
					{
						// Vertical lines are lengthened by the top width toward the neighbouring
						// step: downward on the left unless it is the last segment, upward on the
						// right unless it is the first.
						if (isLeft)
						{
							if (i < points.Length - 2)
							{
								end.Y += widths.Top;
							}
						}
						else if (i > 0)
						{
							start.Y -= widths.Top;
						}
					}
					else if (end.X < start.X)
					{
						// The outer end of each step moves inward by the side width so it stops at
						// the inner edge of the vertical stroke. Example: a left width of 2 moves
						// an end at X 80 to 82.
						if (isLeft)
						{
							end.X += widths.Left;
						}
						else
						{
							start.X -= widths.Right;
						}
					}
					else if (isLeft)
					{
						start.X += widths.Left;
					}
					else
					{
						end.X -= widths.Right;
					}
					this.DrawSegment(path, side, start, end, widths, 0, 0, true);
				}
			}
		}

		/// <summary>
		/// Draws the top or bottom edge between its corners. The edge is trimmed by the left and
		/// right widths to fit between the side strokes, then moved inward by top (for Top) or
		/// bottom (for Bottom), rounded to whole points. It does nothing when that side has no
		/// path.
		/// </summary>
		private void DrawEdge(PdfPathContent[] paths, AcmBorder border, TextAlignment side, PointF from, PointF to, float top, float bottom)
		{
			PdfPathContent pdfPathContent = paths[(int)side];
			if (pdfPathContent == null)
			{
				return;
			}
			top = AcmUnit.InchesToPoints(top);
			bottom = AcmUnit.InchesToPoints(bottom);
			Point start = new Point((int)Math.Round((double)AcmUnit.InchesToPoints(from.X)), (int)Math.Round((double)AcmUnit.InchesToPoints(from.Y)));
			Point end = new Point((int)Math.Round((double)AcmUnit.InchesToPoints(to.X)), (int)Math.Round((double)AcmUnit.InchesToPoints(to.Y)));
			BorderGeometry.BorderWidths widths = this.GetBorderWidths(border);
			start.X += widths.Left;
			end.X -= widths.Right;
			this.DrawSegment(pdfPathContent, side, start, end, widths, (int)Math.Round((double)top), (int)Math.Round((double)bottom), false);
		}

		/// <summary>
		/// Places the line half a stroke width inside the given edge, so the stroke stays within
		/// the outline. Left moves right, Center (the right side) moves left, Top moves down in
		/// outline Y, and any other side moves up. Example: widths.Left 2 and start X 100 gives a
		/// line at X 101 that covers 100 to 102. With extend, Top lines start a further left width
		/// to the right and Bottom lines end a right width sooner.
		/// </summary>
		private void DrawSegment(PdfPathContent path, TextAlignment side, Point start, Point end, BorderGeometry.BorderWidths widths, int topOffset, int bottomOffset, bool extend)
		{
			PointF from;
			PointF to;
			if (side == TextAlignment.Left)
			{
				float half = widths.Left / 2f;
				from = new PointF(start.X + half, start.Y);
				to = new PointF(end.X + half, end.Y);
			}
			else if (side == TextAlignment.Top)
			{
				float half2 = widths.Top / 2f;
				from = new PointF(start.X, start.Y + half2 + topOffset);
				to = new PointF(end.X, end.Y + half2 + topOffset);
				if (extend)
				{
					from.X += widths.Left;
				}
			}
			else if (side == TextAlignment.Center)
			{
				float half3 = widths.Right / 2f;
				from = new PointF(start.X - half3, start.Y);
				to = new PointF(end.X - half3, end.Y);
			}
			else
			{
				float half4 = widths.Bottom / 2f;
				from = new PointF(start.X, start.Y - half4 - bottomOffset);
				to = new PointF(end.X, end.Y - half4 - bottomOffset);
				if (extend)
				{
					to.X -= widths.Right;
				}
			}
			this.AddLine(path, from, to);
		}

		/// <summary>
		/// Each call adds its own two-point subpath, so lines are never joined to each other.
		/// </summary>
		private void AddLine(PdfPathContent path, PointF from, PointF to)
		{
			PdfSubPath pdfSubPath = this.AddPoint(null, from, true);
			this.AddPoint(pdfSubPath, to, false);
			path.Path.SubPaths.Add(pdfSubPath);
		}

		/// <summary>
		/// Border widths rounded to whole points, in left, top, right, bottom order.
		/// </summary>
		private struct BorderWidths
		{
			public BorderWidths(int left, int top, int right, int bottom)
			{
				this.Left = left;
				this.Top = top;
				this.Right = right;
				this.Bottom = bottom;
			}

			public int Left;

			public int Top;

			public int Right;

			public int Bottom;
		}
	}
}

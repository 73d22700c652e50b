using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Pdf.Internal
{
	// Represent a visual node
	internal class LayoutBlock
	{

		#region Status code

		private enum BlockState
		{
			// Initial state
			Initial = 0,

			// End of block, waiting for segback.
			Opened,

			// End of segment
			Closed,
		}
		#endregion

		#region Construction

		// Default constructor
		public LayoutBlock(ContentFlow owner, VELTELIX.Pdf.PdfPage page, LayoutBlock parent, LayoutBlock prev, RectangleF contentRect, bool isPush)
		{
			if (page == null)
				throw new ArgumentException();

			this.context = owner;
			this.page = page;
			this.parent = parent;
			if (prev != null)
			{
				this.previous = prev;
				prev.next = this;
				if (prev.HasContinuation)
				{
					prev.EffectiveBlock.next = this;
				}

				this.fragmentIndex = this.previous.fragmentIndex + 1;
			}
			this.rect = contentRect;
			this.isPush = isPush;

		}

		#endregion

		#region Man operations

		// Convert a document point to page point.
		public PointF ToAbsolutePoint(PointF pt)
		{

			PointF ap = new PointF();
			for (LayoutBlock p = this; p != null; p = p.parent)
			{
				ap = new PointF(ap.X + p.rect.Left, ap.Y + p.rect.Top);
			}

			return new PointF(pt.X + ap.X, pt.Y + ap.Y);
		}

		// Refragment the area using new rect, return region rects in new area
		// Note: region rects are in the new coordinates !
		private static List<RectangleF> Refragment(RectangleF oldRect, RectangleF newRect, bool xDir)
		{
			List<RectangleF> result = new List<RectangleF>();
			float eps = xDir ? 0 : 0.005f;

			RectangleF oldRect2 = new RectangleF(0, 0, oldRect.Width, oldRect.Height);
			// Calculate intersect block
			newRect.Offset(-oldRect.Left, -oldRect.Top);
			newRect.Intersect(oldRect2);
			if (newRect.IsEmpty)
			{
				result.Add(oldRect);
				return result;
			}

			// For any four sides of intersect block, if they are not a side of oldRect2, split it.
			RectangleF aboveRectBefore;
			RectangleF aboveRectAfter;
			if (newRect.Top > 0.005f)
			{
				SplitAtY(oldRect2, newRect.Top, out aboveRectBefore, out aboveRectAfter);
				result.Add(aboveRectBefore);
				result.AddRange(Refragment(aboveRectAfter, newRect));
			}
			else if (newRect.Height + 0.005f < oldRect2.Height)
			{
				RectangleF belowRectBefore;
				RectangleF belowRectAfter;
				SplitAtY(oldRect2, newRect.Height, out belowRectBefore, out belowRectAfter);
				result.AddRange(Refragment(belowRectBefore, newRect));
				result.Add(belowRectAfter);
			}
			else if (newRect.Left >= eps)
			{
				RectangleF rightRectBefore;
				RectangleF rightRectAfter;
				SplitAtX(oldRect2, newRect.Left, out rightRectBefore, out rightRectAfter);
				result.Add(rightRectBefore);
				result.AddRange(Refragment(rightRectAfter, newRect, false));
			}
			else if (newRect.Width + 0.005f < oldRect2.Width)
			{
				// new Rect is on left of old rect.
				RectangleF leftRectBefore, leftRectAfter;
				SplitAtX(oldRect2, newRect.Width, out leftRectBefore, out leftRectAfter);
				result.Add(leftRectAfter);
			}

			// Convert it to new rect base position
			for (int i = 0; i < result.Count; i++)
			{
				RectangleF rect = result[i];
				rect.Offset(oldRect.Location);
				result[i] = rect;
			}

			return result;
		}

		private static List<RectangleF> Refragment(RectangleF oldRect, RectangleF newRect)
		{
			return Refragment(oldRect, newRect, true);
		}

		// Split the rect into two areas, one above the y coordinates.
		private static void SplitAtY(RectangleF rect, float y, out RectangleF rect1, out RectangleF rect2)
		{
			rect1 = new RectangleF(rect.Left, rect.Top, rect.Width, y);
			rect2 = new RectangleF(rect.Left, rect.Top + y, rect.Width, rect.Height - y);
		}

		// Split the rect into two areas, one left of the x coordinates.
		private static void SplitAtX(RectangleF rect, float x, out RectangleF rect1, out RectangleF rect2)
		{
			rect1 = new RectangleF(rect.Left, rect.Top, x, rect.Height);
			rect2 = new RectangleF(rect.Left + x, rect.Top, rect.Width - x, rect.Height);
		}

		// Recaculate content rectangles from rect to box.
		public void UpdateParentFragments(float box, float dLeft, float dRight)
		{
			List<RectangleF> parentRects = this.parent.contentRects;
			RectangleF newRect = new RectangleF(this.rect.Left - dLeft, this.rect.Top, this.rect.Width + dLeft + dRight, box >= 0 ? box : this.rect.Height);
			newRect.Offset(this.parent.rect.Location);

			if (parentRects == null)
			{
				// First time, just set content rect.
				this.parent.contentRects = Refragment(this.parent.rect, newRect);
			}
			else
			{
				// Refragment it.
				for (int i = 0; i < parentRects.Count; i++)
				{
					RectangleF rect = parentRects[i];
					List<RectangleF> mask = Refragment(rect, newRect);
					parentRects.RemoveAt(i);
					parentRects.InsertRange(i, mask);
					i += mask.Count - 1;
				}
			}
		}

		// Separate content rect.
		public void SplitIntoFragments()
		{
			if (this.contentRects == null)
				return;

			LayoutBlock saveNext = null;
			LayoutBlock currInsert = this.next;

			// Insert a node for pop
			LayoutBlock popNode = new LayoutBlock(this.context, this.page,
				this.parent, null, this.rect, false);

			for (int i = 0; i < this.contentRects.Count; i++)
			{
				RectangleF rect = this.contentRects[i];
				
				if (i == 0)
				{
					// Reset this rect to first rect.
					this.rect = rect;
					this.popBlock = popNode;

					// Keep this node.
					saveNext = this;
				}
				else
				{
					LayoutBlock newNode = new LayoutBlock(this.context, this.page,
						this.parent, saveNext, rect, true);
					newNode.popBlock = popNode;

					// Keep this node.
					saveNext = newNode;
				}
			}

			// Link last fragment to the node after it.
			if (saveNext != null)
			{
				saveNext.next = currInsert;
				for (LayoutBlock node = currInsert; node != null; node = node.next)
				{
					node.fragmentIndex += this.contentRects.Count - 1;
				}
			}

			// Link end node.
			popNode.next = currInsert;
		}

		// Report end of document
		public void Open()
		{
			if (this.state == BlockState.Initial)
			{
				// Wait Pdf Document to Callback.
				this.state = BlockState.Opened;
			}
			else
				throw new InvalidOperationException();

		}

		// Check whether it is wait pdf callback.
		public bool IsOpened
		{
			get
			{
				return this.state == BlockState.Opened;
			}
		}

		// Change content rect
		public void SetBounds(RectangleF rc)
		{
			this.rect = rc;
		}

		// Report end of segment
		public void Close()
		{
			if (this.state == BlockState.Initial)
			{
				// Notify parent first.
				if (this.parent != null)
					this.parent.Close();

				this.context.OnLineEnd(this);
				this.state = BlockState.Closed;
			}

		}

		// Get fragment index.
		public int Depth
		{
			get
			{
				return this.fragmentIndex;
			}
		}

		// Convert point from acm to pdf page.
		public PointF ConvertToUnits(PointF pt)
		{
			// Convert to page
			pt = this.ToAbsolutePoint(pt);
			// Convert to the original physical unit.
			pt = this.page.ToBottomUp(pt);
			// Convert from device unit to user unit
			pt = VELTELIX.Pdf.Acm.AcmUnit.InchesToPoints(pt);
			return pt;
		}
		
		// Convert rect from acm to pdf page.
		public RectangleF ConvertToUnits(RectangleF rt)
		{
			PointF pt = rt.Location;
			pt = this.ConvertToUnits(pt);
			return new RectangleF(pt.X, 
				pt.Y, 
				VELTELIX.Pdf.Acm.AcmUnit.InchesToPoints(rt.Width), 
				-VELTELIX.Pdf.Acm.AcmUnit.InchesToPoints(rt.Height));
		}

		// Check whether this node or one of its ancestors is a push statement
		public bool HasPinnedAncestor
		{
			get
			{
				LayoutBlock node = this;
				while (node != null)
				{
					if (node.isPush)
					{
						return true;

					}
					node = node.parent;
				}
				return false;
			}
		}

		#endregion

		#region Property
		// Get rect contain me.
		public RectangleF Bounds
		{
			get
			{
				return this.rect;
			}
		}

		// Get Width of rect
		public float Width
		{
			get
			{
				return this.Bounds.Width;
			}
		}

		// Get Height of rect
		public float Height
		{
			get
			{
				return this.Bounds.Height;
			}
		}

		// Get whether it was splited.
		public bool HasContinuation
		{
			get
			{
				return this.popBlock != null;
			}
		}

		// Get the pop node if it was splited, otherwise this node.
		public LayoutBlock EffectiveBlock
		{
			get
			{
				return (this.popBlock == null) ? this : this.popBlock;
			}
		}

		// Gets user tag
		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		// Gets owner
		public ContentFlow Context
		{
			get
			{
				return this.context;
			}
		}

		// Owned page.
		public VELTELIX.Pdf.PdfPage Page
		{
			get
			{
				return this.page;
			}
		}

		// Get Parent
		public LayoutBlock Parent
		{
			get
			{
				return this.parent;
			}
		}

		// Get previous
		public LayoutBlock MainBlock
		{
			get
			{
				return this.previous;
			}
		}

		// Get next
		public LayoutBlock NextBlock
		{
			get
			{
				return this.next;
			}
		}
		#endregion

		#region Implement
		private ContentFlow context;
		private VELTELIX.Pdf.PdfPage page;
		private LayoutBlock parent;
		private LayoutBlock previous;
		private LayoutBlock next;
		private List<RectangleF> contentRects;
		private RectangleF rect;
		private int fragmentIndex; // Fragment index
		private LayoutBlock popBlock;
		
		// Status of visual node
		private BlockState state = BlockState.Initial;

		// Indicate it is a push statement.
		private bool isPush;

		// User data
		private object tag;
		#endregion
	}

	// Represent split information of a text line
	internal class Spacing
	{
		#region Construction
		public Spacing(int groupIndex, int leftStrip, int rightStrip)
		{
			this.groupIndex = groupIndex;
			this.leftStrip = leftStrip;
			this.rightStrip = rightStrip;
		}
		#endregion

		#region Property
		// Group number this segment displayed in.
		public int GroupIndex
		{
			get
			{
				return groupIndex;
			}
		}

		// Gets left strip count.
		public int LeftStrip
		{
			get
			{
				return leftStrip;
			}
		}

		// Gets right strip count.
		public int RightStrip
		{
			get
			{
				return rightStrip;
			}
		}

		// Check whether it is a good split.
		public bool IsGoodSplit
		{
			get
			{
				return leftStrip > 0 || rightStrip > 0;
			}
		}
		#endregion

		#region Implement
		private int groupIndex;
		private int leftStrip;
		private int rightStrip;
		#endregion
	}
}

/*
 * Lays out a table as a block. It resolves column widths from the given widths, where a single
 * non-positive entry takes whatever width the fixed columns leave. ArrangeRow is called once per
 * row with the cells still open. Cells whose span ends in that row are aligned to a shared row
 * mark, together with any explicit row height, and the mark is stored by row index. Commit moves
 * to the last row mark, applies bottom padding and left indent, and collects fragments.
 * LayoutBlock measures the table's height with a separate layout pass.
 */
using System;
using System.Collections.Generic;
using VELTELIX;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Acm;
namespace Pdf.Internal
{
	internal class TableLayout : BlockBox
	{
		float[] specifiedWidths;
		float[] columnWidths;
		float fixedWidth;
		PositionedMark[] cellLayouts;
		PositionedMark lastRowMark;
		/// <summary>
		/// Index of the single auto-fit column, or -1 when every width is positive.
		/// </summary>
		int autoColumn = -1;
		List<PositionedMark> rowMarks = new List<PositionedMark>();

		public TableLayout(ContentFlow apiArea, AcmTable table, float[] widths) : base(apiArea, table)
		{
			specifiedWidths = widths;

			// Widths [100, 0, 50] give autoColumn 1 and fixedWidth 150. A second non-positive
			// entry throws.
			for (int i = 0; i < widths.Length; i++)
			{
				if (widths[i] <= 0)
				{
					if (autoColumn < 0) autoColumn = i;
					else throw new Exception("A table can only have one auto fit column.");
				}
				else fixedWidth += widths[i];
			}
		}

		protected override void ResetLines(LayoutBlock block, float y)
		{
			base.ResetLines(block, y);
			rowMarks = new List<PositionedMark>();
			cellLayouts = null;
		}

		public PositionedMark[] CellLayouts
		{
			get
			{
				// The array is built lazily from rowMarks. A null entry takes the next entry's
				// mark, filled backwards so that [m0, null, null, m3] becomes [m0, m3, m3, m3].
				if (cellLayouts == null)
				{
					cellLayouts = rowMarks.ToArray();
					for (int i = cellLayouts.Length - 1; i > 0; i--)
					{
						if (cellLayouts[i - 1] == null) cellLayouts[i - 1] = cellLayouts[i];
					}
				}
				return cellLayouts;
			}
		}

		public override void OnLineEnd(LayoutBlock block)
		{
			var avail = block.Bounds.Width;

			// The auto column gets the available width minus the fixed total, floored at zero:
			// avail 400 and fixed 150 give 250. block.Tag receives its own copy of the array.
			var result = (float[])specifiedWidths.Clone();
			if (autoColumn >= 0)
			{
				var w = avail - fixedWidth;
				if (w < 0) w = 0;
				result[autoColumn] = w;
			}

			columnWidths = result;
			block.Tag = (float[])result.Clone();
		}
		public float[] ColumnWidths
		{
			get { return columnWidths; }
		}

		public PositionedMark ArrangeRow(TableLayout owner, PositionedMark rlayout, AcmTableRow row, TableCellLayout[] pc)
		{
			// One slot per cell plus a last slot for the end of an explicit row height. Slots stay
			// null for cells that still span later rows.
			var l = new PositionedMark[pc.Length + 1];

			for (int i = 0; i < pc.Length; i++)
			{
				var c = pc[i];
				if (c != null)
				{
					if (!c.ConsumeRowSpan())
					{
						var a = new PositionedMark(c.CurrentLine, c.CurrentLineOffset);
						a = a.AdvanceLine();
						l[i] = a;
					}
				}
			}

			var rh = row.GetEffectiveStyle().Height;
			if (rh.HasValue)
			{
				// The owner is moved to the row start and advanced by the row height to read the
				// end position. Its original position is then restored, so measuring leaves the
				// owner's flow where it was.
				var old = owner.GetPosition();
				var cell = rlayout.Clone();
				owner.SetPosition(cell);

				owner.AdvanceBy(rh.Value);
				cell = owner.GetPosition();

				owner.SetPosition(old);
				l[pc.Length] = cell;
			}

			lastRowMark = PositionedMark.AlignMarks(l);

			while (rowMarks.Count > row.Index) rowMarks.RemoveAt(row.Index);
			rowMarks.Add(lastRowMark);

			for (int i = 0; i < pc.Length; i++)
			{
				if (l[i] != null)
				{
					// Finished cells are placed on the shared mark and cleared from pc, so the
					// caller's array keeps only the cells that span later rows.
					pc[i].ApplyLayout(lastRowMark);
					pc[i] = null;
				}
			}

			return lastRowMark;
		}

		public void Commit()
		{
			FlushContent();

			if (lastRowMark != null) SetPosition(lastRowMark);

			ApplyBottomPadding();
			ApplyLeftIndent();
			CollectFragments();
		}

		protected override float LayoutBlock(LayoutBlock block, float y)
		{
			var table = (AcmTable)Content;
			var dl = table.Parent.GetRenderNode();
			var env = dl.Flow;
			// The parent flow's position is saved and restored around Arrange and CompleteLayout.
			// The height comes from a fresh LayoutPass over the table's own flow.
			var old = env.GetPosition();
			env.SetPosition(new PositionedMark(block, y));
			table.Arrange(table.Parent.GetRenderNode());
			table.CompleteLayout();
			env.SetPosition(old);
			var calc = new LayoutPass(table.GetRenderNode().Flow, null);
			calc.Layout();
			return calc.TotalHeight;
		}
	}
}

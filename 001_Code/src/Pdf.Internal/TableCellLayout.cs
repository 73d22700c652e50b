/*
 * Lays out one table cell as a block inside its parent table, narrowing each placed line to the
 * horizontal slice its columns cover. While arranging rows, the owning table calls ConsumeRowSpan
 * to learn whether the cell ends in the current row, and ApplyLayout then pins the cell to that
 * row's aligned position. ResetLines restores the full row-span count, so a re-layout starts over.
 */
using VELTELIX.Pdf.Acm;
using VELTELIX.Pdf;
namespace Pdf.Internal
{
	internal class TableCellLayout : BlockBox
	{
		int columnIndex;
		int rowSpan;
		/// <summary>
		/// Rows of the span not yet consumed. It starts at rowSpan and drops by one for each row
		/// the table arranges.
		/// </summary>
		int remainingRows;

		public TableCellLayout(ContentFlow apiArea, AcmTableCell cell, int colIndex) : base(apiArea, cell)
		{
			columnIndex = colIndex;
			remainingRows = rowSpan = cell.RowSpan;
		}
		protected override void ResetLines(LayoutBlock block, float y)
		{
			base.ResetLines(block, y);
			remainingRows = rowSpan;
		}

		TableLayout Table
		{
			// The parent is cast to TableLayout without a check, so any other parent type throws.
			get { return (TableLayout)Parent; }
		}
		public AcmTableCell Cell
		{
			get { return (AcmTableCell)Content; }
		}

		protected override void OnLinePlaced(LayoutBlock block)
		{
			base.OnLinePlaced(block);
			var line = LastLine;

			float lft = 0;
			var cols = Table.ColumnWidths;
			// The left offset is the sum of the columns before this one: widths [100, 50, 80] with
			// columnIndex 2 give 150.
			for (int i = 0; i < columnIndex; i++) lft += cols[i];

			var w = 0f;
			for (int i = 0; i < Cell.ColSpan; i++)
			{
				var index = columnIndex + i;
				// A span running past the last column is cut off at the available columns.
				if (index >= cols.Length) break;
				w += cols[index];
			}

			//需要减去水平边距
			var padding = Cell.GetEffectiveStyle().GetPadding();
			w -= padding.Horizontal;

			var rc = line.Bounds;
			if (lft + w > rc.Width)
			{
				w = rc.Width - lft;
				if (w <= 0) w = 0.1f;
			}
			rc = new System.Drawing.RectangleF(rc.Left + lft, rc.Top, w, rc.Height);

			line.SetBounds(rc);
		}

		public bool ConsumeRowSpan()
		{
			// With RowSpan 2, the first call leaves 1 and returns true, and the second leaves 0
			// and returns false, which marks this row as the cell's last.
			remainingRows--;
			return remainingRows > 0;
		}

		public void Refresh()
		{
			FlushContent();
			SplitAcrossPages();
			ApplyBottomPadding();
		}

		public void ApplyLayout(PositionedMark rlayout)
		{
			SeekPosition(rlayout);
			CollectFragments(false);
		}
	}
}

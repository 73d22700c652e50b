using System;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// A table: rows (AcmTableRow) of cells (AcmTableCell) in columns of the given widths (inches);
    /// one column may have a width of 0 or less: it takes the width the others leave. Every cell of a
    /// row is as tall as the row's tallest cell; a table taller than the page goes on on the next page.
    /// </summary>
    public class AcmTable : AcmBlock
    {
        private float[] columnWidths;

        // The cell layouts of the row being laid out, by column (cells of earlier rows that span it too).
        internal TableCellLayout[] ActiveCells;

        public AcmTable(params float[] columnWidths)
        {
            if (columnWidths == null || columnWidths.Length == 0) throw new ArgumentException("A table must have at least one column.");
            this.columnWidths = columnWidths;
        }

        internal override ContentFlow CreateLayout(ContentRenderNode node)
        {
            return new TableLayout(node.Flow, this, this.columnWidths);
        }

        internal override void LayoutChildren(ContentRenderNode node)
        {
            this.ActiveCells = new TableCellLayout[this.columnWidths.Length];
            foreach (AcmContent child in this.Children)
            {
                if (!(child is AcmTableRow)) throw new Exception("An AcmTable can only contain AcmTableRow objects.");
                child.LayOut(node);
            }
        }

        internal override void CompleteLayout(ContentRenderNode node)
        {
            ((TableLayout)node.Flow).Commit();
        }

        // Lays the table out again under its parent (TableLayout.LayoutBlock); CompleteLayout() ends it.
        internal void Arrange(ContentRenderNode parentNode)
        {
            this.LayoutChildren(this.StartLayout(parentNode));
        }

        internal void CompleteLayout()
        {
            this.GetRenderNode().EndLayout();
        }
    }

    /// <summary>
    /// A row of an AcmTable. Its cells take the table's columns from left to right, skipping the
    /// columns of cells of rows above that span this row too.
    /// </summary>
    public class AcmTableRow : AcmBlock
    {
        public AcmTableRow(params AcmTableCell[] cells)
            : base(cells)
        {
        }

        // The index of the row in its table.
        internal int Index
        {
            get { return this.ItemIndex; }
        }

        // The cells are laid out in the table's flow.
        internal override ContentFlow CreateLayout(ContentRenderNode node)
        {
            return null;
        }

        internal override void CompleteLayout(ContentRenderNode node)
        {
        }

        internal override void LayoutChildren(ContentRenderNode node)
        {
            AcmTable table = (AcmTable)this.Parent;
            TableLayout layout = (TableLayout)node.Flow;
            TableCellLayout[] cells = table.ActiveCells;
            PositionedMark top = layout.GetPosition();
            int column = 0;
            foreach (AcmContent child in this.Children)
            {
                AcmTableCell cell = child as AcmTableCell;
                if (cell == null) throw new Exception("An AcmTableRow can only contain AcmTableCell objects.");
                while (column < cells.Length && cells[column] != null) column++;
                if (column >= cells.Length) throw new Exception("A table row has more cells than the table has columns.");
                cell.ColumnIndex = column;
                cell.LayOut(node);
                cells[column] = (TableCellLayout)cell.GetRenderNode().Flow;
                column += cell.ColSpan;
            }
            layout.SetPosition(layout.ArrangeRow(layout, top, this, cells));
        }
    }

    /// <summary>
    /// A cell of an AcmTableRow; it may span several columns (ColSpan) and rows (RowSpan).
    /// </summary>
    public class AcmTableCell : AcmBlock
    {
        private int rowSpan = 1;
        private int colSpan = 1;

        internal int ColumnIndex;

        public AcmTableCell(params AcmContent[] children)
            : base(children)
        {
        }

        public int RowSpan
        {
            get { return this.rowSpan; }
            set { this.rowSpan = Math.Max(1, value); }
        }

        public int ColSpan
        {
            get { return this.colSpan; }
            set { this.colSpan = Math.Max(1, value); }
        }

        internal override ContentFlow CreateLayout(ContentRenderNode node)
        {
            return new TableCellLayout(node.Flow, this, this.ColumnIndex);
        }

        // The cell is finished when its row is arranged (TableLayout.ArrangeRow).
        internal override void CompleteLayout(ContentRenderNode node)
        {
            ((TableCellLayout)node.Flow).Refresh();
        }
    }
}

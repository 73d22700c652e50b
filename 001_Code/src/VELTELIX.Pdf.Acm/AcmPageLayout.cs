using System.Drawing;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// The layout of a page AcmRender fills: page size, margins and columns (all in inches).
    /// </summary>
    public class AcmPageLayout
    {
        private AcmPadding margin;
        private SizeF? pageSize;
        private AcmColumn[] columns;

        public AcmPageLayout(AcmPadding margin)
        {
            this.margin = margin;
        }

        public AcmPageLayout(SizeF pageSize, AcmPadding margin, AcmColumn[] columns)
        {
            this.pageSize = pageSize;
            this.margin = margin;
            this.columns = columns;
        }

        public AcmPadding Margin
        {
            get { return this.margin; }
            set { this.margin = value; }
        }

        public SizeF? PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        public AcmColumn[] Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }
    }

    /// <summary>
    /// A column of a page: its left position and width in inches from the left edge of the page.
    /// </summary>
    public class AcmColumn
    {
        private float position;
        private float width;

        public AcmColumn(float position, float width)
        {
            this.position = position;
            this.width = width;
        }

        public float Position
        {
            get { return this.position; }
        }

        public float Width
        {
            get { return this.width; }
        }
    }
}

using Pdf.Internal;

namespace VELTELIX.Pdf
{
    /// <summary>
    /// Represents a pair of layout values that can be used to evaluate 
    /// the on-page position of boxes. 
    /// </summary>
    public class YRange
    {
        /// <summary>
        /// Gets the top of this box.
        /// </summary>
        protected int topEdge;
        /// <summary>
        /// Gets the height of this box.
        /// </summary>
        protected int heightValue;
        /// <summary>
        /// Gets the bottom of this box.
        /// </summary>
        protected int bottomEdge;

        /// <summary>
        /// Initialize a new YRange instance.
        /// </summary>
        internal YRange()
        {
        }

        /// <summary>
        /// Initialize a new YRange instance.
        /// </summary>
        /// <param name="top">The position of the top of the box.</param>
        /// <param name="height">The height of the box.</param>
        public YRange(int top, int height)
        {
            this.topEdge = top;
            this.heightValue = height;
            this.bottomEdge = this.topEdge + this.heightValue;
        }

        internal YRange(ColumnKey key)
        {
            this.topEdge = key.Top;
            this.bottomEdge = key.Bottom;
            this.heightValue = this.bottomEdge - this.topEdge;
        }

        /// <summary>
        /// Gets the top of this box.
        /// </summary>
        public int Top
        {
            get { return this.topEdge; }
            internal set
            {
                this.topEdge = value;
                this.heightValue = this.bottomEdge - this.topEdge;
                if (this.heightValue < 0) this.heightValue = 0;
                this.bottomEdge = this.topEdge + this.heightValue;
            }
        }
        /// <summary>
        /// Gets the height of this box.
        /// </summary>
        public int Height
        {
            get { return this.heightValue; }
            internal set
            {
                this.heightValue = value;
                if (this.heightValue < 0) this.heightValue = 0;
                this.bottomEdge = this.topEdge + this.heightValue;
            }
        }
        /// <summary>
        /// Gets the bottom of this box.
        /// </summary>
        public int Bottom
        {
            get { return this.bottomEdge; }
        }

        /// <summary>
        /// Converts the value of this instance to a string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Top={0}, Bottom={1}", this.Top, this.Bottom);
        }
    }
}

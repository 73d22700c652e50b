/*
 * Shows the wait cursor for the life of a using block. The constructor saves the current cursor
 * and sets the wait cursor, and Dispose restores the saved cursor.
 */
namespace Borders.Internal
{
    using System;
    using System.Windows.Forms;

    internal class WaitCursorScope : IDisposable
    {
        private System.Windows.Forms.Cursor previousCursor;

        public WaitCursorScope()
        {
            this.previousCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        public void Dispose()
        {
            System.Windows.Forms.Cursor.Current = this.previousCursor;
        }
    }
}

// Part of the stand-in for the native Chromium engine of VELTELIX.WebEngine (see StandInEngine.cs).
namespace StandIn
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The window a view shows its page in: the native renderer paints into the window whose handle WebView.Create
    /// was given. The stand-in runs in this process, so that handle is a WinForms control's; it paints the page's
    /// plain text layout (Page.Draw) in the control, white behind it, and repaints after each load and resize.
    /// </summary>
    internal class ViewWindow
    {
        private readonly Control control;
        private readonly Func<Page> page;

        private ViewWindow(Control control, Func<Page> page)
        {
            this.control = control;
            this.page = page;
            control.Paint += OnPaint;
            control.Resize += OnResize;
            Redraw();
        }

        /// <summary>
        /// The window of the handle, or null when the handle is no WinForms control's (IntPtr.Zero: a view without
        /// a window).
        /// </summary>
        public static ViewWindow Attach(IntPtr handle, Func<Page> page)
        {
            Control control = handle == IntPtr.Zero ? null : Control.FromHandle(handle);
            return control == null ? null : new ViewWindow(control, page);
        }

        public void Detach()
        {
            control.Paint -= OnPaint;
            control.Resize -= OnResize;
            Redraw();
        }

        /// <summary>
        /// Has the window painted again, on the thread that owns it.
        /// </summary>
        public void Redraw()
        {
            if (control.IsDisposed) return;
            if (control.InvokeRequired) control.BeginInvoke(new MethodInvoker(control.Invalidate));
            else control.Invalidate();
        }

        private void OnResize(object sender, EventArgs e)
        {
            control.Invalidate();
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.White, control.ClientRectangle);
            page().Draw(e.Graphics, control.ClientSize.Width);
        }
    }
}

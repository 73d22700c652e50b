using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace EO.Apps
{
    /// <summary>
    /// A small modal window that shows a message while a piece of work runs on a worker thread.
    /// </summary>
    public class WaitWnd : Window
    {
        private bool m_Done;

        private WaitWnd(string message)
        {
            Content = new TextBlock { Text = message, Margin = new Thickness(24) };
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.ToolWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The window stays until the work is done.
            e.Cancel = !m_Done;
            base.OnClosing(e);
        }

        /// <summary>
        /// Runs action on a worker thread while the wait window shows message. Returns true when the action
        /// completed; when it failed, shows the error and returns false.
        /// </summary>
        public static bool Run(UpdaterService updater, string message, Action action)
        {
            WaitWnd wnd = new WaitWnd(message);
            wnd.Owner = updater.Window;
            wnd.Title = updater.Window != null ? updater.Window.Title : "";

            Exception error = null;
            Thread worker = new Thread(delegate()
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                wnd.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    wnd.m_Done = true;
                    wnd.Close();
                }));
            });
            worker.IsBackground = true;
            wnd.Loaded += delegate { worker.Start(); };
            wnd.ShowDialog();

            if (error != null)
            {
                updater.MsgBox(error.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
    }
}

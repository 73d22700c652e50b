using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Controls.Internal
{
    /// <summary>
    /// Mouse-drag selection in a list: while the mouse is captured, the item under the pointer
    /// becomes the selection end; pointing past an edge scrolls the list.
    /// </summary>
    internal static class DragCaptureHelper
    {
        internal static readonly TimeSpan TimerInterval = TimeSpan.FromMilliseconds(100);

        internal static ScrollViewer GetScrollViewer(ItemsControl itemsControl)
        {
            return VisualTreeFinder.FindDescendant<ScrollViewer>(itemsControl);
        }

        internal static void UpdateDragSelection(LorlaNor.ListBox listBox, object focusedItem)
        {
            Point point = Mouse.GetPosition(listBox);
            ScrollViewer scrollViewer = GetScrollViewer(listBox);
            if (scrollViewer != null)
            {
                if (point.Y < 0) scrollViewer.LineUp();
                else if (point.Y > listBox.ActualHeight) scrollViewer.LineDown();
                if (point.X < 0) scrollViewer.LineLeft();
                else if (point.X > listBox.ActualWidth) scrollViewer.LineRight();
            }
            point.X = Math.Max(1, Math.Min(point.X, listBox.ActualWidth - 1));
            point.Y = Math.Max(1, Math.Min(point.Y, listBox.ActualHeight - 1));
            IInputElement hit = listBox.InputHitTest(point);
            LorlaNor.ListBoxItem item = hit as DependencyObject != null ? VisualTreeFinder.FindAncestor<LorlaNor.ListBoxItem>((DependencyObject)hit) : null;
            if (item != null && listBox.ItemContainerGenerator.ItemFromContainer(item) != focusedItem)
                listBox.HandleItemMouseMove(item);
        }
    }
}

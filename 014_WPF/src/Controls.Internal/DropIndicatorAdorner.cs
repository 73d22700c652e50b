/*
 * Positions and draws a thin bar over the drag-and-drop host element to show where a dragged item
 * would land. ShowBetween and ShowAt compute the bar's rectangle in the host's coordinates and
 * store it in a shared field. They then invalidate measure and attach the adorner to the host's
 * adorner layer if it is not already there. MeasureOverride sizes the adorner to that rectangle,
 * GetDesiredTransform moves it to the rectangle's origin, and OnRender fills it with the host's
 * brush. Hide detaches it, so the next show attaches it again.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace Controls.Internal
{
    /// <summary>
    /// Displays a drop indicator adorner.
    /// </summary>
    [Obfuscation(Exclude=false,ApplyToMembers=true,Feature="rename")]
    class DropIndicatorAdorner : Adorner
    {
        /// <summary>
        /// The bar rectangle in host coordinates: its size drives measuring and its position drives
        /// the translate transform.
        /// </summary>
        private Rect indicator;
        private IItemDragDropHandler dragDropHandler;
        /// <summary>
        /// Null while the adorner is detached; Show sets it and Hide clears it.
        /// </summary>
        private AdornerLayer adornerLayer;

        public DropIndicatorAdorner(IItemDragDropHandler dragDropHandler)
            : base((UIElement)dragDropHandler)
        {
            this.dragDropHandler = dragDropHandler;
            // Keeps the bar from taking mouse hits away from the host during a drag.
            IsHitTestVisible = false;
        }

        public void ShowBetween(IItemsHost start, IItemsHost end)
        {
            Rect rc1 = new Rect(), rc2 = new Rect();

            if (start != null && end != null)
            {
                rc1 = ItemToScreenRect(start);
                rc2 = ItemToScreenRect(end);
            }
            else if (start != null)
            {
                rc1 = ItemToScreenRect(start);
                // A 2-unit strip just below start acts as the second rectangle, so y becomes (B +
                // B) / 2 = B and the bar is centred on start's bottom edge.
                rc2 = new Rect(rc1.Left, rc1.Bottom, rc1.Width, 2);
            }
            else if (end != null)
            {
                rc2 = ItemToScreenRect(end);
                // The same idea mirrored: the strip ends exactly at end's top edge, so the bar is
                // centred on that edge.
                rc1 = new Rect(rc2.Left, rc2.Top - 2, rc2.Width, 2);
            }
            else
            {
                FrameworkElement de = (FrameworkElement)dragDropHandler;
                // With no items, rc2 stays the zero rectangle at (0,0). For a host 100 wide, y =
                // (0 + 2) / 2 = 1, x = 0 and r = 98, giving a bar of (0, 0, 98, 2).
                rc1 = new Rect(2, 2, de.RenderSize.Width - 4, 2);
            }

            double y;
            // Takes the midpoint of the gap between whichever rectangle is higher and the other.
            // For example, start (0,10,80,20) and end (0,34,80,20) give y = (30 + 34) / 2 = 32, so
            // the bar spans y 31 to 33.
            if (rc1.Y < rc2.Y)
            {
                y = (rc1.Bottom + rc2.Top) / 2;
            }
            else
            {
                y = (rc2.Bottom + rc1.Top) / 2;
            }

            double x = Math.Min(rc1.X, rc2.X);
            double r = Math.Max(rc1.Right, rc2.Right);
            indicator = new Rect(x, y - 1, r - x, 2);
            UIElement ue = (UIElement)dragDropHandler;
            // Clips the bar to the host. With no overlap, Intersect yields Rect.Empty, whose
            // infinite size makes OnRender draw nothing.
            indicator = Rect.Intersect(indicator, new Rect(0, 0, ue.RenderSize.Width, ue.RenderSize.Height));

            InvalidateMeasure();
            Show();
        }

        public void ShowAt(LorlaNor.TreeViewItem item)
        {
            indicator = ItemToScreenRect(item);
            InvalidateMeasure();
            Show();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return indicator.Size;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // OnRender draws at (0,0), so the layer's own transform is followed by a shift to the
            // bar's origin.
            return new GeneralTransformGroup()
            {
                Children =
                    {
                        base.GetDesiredTransform(transform),
                        new TranslateTransform(indicator.X, indicator.Y)
                    }
            };
        }

        private Rect ItemToScreenRect(IItemsHost item)
        {
            FrameworkElement fe = item.GetContainer();
            // Going through screen coordinates expresses the container's position in the host's
            // space, however deeply it is nested.
            Point p = fe.PointToScreen(new Point());
            p = ((UIElement)dragDropHandler).PointFromScreen(p);
            return new Rect(p.X, p.Y, fe.RenderSize.Width, fe.RenderSize.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (double.IsInfinity(indicator.Width) || double.IsInfinity(indicator.Height))
            {
                return;
            }

            Brush brush = dragDropHandler.GetDropIndicatorBrush();
            drawingContext.DrawRectangle(brush, null, new Rect(0, 0, indicator.Width, indicator.Height));
        }

        private void Show()
        {
            // The adorner is added to the layer only once; later calls only refresh the layer's
            // layout.
            if (adornerLayer == null)
            {
                adornerLayer = AdornerLayer.GetAdornerLayer((UIElement)dragDropHandler);
                adornerLayer.Add(this);
            }
            adornerLayer.Update((UIElement)dragDropHandler);
        }

        public void Hide()
        {
            // Does nothing if the adorner was never shown or was already hidden.
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
                adornerLayer = null;
            }
        }
    }
}

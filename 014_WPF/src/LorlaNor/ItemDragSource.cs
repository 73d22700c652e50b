/*
 * Drag-and-drop rearranging of items between items controls inside one window. Activate sets up a
 * DragTracker on the source item. When the tracker calls HandleMouseDraged, a cancelable rearrange
 * event is raised, the window's drag events are hooked, a translucent ghost adorner is shown and a
 * blocking DoDragDrop runs with an ItemDragData payload. During the drag, EventHandler_Drop moves
 * the ghost, finds the handler under the pointer, raises drag-over or drop events on it and picks
 * auto-scroll or auto-expand, which a DispatcherTimer carries out in OnExpandTimerTick. After
 * DoDragDrop returns, the hooks, the target state and the adorner are undone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Threading;
using Controls.Internal;

namespace LorlaNor
{
    [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    class ItemDragSource
    {
        /// <summary>
        /// The source element must implement IItemsHost, or this cast throws InvalidCastException.
        /// </summary>
        public ItemDragSource(FrameworkElement source)
        {
            _SourceElement = source;
            _SourceItemsHost = (IItemsHost)source;
        }

        /// <summary>
        /// Swaps the item and container that drags start from. If dragging was enabled, the old
        /// tracker is torn down first and a new one is built for the new item.
        /// </summary>
        public void Attach(FrameworkElement sourceItem, FrameworkElement sourceContainer)
        {
            bool enabled = _Enabled;
            if (enabled)
            {
                Detach();
            }
            _SourceItem = sourceItem;
            _SourceContainer = sourceContainer;
            if (enabled)
            {
                Activate();
            }
        }


        public FrameworkElement HostElement
        {
            get { return _SourceContainer; }
        }


        /// <summary>
        /// Named data format under which HandleMouseDraged stores the ItemDragData payload and
        /// EventHandler_Drop reads it back.
        /// </summary>
        internal static DataFormat DragDataFormat = DataFormats.GetDataFormat("EO_ItemDragDrop");

        /// <summary>
        /// Disables dragging, disposes the tracker and removes any ghost. Each step checks for
        /// null, so repeated calls do nothing further.
        /// </summary>
        public void Detach()
        {
            _Enabled = false;
            if (_DragTracker != null)
            {
                _DragTracker.Dispose();
                _DragTracker = null;
            }
            DetachDropAdorner();
        }
        /// <summary>
        /// Returns at once when already enabled. The flag is set even when no item or container is
        /// attached yet, so a later Attach builds the tracker.
        /// </summary>
        public void Activate()
        {
            if (_Enabled)
            {
                return;
            }

            _Enabled = true;
            if (_SourceItem == null || _SourceContainer == null)
            {
                return;
            }
            // Detach clears _Enabled, which is why the next line sets it again before the tracker
            // is created.
            Detach();
            _Enabled = true;
            _DragTracker = new DragTracker(_SourceItem, TimeSpan.MinValue, false);
            // The whole drag runs inside HandleMouseDraged, called through the tracker's
            // CanStartDrag.
            _DragTracker.CanStartDrag += new Func<bool>(HandleMouseDraged);
        }

        DragAdorner _DropIndicatorAdorner;
        /// <summary>
        /// Removes the ghost from its adorner layer and drops the reference. Does nothing when
        /// there is no ghost.
        /// </summary>
        void DetachDropAdorner()
        {
            if (_DropIndicatorAdorner == null)
            {
                return;
            }
            _DropIndicatorAdorner.RemoveFromLayer();
            _DropIndicatorAdorner = null;

        }

        /// <summary>
        /// Also hooked to DragEnter, so entering the window is handled like moving over it.
        /// </summary>
        void DragOver(object sender, DragEventArgs e)
        {
            EventHandler_Drop(e,false);
        }
        void DragDrop(object sender, DragEventArgs e)
        {
            EventHandler_Drop(e, true);
        }

        /// <summary>
        /// Shared body for drag-over and drop. It moves the ghost, finds the target, raises the
        /// item events, sets the allowed effect and chooses auto-scroll or auto-expand. Every
        /// branch marks the event handled.
        /// </summary>
        private void EventHandler_Drop(DragEventArgs e, bool drop)
        {
            Point posTargetContainer = e.GetPosition(this._SourceContainer);

            // Subtracting the grab offset keeps the grab point under the pointer. For example, an
            // item grabbed at 12,8 with the pointer at 100,50 in the container puts the ghost at
            // 88,42.
            _DropIndicatorAdorner.Visibility = Visibility.Visible;
            _DropIndicatorAdorner.SetOffset(posTargetContainer.X - _DropIndicatorAdorner_OffsetInSource.X, posTargetContainer.Y - _DropIndicatorAdorner_OffsetInSource.Y);

            DependencyObject tvi = (DependencyObject)e.OriginalSource;
            IItemDragDropHandler treeViewItem = null;
            // Walks up from the hit element until it finds the first IItemDragDropHandler. It uses
            // the visual parent for visuals and the logical parent otherwise, and after the break
            // tvi is that handler.
            for (; tvi != null; tvi = tvi is Visual ? VisualTreeHelper.GetParent(tvi) : LogicalTreeHelper.GetParent(tvi))
            {
                treeViewItem = (tvi as IItemDragDropHandler);
                if (treeViewItem != null)
                {
                    break;
                }
            }


            // When the pointer moves to another handler, the drag state of the previous one is
            // cleared. Moving over no handler keeps the last one.
            if (treeViewItem != null && _LastTarget != treeViewItem)
            {
                if (_LastTarget != null)
                {
                    _LastTarget.ClearDragState();
                }

                _LastTarget = treeViewItem;
            }

            DragScrollMode scrollAction = DragScrollMode.None;

            IItemsHost scrollElement = null;

            if (treeViewItem != null)
            {
                // tvi is the handler found above, so that handler must also be an ItemsControl or
                // this cast throws.
                ItemsControl tv = (ItemsControl)tvi;
                object targetItem1;
                object targetItem2;
                UIElement targetContainer1;
                UIElement targetContainer2;


                bool handled = HandleDragEvent(e, tv, out targetItem1, out targetContainer1, out targetItem2, out targetContainer2);

                bool needScroll = false;

                Point posTV = e.GetPosition(tv);

                // needScroll is true only when the pointer is strictly inside the rendered bounds.
                // In a 200 by 100 control, 50,5 counts and 0,5 does not.
                if (posTV.X > 0 && posTV.Y > 0)
                {
                    if (posTV.X < tv.RenderSize.Width && posTV.Y < tv.RenderSize.Height)
                    {
                        needScroll = true;
                    }
                }


                if (handled || needScroll)
                {
                    // Null when HandleDragEvent found no container.
                    IItemsHost treeViewItem1 = (IItemsHost)targetContainer1;

                    // GetData gives null when the drag does not carry the ItemDragData format, and
                    // then no item event is raised.
                    ItemDragData ds = (ItemDragData)e.Data.GetData(DragDataFormat.Name);

                    if (ds != null)
                    {

                        if (drop)
                        {
                            ItemDropEventArgs ea = new ItemDropEventArgs(treeViewItem.DropEvent(), ds.SourceItem, ds.SourceItemContainer, targetItem1, targetContainer1, targetItem2, targetContainer2);
                            treeViewItem.OnItemDrop(ea);
                        }
                        else
                        {
                            ItemDragOverEventArgs ea = new ItemDragOverEventArgs(treeViewItem.DragOverEvent(), ds.SourceItem, ds.SourceItemContainer, targetItem1, targetContainer1, targetItem2, targetContainer2);
                            treeViewItem.OnItemDragOver(ea);
                            // A handler that sets Canceled refuses the drop. Otherwise holding
                            // Ctrl switches the effect from Move to Copy.
                            if (ea.Canceled)
                            {
                                e.Effects = DragDropEffects.None;
                            }
                            else
                            {

                                if (IsCopyModifierPressed(ea) == true)
                                {
                                    e.Effects = DragDropEffects.Copy;
                                }
                                else
                                {
                                    e.Effects = DragDropEffects.Move;
                                }
                            }
                        }
                    }

                    // targetItem2 stays null when the pointer is in the middle of an item rather
                    // than on its edge, and only then may the item be auto-expanded.
                    if (targetItem2 == null)
                    {
                        if (treeViewItem1 != null)
                        {
                            if (treeViewItem1.IsRearrangeEnabled())
                            {
                                scrollAction = DragScrollMode.Expand;
                                scrollElement = treeViewItem1;
                            }
                        }
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                    ((IItemDragDropHandler)tv).ClearDragState();
                }

                // Edge scrolling uses a 10 pixel band and tests left, top, right and bottom in
                // that order, so 5,5 in the corner gives ScrollLeft. It applies only when
                // expansion was not chosen.
                if (scrollAction == DragScrollMode.None)
                {
                    if (posTV.X < 10)
                    {
                        scrollAction = DragScrollMode.ScrollLeft;
                    }
                    else if (posTV.Y < 10)
                    {
                        scrollAction = DragScrollMode.ScrollUp;
                    }
                    else if (posTV.X > tv.RenderSize.Width - 10)
                    {
                        scrollAction = DragScrollMode.ScrollRight;
                    }
                    else if (posTV.Y > tv.RenderSize.Height - 10)
                    {
                        scrollAction = DragScrollMode.ScrollDown;
                    }
                }


                // The timer restarts only when the mode or the expand target changes, so repeated
                // DragOver events in the same zone do not reset its countdown. Scrolling ticks
                // every 200 ms and expansion waits 1000 ms.
                if (scrollAction != _ScrollAction || _AutoExpandControl != scrollElement)
                {
                    if (_AutoExpandTimer != null)
                    {
                        _AutoExpandTimer.Stop();
                    }
                    _ScrollAction = scrollAction;
                    _AutoExpandControl = scrollElement;
                    _AutoExpandSteps = 0;
                    if (scrollAction != DragScrollMode.None)
                    {
                        int interval = 200;
                        if (scrollAction == DragScrollMode.Expand)
                        {
                            interval = 1000;
                        }
                        if (_AutoExpandTimer == null)
                        {
                            _AutoExpandTimer = new DispatcherTimer();
                            _AutoExpandTimer.Tick += OnExpandTimerTick;
                        }
                        _AutoExpandTimer.Interval = new TimeSpan(0, 0, 0, 0, interval);
                        _AutoExpandTimer.Start();
                    }
                }

            }
            else
            {
                // No handler is under the pointer, so the drop is refused.
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Copy is possible only when the dragged item is itself a UIElement and either Ctrl key is
        /// held down.
        /// </summary>
        internal static bool IsCopyModifierPressed(ItemDragEventArgs e)
        {
            if(!(e.SourceItem is UIElement))
            {
                return false;
            }
            return  Keyboard.IsKeyDown(Key.LeftCtrl) == true || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        /// <summary>
        /// Checks IsDropAllowed on the element, or with checkParent on its parent items control one
        /// level up. Elements that are not IItemsHost yield fallback.
        /// </summary>
        internal static bool IsDropAllowed(UIElement e, bool checkParent, bool fallback)
        {
            IItemsHost tvi = e as IItemsHost;
            if (tvi == null)
            {
                return fallback;
            }
            if (checkParent)
            {
                return IsDropAllowed(tvi.GetParentItemsControl(), false, fallback);
            }
            else
            {
                return tvi.IsDropAllowed();
            }
        }

        /// <summary>
        /// Hides the ghost rather than removing it, so the next DragOver shows it again.
        /// </summary>
        void DragLeave(object sender, DragEventArgs e)
        {
            _DropIndicatorAdorner.Visibility = Visibility.Hidden;
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Takes the nearest IItemsHost above the hit element as the first target, along with its
        /// item, and returns false only when there is none. A pointer within 3 pixels of the
        /// container's top or bottom edge also asks GetTreeViewItemParent for a second target, with
        /// prev true at the top. In a 20 pixel high container, Y 1.5 is the top edge, Y 18 is the
        /// bottom edge and Y 10 leaves the second target null.
        /// </summary>
        bool HandleDragEvent(DragEventArgs e, ItemsControl tv, out object target1, out UIElement target1Container,
                out object target2, out UIElement target2Container)
        {

            target1 = null;
            target2 = null;
            target1Container = null;
            target2Container = null;

            IItemsHost tvi = VisualTreeFinder.FindAncestor<IItemsHost>((DependencyObject)e.OriginalSource);
            if (tvi == null)
            {
                return false;
            }
            target1Container = (UIElement)tvi;
            target1 = ItemsControlHelper.ItemFromContainer(target1Container);



            {
                FrameworkElement tiFramework = target1Container as FrameworkElement;

                if (tiFramework != null)
                {
                    Point pos = e.GetPosition(tiFramework);
                    int edge = 3;
                    if (pos.Y < edge)
                    {
                        GetTreeViewItemParent(target1, target1Container, true, out target2, out target2Container);
                    }
                    else if (pos.Y > tiFramework.RenderSize.Height - edge)
                    {
                        GetTreeViewItemParent(target1, target1Container, false, out target2, out target2Container);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only TreeViewItem containers can supply a second target. For any other container both
        /// outputs stay null and the result is false.
        /// </summary>
        bool GetTreeViewItemParent(object target1, DependencyObject target1Container, bool prev, out object target2,
            out UIElement target2Container)
        {
            target2 = null;
            target2Container = null;
            return target1Container is TreeViewItem ?
                ((TreeViewItem)target1Container).GetParentItem(prev, out target2, out target2Container) : false;

        }
        /// <summary>
        /// Moves one line per call. Left and up act only while the offset is above zero, while
        /// right and down are always issued.
        /// </summary>
        void Scroll(ScrollViewer scrollViewer, DragScrollMode action)
        {
            switch (action)
            {
                case DragScrollMode.ScrollLeft:
                    if (scrollViewer.HorizontalOffset > 0)
                    {
                        scrollViewer.LineLeft();
                    }
                    break;
                case DragScrollMode.ScrollUp:
                    if (scrollViewer.VerticalOffset > 0)
                    {
                        scrollViewer.LineUp();
                    }
                    break;
                case DragScrollMode.ScrollRight:
                    scrollViewer.LineRight();
                    break;
                case DragScrollMode.ScrollDown:
                    scrollViewer.LineDown();
                    break;
            }
        }

        /// <summary>
        /// Expand refreshes the hovered item after a delay; the other modes scroll toward their
        /// side.
        /// </summary>
        enum DragScrollMode
        {
            None,
            Expand,
            ScrollLeft,
            ScrollUp,
            ScrollRight,
            ScrollDown,
        }

        FrameworkElement _SourceContainer;
        FrameworkElement _SourceElement;
        IItemsHost _SourceItemsHost;
        /// <summary>
        /// True between Activate and Detach, even when no tracker exists yet.
        /// </summary>
        bool _Enabled;

        FrameworkElement _SourceItem;

        /// <summary>
        /// Runs the whole drag from the tracker's callback and always returns false. It first
        /// raises the rearrange event on the items control, and a handler that sets Canceled stops
        /// the drag before anything is hooked. The hooks and the adorner are created before
        /// DoDragDrop and undone after it, which works because DoDragDrop blocks until the drag
        /// ends.
        /// </summary>
        bool HandleMouseDraged()
        {
            ItemsControl ic = this._SourceItemsHost.GetItemsControl();

            object item = ItemsControlHelper.ItemFromContainer(this._SourceElement);

            ItemDragEventArgs ea = new ItemDragEventArgs(_SourceItemsHost.RearrangeEvent(), item, this._SourceElement);

            ic.RaiseEvent(ea);

            if (ea.Canceled == false)
            {
                Window window = Window.GetWindow(_SourceElement);
                // AllowDrop is forced on so the window gets the drag events below, and this saved
                // value is restored afterwards.
                bool oldAllowDrop = window.AllowDrop;
                window.AllowDrop = true;
                window.DragEnter += DragOver;
                window.DragOver += DragOver;
                window.Drop += DragDrop;
                window.DragLeave += DragLeave;
                _WindowDrag = window;
                _DropIndicatorAdorner = new DragAdorner(ic, _SourceContainer);
                // The grab offset is the tracker's start point plus the source item's position in
                // the container, found by mapping through screen coordinates. A start point of
                // 12,8 with the item at 0,40 gives 12,48.
                _DropIndicatorAdorner_OffsetInSource = _DragTracker.ElementStartPoint;
                Point posK = _SourceItem.PointToScreen(new Point(0, 0));
                posK = _SourceContainer.PointFromScreen(posK);
                _DropIndicatorAdorner_OffsetInSource = new Point(
                    _DropIndicatorAdorner_OffsetInSource.X + posK.X,
                    _DropIndicatorAdorner_OffsetInSource.Y + posK.Y);
                _DropIndicatorAdorner.SetOffset(0, 0);
                ItemDragData dobj = new ItemDragData();
                dobj.SourceControl = ic;
                dobj.SourceItemContainer = _SourceElement;
                dobj.SourceItem = item;
                DependencyObject dragSource = _SourceElement;

                bool move;
                // When IsDragActive is false, the drag is always offered as a move.
                if (this._SourceItemsHost.IsDragActive())
                {
                    move = !IsCopyModifierPressed(ea);
                }
                else
                {
                    move = true;
                }
                DataObject obj = new DataObject(DragDataFormat.Name, dobj);
                System.Windows.DragDrop.DoDragDrop(dragSource, obj, move ? DragDropEffects.Move : DragDropEffects.Copy);

                // Clears the drag state left on the last handler once the drag has ended.
                if (_LastTarget != null)
                {
                    _LastTarget.ClearDragState();
                    _LastTarget = null;
                }

                window.AllowDrop = oldAllowDrop;
                window.DragEnter -= DragOver;
                window.DragOver -= DragOver;
                window.Drop -= DragDrop;
                window.DragLeave -= DragLeave;
                _WindowDrag = null;
                DetachDropAdorner();
            }
            // Cancels the tracker whether or not the drag ran.
            if (_DragTracker != null)
            {
                _DragTracker.Cancel();
            }
            return false;
        }
        /// <summary>
        /// Expand refreshes the target once and stops the timer. The scroll modes skip their first
        /// 5 ticks, about one second at 200 ms, then scroll the last target's ScrollViewer by one
        /// line per tick. They keep running until EventHandler_Drop changes the mode.
        /// </summary>
        void OnExpandTimerTick(object sender, EventArgs e)
        {
            bool stop = true;
            switch (_ScrollAction)
            {
                case DragScrollMode.Expand:
                    if (_AutoExpandControl != null)
                    {
                        _AutoExpandControl.Refresh();
                    }
                    break;
                case DragScrollMode.ScrollLeft:
                case DragScrollMode.ScrollUp:
                case DragScrollMode.ScrollRight:
                case DragScrollMode.ScrollDown:

                    if (_AutoExpandSteps >= 5)
                    {
                        if (_LastTarget != null)
                        {
                            ScrollViewer scrollViewer = DragCaptureHelper.GetScrollViewer((ItemsControl)_LastTarget);
                            Scroll(scrollViewer, _ScrollAction);
                        }
                    }
                    else
                    {
                        _AutoExpandSteps++;
                    }
                    stop = false;
                    break;
            }
            if (stop)
            {
                _ScrollAction = DragScrollMode.None;
                _AutoExpandTimer.Stop();
            }
        }

        /// <summary>
        /// Timer state shared by EventHandler_Drop, which picks the mode and target, and
        /// OnExpandTimerTick, which acts on them. _AutoExpandSteps counts the delay ticks before
        /// scrolling starts.
        /// </summary>
        DispatcherTimer _AutoExpandTimer;
        DragScrollMode _ScrollAction = DragScrollMode.None;
        IItemsHost _AutoExpandControl;
        int _AutoExpandSteps = 0;


        /// <summary>
        /// Translucent live copy of the dragged container that follows the pointer.
        /// </summary>
        class DragAdorner : Adorner
        {
            public DragAdorner(FrameworkElement siObject, FrameworkElement adornedElement)
                : base(adornedElement)
            {
                // The ghost is not hit-testable, so drag events reach the elements under it
                // instead of the ghost.
                this.IsHitTestVisible = false;
                // The layer comes from the items control, not from the adorned container. If no
                // layer is found, the ghost is never shown and later calls skip the layer.
                _AdornerLayer = AdornerLayer.GetAdornerLayer(siObject);
                if (_AdornerLayer != null)
                {
                    _AdornerLayer.Add(this);
                }


                // An alpha of 180 out of 255 leaves the copy about 70 percent opaque.
                SolidColorBrush s2 = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
                this.OpacityMask = s2;
            }

            public void RemoveFromLayer()
            {
                if (_AdornerLayer != null)
                {
                    _AdornerLayer.Remove(this);
                    _AdornerLayer = null;
                }
            }

            double _HookupPointX;

            double _HookupPointY;
            /// <summary>
            /// Stores the translation used in GetDesiredTransform and asks the layer to update,
            /// which moves the ghost.
            /// </summary>
            public void SetOffset(double x, double y)
            {
                _HookupPointX = x;
                _HookupPointY = y;
                if (_AdornerLayer != null)
                {
                    _AdornerLayer.Update(AdornedElement);
                }

            }


            /// <summary>
            /// Takes the adorned element's size, so OnRender paints a copy of the same size.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                return AdornedElement.RenderSize;
            }
            protected override void OnRender(DrawingContext drawingContext)
            {

                // A VisualBrush of the adorned element paints its current look rather than a
                // snapshot.
                VisualBrush brush2 = new VisualBrush(AdornedElement);
                drawingContext.DrawRectangle(brush2, null, new Rect(new Point(0, 0), new Point(RenderSize.Width, RenderSize.Height)));
            }

            /// <summary>
            /// Appends the hookup offset after the layer's own transform, shifting the ghost by
            /// that amount.
            /// </summary>
            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                GeneralTransformGroup tgroup = new GeneralTransformGroup();
                tgroup.Children.Add(base.GetDesiredTransform(transform));
                tgroup.Children.Add(new TranslateTransform(_HookupPointX, _HookupPointY));
                return tgroup;

            }
            AdornerLayer _AdornerLayer;

        }

        Window _WindowDrag;
        DragTracker _DragTracker;
        /// <summary>
        /// Pointer position inside the dragged item plus the item's offset in the container. It is
        /// subtracted when placing the ghost.
        /// </summary>
        Point _DropIndicatorAdorner_OffsetInSource;
        /// <summary>
        /// The handler most recently under the pointer. Its drag state is cleared when another
        /// handler is entered and after the drag, and its ScrollViewer is used for auto-scroll.
        /// </summary>
        private IItemDragDropHandler _LastTarget;
    }






}

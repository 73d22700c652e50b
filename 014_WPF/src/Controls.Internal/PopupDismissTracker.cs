/*
 * Tracks open popups per root element so that a mouse press outside them closes them. Each open
 * tracker adds itself to a list stored in an attached property on its root, which is the nearest
 * IElementProvider, Window or PopupHost ancestor of its target. When the root is a Window, the
 * first tracker in that list subscribes to PreviewMouseDown and to a window message hook. On a
 * press or a matching message, each prepared provider whose visual and target are both away from
 * the pointer gets Reset. Opening a tracker resets the others on the same root, and Close passes
 * the hooks to the next tracker in the list.
 */
namespace Controls.Internal
{
    [System.Reflection.Obfuscation(Feature="rename", Exclude=false, ApplyToMembers=true)]
    internal class PopupDismissTracker
    {
        /// <summary>
        /// Attached list of open trackers for a root element; its default is null, so GetTrackers
        /// creates the list on first use.
        /// </summary>
        private static readonly System.Windows.DependencyProperty TrackersProperty = System.Windows.DependencyProperty.RegisterAttached("PopupClosers", typeof(System.Collections.Generic.List<PopupDismissTracker>), typeof(PopupDismissTracker));
        private IElementProvider provider;
        private System.Windows.UIElement target;
        private System.Windows.UIElement root;
        private bool isOpen;
        /// <summary>
        /// Counts nested WndProc calls on this instance; hook removal waits until this is back at
        /// zero.
        /// </summary>
        private int hookCallDepth;
        /// <summary>
        /// Registered once for the type; WndProc compares incoming message ids against this value.
        /// </summary>
        private static int mouseDownMessage = MessageRegistry.RegisterMessage("eo.webbrowser.mousedown");
        
        public PopupDismissTracker(IElementProvider provider)
        {
            this.provider = provider;
        }
        
        /// <summary>
        /// An open tracker is closed and reopened so that its root and hook ownership are worked
        /// out again from the new target; passing the same target does nothing.
        /// </summary>
        public void SetTarget(System.Windows.UIElement newTarget)
        {
            if (this.target != newTarget)
            {
                bool wasOpen = this.isOpen;
                if (wasOpen)
                {
                    this.Close();
                }
                
                this.target = newTarget;
                if (wasOpen)
                {
                    this.Open();
                }
            }
        }
        
        public bool IsOpen
        {
            get
            {
                return (this.isOpen);
            }
        }
        
        /// <summary>
        /// Even a read stores a new empty list on the element, so callers never get null.
        /// </summary>
        private static System.Collections.Generic.List<PopupDismissTracker> GetTrackers(System.Windows.DependencyObject element)
        {
            System.Collections.Generic.List<PopupDismissTracker> trackers = element.GetValue(PopupDismissTracker.TrackersProperty) as System.Collections.Generic.List<PopupDismissTracker>;
            if (trackers == null)
            {
                trackers = new System.Collections.Generic.List<PopupDismissTracker>();
                element.SetValue(PopupDismissTracker.TrackersProperty, trackers);
            }
            
            return (trackers);
        }
        
        private static void AddTracker(System.Windows.DependencyObject element, PopupDismissTracker tracker)
        {
            PopupDismissTracker.GetTrackers(element).Add(tracker);
        }
        
        private static void RemoveTracker(System.Windows.DependencyObject element, PopupDismissTracker tracker)
        {
            PopupDismissTracker.GetTrackers(element).Remove(tracker);
        }
        
        /// <summary>
        /// Returns a copy, so callers can loop over it while Reset or Close changes the stored
        /// list.
        /// </summary>
        private static PopupDismissTracker[] GetTrackerArray(System.Windows.DependencyObject element)
        {
            System.Collections.Generic.List<PopupDismissTracker> trackers = PopupDismissTracker.GetTrackers(element);
            return (trackers.ToArray());
        }
        
        public void Open()
        {
            PopupDismissTracker[] existing = null;
            if (!this.isOpen)
            {
                // Root search order is the nearest IElementProvider ancestor, then the Window,
                // then a PopupHost.
                this.root = VisualTreeFinder.FindAncestor<IElementProvider>(this.target) as System.Windows.UIElement;
                if (this.root == null)
                {
                    this.root = VisualTreeFinder.FindAncestor<System.Windows.Window>(this.target);
                }
                
                if (this.root == null)
                {
                    this.root = VisualTreeFinder.FindAncestor<PopupHost>(this.target);
                }
                
                if (this.root != null)
                {
                    existing = PopupDismissTracker.GetTrackerArray(this.root);
                    // Only the first tracker on a Window root installs hooks and later ones share
                    // them; PopupHost and provider roots get no hooks here.
                    if (existing.Length == 0 && this.root is System.Windows.Window)
                    {
                        this.SetHooks(this.root, true);
                    }
                    
                    PopupDismissTracker.AddTracker(this.root, this);
                }
                
                // If no root was found, the tracker is still marked open but is registered
                // nowhere.
                this.isOpen = true;
                // The snapshot was taken before this tracker was added; resetting the others
                // leaves one popup open per root.
                if (existing != null)
                {
                    foreach (PopupDismissTracker other in existing)
                    {
                        if (other != this)
                        {
                            other.provider.Reset();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Attaches or detaches the mouse handler and, for a Window, the HwndSource hook. Detaching
        /// builds delegates from this instance's methods, which compare equal to the ones added.
        /// Hook removal is queued at ApplicationIdle through DismissHookState, which keeps retrying
        /// while hookCallDepth shows this instance is still inside WndProc.
        /// </summary>
        private void SetHooks(System.Windows.UIElement element, bool attach)
        {
            PopupDismissTracker.DismissHookState state = new PopupDismissTracker.DismissHookState();
            state.owner = this;
            if (attach)
            {
                element.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OnPreviewMouseDown);
            }
            else
            {
                element.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(this.OnPreviewMouseDown);
            }
            
            if (element is System.Windows.Window)
            {
                state.hwndSource = (System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromVisual(element);
                if (attach)
                {
                    state.hwndSource.AddHook(new System.Windows.Interop.HwndSourceHook(this.WndProc));
                }
                else
                {
                    state.retryAction = null;
                    state.retryAction = new System.Action(state.RetryRemoveHook);
                    state.hwndSource.Dispatcher.BeginInvoke(state.retryAction, System.Windows.Threading.DispatcherPriority.ApplicationIdle, null);
                }
            }
        }
        
        /// <summary>
        /// Never sets handled and always returns zero, so the window still processes every message.
        /// </summary>
        private System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            try
            {
                this.hookCallDepth++;
                // For message 161 the shared IsNonClientMouseDown flag stays raised during the
                // sweep, and the finally block clears it even if a Reset throws.
                if (msg == 161)
                {
                    try
                    {
                        LorlaNor.Primitives.Popup.IsNonClientMouseDown = true;
                        PopupDismissTracker.CloseInactivePopups(this.root);
                    }
                    finally
                    {
                        LorlaNor.Primitives.Popup.IsNonClientMouseDown = false;
                    }
                }
                else if (msg == PopupDismissTracker.mouseDownMessage)
                {
                    PopupDismissTracker.CloseInactivePopups(this.root);
                }
                
                return (System.IntPtr.Zero);
            }
            finally
            {
                this.hookCallDepth--;
            }
        }
        
        /// <summary>
        /// A press inside a PopupHost sweeps that host's trackers; a press anywhere else sweeps
        /// this tracker's root.
        /// </summary>
        private void OnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PopupHost host = VisualTreeFinder.FindAncestor<PopupHost>(e.OriginalSource as System.Windows.DependencyObject);
            if (host != null)
            {
                PopupDismissTracker.CloseInactivePopups(host);
            }
            else
            {
                PopupDismissTracker.CloseInactivePopups(this.root);
            }
        }
        
        /// <summary>
        /// A tracker is reset only when its provider IsPrepared and the pointer is over neither the
        /// provider's visual nor the target, so a click on the popup or on the element that opened
        /// it keeps the popup open. A null element is ignored.
        /// </summary>
        private static void CloseInactivePopups(System.Windows.DependencyObject element)
        {
            if (element == null)
            {
                return;
            }
            
            PopupDismissTracker[] trackers = PopupDismissTracker.GetTrackerArray(element);
            for (int i = 0; i < trackers.Length; i++)
            {
                PopupDismissTracker tracker = trackers[i];
                if (tracker.provider.IsPrepared())
                {
                    if (!ScreenHelper.IsPointerOver(tracker.provider.GetVisual()))
                    {
                        if (!ScreenHelper.IsPointerOver(tracker.target))
                        {
                            tracker.provider.Reset();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Hook ownership belongs to the tracker at index 0, so it is checked before removal, which
        /// shifts the list.
        /// </summary>
        public void Close()
        {
            if (this.isOpen)
            {
                if (this.root != null)
                {
                    bool ownsHooks = PopupDismissTracker.GetTrackers(this.root).IndexOf(this) == 0;
                    PopupDismissTracker.RemoveTracker(this.root, this);
                    PopupDismissTracker[] remaining = PopupDismissTracker.GetTrackerArray(this.root);
                    // The owner drops its hooks and the new first tracker installs its own, so the
                    // hooks stay with the list's first entry.
                    if (ownsHooks && this.root is System.Windows.Window)
                    {
                        this.SetHooks(this.root, false);
                        if (remaining.Length > 0)
                        {
                            remaining[0].SetHooks(this.root, true);
                        }
                    }
                    
                    this.root = null;
                }
                
                // Trackers whose root is this provider's visual are reset as well.
                PopupDismissTracker[] children = PopupDismissTracker.GetTrackerArray(this.provider.GetVisual());
                for (int i = 0; i < children.Length; i++)
                {
                    children[i].provider.Reset();
                }
                
                this.isOpen = false;
            }
        }
        
        /// <summary>
        /// State for one detach: the owner, the window's HwndSource and the action that queues
        /// itself again.
        /// </summary>
        private sealed class DismissHookState
        {
            public PopupDismissTracker owner;
            
            public System.Windows.Interop.HwndSource hwndSource;
            
            public System.Action retryAction;
            
            public DismissHookState()
            {
            }
            
            /// <summary>
            /// Removes the hook once the owner is no longer inside WndProc; otherwise it posts
            /// itself again at ApplicationIdle and retries.
            /// </summary>
            internal void RetryRemoveHook()
            {
                if (this.owner.hookCallDepth <= 0)
                {
                    this.hwndSource.RemoveHook(new System.Windows.Interop.HwndSourceHook(this.owner.WndProc));
                    return;
                }
                
                this.hwndSource.Dispatcher.BeginInvoke(this.retryAction, System.Windows.Threading.DispatcherPriority.ApplicationIdle, null);
            }
        }
    }
}

/*
 * Plays an Effect when an element is shown or hidden. Ordinary elements have their Visibility
 * changes watched, while a LorlaNor.Primitives.Popup is instead handed this controller.
 * ApplyVisibility stops any running effect, measures the target, turns the effect to match a
 * popup's actual side, and starts it. Frames are then drawn on 30 ms TickScheduler callbacks until
 * StopEffect resets the target and applies the final visibility or completes the popup's close. A
 * non-null frame marks an effect as running.
 */
namespace Controls.Internal
{
    using LorlaNor;
    using LorlaNor.Primitives;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    [Obfuscation(Feature="rename", Exclude=false, ApplyToMembers=true)]
    internal class VisibilityEffectController
    {
        private UIElement element;
        /// <summary>
        /// Holds the logical state last requested. It changes as soon as a request arrives, before
        /// any effect finishes.
        /// </summary>
        private bool isShown;
        private bool isSettingVisibility;
        private EffectFrame frame;
        /// <summary>
        /// Records where Visibility came from when the effect began. StopEffect uses it to choose
        /// between writing a final value and clearing its own writes.
        /// </summary>
        private ValueSource visibilitySource;
        /// <summary>
        /// Holds the Collapsed or Hidden value to apply when a collapse ends. It is null for an
        /// expand, which has already set Visible.
        /// </summary>
        private Visibility? finalVisibility;
        private int frameCount;
        private int timerId;
        private Stopwatch stopwatch;
        private const int FrameInterval = 30;
        private int currentFrame;

        public VisibilityEffectController(UIElement element)
        {
            // A plain framework Popup is rejected; LorlaNor.Primitives.Popup is accepted.
            if ((element is System.Windows.Controls.Primitives.Popup) && !(element is LorlaNor.Primitives.Popup))
            {
                throw new Exception("Effect is not supported on System.Windows.Controls.Primatives.Popup class. Use LorlaNor.Primatives.Popup instead.");
            }
            this.element = element;
            if (this.element is FrameworkElement)
            {
                ((FrameworkElement)this.element).Unloaded += new RoutedEventHandler(OnElementUnloaded);
            }
            if (this.element is LorlaNor.Primitives.Popup)
            {
                this.isShown = ((LorlaNor.Primitives.Popup)this.element).IsOpen;
            }
            else
            {
                this.isShown = this.element.Visibility == Visibility.Visible;
            }
            // Popups get this controller assigned instead of a Visibility change handler.
            if (this.element is LorlaNor.Primitives.Popup)
            {
                ((LorlaNor.Primitives.Popup)this.element).EffectController = this;
                return;
            }
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(UIElement));
            if (descriptor != null)
            {
                descriptor.AddValueChanged(element, new EventHandler(OnVisibilityChanged));
            }
        }

        /// <summary>
        /// isShown is cleared before stopping, so a popup's close gets completed by StopEffect. Any
        /// exception thrown there is ignored.
        /// </summary>
        private void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.isShown = false;
                this.StopEffect();
            }
            catch
            {
            }
        }

        private void OnVisibilityChanged(object sender, EventArgs e)
        {
            if (this.isSettingVisibility)
            {
                return;
            }
            Visibility visibility = this.element.Visibility;
            this.ApplyVisibility(visibility, false);
        }

        internal bool ApplyVisibility(Visibility visibility, bool immediate)
        {
            // Stopping first lets a running effect apply its cleanup and final visibility before
            // the new request is judged. The method returns true only when a new effect actually
            // starts. Requests that match the current state do nothing.
            this.StopEffect();
            bool started = false;
            UIElement target = this.GetTarget();
            // This is read before the controller's own writes below, so it reflects the source of
            // the requested value.
            ValueSource source = DependencyPropertyHelper.GetValueSource(target, UIElement.VisibilityProperty);
            if (this.isShown)
            {
                if ((visibility == Visibility.Collapsed) || (visibility == Visibility.Hidden))
                {
                    this.isShown = false;
                    Effect collapseEffect = Effect.ValidateEffect(EffectManager.GetCollapseEffect(this.element));
                    if ((collapseEffect != null) && !immediate)
                    {
                        // Visible is restored so the element stays on screen while the collapse
                        // plays. UpdateLayout then makes RenderSize current for the frame
                        // geometry.
                        this.SetVisibility(Visibility.Visible);
                        if (this.element is LorlaNor.Primitives.Popup)
                        {
                            this.element.UpdateLayout();
                        }
                        else
                        {
                            target.UpdateLayout();
                        }
                        Size collapseSize = target.RenderSize;
                        collapseEffect = this.AdjustEffectForPlacement(collapseEffect, collapseSize);
                        if (collapseEffect != null)
                        {
                            this.StartEffect(collapseEffect, collapseSize, source, new Visibility?(visibility), false);
                            started = true;
                        }
                    }
                }
                return started;
            }
            if (visibility == Visibility.Visible)
            {
                this.isShown = true;
                Effect expandEffect = Effect.ValidateEffect(EffectManager.GetExpandEffect(this.element));
                if ((expandEffect != null) && !immediate)
                {
                    // Hidden keeps the element in layout but unrendered, so it can be measured
                    // without appearing at full size.
                    this.SetVisibility(Visibility.Hidden);
                    if (this.element is LorlaNor.Primitives.Popup)
                    {
                        this.element.UpdateLayout();
                    }
                    else
                    {
                        target.UpdateLayout();
                    }
                    Size expandSize = target.RenderSize;
                    expandEffect = this.AdjustEffectForPlacement(expandEffect, expandSize);
                    if (expandEffect != null)
                    {
                        // Frame 0 of a reversed run is drawn before Visible is set; for glide
                        // types that frame has an empty clip, so the element never flashes fully
                        // shown.
                        this.StartEffect(expandEffect, expandSize, source, null, true);
                        this.SetVisibility(Visibility.Visible);
                        started = true;
                    }
                }
            }
            return started;
        }

        /// <summary>
        /// Only popups with both a placement target and a host are adjusted. Null is returned,
        /// which cancels the effect, when either is not connected to a PresentationSource, since
        /// PointToScreen throws then. The effect flips when the popup landed on the other side from
        /// its Placement. Example: Bottom placement, target top at Y = 500, height 200: it flips
        /// when the popup's top is above 400.
        /// </summary>
        private Effect AdjustEffectForPlacement(Effect effect, Size size)
        {
            if (this.element is LorlaNor.Primitives.Popup)
            {
                LorlaNor.Primitives.Popup popup = (LorlaNor.Primitives.Popup)this.element;
                UIElement placementTarget = popup.PlacementTarget;
                if (placementTarget != null)
                {
                    if (popup.PopupHost != null)
                    {
                        if ((PresentationSource.FromVisual(popup.PopupHost) == null) || (PresentationSource.FromVisual(placementTarget) == null))
                        {
                            return null;
                        }
                        Point popupPosition = popup.PopupHost.PointToScreen(new Point());
                        Point targetPosition = placementTarget.PointToScreen(new Point());
                        switch (popup.Placement)
                        {
                        case PlacementMode.Top:
                            if (popupPosition.Y > targetPosition.Y)
                            {
                                effect = effect.FlipVertical();
                            }
                            break;

                        case PlacementMode.Bottom:
                            if (popupPosition.Y < (targetPosition.Y - (size.Height / 2.0)))
                            {
                                effect = effect.FlipVertical();
                            }
                            break;

                        case PlacementMode.Left:
                            if (popupPosition.X > targetPosition.X)
                            {
                                effect = effect.FlipHorizontal();
                            }
                            break;

                        case PlacementMode.Right:
                            if (popupPosition.X < (targetPosition.X - (size.Width / 2.0)))
                            {
                                effect = effect.FlipHorizontal();
                            }
                            break;
                        }
                    }
                }
            }
            return effect;
        }

        private void SetVisibility(Visibility visibility)
        {
            // The guard is cleared in finally, so a throwing setter cannot leave
            // OnVisibilityChanged muted.
            this.isSettingVisibility = true;
            try
            {
                this.element.Visibility = visibility;
            }
            finally
            {
                this.isSettingVisibility = false;
            }
        }

        private void StartEffect(Effect effect, Size size, ValueSource source, Visibility? visibility, bool reverse)
        {
            this.visibilitySource = source;
            this.finalVisibility = visibility;
            // The frame count is one per 30 ms, at least one. The default 300 ms gives 10 frames,
            // and 45 ms gives 1.
            this.frameCount = effect.Duration / FrameInterval;
            if (this.frameCount < 1)
            {
                this.frameCount = 1;
            }
            this.currentFrame = 0;
            this.frame = effect.CreateFrame(size, this.frameCount, reverse);
            this.stopwatch = new Stopwatch();
            this.stopwatch.Start();
            this.timerId = TickScheduler.Schedule(FrameInterval, new EventHandler(OnTimerTick), false);
            this.RenderFrame(0);
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (this.timerId == 0)
            {
                return;
            }
            // The next tick is scheduled from inside each tick.
            this.timerId = TickScheduler.Schedule(FrameInterval, new EventHandler(OnTimerTick), false);
            // Advance by the elapsed milliseconds since the last frame, rounded to the nearest 30
            // and clamped to 1..3. For example, 70 ms gives (70+15)/30 = 2, 10 ms gives 1, and 200
            // ms gives 3.
            int steps = (((int)this.stopwatch.Elapsed.TotalMilliseconds) + 15) / FrameInterval;
            if (steps > 3)
            {
                steps = 3;
            }
            else if (steps < 1)
            {
                steps = 1;
            }
            this.currentFrame += steps;
            // The stopwatch restarts only after a drawn frame. Reaching frameCount stops without
            // drawing that index, and StopEffect's reset shows the end state.
            if (this.currentFrame < this.frameCount)
            {
                this.stopwatch.Reset();
                this.stopwatch.Start();
                this.RenderFrame(this.currentFrame);
            }
            else
            {
                this.StopEffect();
            }
        }

        private UIElement GetTarget()
        {
            UIElement target = this.element;
            if (target is LorlaNor.Primitives.Popup)
            {
                // For a popup, the animated element lives in its host, so PopupHost must be set
                // whenever this runs.
                target = ((LorlaNor.Primitives.Popup)target).PopupHost.AnimatedElement;
            }
            return target;
        }

        private static void FlushRender()
        {
            RenderSync.Flush(0);
        }

        private void RenderFrame(int frameIndex)
        {
            Transform transform;
            Geometry clip;
            Thickness margin;
            this.frame.GetFrame(frameIndex, out transform, out clip, out margin);
            UIElement target = this.GetTarget();
            target.RenderTransform = transform;
            target.Clip = clip;
            FrameworkElement frameworkElement = target as FrameworkElement;
            if (frameworkElement != null)
            {
                frameworkElement.Margin = margin;
            }
            FlushRender();
        }

        /// <summary>
        /// Does nothing unless an effect is running, so ApplyVisibility and Unloaded can call it at
        /// any time. Zeroing timerId makes a late tick return early.
        /// </summary>
        internal void StopEffect()
        {
            if (this.frame != null)
            {
                this.frame = null;
                if (this.timerId != 0)
                {
                    TickScheduler.Cancel(this.timerId);
                    this.timerId = 0;
                }
                this.stopwatch = null;
                UIElement target = this.GetTarget();
                target.RenderTransform = null;
                target.Clip = null;
                FrameworkElement frameworkElement = target as FrameworkElement;
                if (frameworkElement != null)
                {
                    frameworkElement.Margin = new Thickness();
                }
                // The margin has just changed, so measure is invalidated.
                target.InvalidateMeasure();
                if (this.element is LorlaNor.Primitives.Popup)
                {
                    // Only a finished collapse completes the popup's close; an expand leaves it
                    // open.
                    if (!this.isShown)
                    {
                        ((LorlaNor.Primitives.Popup)this.element).CompleteClose();
                    }
                }
                else if (this.visibilitySource.BaseValueSource == BaseValueSource.Local)
                {
                    // Visibility was set locally, so the saved collapse target is written back. An
                    // expand has no saved value and stays Visible.
                    if (this.finalVisibility.HasValue)
                    {
                        this.SetVisibility(this.finalVisibility.Value);
                    }
                }
                else
                {
                    // The value came from a style, binding or other source, so the controller's
                    // temporary local writes are removed. For example, a styled Collapsed takes
                    // effect again.
                    this.element.ClearValue(UIElement.VisibilityProperty);
                }
                if (this.element is LorlaNor.Primitives.Popup)
                {
                    this.element.UpdateLayout();
                }
                else
                {
                    target.UpdateLayout();
                }
            }
        }
    }
}

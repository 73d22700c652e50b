/*
 * Rebuilds the tick marks and labels of a circular scale inside its ScalePanel. RefreshTicks
 * empties the panel, makes sure the four options objects exist, turns each tick value into an
 * angle, and adds presenters chosen by the scale's Show flags. CreatePresenter takes presenters
 * from a pool through AcquirePresenter, binds them to the matching options and places them with
 * RadialPanel attached properties. Presenters enter the pool only through ReleaseTicks, which
 * resets and queues them. RefreshTicks empties the pool at the end of each pass, so only
 * presenters released before a refresh can be reused in it.
 */
using LorlaNor;
using LorlaNor.Gauge;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Controls.Internal
{
    /// <summary>
    /// Works on the one CircularScale given at construction. Its only state is the reentrancy flag
    /// and the presenter pool.
    /// </summary>
    internal class CircularScaleRenderer
    {
        private readonly CircularScale scale;
        /// <summary>
        /// Set while a RefreshTicks pass is running, so a nested call returns at once instead of
        /// clearing the panel again in the middle of a build.
        /// </summary>
        private bool isRefreshing;
        /// <summary>
        /// Holds presenters handed back by ReleaseTicks, already reset, in release order.
        /// AcquirePresenter takes them from the front.
        /// </summary>
        private readonly Queue<TickmarkPresenter> presenterPool = new Queue<TickmarkPresenter>();

        public CircularScaleRenderer(CircularScale scale)
        {
            this.scale = scale;
        }

        /// <summary>
        /// Does nothing while the scale has no panel. Each pass starts from an empty panel, and
        /// presenters removed by Clear are reused only if they were passed to ReleaseTicks.
        /// </summary>
        public void RefreshTicks()
        {
            if (this.scale.ScalePanel == null || this.isRefreshing)
            {
                return;
            }
            try
            {
                this.isRefreshing = true;
                UIElementCollection children = this.scale.ScalePanel.Children;
                children.Clear();
                // CoerceValue reruns the property's coercion so a missing options object can be
                // supplied. The reads just below depend on these checks having run first.
                if (this.scale.MajorTickOptions == null)
                {
                    this.scale.CoerceValue(CircularScale.MajorTickOptionsProperty);
                }
                if (this.scale.MinorTickOptions == null)
                {
                    this.scale.CoerceValue(CircularScale.MinorTickOptionsProperty);
                }
                if (this.scale.MajorLabelOptions == null)
                {
                    this.scale.CoerceValue(CircularScale.MajorLabelOptionsProperty);
                }
                if (this.scale.MinorLabelOptions == null)
                {
                    this.scale.CoerceValue(CircularScale.MinorLabelOptionsProperty);
                }
                MajorCircularTickOptions majorTickOptions = this.scale.MajorTickOptions;
                MinorCircularTickOptions minorTickOptions = this.scale.MinorTickOptions;
                MinorCircularLabelOptions minorLabelOptions = this.scale.MinorLabelOptions;
                MajorCircularLabelOptions majorLabelOptions = this.scale.MajorLabelOptions;
                ArcGeometry.NormalizeAngles(this.scale, out var startAngle, out var endAngle);
                var anglePerUnit = (endAngle - startAngle) / (this.scale.Maximum - this.scale.Minimum);
                foreach (CircularScale.ScaleTick tick in this.scale.TickCollection)
                {
                    // Example: start angle 0, end angle 270, Minimum 0 and Maximum 100 give 2.7
                    // per unit, so a tick at 50 lands at 135. The sign is then flipped to -135
                    // before CreatePresenter passes it to RadialPanel.SetAngle.
                    var angle = startAngle + (tick.Value - this.scale.Minimum) * anglePerUnit;
                    angle *= -1;
                    if (tick.IsMajor)
                    {
                        // The first and last major ticks, together with their labels, are skipped
                        // unless ShowFirst or ShowLast allows them.
                        if ((!tick.IsFirst || this.scale.ShowFirst) && (!tick.IsLast || this.scale.ShowLast))
                        {
                            if (this.scale.ShowMajorTicks)
                            {
                                TickmarkPresenter majorTick = this.CreatePresenter(tick, majorTickOptions, angle, true);
                                majorTick.ApplyValues(tick.Value, majorTickOptions.Template, majorTickOptions.TemplateSelector, null);
                                children.Add(majorTick);
                            }
                            else if (this.scale.ShowMinorTicks)
                            {
                                // When major ticks are hidden but minor ticks are shown, a major
                                // position still gets a mark drawn with the minor tick options. It
                                // is acquired as a major presenter, because AcquirePresenter
                                // chooses the phase from tick.IsMajor.
                                TickmarkPresenter minorTick = this.CreatePresenter(tick, minorTickOptions, angle, true);
                                minorTick.ApplyValues(tick.Value, minorTickOptions.Template, minorTickOptions.TemplateSelector, null);
                                children.Add(minorTick);
                            }
                            if ((!tick.IsFirst || this.scale.ShowFirst) && (!tick.IsLast || this.scale.ShowLast))
                            {
                                if (this.scale.ShowMajorLabels)
                                {
                                    TickmarkPresenter majorLabel = this.CreatePresenter(tick, majorLabelOptions, angle, false);
                                    majorLabel.ApplyValues(tick.Value, majorLabelOptions.Template, majorLabelOptions.TemplateSelector, majorLabelOptions.StringFormat);
                                    children.Add(majorLabel);
                                }
                                else if (!this.scale.ShowMajorTicks && this.scale.ShowMinorTicks && this.scale.ShowMinorLabels)
                                {
                                    // A minor label stands in for the major label only when major
                                    // labels and major ticks are both hidden and minor ticks and
                                    // minor labels are shown. This matches the minor-style mark
                                    // drawn above.
                                    TickmarkPresenter minorLabel = this.CreatePresenter(tick, minorLabelOptions, angle, false);
                                    minorLabel.ApplyValues(tick.Value, minorLabelOptions.Template, minorLabelOptions.TemplateSelector, minorLabelOptions.StringFormat);
                                    children.Add(minorLabel);
                                }
                            }
                        }
                    }
                    else if (this.scale.ShowMinorTicks)
                    {
                        // Minor positions produce nothing while ShowMinorTicks is false. Their
                        // label also needs ShowMinorLabels.
                        TickmarkPresenter minorTickmark = this.CreatePresenter(tick, minorTickOptions, angle, true);
                        minorTickmark.ApplyValues(tick.Value, minorTickOptions.Template, minorTickOptions.TemplateSelector, null);
                        children.Add(minorTickmark);
                        if (this.scale.ShowMinorLabels)
                        {
                            TickmarkPresenter minorTickLabel = this.CreatePresenter(tick, minorLabelOptions, angle, false);
                            minorTickLabel.ApplyValues(tick.Value, minorLabelOptions.Template, minorLabelOptions.TemplateSelector, minorLabelOptions.StringFormat);
                            children.Add(minorTickLabel);
                        }
                    }
                }
                // Pooled presenters not taken during this pass are discarded, so the pool never
                // carries over from one refresh to the next.
                this.presenterPool.Clear();
            }
            finally
            {
                // Reset in finally so that an exception during a pass does not block every later
                // refresh.
                this.isRefreshing = false;
            }
        }

        /// <summary>
        /// Resets each presenter, then queues it in enumeration order, ready for the next refresh
        /// to take from the front of the pool.
        /// </summary>
        public void ReleaseTicks(IEnumerable<TickmarkPresenter> presenters)
        {
            using (IEnumerator<TickmarkPresenter> enumerator = presenters.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TickmarkPresenter current = enumerator.Current;
                    this.ResetPresenter(current);
                    this.presenterPool.Enqueue(current);
                }
            }
        }

        /// <summary>
        /// Returns the first pooled presenter whose Position matches the phase for the tick kind:
        /// RangeTick for major, Tick for minor. Entries of the other kind are dequeued and dropped
        /// along the way, not re-queued. When the pool runs out, a new presenter is built for the
        /// phase.
        /// </summary>
        private TickmarkPresenter AcquirePresenter(bool isMajor)
        {
            DrawPhase phase = (isMajor ? DrawPhase.RangeTick : DrawPhase.Tick);
            while (true)
            {
                if (this.presenterPool.Count > 0)
                {
                    TickmarkPresenter item = this.presenterPool.Dequeue();
                    if (item.Position != phase)
                    {
                        continue;
                    }
                    return item;
                }
                else
                {
                    break;
                }
            }
            return new TickmarkPresenter(phase);
        }

        /// <summary>
        /// Sets DataContext to the tick value. Marks get their type and shape style bound two-way
        /// from the options; labels get label style and string format. Marks always rotate
        /// radially, while labels follow options.RotationMode. The template and selector come
        /// afterwards from the caller's ApplyValues call.
        /// </summary>
        private TickmarkPresenter CreatePresenter(CircularScale.ScaleTick tick, CircularOptions options, double angle, bool isTick)
        {
            TickmarkPresenter presenter = this.AcquirePresenter(tick.IsMajor);
            presenter.SetValue(FrameworkElement.DataContextProperty, tick.Value);
            if (isTick)
            {
                BindingHelper.BindTwoWay(options, CircularTickOptions.TypeProperty, presenter, TickmarkPresenter.TickmarkTypeProperty);
                BindingHelper.BindTwoWay(options, Options.StyleProperty, presenter, TickmarkPresenter.ShapeStyleProperty);
            }
            else
            {
                BindingHelper.BindTwoWay(options, Options.StyleProperty, presenter, TickmarkPresenter.LabelStyleProperty);
                BindingHelper.BindTwoWay(options, CircularLabelOptions.StringFormatProperty, presenter, TickmarkPresenter.LabelStringFormatProperty);
            }
            RadialPanel.SetRing(presenter, options.Ring);
            RadialPanel.SetRingAlignment(presenter, options.RingAlignment);
            RadialPanel.SetAngle(presenter, angle);
            var rotationMode = isTick ? RotationMode.Radial : options.RotationMode;
            RadialPanel.SetRotationMode(presenter, rotationMode);
            return presenter;
        }

        /// <summary>
        /// Clears the placement, data context, content template, selector and styles set for the
        /// previous tick, so a reused presenter starts blank. ClearValue also removes the bindings
        /// that were placed on ShapeStyle, LabelStyle and LabelStringFormat. A null argument is
        /// ignored.
        /// </summary>
        private void ResetPresenter(TickmarkPresenter presenter)
        {
            if (presenter == null)
            {
                return;
            }
            presenter.ClearValue(FrameworkElement.DataContextProperty);
            presenter.ClearValue(RadialPanel.RingAlignmentProperty);
            presenter.ClearValue(RadialPanel.RingProperty);
            presenter.ClearValue(RadialPanel.AngleProperty);
            presenter.ClearValue(RadialPanel.RotationModeProperty);
            presenter.ClearValue(UIElement.RenderTransformProperty);
            presenter.ClearValue(ContentPresenter.ContentTemplateProperty);
            presenter.ClearValue(ContentPresenter.ContentTemplateSelectorProperty);
            presenter.ClearValue(TickmarkPresenter.ShapeStyleProperty);
            presenter.ClearValue(TickmarkPresenter.LabelStyleProperty);
            presenter.ClearValue(TickmarkPresenter.LabelStringFormatProperty);
        }
    }
}

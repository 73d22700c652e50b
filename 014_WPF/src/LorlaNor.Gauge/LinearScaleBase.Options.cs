/*
 * Declares the settings of a linear scale as dependency properties: line visibility, style and
 * alignment, range bar visibility, orientation, marker bar size and offsets, and the four options
 * objects for major and minor ticks and labels. Each options property detaches the old options
 * object from its bar and attaches the new one when it changes, and its coerce callback turns null
 * into that options type's Default. An Orientation change re-coerces the options objects and the
 * line alignments, so values that depend on orientation are worked out again. The marker bar
 * offsets only invalidate the measure of the host canvas that OnApplyTemplate creates.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using Controls.Internal;

namespace LorlaNor.Gauge
{
    public abstract partial class LinearScaleBase : ScaleBase
    {
        /// <summary>
        /// Overrides the metadata of the major tick and major label visibility flags so that both
        /// default to true. Toggling either flag calls InvokeInternalLayoutProcess, which rebuilds
        /// the minor bars and does not touch the major ones.
        /// </summary>
        static LinearScaleBase()
        {
            LinearScaleBase.ShowMajorTicksProperty.OverrideMetadata(
                typeof(LinearScaleBase),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue,
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        (d as LinearScaleBase).InvokeInternalLayoutProcess();
                    }));
            // Same override as above for the major labels flag, with the same default and the same
            // rebuild of the minor bars on change.
            LinearScaleBase.ShowMajorLabelsProperty.OverrideMetadata(
                typeof(LinearScaleBase),
                new FrameworkPropertyMetadata(BoxedBooleans.TrueValue,
                    delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        (d as LinearScaleBase).InvokeInternalLayoutProcess();
                    }));

        }
        ///<summary>Rebuilds the minor ticks and the minor labels.</summary>
        private void InvokeInternalLayoutProcess()
        {
            // The bar getters are abstract and may return null, so each bar is checked before
            // RebuildTicks is called on it.
            if (this.MinorTickBar != null)
                this.MinorTickBar.RebuildTicks();
            if (this.MinorLabelOptions != null)
                this.MinorLabelBar.RebuildTicks();
        }


        /// <summary>
        /// Identifies the ShowLine dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty ShowLineProperty =
                   DependencyProperty.Register("ShowLine", typeof(bool),
                    typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(BoxedBooleans.FalseValue));
        /// <summary>
        /// Identifies the LineStyle dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty LineStyleProperty =
                   DependencyProperty.Register("LineStyle", typeof(Style),
                    typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(null));//set it to null to use the style in the default style.
        /// <summary>
        /// Identifies the ShowRangeBar dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty ShowRangeBarProperty =
                   DependencyProperty.Register("ShowRangeBar", typeof(bool),
                    typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(BoxedBooleans.TrueValue));

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty OrientationProperty = SliderBase.OrientationProperty.AddOwner(
                    typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(Orientation.Horizontal,
                        delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                        {
                            //fix the default value of MinorLabelOptions.
                            LinearScaleBase s = d as LinearScaleBase;
                            // Each options object is re-coerced in place instead of being
                            // replaced, so its local values stay as they are and only the coerced
                            // results are recomputed for the new orientation.
                            if (s.MinorLabelOptions != null)
                            {
                                MinorLinearLabelOptions i = s.MinorLabelOptions;
                                // Label options re-coerce Placement as well as Style and both
                                // alignments; the tick sections below have no Placement step.
                                i.CoerceValue(LinearLabelOptions.PlacementProperty);
                                i.CoerceValue(Options.StyleProperty);
                                i.CoerceValue(LinearOptions.VerticalAlignmentProperty);
                                i.CoerceValue(LinearOptions.HorizontalAlignmentProperty);
                            }

                            //fix the default value of MajorLabelOptions.
                            if (s.MajorLabelOptions != null)
                            {
                                MajorLinearLabelOptions i = s.MajorLabelOptions;
                                i.CoerceValue(LinearLabelOptions.PlacementProperty);
                                i.CoerceValue(Options.StyleProperty);
                                i.CoerceValue(LinearOptions.VerticalAlignmentProperty);
                                i.CoerceValue(LinearOptions.HorizontalAlignmentProperty);
                            }

                            //fix the default value of MajorTickOptions.
                            if (s.MajorTickOptions != null)
                            {
                                MajorLinearTickOptions i = s.MajorTickOptions;
                                // For ticks, the matching bar is told to UpdateTickKind before the
                                // options' Style and alignments are re-coerced.
                                s.MajorTickBar.UpdateTickKind();
                                i.CoerceValue(Options.StyleProperty);
                                i.CoerceValue(LinearOptions.VerticalAlignmentProperty);
                                i.CoerceValue(LinearOptions.HorizontalAlignmentProperty);
                            }

                            //fix the default value of MinorTickOptions.
                            if (s.MinorTickOptions != null)
                            {
                                MinorLinearTickOptions i = s.MinorTickOptions;
                                // Mirrors the major tick section, acting on the minor tick bar and
                                // options.
                                s.MinorTickBar.UpdateTickKind();
                                i.CoerceValue(Options.StyleProperty);
                                i.CoerceValue(LinearOptions.VerticalAlignmentProperty);
                                i.CoerceValue(LinearOptions.HorizontalAlignmentProperty);
                            }

                            //fix the default value of LineAlignments
                            s.CoerceValue(LinearScaleBase.LineVerticalAlignmentProperty);
                            // Both line alignments are re-coerced because their coerce callbacks
                            // read Orientation: a vertical scale forces the vertical alignment to
                            // Stretch, and any other orientation forces the horizontal alignment
                            // to Stretch.
                            s.CoerceValue(LinearScaleBase.LineHorizontalAlignmentProperty);

                            // Indicators are coerced last, after every options object and both
                            // line alignments have been updated for the new orientation.
                            s.CoerceIndicators(false);
                        }));
        /// <summary>
        /// Identifies the LineVerticalAlignment dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty LineVerticalAlignmentProperty =
                   DependencyProperty.Register("LineVerticalAlignment",
                    typeof(VerticalAlignment), typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(VerticalAlignment.Bottom, null,
                        delegate(DependencyObject d, object e)
                        {
                            // On a vertical scale the line always stretches vertically. Otherwise
                            // the base value is kept, Bottom by default. For example, a local
                            // value of Top reads back as Stretch while Orientation is Vertical and
                            // becomes Top again after switching back to Horizontal.
                            if ((d as LinearScaleBase).Orientation
                                    == Orientation.Vertical)
                                return VerticalAlignment.Stretch;
                            else
                                return e;
                        }));
        /// <summary>
        /// Identifies the LineHorizontalAlignment dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty LineHorizontalAlignmentProperty =
                   DependencyProperty.Register("LineHorizontalAlignment",
                    typeof(HorizontalAlignment), typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(HorizontalAlignment.Stretch, null,
                        delegate(DependencyObject d, object e)
                        {
                            // The mirror of the vertical case: any orientation other than Vertical
                            // forces Stretch, and only a vertical scale keeps the base value,
                            // which is Stretch by default.
                            if ((d as LinearScaleBase).Orientation
                                    != Orientation.Vertical)
                                return HorizontalAlignment.Stretch;
                            else
                                return e;
                        }));
        /// <summary>
        /// Identifies the MarkerBarSize dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty MarkerBarSizeProperty =
                   DependencyProperty.Register("MarkerBarSize", typeof(double),
                    typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(10.0));
        /// <summary>
        /// Identifies the MarkerBarHorizontalOffset dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty
                    MarkerBarHorizontalOffsetProperty =
                   DependencyProperty.Register("MarkerBarHorizontalOffset",
                   typeof(double), typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(0.0,
                        delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                        {
                            // internalCanvas stays null until OnApplyTemplate finds
                            // PART_MainBorder, so an offset set before the template is applied
                            // only stores the value.
                            LinearScaleBase c = d as LinearScaleBase;
                            if (c.internalCanvas != null)
                            {
                                // Invalidating the host's measure makes it lay out again, so the
                                // new offset takes effect on the next layout pass.
                                c.internalCanvas.InvalidateMeasure();
                            }
                        }));
        /// <summary>
        /// Identifies the MarkerBarVerticalOffset dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty
                    MarkerBarVerticalOffsetProperty = DependencyProperty.Register(
                    "MarkerBarVerticalOffset", typeof(double),
                    typeof(LinearScaleBase), new FrameworkPropertyMetadata(
                        0.0, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                        {
                            // Same handling as the horizontal offset: a null host is skipped, and
                            // otherwise the host's measure is invalidated.
                            LinearScaleBase c = d as LinearScaleBase;
                            if (c.internalCanvas != null)
                            {
                                c.internalCanvas.InvalidateMeasure();
                            }
                        }));
        /// <summary>
        /// Identifies the MajorLabelOptions dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty MajorLabelOptionsProperty =
                   DependencyProperty.Register("MajorLabelOptions", typeof(MajorLinearLabelOptions),
                    typeof(LinearScaleBase), new FrameworkPropertyMetadata(null,
                        delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                        {
                            // Both values are cast with as, so a value of any other type counts as
                            // null and is neither detached nor attached.
                            MajorLinearLabelOptions MajorLabelOptions = e.OldValue as MajorLinearLabelOptions;
                            MajorLinearLabelOptions newMajorLabelOptions = e.NewValue as MajorLinearLabelOptions;
                            if (MajorLabelOptions != null)
                            {
                                // The old options object is detached first, by clearing its Scale
                                // and removing the bar's bindings, so that the bar is never bound
                                // to two options objects at once.
                                MajorLabelOptions.Scale = null;
                                (d as LinearScaleBase).MajorLabelBar.ClearBindings();
                            }
                            if (newMajorLabelOptions != null)
                            {
                                // Scale is assigned before the coercions and the binding, so
                                // anything they compute from the owning scale sees this scale.
                                newMajorLabelOptions.Scale = d as LinearScaleBase;
                                newMajorLabelOptions.CoerceValue(Options.TemplateProperty);
                                newMajorLabelOptions.CoerceValue(Options.StyleProperty);
                                // Placement is coerced only for label options; the tick options
                                // callbacks below skip this step.
                                newMajorLabelOptions.
                                     CoerceValue(LinearLabelOptions.PlacementProperty);
                                (d as LinearScaleBase).MajorLabelBar.BindToScaleAndOptions(
                                    d as LinearScaleBase,
                                    newMajorLabelOptions);
                            }
                        },
                        delegate(DependencyObject d, object e)
                        {
                            // Setting null is coerced to MajorLinearLabelOptions.Default, so the
                            // changed callback then attaches Default rather than leaving the label
                            // bar unbound.
                            object Result = e;
                            if (e == null)
                                Result = MajorLinearLabelOptions.Default;
                            return Result;
                        }));
        /// <summary>
        /// Identifies the MajorTickOptions dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty MajorTickOptionsProperty =
                   DependencyProperty.Register("MajorTickOptions",
                    typeof(MajorLinearTickOptions), typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(null,
                        delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                        {
                            // Unlike the major label callback, this one checks that the owner is a
                            // LinearScaleBase before it uses the bars.
                            LinearScaleBase owner = d as LinearScaleBase;
                            if (owner != null)
                            {
                                MajorLinearTickOptions majorTickOptions
                                    = e.OldValue as MajorLinearTickOptions;
                                MajorLinearTickOptions newMajorTickOptions =
                                    e.NewValue as MajorLinearTickOptions;
                                if (majorTickOptions != null)
                                {
                                    // Detach step: the old tick options lose their Scale, and the
                                    // major tick bar drops its bindings before any new binding is
                                    // made.
                                    majorTickOptions.Scale = null;
                                    owner.MajorTickBar.ClearBindings();
                                }
                                if (newMajorTickOptions != null)
                                {
                                    // Attach step: Scale is set, then Template and Style are
                                    // coerced, and only then is the bar bound to this scale and
                                    // the new options.
                                    newMajorTickOptions.Scale = d as LinearScaleBase;

                                    newMajorTickOptions.CoerceValue(Options.TemplateProperty);
                                    newMajorTickOptions.CoerceValue(Options.StyleProperty);
                                    owner.MajorTickBar.BindToScaleAndOptions(
                                        owner,
                                        newMajorTickOptions);
                                }
                            }
                        },
                        delegate(DependencyObject d, object e)
                        {
                            // A null value becomes MajorLinearTickOptions.Default, following the
                            // same null-to-Default rule as the other options properties.
                            object Result = e;
                            if (e == null)
                                Result = MajorLinearTickOptions.Default;
                            return Result;
                        }));
        /// <summary>
        /// Identifies the MinorTickOptions dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty MinorTickOptionsProperty =
                   DependencyProperty.Register("MinorTickOptions",
                    typeof(MinorLinearTickOptions), typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(null,
                        delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                        {
                            // Same detach-then-attach sequence as the major ticks, written with an
                            // early return when the owner is not a LinearScaleBase.
                            LinearScaleBase owner = d as LinearScaleBase;
                            if (owner == null)
                                return;

                            MinorLinearTickOptions minorTickOptions
                                = e.OldValue as MinorLinearTickOptions;
                            MinorLinearTickOptions newMinorTickOptions =
                                e.NewValue as MinorLinearTickOptions;
                            if (minorTickOptions != null)
                            {
                                // Clearing Scale and the minor tick bar's bindings before binding
                                // the new options keeps the bar tied to one options object at a
                                // time.
                                minorTickOptions.Scale = null;
                                owner.MinorTickBar.ClearBindings();
                            }
                            if (newMinorTickOptions != null)
                            {
                                newMinorTickOptions.Scale = d as LinearScaleBase;
                                newMinorTickOptions.CoerceValue(Options.TemplateProperty);
                                newMinorTickOptions.CoerceValue(Options.StyleProperty);
                                owner.MinorTickBar.BindToScaleAndOptions(
                                    owner,
                                    newMinorTickOptions);
                            }
                        },
                        delegate(DependencyObject d, object e)
                        {
                            // A null value becomes MinorLinearTickOptions.Default.
                            object Result = e;
                            if (e == null)
                                Result = MinorLinearTickOptions.Default;
                            return Result;
                        }));
        /// <summary>
        /// Identifies the MinorLabelOptions dependency property.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public static readonly DependencyProperty MinorLabelOptionsProperty =
                   DependencyProperty.Register("MinorLabelOptions",
                    typeof(LinearLabelOptions), typeof(LinearScaleBase),
                    new FrameworkPropertyMetadata(null,
                        delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                        {
                            // The property is registered with type LinearLabelOptions, but the
                            // values below are cast to MinorLinearLabelOptions, so a value of any
                            // other LinearLabelOptions type is skipped on both the detach and the
                            // attach paths.
                            LinearScaleBase owner = d as LinearScaleBase;
                            if (owner == null)
                                return;

                            MinorLinearLabelOptions minorLabelOptions
                                = e.OldValue as MinorLinearLabelOptions;
                            MinorLinearLabelOptions newMinorLabelOptions =
                                e.NewValue as MinorLinearLabelOptions;
                            if (minorLabelOptions != null)
                            {
                                minorLabelOptions.Scale = null;
                                owner.MinorLabelBar.ClearBindings();
                            }
                            if (newMinorLabelOptions != null)
                            {
                                // As with the major labels, Scale is set first, then Template,
                                // Style and Placement are coerced, and then the minor label bar is
                                // bound.
                                newMinorLabelOptions.Scale = d as LinearScaleBase;

                                newMinorLabelOptions.CoerceValue(Options.TemplateProperty);
                                newMinorLabelOptions.CoerceValue(Options.StyleProperty);
                                newMinorLabelOptions.CoerceValue(LinearLabelOptions.PlacementProperty);
                                owner.MinorLabelBar.BindToScaleAndOptions(
                                    owner,
                                    newMinorLabelOptions);
                            }
                        }, delegate(DependencyObject d, object e)
                        {
                            // A null value becomes MinorLinearLabelOptions.Default.
                            object Result = e;
                            if (e == null)
                                Result = MinorLinearLabelOptions.Default;
                            return Result;
                        }));


        #region Properties
        /// <summary>
        /// Gets or sets a value indicating if should show the line.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public bool ShowLine
        {
            //Gets or sets if should show the line.
            get
            {
                // Unboxes the value stored in the ShowLine property, which is false unless it has
                // been set.
                return (bool)GetValue(LinearScaleBase.ShowLineProperty);
            }
            set
            {
                // The value is stored through BoxedBooleans.GetBoxed, in line with the boxed
                // defaults used in the property metadata.
                SetValue(LinearScaleBase.ShowLineProperty, BoxedBooleans.GetBoxed(value));
            }
        }
        /// <summary>
        /// Gets or sets the line style of the control.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public Style LineStyle
        {
            // Returns null unless a style has been set, in which case the default style's line
            // style applies; the class attribute declares Rectangle as the style's target type.
            get
            {
                return (Style)GetValue(LinearScaleBase.LineStyleProperty);
            }
            set
            {
                SetValue(LinearScaleBase.LineStyleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating if should show the ranger bar.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public bool ShowRangeBar
        {

            get
            {
                // ShowRangeBar defaults to true, and no change callback is registered for it.
                return (bool)GetValue(LinearScaleBase.ShowRangeBarProperty);
            }
            set
            {
                SetValue(LinearScaleBase.ShowRangeBarProperty, BoxedBooleans.GetBoxed(value));
            }
        }

        /// <summary>
        /// Gets or sets the value indicating the orientation of the scale bar.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public Orientation Orientation
        {
            get
            {
                // The property is shared with SliderBase through AddOwner, with Horizontal as this
                // class's default.
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                // Setting a different orientation runs the change callback, which re-coerces the
                // options objects and the line alignments.
                SetValue(OrientationProperty, value);
            }
        }
         /// <summary>
        /// Gets or sets the vertical alignment of the line.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public VerticalAlignment LineVerticalAlignment
        {
            get
            {
                // Returns the coerced value, so a vertical scale reads Stretch here whatever value
                // was set.
                return (VerticalAlignment)GetValue(LinearScaleBase.LineVerticalAlignmentProperty);
            }
            set
            {
                SetValue(LinearScaleBase.LineVerticalAlignmentProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the horizontal alignment of the line.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public HorizontalAlignment LineHorizontalAlignment
        {
            get
            {
                // Returns the coerced value, so any non-vertical scale reads Stretch here whatever
                // value was set.
                return (HorizontalAlignment)GetValue(LinearScaleBase.LineHorizontalAlignmentProperty);
            }
            set
            {
                SetValue(LinearScaleBase.LineHorizontalAlignmentProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the size of the marker bar.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public double MarkerBarSize
        {
            get
            {
                // Defaults to 10.0; this property has no change callback, so setting it does not
                // invalidate the host canvas.
                return (double)GetValue(LinearScaleBase.MarkerBarSizeProperty);
            }
            set
            {
                SetValue(LinearScaleBase.MarkerBarSizeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the horizontal offset of the marker bar.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public double MarkerBarHorizontalOffset
        {
            get
            {
                // Defaults to 0.0; changing it invalidates the host canvas measure once the
                // template has been applied.
                return (double)GetValue(LinearScaleBase.MarkerBarHorizontalOffsetProperty);
            }
            set
            {
                SetValue(LinearScaleBase.MarkerBarHorizontalOffsetProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the vertical offset of the marker bar.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public double MarkerBarVerticalOffset
        {
            get
            {
                // Defaults to 0.0, with the same invalidation rule as the horizontal offset.
                return (double)GetValue(LinearScaleBase.MarkerBarVerticalOffsetProperty);
            }
            set
            {
                SetValue(LinearScaleBase.MarkerBarVerticalOffsetProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the options for the major labels.
        /// </summary>
        [Bindable(true)]
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public MajorLinearLabelOptions MajorLabelOptions
        {
            get
            {
                // After a null value has been coerced, this returns
                // MajorLinearLabelOptions.Default rather than null.
                return (MajorLinearLabelOptions)GetValue(LinearScaleBase.MajorLabelOptionsProperty);
            }
            set
            {
                // Setting a new instance moves the major label bar's binding from the old options
                // object to the new one.
                SetValue(LinearScaleBase.MajorLabelOptionsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the options for the major ticks.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public MajorLinearTickOptions MajorTickOptions
        {
            get
            {
                // After a null value has been coerced, this returns
                // MajorLinearTickOptions.Default.
                return (MajorLinearTickOptions)GetValue(LinearScaleBase.MajorTickOptionsProperty);
            }
            set
            {
                // Setting a new instance detaches the old tick options and binds the major tick
                // bar to the new ones.
                SetValue(LinearScaleBase.MajorTickOptionsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the options for the minor Ticks.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public MinorLinearTickOptions MinorTickOptions
        {
            get
            {
                // After a null value has been coerced, this returns
                // MinorLinearTickOptions.Default.
                return (MinorLinearTickOptions)GetValue(LinearScaleBase.MinorTickOptionsProperty);
            }
            set
            {
                // Setting a new instance rebinds the minor tick bar to it.
                SetValue(LinearScaleBase.MinorTickOptionsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the options for the minor labels.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "rename",
            Exclude = true)]
        public MinorLinearLabelOptions MinorLabelOptions
        {
            get
            {
                // The cast assumes the stored value is a MinorLinearLabelOptions, although the
                // property is registered with the wider LinearLabelOptions type.
                return (MinorLinearLabelOptions)GetValue(LinearScaleBase.MinorLabelOptionsProperty);
            }
            set
            {
                // Setting a new instance rebinds the minor label bar to it through the change
                // callback.
                SetValue(LinearScaleBase.MinorLabelOptionsProperty, value);
            }
        }
        #endregion
    }
}
